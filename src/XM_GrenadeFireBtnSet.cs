/*
 * Each FireSet call turns off this object's box collider, then turns it on again 2.9 seconds
 * later; Start must cache the collider first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class XM_GrenadeFireBtnSet : MonoBehaviour
{
    BoxCollider myCollider;

    void Start()
    {
        myCollider = this.gameObject.GetComponent<BoxCollider>();
    }

    public void FireSet()
    {
        StartCoroutine(Fire());
    }

    IEnumerator Fire()
    {
        myCollider.enabled = false;
        // Calls that overlap each wait separately, so an earlier one re-enables the collider
        // early.
        yield return new WaitForSeconds(2.9f);
        myCollider.enabled = true;
    }
}
