/*
 * Moves weapon state between the static XM_Data save fields and the player's weapons, reading and
 * writing those fields by reflection on names built from each gun from Deagle to AWP. OnEnable
 * first sets each gun's ownership and rounds, then wields the saved gun. Update records the
 * wielded gun every frame, and OnUpdateAmmo writes each gun's remaining rounds to XM_Data and
 * PlayerPrefs.
 */
using UnityEngine;

/// <summary>
/// 玩家的武器库存: 按存档给玩家拥有的武器和子弹, 并把剩余子弹存回XM_Data.
/// </summary>
public class XM_PlayerInventory : MonoBehaviour
{
	vp_FPPlayerEventHandler myFPPlayerEvent;

	void OnEnable ()
	{
		myFPPlayerEvent = GetComponent<vp_FPPlayerEventHandler> ();
		OnenableInventory ();
		//上一关拿着手雷离开时, 手雷还没拥有, 就拿下一把拥有的枪
		if (!myFPPlayerEvent.SetWeapon.TryStart ((int)XM_Data.CurrentSelectedGun))
			myFPPlayerEvent.SetNextWeapon.Try ();
	}

	//当前武器记入XM_Data
	void Update ()
	{
		int index = myFPPlayerEvent.CurrentWeaponIndex.Get ();
		if (index > 0) {
			XM_Data.CurrentSelectedGun = (XM_Data.MyGun)index;
		}
		XM_Data.currentGunIsM4A1 = index == (int)XM_Data.MyGun.M4A1;
	}

	//给玩家拥有的武器 (has<Gun>Count > 0) 和存档的子弹 (has<Gun>BulletCount)
	public void OnenableInventory ()
	{
		for (XM_Data.MyGun gun = XM_Data.MyGun.Deagle; gun <= XM_Data.MyGun.AWP; gun++) {
			vp_FPWeapon weapon = GetWeapon (gun);
			int bullets = GetData ("has" + gun + "BulletCount");
			weapon.Owned = GetData ("has" + gun + "Count") > 0;
			// Fills the clip first and keeps the rest in reserve: with ClipSize 10, 25 saved
			// bullets give 10 loaded and 15 in reserve, and 4 give 4 and 0.
			weapon.LoadedRounds = Mathf.Min (weapon.ClipSize, bullets);
			weapon.ReserveBullets = bullets - weapon.LoadedRounds;
		}
	}

	public void AddGrenade ()
	{
		GetWeapon (XM_Data.MyGun.Grenade).Owned = true;
	}

	//每把枪剩余的子弹存回XM_Data和PlayerPrefs
	public void OnUpdateAmmo ()
	{
		for (XM_Data.MyGun gun = XM_Data.MyGun.Deagle; gun <= XM_Data.MyGun.AWP; gun++) {
			vp_FPWeapon weapon = GetWeapon (gun);
			string key = "has" + gun + "BulletCount";
			int bullets = weapon.LoadedRounds + weapon.ReserveBullets;
			typeof (XM_Data).GetField (key).SetValue (null, bullets);
			PlayerPrefs.SetInt (key, bullets);
		}
	}

	//武器的名字: 序号加枪名, 如"1Deagle", "11Grenade"
	vp_FPWeapon GetWeapon (XM_Data.MyGun gun)
	{
		return GetComponentInChildren<vp_FPCamera> ().transform.Find ((int)gun + gun.ToString ()).GetComponent<vp_FPWeapon> ();
	}

	int GetData (string name)
	{
		return (int)typeof (XM_Data).GetField (name).GetValue (null);
	}
}
