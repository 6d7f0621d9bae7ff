/*
 * Sets up advertising and leaderboard reporting on an object that survives scene loads. Awake
 * starts Unity Ads in test mode, loads an AdMob interstitial and creates a bottom banner, which
 * OnShowBanner and OnHideBanner then show or hide. ShouldShowVideoAd gates videos by the time
 * since date1. While enabled, the object listens to XM_GameUI.OnQuitLevel; on each level quit it
 * reports five XM_Data totals to leaderboards and clears the first-blood flag.
 */
using System;
using UnityEngine;
using UnityEngine.Monetization;
using GoogleMobileAds.Api;

/// <summary>
/// 广告和排行榜: Unity Ads的视频, AdMob的插屏和横幅, 关卡结束时上报排行榜.
/// 在主界面的"GG"物体上, 切换场景不销毁.
/// </summary>
public class GG : MonoBehaviour
{
	[Header ("---UnityAds---")]
	public string gameId = "1234567";
	public string videoPlacement = "video";
	public string rewardedVideoPlacement = "rewardedVideo";
	public string videoPausedPlacement = "videoPaused";
	public string videoGameOverPlacement = "videoGameOver";
	public string rewardedVideoDoubleRewardedPlacement = "rewardedVideoDoubleRewarded";
	public string rewardedVideoContinueGamePlacement = "rewardedVideoContinueGame";
	//两次视频广告之间至少间隔的秒数
	public float videoAdIntervalSeconds = 120;
	[HideInInspector]
	public DateTime date1;

	[Header ("---AdMob---")]
	public string interstitialId = "";
	public string bannerId = "";
	public InterstitialAd interstitial;
	BannerView bannerView;

	[Header ("---URL---")]
	public string GunKillerURL = "";
	public string GunStrikeURL = "";
	public string Skeleton3DURL = "";
	public string MrSkeletonURL = "";

	//本游戏的商店页面
	public string ThisURL {
		get { return "https://play.google.com/store/apps/details?id=" + Application.identifier; }
	}

	void Awake ()
	{
		DontDestroyOnLoad (gameObject);
		Monetization.Initialize (gameId, true);
		RequestInterstitial ();
		bannerView = new BannerView (bannerId, AdSize.Banner, AdPosition.Bottom);
	}

	void OnEnable ()
	{
		// It subscribes only while enabled, so the static event never calls a disabled GG.
		XM_GameUI.OnQuitLevel += OnQuitLevel;
	}

	void OnDisable ()
	{
		XM_GameUI.OnQuitLevel -= OnQuitLevel;
	}

	//新建并加载一个插屏广告
	public void RequestInterstitial ()
	{
		interstitial = new InterstitialAd (interstitialId);
		interstitial.LoadAd (new AdRequest ());
	}

	public void OnShowBanner ()
	{
		bannerView.Show ();
	}

	public void OnHideBanner ()
	{
		bannerView.Hide ();
	}

	//距离上次视频广告 (date1) 超过间隔才再放视频
	public bool ShouldShowVideoAd ()
	{
		// While date1 still holds its default (DateTime.MinValue), the gap is huge and the first
		// check passes. With 120 s set, a video 90 s ago gives false and one 150 s ago gives true.
		return (DateTime.Now - date1).TotalSeconds >= videoAdIntervalSeconds;
	}

	//关卡结束: 上报排行榜, 清除第一滴血
	void OnQuitLevel ()
	{
		Social.ReportScore (XM_Data.MoneyCount, GPGSIds.leaderboard_money_count, (bool success) => { });
		Social.ReportScore (XM_Data.KillCount, GPGSIds.leaderboard_kill_count, (bool success) => { });
		Social.ReportScore (XM_Data.HeadShotCount, GPGSIds.leaderboard_head_shot_count, (bool success) => { });
		Social.ReportScore (XM_Data.DieCount, GPGSIds.leaderboard_die_count, (bool success) => { });
		Social.ReportScore (XM_Data.PlayTimes, GPGSIds.leaderboard_play_times, (bool success) => { });
		// Cleared so that XM_DamageHandler sends FirstBloodMessage again on the next level's first
		// hit.
		XM_Data.hasFirstBlood = false;
	}
}
