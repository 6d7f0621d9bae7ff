/*
 * Keeps an enemy's health, refilled on each enable, and reports each hit to the object's own
 * scripts by SendMessage, sending first blood only while the static flag is clear.
 */
using UnityEngine;

/// <summary>
/// 敌人的血量: 受到伤害时通知XM_AI (第一滴血, 受伤, 死亡), 爆头直接死亡.
/// </summary>
public class XM_DamageHandler : MonoBehaviour
{
	public int maxHealth = 100;
	float currentHealth;

	//每次激活血量回满
	void OnEnable ()
	{
		currentHealth = maxHealth;
	}

	public void Damage (float damage)
	{
		if (currentHealth <= 0) {
			return;
		}
		//本关卡第一次击中敌人
		if (!XM_Data.hasFirstBlood) {
			XM_Data.hasFirstBlood = true;
			SendMessage ("FirstBloodMessage");
		}
		SendMessage ("DoDamageMessage");
		currentHealth -= damage;
		if (currentHealth <= 0) {
			currentHealth = 0;
			SendMessage ("DoDieMessage");
		}
	}

	//爆头
	public void HeadShot (float damage)
	{
		if (currentHealth <= 0) {
			return;
		}
		XM_GameUI.Instance.OnHeadShot ();
		// Dealing the current health takes it exactly to zero, so a headshot always kills.
		Damage (currentHealth);
	}
}
