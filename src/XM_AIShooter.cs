/*
 * Takes a pooled bullet from XM_Utility at firePoint, aims it at the player's CharacterController
 * centre (position plus center offset), then calls CanFire on it.
 */
using UnityEngine;

/// <summary>
/// AI开火: 在枪口生成子弹, 朝向玩家的身体.
/// </summary>
public class XM_AIShooter : MonoBehaviour
{
	public GameObject bulletPrefab;
	public Transform firePoint;

	public void Fire ()
	{
		GameObject player = GameObject.FindGameObjectWithTag ("Player");
		Vector3 body = player.transform.position + player.GetComponent<CharacterController> ().center;
		GameObject bullet = XM_Utility.Instantiate (bulletPrefab, firePoint.position, Quaternion.LookRotation (body - firePoint.position), null);
		bullet.GetComponent<XM_AIBullet> ().CanFire ();
	}
}
