/*
 * Shows the held grenade model only while the stored grenade count is above zero. A throw hides
 * it, records a throw direction, spawns grenade_Explosion at the throw point, lowers and saves the
 * count, and refreshes the UI.
 */
using UnityEngine;


public class XM_GrenadeSet : MonoBehaviour
{
	public GameObject grenade;
	public Transform grenade_Point;
	public GameObject grenade_Explosion;
	
	Camera myCamera;
	
	void OnEnable ()
	{
		OnCheckGrenadeCount();
	}
	
	public void OnThrowNow ()
	{
		// Expects the camera three parents up; it is looked up again on every throw.
		myCamera = transform.parent.parent.parent.GetComponent<Camera>();
		
		XM_Utility.Activate (grenade, false);
		// Aims from the throw point toward a point 50 units ahead of the camera, centred
		// horizontally and 70% up the view.
		XM_Data.throwDir = (myCamera.ViewportToWorldPoint (new Vector3 (0.5f, 0.7f, 50)) - grenade_Point.position).normalized;
		XM_Utility.Instantiate(grenade_Explosion, grenade_Point.position, grenade_Point.rotation, null);
		// Keeps the count at zero or above before saving it to PlayerPrefs.
		if(XM_Data.hasGrenadeCount > 0)
		{
			XM_Data.hasGrenadeCount--;
		}else
		{
			XM_Data.hasGrenadeCount = 0;
		}
		PlayerPrefs.SetInt("hasGrenadeCount", XM_Data.hasGrenadeCount);
		XM_GameUI.Instance.UpdateGrenadeCount();
	}
	
	public void OnCheckGrenadeCount ()
	{
		if(XM_Data.hasGrenadeCount > 0)
    	{
			XM_Utility.Activate(grenade, true);
		}else
		{
			XM_Utility.Activate(grenade, false);
		}
	}
}
