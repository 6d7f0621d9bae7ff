/*
 * Holds game-wide state in static fields, so every script reads and writes the same values without
 * needing an instance, and the values outlive scene changes. This covers the chosen map and
 * weapon, level numbers, money and kill statistics, view and sound settings, per-weapon ownership
 * and ammo counts, and player and UI flags.
 */
using UnityEngine;

///<summary>
/// 此脚本作为所有脚本操作的一个预知,即缓存
/// </summary>
public class XM_Data : MonoBehaviour {
	/// <summary>
	/// 游戏所有地图.
	/// </summary>
	public enum MyMap{
		Null,			//null
		FactoryD,		//FactoryD地图
		Factory,		//Factory地图
		IceWall,		//IceWall地图
		DustCastle,		//DustCastle地图
		HunterWall,		//HunterWall地图
	}


	/// <summary>
	/// BodyArmor is pinned to 0 and the rest count up in order, so Deagle is 1 and Grenade is 11,
	/// letting one index step through armor, guns and grenade alike.
	/// </summary>
	public enum MyGun{
		BodyArmor = 0,//不是枪,是防弹衣，放在gun里，方便显示，切换枪需要的
		Deagle,
		AK47,
		M4A1,
		MAC10,
		P90,
		AUG,
		MP5,
		M3,
		SG552,
		AWP,
		Grenade,//手雷也同样放在gun里，方便显示等
	}

	/// <summary>
	/// Starts at Null, meaning no map has been chosen yet.
	/// </summary>
	public static MyMap CurrentSelectedMap = MyMap.Null;		//游戏当前地图
	/// <summary>
	/// The player starts owning one Deagle, which is why it is the default selection.
	/// </summary>
	public static MyGun  CurrentSelectedGun = MyGun.Deagle;	//游戏当前选择武器
	/// <summary>
	/// 为FactoryD地图做的关卡数量记录,其他地图需要做的话,请依次类推.
	/// </summary>
	public static int FactoryD_MaxLevelCount = 1;		//FactoryD地图的关卡数量
	public static int CurrentSelectLevelCount;			//当前选择地图中的关卡
	public static int MoneyCount = 1000;					//金钱数量
	public static int DieCount = 0;					//player死亡总计
	public static int KillCount = 0;				//player杀敌总计
	public static int HeadShotCount = 0;			//player爆头总计
	public static int PlayTimes = 0;				//一共玩游戏的次数
	public static float LookSensitivity = 0.5f;			//游戏视角敏感度
	public static float SmoothSensitivity = 0.5f;		//游戏视角过渡
	public static float SoundVolume = 0.8f;				//游戏声音大小

	public static int GetWeaponCount = 0; //得到武器种类个数
	public static int hasDeagleCount = 1;
	public static int hasAK47Count = 0;
	public static int hasM4A1Count = 0;
	public static int hasMAC10Count = 0;
	public static int hasP90Count = 0;
	public static int hasAUGCount = 0;
	public static int hasM95Count = 0;
	public static int hasMP5Count = 0;
	public static int hasM3Count = 0;
	public static int hasSG552Count = 0;
	public static int hasAWPCount = 0;
	/// <summary>
	/// Grenades are counted like guns and start at three.
	/// </summary>
	public static int hasGrenadeCount = 3;
	public static int hasBodyArmorCount = 0;


	/// <summary>
	/// Deagle ammo starts at 100 while every other gun starts with none.
	/// </summary>
	public static int hasDeagleBulletCount = 100;
	public static int hasAK47BulletCount = 0;
	public static int hasM4A1BulletCount = 0;
	public static int hasMAC10BulletCount = 0;
	public static int hasP90BulletCount = 0;
	public static int hasAUGBulletCount = 0;
	public static int hasM95BulletCount = 0;
	public static int hasMP5BulletCount = 0;
	public static int hasM3BulletCount = 0;
	public static int hasSG552BulletCount = 0;
	public static int hasAWPBulletCount = 0;


	public static bool currentGunIsM4A1 = false;
	public static bool hasSliencer_b = false;
	public static bool isPlayerDie = false;
	public static bool isPlayerReborn = false;
	public static bool allAIFindPlayer = false;
	///记录玩家在当前关卡中是否得到第一滴血
	public static bool hasFirstBlood = false;
	public static int ShowGuideUITime = 0;
	public static int hasClickRateBtn_1_0 = 0;
	public static int currentTimeCount;
	public static bool shouldShowRateUI = false;

	//切换场景时不显示logoUI
	public static bool hasShowLogoUI = false;
	//minigrenade的投掷方向
	public static Vector3 throwDir;
	public static int PassLevelTime = 0;
}
