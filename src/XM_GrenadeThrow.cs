using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class XM_GrenadeThrow : MonoBehaviour
{
    Rigidbody myRigidbody;
    public GameObject explosionFX;
    public GameObject grenadeAlone;
    //FX를 수정하기 쉬우라고 폭발처리는 폭발에 의뢰하지않고 다른 GameObject에서 진행했다. 이에 각각의 GameObject의 상태를 관리할 수 되었다.

    public float throwPower = 100.0f;
    public float explosionTime = 3;

    /// <summary>
    /// This runs on every enable, so a reused grenade is thrown again and both models reset.
    /// </summary>
    void OnEnable()
    {
        //총알 발사
        myRigidbody = this.gameObject.GetComponent<Rigidbody>();
        // VelocityChange ignores mass: a direction of length 1 adds 100 units per second.
        myRigidbody.AddForce(XM_Data.throwDir * throwPower, ForceMode.VelocityChange);

        XM_Utility.Activate(grenadeAlone, true);
        XM_Utility.Activate(explosionFX, false);
        StartCoroutine("CheckToExplosion");
    }

    IEnumerator CheckToExplosion()
    {
        yield return new WaitForSeconds(explosionTime);
        XM_Utility.Activate(explosionFX, true);
        XM_Utility.Activate(grenadeAlone, false);
    }
}
