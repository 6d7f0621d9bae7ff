/*
 * Drives the in-level HUD and panels of a shooter level. It spawns the level's enemies from the
 * selected level number, mirrors the player's ammo and health each frame, and turns button
 * handlers into player events. Enemy deaths, headshots and the damage handler's player-death event
 * feed counters that end the level either in a pass panel or, on death, in a continue offer. Both
 * endings bank kill and headshot money into XM_Data and PlayerPrefs, and after a pass or a final
 * death the static OnQuitLevel event is raised two seconds later. Pause, pass and game-over panels
 * appear through coroutines that first try a video or an interstitial via myGG. Rewarded videos
 * either double the level money or revive the player, chosen by myRewardedVideoPlace.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Monetization;

public class XM_GameUI : MonoBehaviour
{
    #region Variable

    //本元素的事件定义
    public delegate void QuitLevelHandle();
    /// <summary>
    /// Records which reward the next rewarded video grants. It is set just before ShowRewardedVideo
    /// and read back in HandleRewardedVideoShowResult, so a finished video doubles money only for
    /// PassLevelDoubleReward and revives only for ContinueGame.
    /// </summary>
    private enum rewardedVideoPlace
    {
        None,
        PassLevelDoubleReward,
        ContinueGame
    }
    /// <summary>
    /// Set in Awake only while still null, so if a second copy wakes up, Instance keeps pointing at
    /// the first.
    /// </summary>
    public static XM_GameUI Instance;//本身的对象
    [Header("---UnityAds---")]
    private string videoPlacement;
    private string rewardedVideoPlacement;
    private rewardedVideoPlace myRewardedVideoPlace;
    GG mGG;
    /// <summary>
    /// The first read looks up the object tagged "GG" and caches its GG component in mGG; later
    /// reads reuse the cached reference.
    /// </summary>
    GG myGG
    {
        get
        {
            if (mGG == null)
            {
                mGG = GameObject.FindGameObjectWithTag("GG").GetComponent<GG>();//初始化 物体
            }
            return mGG;
        }
    }

    [Header("---UI---")]
    public GameObject gameUI;
    public GameObject pauseUI;
    public GameObject passLevelUI;
    public GameObject gameOverUI;
    public GameObject continueUI;
    public Text timeCountText_ContinueUI;
    public GameObject settingUI;
    public GameObject guideUI;
    public GameObject tipsUI;
    public Text tipsText;
    public GameObject Crosshair;


    [Header("PauseUI")]//暂停界面
    public GameObject GunStrikeBtn;
    public GameObject GunKillerBtn;
    public GameObject Skeleton3DBtn;
    public GameObject MrSkeletonBtn;



    [Header("RateUI")]//评价界面
    public GameObject rateUI;
    public GameObject rateContent;
    public GameObject rateNowBtn;
    public GameObject laterBtn;
    public GameObject sumbitBtn;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public GameObject star4;
    public GameObject star5;
    public GameObject GunStrikeBtn2;
    public GameObject GunKillerBtn2;
    public GameObject Skeleton3DBtn2;
    public GameObject MrSkeletonBtn2;

    [Header("GameUI")]//游戏界面
    public int videoUIShowSeconds = 3;//展示视频的广告界面有3秒
    private int currentSeconds;
    public Text hasGrenadeCountText;//手榴弹个数
    public Text hasAmmoCountText;//武器个数
    public Text currentLevelCountText;//关卡显示
    private int currentLevelCount;//现在关卡索引
    public Text moneyCountText;//消灭一个僵尸钱数
    public GameObject jumbBtn;//跳跃
    public GameObject getKillMoney;
    public GameObject getHeadShotMoney;
    public GameObject lowHealthBG;
    public GameObject FireBtn;//开火
    public GameObject GrenadeFireBtn;
    public Slider healthCountSlider;//战士生命条
    public Text hasHealthCountText;//生命数
    public Slider enemyCountSlider;//僵尸数条
    public Text hasEnemyCountText;//僵尸个数
    //蹲和起身
    public Image crouchStandBtnImage;
    public Sprite standBtnSprite;
    public Sprite crouchBtnSprite;
    //图标
    public GameObject DeagleKill;
    public GameObject AK47Kill;
    public GameObject M4A1Kill;
    public GameObject MAC10Kill;
    public GameObject AUGKill;
    public GameObject M3Kill;
    public GameObject SG552Kill;
    public GameObject P90Kill;
    public GameObject MP5Kill;
    public GameObject AWPKill;
    public GameObject GrenadeKill;


    [Header("SettingUI")]
    public Slider lookSlider;
    public Text lookValueText;
    public vp_UITouchLook LookSensitivityControl;
    public Slider smoothSlider;
    public Text smoothValueText;
    public vp_FPInputMobile PlayerTouchSmooth;
    public Slider soundSlider;
    public Text soundVolumeText;

    //击杀数
    private int rewardPerKill = 100;
    //爆头奖励
    private int rewardPerHeadShot = 50;



    private string loadName;
    [HideInInspector]
    public bool isLowHealth;//是否为低血量
    private int hasEnemyCount;//剩余怪物数量
    private int killEnemyCount;//击杀数
    private int headShotEnemyCount;//爆头数
    /// <summary>
    /// Holds the most recent level total so a finished double-reward video can add the same amount
    /// a second time.
    /// </summary>
    private int currentGetMoneyCount;//爆头是钱数
    private bool isGameOver;//是否结束
    private bool isCrouch;//判断是否蹲下
    /// <summary>
    /// Set when the continue video button is tapped or the revive video finishes. The no-content
    /// path, the skipped path and the failed path for the continue place each clear it before
    /// calling PlayerDie.
    /// </summary>
    private bool continueGame;//继续游戏
    /// <summary>
    /// Becomes true after a revive, so the next death goes straight to PlayerDie without a second
    /// continue offer; nothing in this component sets it back to false.
    /// </summary>
    private bool hasShowContinueVideo;

    [Header("PassLevelUI")]
    public Text killEnemyCountText_PassLevel;
    public Text killRewardCountText_PassLevel;
    public Text headShotEnemyCountText_PassLevel;
    public Text headShotRewardCountText_PassLevel;
    public Text rewardCountText_PassLevel;
    public GameObject buttons_PassLevelUI;
    public GameObject doubleRewardUI_PassLevel;
    public Text timeCountText_PassLevel;

    [Header("GameOverUI")]
    public Text killEnemyCountText_GameOver;
    public Text killRewardCountText_GameOver;
    public Text headShotEnemyCountText_GameOver;
    public Text headShotRewardCountText_GameOverl;
    public Text rewardCountText_GameOver;

    [Header("---Sound---")]
    public AudioClip lowTimeSound;
    public AudioClip lowHealthSound;
    public AudioClip timeIsRunOutSound;
    public AudioClip buttonSound;
    public AudioClip getCoinSound;
    public AudioClip getMoneySound;
    public AudioClip readyGoSound;
    public AudioClip jumpSound;
    public AudioClip crouchSound;
    public AudioClip enemyHasRespawnSound;
    public AudioClip moveOutSound;

    [Header("---Weapon---")]
    [SerializeField] private int lastWeaponIndex;
    [SerializeField] private bool currentWeaponIsGrenade;

    [Header("---Player---")]
    public XM_PlayerInventory myXM_PlayerInventory;
    public vp_FPPlayerEventHandler myFPPlayerEvent;
    public CharacterController playerCharacterController;
    public vp_UITouchController playerMoveControler;
    public vp_FPPlayerDamageHandler myDamageHandler;
    public BoxCollider MoveCollider;
    public BoxCollider ShootCollider;

    [Header("---Enemy---")]
    public GameObject enemyPrefab;

    public string shareText = "";
    public string shareSubject = "Join me on this game, it's awesome!";
    /// <summary>
    /// Order matters here: the rewarded and plain placements are copied from myGG before any
    /// coroutine reads them. Each slider is set before its change handler runs, so the handler
    /// rounds, stores and applies the saved value. shareText is rebuilt from shareSubject and
    /// Application.identifier, replacing any inspector value. The guide panel shows only while
    /// ShowGuideUITime is still 0.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
            Instance = this;//声明本身
        //ToShare
        shareText = shareSubject + " https://play.google.com/store/apps/details?id=" + Application.identifier;


        rewardedVideoPlacement = myGG.rewardedVideoPlacement;
        videoPlacement = myGG.videoPlacement;
        myGG.OnHideBanner();

        lookSlider.value = XM_Data.LookSensitivity;//look设置
        OnLookValueChanged();
        smoothSlider.value = XM_Data.SmoothSensitivity;//整体流畅度
        OnSmoothValueChanged();
        soundSlider.value = XM_Data.SoundVolume;//声音大小
        OnSoundVolumeChanged();

        moneyCountText.text = XM_Data.MoneyCount.ToString();//钱数
        hasGrenadeCountText.text = XM_Data.hasGrenadeCount.ToString();//手雷个数
        XM_Data.PlayTimes++;//游戏次数
        PlayerPrefs.SetInt("PlayTimes", XM_Data.PlayTimes);
        if (XM_Data.ShowGuideUITime == 0)
        {
            OnClickGuideBtn();
            XM_Data.ShowGuideUITime = 1;
            PlayerPrefs.SetInt("ShowGuideUITime", 1);
        }
    }


    //地图开始
    void Start()
    {
        // Runs after Awake, so LoadLevel spawns enemies for the level number XM_Data holds when
        // this scene starts.
        currentLevelCount = XM_Data.CurrentSelectLevelCount;
        currentLevelCountText.text = currentLevelCount.ToString();
        LoadLevel();
    }

    //活跃
    private void OnEnable()
    {
        // OnPlayerDie is a static event, so the handler is added on enable and removed on disable
        // to keep a disabled or destroyed UI from being called.
        vp_FPPlayerDamageHandler.OnPlayerDie += OnPlayerDie;
    }
    private void OnDisable()
    {
        vp_FPPlayerDamageHandler.OnPlayerDie -= OnPlayerDie;
    }

    /// <summary>
    /// Refreshes the HUD every frame from player events. A CurrentWeaponIndex of 0 or less shows
    /// 0/0; otherwise it shows loaded ammo over clip count, such as 12/3.
    /// </summary>
    void Update()
    {

        if (hasAmmoCountText != null)
        {
            if (myFPPlayerEvent.CurrentWeaponIndex.Get() > 0)
            {
                hasAmmoCountText.text = myFPPlayerEvent.CurrentWeaponAmmoCount.Get() +
                    "/" + myFPPlayerEvent.CurrentWeaponClipCount.Get().ToString();//武器个数
            }
            else
                hasAmmoCountText.text = "0/0";
        }
        if (hasHealthCountText != null)
        {
            // The slider clamps health to its own range and the text reads the slider back, so the
            // number shown is the clamped value.
            healthCountSlider.value = myFPPlayerEvent.Health.Get();//战士生命
            hasHealthCountText.text = healthCountSlider.value.ToString();//生命
        }
    }
    /// <summary>
    /// Swaps the two choice buttons for the star row; the rating panel itself stays open.
    /// </summary>
    public void OnClickRateUIRateNowBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Utility.Activate(rateNowBtn, false);//取消激活
        XM_Utility.Activate(laterBtn, false); XM_Utility.Activate(rateContent, true);//激活

    }
    /// <summary>
    /// Closes the rating panel without marking it answered, so it can return on a later qualifying
    /// pass, then runs the usual pass-panel sequence.
    /// </summary>
    public void OnClickRateUILaterBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Utility.Activate(rateUI, false);//取消激活
        StartCoroutine(ShowPassLevelUI());//启动广告
    }
    //评分1-5星值
    public void OnClickRateUI1StarBtn()
    {
        // Each star button lights stars 1 to N, darkens the rest, then reveals submit; whether
        // star5 is lit is the only rating the submit handler reads.
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Utility.Activate(star1, true);//点亮第一颗星
        //暗掉其他星
        XM_Utility.Activate(star2, false);
        XM_Utility.Activate(star3, false);
        XM_Utility.Activate(star4, false);
        XM_Utility.Activate(star5, false);
        XM_Utility.Activate(sumbitBtn, true);
    }

    public void OnClickRateUI2StarBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Utility.Activate(star1, true);//点亮第一颗星星
        XM_Utility.Activate(star2, true);
        XM_Utility.Activate(star3, false);
        XM_Utility.Activate(star4, false);
        XM_Utility.Activate(star5, false);
        XM_Utility.Activate(sumbitBtn, true);
    }

    public void OnClickRateUI3StarBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Utility.Activate(star1, true);//点亮第一颗星
        XM_Utility.Activate(star2, true);//点亮第二颗星
        XM_Utility.Activate(star3, true);
        XM_Utility.Activate(star4, false);
        XM_Utility.Activate(star5, false);
        XM_Utility.Activate(sumbitBtn, true);
    }

    public void OnClickRateUI4StarBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Utility.Activate(star1, true);//点亮第一颗星
        XM_Utility.Activate(star2, true);//点亮第二颗星
        XM_Utility.Activate(star3, true);//点亮第三颗星
        XM_Utility.Activate(star4, true);
        XM_Utility.Activate(star5, false);
        XM_Utility.Activate(sumbitBtn, true);
    }

    public void OnClickRateUI5StarBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Utility.Activate(star1, true);//点亮第一颗星
        XM_Utility.Activate(star2, true);//点亮第二颗星
        XM_Utility.Activate(star3, true);//点亮第三颗星
        XM_Utility.Activate(star4, true);//点亮第四颗星
        XM_Utility.Activate(star5, true);
        XM_Utility.Activate(sumbitBtn, true);
    }
    //提交留评论去游戏商店
    public void OnClickRateUISumbitBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        // Only a five-star rating opens myGG.ThisURL. Any rating sets hasClickRateBtn_1_0 to 1,
        // which keeps OnEnemyDie from showing the rating panel again.
        if (XM_Utility.IsActive(star5))//去报告
        {
            Application.OpenURL(myGG.ThisURL);
        }
        XM_Data.hasClickRateBtn_1_0 = 1;//已经评论
        PlayerPrefs.SetInt("hasClickRateBtn_1_0", XM_Data.hasClickRateBtn_1_0);
        XM_Utility.Activate(rateUI, false);//取消评论
        StartCoroutine(ShowPassLevelUI());//打开广告
    }
    //超级枪王
    public void OnClickRateUIGunKillerBtn()
    {
        // The four rating-panel link buttons and the pause-panel one differ only in which myGG
        // address field they pass to Application.OpenURL.
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        Application.OpenURL(myGG.GunKillerURL);//下载界面
    }

    //子弹大师
    public void OnClickRateUIGunStrikeBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        Application.OpenURL(myGG.GunStrikeURL);
    }
    //僵尸3D
    public void OnClickRateUISkeleton3DBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        Application.OpenURL(myGG.Skeleton3DURL);
    }
    //M先生
    public void OnClickRateUIMrSkeletonBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        Application.OpenURL(myGG.MrSkeletonURL);//下载
    }
    //下一枪
    public void OnClickHomeUINextWeaponBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        // While a grenade is held, this button returns to the weapon index saved by the grenade
        // button instead of cycling, and clears the grenade flag.
        if (!currentWeaponIsGrenade)//投掷物品
        {
            myFPPlayerEvent.SetNextWeapon.Try();//下一个武器
        }
        else
        {
            myFPPlayerEvent.SetWeapon.TryStart(lastWeaponIndex);//激活武器
            currentWeaponIsGrenade = false;//不是投掷物
        }
    }
    //炸弹
    public void OnClickHomeUIGrenadeBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        // Does nothing with no grenades left. The current index is saved before the switch so the
        // next-weapon button can restore it.
        if (XM_Data.hasGrenadeCount > 0)
        {
            lastWeaponIndex = myFPPlayerEvent.CurrentWeaponIndex.Get();//武器
            myXM_PlayerInventory.AddGrenade();
            myFPPlayerEvent.SetWeaponByName.Try("11Grenade");
            currentWeaponIsGrenade = true;//炸弹
        }
    }
    //跳跃
    public void OnClickHomeUIJumpBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        myFPPlayerEvent.Jump.TryStart(true);//跳跃
    }
    //蹲
    public void OnClickHomeUICrouchBtn()
    {
        XM_SoundManager.Instance.Play2DSound(crouchSound, XM_SoundManager.SoundVolume);//播放蹲下音效
        // The button's sprite name holds the crouch state: CrouchTex means standing, StandTex
        // means crouched. The assigned sprites must carry exactly these names, or neither branch
        // runs and the button stops toggling. Jump is hidden while crouched.
        if (crouchStandBtnImage.sprite.name == "CrouchTex")//蹲下
        {
            crouchStandBtnImage.sprite = standBtnSprite;//蹲下图片
            crouchStandBtnImage.SetNativeSize();
            myFPPlayerEvent.XMCrouch.TryStart(true);
            XM_Utility.Activate(jumbBtn, false);//跳跃按钮
        }
        else if (crouchStandBtnImage.sprite.name == "StandTex")//起身
        {
            crouchStandBtnImage.sprite = crouchBtnSprite;//起身图片
            crouchStandBtnImage.SetNativeSize();
            myFPPlayerEvent.XMCrouch.TryStop(true);//起身
            XM_Utility.Activate(jumbBtn, true);
        }
    }
    public void OnClickHomeUIM4A1SilencerBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        // The silencer flag flips only while XM_Data reports the M4A1 in hand; otherwise the tap
        // just plays the sound.
        if (XM_Data.currentGunIsM4A1)//拿着M4A1时装卸消音器
        {
            XM_Data.hasSliencer_b = !XM_Data.hasSliencer_b;
        }
    }
    //开枪
    public void OnClickHomeUIFireBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        myFPPlayerEvent.Fire.Try();//开枪
    }

    //指导
    public void OnClickHomeUIGuideBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        StartCoroutine(ShowGuideUI());//协助栏
    }

    //设定
    public void OnClickHomeUISettingBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Utility.Activate(Crosshair, false);//取消激活
        XM_Utility.Activate(settingUI, true);
        // Opening settings pauses through vp_TimeUtility; the close handler below reverses each of
        // these steps.
        vp_TimeUtility.Paused = true;
        myGG.OnShowBanner();
    }
    //退出设定
    public void OnClickSettingUICloseBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Utility.Activate(Crosshair, true);
        XM_Utility.Activate(settingUI, false);
        vp_TimeUtility.Paused = false;
        myGG.OnHideBanner();
    }

    public void OnLookValueChanged()
    {
        // Round keeps two decimals by truncation, so 1.567 shows and is stored as 1.56. That
        // truncated value is saved to PlayerPrefs and then pushed to the look control.
        lookValueText.text = Round(lookSlider.value).ToString();//look修改
        XM_Data.LookSensitivity = Round(lookSlider.value);//look改变
        PlayerPrefs.SetFloat("LookSensitivity", XM_Data.LookSensitivity);//保存
        LookSensitivityControl.OnUpdateSensitivity();//刷新观察器
    }
    //触摸系统
    public void OnSmoothValueChanged()
    {
        smoothValueText.text = Round(smoothSlider.value).ToString();// 整体流畅度
        XM_Data.SmoothSensitivity = Round(smoothSlider.value);//刷新流畅度
        PlayerPrefs.SetFloat("SmoothSensitivity", XM_Data.SmoothSensitivity);//保存驱采度
        // The rounded value becomes the mouse-look smoothing weight of the touch input.
        PlayerTouchSmooth.MouseLookSmoothWeight = XM_Data.SmoothSensitivity;//流畅度
    }
    //声音开关
    public void OnSoundVolumeChanged()
    {
        soundVolumeText.text = Round(soundSlider.value).ToString();//声音修改
        XM_Data.SoundVolume = Round(soundSlider.value);//时间音量
        PlayerPrefs.SetFloat("SoundVolume", XM_Data.SoundVolume);//保存
        // Later Play2DSound calls pass XM_SoundManager.SoundVolume, so the new volume applies to
        // sounds played from here on.
        XM_SoundManager.SoundVolume = XM_Data.SoundVolume;
    }
    //暂停界面
    public void OnClickHomeUIPauseBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Utility.Activate(Crosshair, false);
        // Ammo is refreshed on the inventory before the pause sequence starts.
        myXM_PlayerInventory.OnUpdateAmmo();//启用库存
        StartCoroutine(ShowPauseUI());//启动暂停界面
    }
    //GunStrikeBtn 子弹大师
    public void OnClickPauseUIGunStrikeBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        Application.OpenURL(myGG.GunStrikeURL);
    }
    //关闭暂停界面
    public void OnClickPauseUICloseBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Utility.Activate(Crosshair, true);
        vp_TimeUtility.Paused = false;//关闭暂停
        XM_Utility.Activate(pauseUI, false);
        myGG.OnHideBanner();
    }
    ///结束关卡按钮
    public void OnClickPauseUIExitBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        // Paused is cleared before leaving because the pause panel sets it. The quit event is
        // raised only while enemies remain: TriggerOnQuitLevel zeroes hasEnemyCount, so a level
        // that already raised it skips a second raise.
        vp_TimeUtility.Paused = false;
        if (hasEnemyCount > 0)
        {
            TriggerOnQuitLevel();//退出关卡
        }
        // LoadScene switches scenes at the end of the frame, so both Destroy calls below still run
        // in this call.
        SceneManager.LoadScene("Home");
        Destroy(this.gameObject);
        Destroy(myFPPlayerEvent.gameObject);
    }
    //通关界面
    public void OnClickPassLevelUINextLevelBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        // Controls come back before the next level loads. For FactoryD, OnEnemyDie already raised
        // FactoryD_MaxLevelCount when the cleared level equalled it. Clearing level 4 with a max
        // of 4 leaves a max of 5, so this takes the else branch and selects level 5. For other
        // maps this handler loads no scene.
        CanMoveAndShoot();
        if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD)
        {
            if (XM_Data.CurrentSelectLevelCount == XM_Data.FactoryD_MaxLevelCount)
            {
                XM_Data.FactoryD_MaxLevelCount += 1;
                PlayerPrefs.SetInt("FactoryD_MaxLevelCount", XM_Data.FactoryD_MaxLevelCount);
                currentLevelCount = XM_Data.CurrentSelectLevelCount = XM_Data.FactoryD_MaxLevelCount;
                LoadScene();
            }
            else
            {
                XM_Data.CurrentSelectLevelCount += 1;//选择地图
                currentLevelCount = XM_Data.CurrentSelectLevelCount;
                LoadScene();
            }
        }
        myGG.OnHideBanner();
    }
    //退出
    public void OnClickPassLevelUIExitBtn()
    {
        OnClickPauseUIExitBtn();
    }
    //分享
    public void OnClickPassLevelShareBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        // NativeShare receives shareSubject and the shareText built in Awake.
        new NativeShare().SetSubject(shareSubject).SetText(shareText).Share();
    }
    //游戏结束界面
    public void OnClickGameOverUIReplayBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        // Uses the same quit-event guard as the exit button, then reloads the scene LoadScene
        // picks for the current level number, which a loss leaves unchanged.
        if (hasEnemyCount > 0)
        {
            TriggerOnQuitLevel();//退出关卡
        }
        LoadScene();
        myGG.OnHideBanner();
    }
    //退出
    public void OnClickGameOverUIExitBtn()
    {
        OnClickPauseUIExitBtn();
    }
    //指导
    public void OnClickGuideBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        StartCoroutine(ShowGuideUI());
    }
    //角色死亡
    public void OnPlayerDie()
    {
        // Controls freeze first; ShowContinueGameUI then either offers a revive or calls
        // PlayerDie.
        XM_Data.isPlayerDie = true;//角色死亡
        CanNotMoveAndShoot();//无法移动
        // Started by name because StopCoroutine with a name stops only coroutines started by that
        // name, and the continue video button relies on that.
        StartCoroutine("ShowContinueGameUI");//重启
    }
    //僵尸死亡
    public void OnEnemyDie()
    {
        // Each kill pays rewardPerKill at once through ShowKillEnemyMoneyUI, shows the gun icon
        // and lowers both counters; the slider is never lowered below 0.
        XM_SoundManager.Instance.Play2DSound(getCoinSound, XM_SoundManager.SoundVolume);//播放音效
        StartCoroutine(ShowKillEnemyMoneyUI());//增加金钱
        StartCoroutine(ShowKillImage());//展示武器
        if (enemyCountSlider.value > 0)
        {
            enemyCountSlider.value -= 1;//死亡数
        }
        killEnemyCount += 1;//消灭敌人+1
        hasEnemyCount -= 1;//为消灭的敌人-1
        hasEnemyCountText.text = hasEnemyCount.ToString();






        // The lifetime KillCount is saved, then every threshold it has reached is reported at 100
        // percent on each kill. With KillCount 25, the 1, 5, 10 and 20 entries are sent again.
        XM_Data.KillCount++;
        PlayerPrefs.SetInt("KillCount", XM_Data.KillCount);
        if (XM_Data.KillCount >= 1)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_KILLER", 100, (bool success) => { });
        }
        if (XM_Data.KillCount >= 5)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_GREAT_KILLER", 100, (bool success) => { });
        }
        if (XM_Data.KillCount >= 10)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_TOP_KILLER", 100, (bool success) => { });
        }
        if (XM_Data.KillCount >= 20)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SKELETON_KILLER", 100, (bool success) => { });
        }
        if (XM_Data.KillCount >= 30)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SUPER_SKELETON_KILLER", 100, (bool success) => { });
        }
        if (XM_Data.KillCount >= 40)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SPECIAL_KILLER", 100, (bool success) => { });
        }
        if (XM_Data.KillCount >= 50)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_GREAT_SPECIAL_KILLER", 100, (bool success) => { });
        }
        if (XM_Data.KillCount >= 60)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SUPER_SPECIAL_KILLER", 100, (bool success) => { });
        }
        if (XM_Data.KillCount >= 70)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_GREAT_ZOMBIES_KILLER", 100, (bool success) => { });
        }
        if (XM_Data.KillCount >= 80)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SUPER_ZOMBIES_KILLER", 100, (bool success) => { });
        }
        if (XM_Data.KillCount >= 90)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_KILLERS_KILLER", 100, (bool success) => { });
        }
        if (XM_Data.KillCount >= 100)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_GREAT_KILLERS_KILLER", 100, (bool success) => { });
        }






        // The level is cleared once the remaining count reaches 0 or less. It is clamped to 0, so
        // the exit and replay guards skip the quit event, which the timer below raises instead.
        if (hasEnemyCount <= 0)//设定关卡过关 num of enemys
        {
            hasEnemyCount = 0;
            if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD)
            {
                // Clearing the highest unlocked FactoryD level unlocks the next one and saves it.
                if (XM_Data.CurrentSelectLevelCount == XM_Data.FactoryD_MaxLevelCount)
                {
                    XM_Data.FactoryD_MaxLevelCount += 1;
                    PlayerPrefs.SetInt("FactoryD_MaxLevelCount", XM_Data.FactoryD_MaxLevelCount);
                }
            }
            CanNotMoveAndShoot();
            XM_Data.PassLevelTime++;
            PlayerPrefs.SetInt("PassLevelTime", XM_Data.PassLevelTime);
            // With no rating given yet, the rating panel replaces the pass panel on the first pass
            // and on every third pass. PassLevelTime 1, 3, 6 and 9 show it, while 2, 4 and 5 do
            // not. The rating panel's later and submit buttons then lead on to ShowPassLevelUI.
            if (XM_Data.hasClickRateBtn_1_0 == 0)
            {
                if (XM_Data.PassLevelTime == 1 || XM_Data.PassLevelTime % 3 == 0)
                {
                    XM_Utility.Activate(rateUI, true);
                    // Random.Range with ints excludes the upper bound, giving 0 to 9. Values 0 to
                    // 4 (half the time) show GunStrikeBtn2, 5 to 6 and 7 to 8 a fifth each, and 9
                    // a tenth.
                    int value = Random.Range(0, 10);
                    if (value <= 4)
                    {
                        XM_Utility.Activate(GunStrikeBtn2, true);
                        XM_Utility.Activate(MrSkeletonBtn2, false);
                        XM_Utility.Activate(GunKillerBtn2, false);
                        XM_Utility.Activate(Skeleton3DBtn2, false);
                    }
                    if (value > 4 && value <= 6)
                    {
                        XM_Utility.Activate(Skeleton3DBtn2, false);
                        XM_Utility.Activate(MrSkeletonBtn2, false);
                        XM_Utility.Activate(GunKillerBtn2, true);
                        XM_Utility.Activate(GunStrikeBtn2, false);
                    }
                    if (value > 6 && value <= 8)
                    {
                        XM_Utility.Activate(Skeleton3DBtn2, false);
                        XM_Utility.Activate(MrSkeletonBtn2, true);
                        XM_Utility.Activate(GunKillerBtn2, false);
                        XM_Utility.Activate(GunStrikeBtn2, false);
                    }
                    if (value > 8)
                    {
                        XM_Utility.Activate(Skeleton3DBtn2, true);
                        XM_Utility.Activate(MrSkeletonBtn2, false);
                        XM_Utility.Activate(GunKillerBtn2, false);
                        XM_Utility.Activate(GunStrikeBtn2, false);
                    }
                }
                else
                {
                    StartCoroutine(ShowPassLevelUI());//启动界面
                }
            }
            else
            {
                StartCoroutine(ShowPassLevelUI());//启动界面
            }
            // Two seconds after the level ends, OnQuitLevel is raised once; the handle is
            // cancelled inside its own callback.
            vp_Timer.Handle Timer = new vp_Timer.Handle();
            vp_Timer.In(2, delegate ()
            {
                Timer.Cancel();
                TriggerOnQuitLevel();//退出关卡
            }, Timer);
            myXM_PlayerInventory.OnUpdateAmmo();//库存更新
            //爆头数
            headShotEnemyCountText_PassLevel.text = headShotEnemyCount.ToString();
            headShotRewardCountText_PassLevel.text = string.Format("{0} X {1}", headShotEnemyCount, rewardPerHeadShot);
            //击杀数
            killEnemyCountText_PassLevel.text = killEnemyCount.ToString();
            killRewardCountText_PassLevel.text = string.Format("{0} X {1}", killEnemyCount, rewardPerKill);

            // For example, 3 kills and 1 headshot give 3 x 100 + 1 x 50 = 350. This total is added
            // to the saved money and kept in currentGetMoneyCount for a later double reward.
            currentGetMoneyCount = killEnemyCount * rewardPerKill + headShotEnemyCount * rewardPerHeadShot;
            rewardCountText_PassLevel.text = currentGetMoneyCount.ToString();
            XM_Data.MoneyCount += currentGetMoneyCount;//加上获得的钱数
            PlayerPrefs.SetInt("MoneyCount", XM_Data.MoneyCount);
            moneyCountText.text = XM_Data.MoneyCount.ToString();
        }
    }
    //爆头奖励
    public void OnHeadShot()
    {
        XM_SoundManager.Instance.Play2DSound(getMoneySound, XM_SoundManager.SoundVolume);//播放音效
        StartCoroutine(ShowHeadShotEnemyMoneyUI());//爆头奖励
        // Headshots are counted apart from kills and pay rewardPerHeadShot at once; HeadShotCount
        // then gets the same cumulative threshold reporting as kills.
        headShotEnemyCount += 1;//更新爆头数
        XM_Data.HeadShotCount++;
        PlayerPrefs.SetInt("HeadShotCount", XM_Data.HeadShotCount);
        if (XM_Data.HeadShotCount >= 1)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_THE_BONG", 100, (bool success) => { });
        }
        if (XM_Data.HeadShotCount >= 5)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_GREAT_THE_BONG", 100, (bool success) => { });
        }
        if (XM_Data.HeadShotCount >= 10)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SUPER_THE_BONG", 100, (bool success) => { });
        }
        if (XM_Data.HeadShotCount >= 20)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_MOVABLE_THE_BONG", 100, (bool success) => { });
        }
        if (XM_Data.HeadShotCount >= 30)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_GREAT_MOVABLE_THE_BONG", 100, (bool success) => { });
        }
        if (XM_Data.HeadShotCount >= 40)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SUPER_MOVABLE_THE_BONG", 100, (bool success) => { });
        }
        if (XM_Data.HeadShotCount >= 50)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_FLYING_THE_BONG", 100, (bool success) => { });
        }
        if (XM_Data.HeadShotCount >= 60)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_GREAT_FLYING_THE_BONG", 100, (bool success) => { });
        }
        if (XM_Data.HeadShotCount >= 70)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SUPER_FLYING_THE_BONG", 100, (bool success) => { });
        }
        if (XM_Data.HeadShotCount >= 80)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_VICTORY_THE_BONG", 100, (bool success) => { });
        }
        if (XM_Data.HeadShotCount >= 90)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_GREAT_VICTORY_THE_BONG", 100, (bool success) => { });
        }
        if (XM_Data.HeadShotCount >= 100)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SUPER_VICTORY_THE_BONG", 100, (bool success) => { });
        }



    }
    //手雷数目
    public void UpdateGrenadeCount()
    {
        // Shows the grenade count XM_Data holds; callers decide when it has changed.
        hasGrenadeCountText.text = XM_Data.hasGrenadeCount.ToString();
    }
    //展示手雷按钮
    public void OnShowGrenadeFireBtn()
    {
        // After either of these two calls, exactly one of the two fire buttons is visible.
        XM_Utility.Activate(FireBtn, false);
        XM_Utility.Activate(GrenadeFireBtn, true);
    }
    //展示开火按钮
    public void OnShowFireBtn()
    {
        XM_Utility.Activate(GrenadeFireBtn, false);
        XM_Utility.Activate(FireBtn, true);
    }
    //观察到新的继续关卡界面
    public void OnClickContinueVideoBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        // The countdown is stopped, so only the ad result handlers end the run or revive the player.
        StopCoroutine("ShowContinueGameUI");
        continueGame = true;
        XM_Utility.Activate(continueUI, false);//取消激活
        // The place is set before ShowRewardedVideo so its callback knows to revive; if no show
        // content is found, ShowRewardedVideo calls PlayerDie at once.
        myRewardedVideoPlace = rewardedVideoPlace.ContinueGame;
        ShowRewardedVideo();//展示视频
    }
    //展示双倍奖励
    public void OnClickDoubleRewardedVideoBtn()
    {
        XM_SoundManager.Instance.Play2DSound(buttonSound, XM_SoundManager.SoundVolume);//播放音效
        // The offer is hidden and the pass buttons restored before the video starts, so the offer
        // cannot be tapped twice; the countdown coroutine later reapplies the same states.
        XM_Utility.Activate(doubleRewardUI_PassLevel, false);//界面
        XM_Utility.Activate(buttons_PassLevelUI, true);//按钮 通关界面
        myRewardedVideoPlace = rewardedVideoPlace.PassLevelDoubleReward;
        ShowRewardedVideo();

    }
    //关卡选择
    private void LoadLevel()
    {

        //关卡
        int myIndex = 1;
        // Levels map to tiers of five: 1 to 5 and anything lower give tier 1, and 31 and up give
        // tier 7. Each of the three listed maps gets 2 plus the tier in enemies, so level 12 is
        // tier 3 with 5 enemies. A map outside those three keeps hasEnemyCount as it was.
        if (currentLevelCount <= 5)
            myIndex = 1;
        else if (currentLevelCount >= 6 && currentLevelCount <= 10)
            myIndex = 2;
        else if (currentLevelCount >= 11 && currentLevelCount <= 15)
            myIndex = 3;
        else if (currentLevelCount >= 16 && currentLevelCount <= 20)
            myIndex = 4;
        else if (currentLevelCount >= 21 && currentLevelCount <= 25)
            myIndex = 5;
        else if (currentLevelCount >= 26 && currentLevelCount <= 30)
            myIndex = 6;
        else
            myIndex = 7;
        //选择关卡地图
        switch (myIndex)
        {
            case 1:
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD)
                {
                    hasEnemyCount = 3;//敌人数量
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.IceWall)
                {
                    hasEnemyCount = 3;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.DustCastle)
                {
                    hasEnemyCount = 3;
                }
                CreateEnemy(hasEnemyCount);
                break;
            case 2:
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD)
                {
                    hasEnemyCount = 4;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.IceWall)
                {
                    hasEnemyCount = 4;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.DustCastle)
                {
                    hasEnemyCount = 4;
                }
                CreateEnemy(hasEnemyCount);
                break;
            case 3:
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD)
                {
                    hasEnemyCount = 5;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.IceWall)
                {
                    hasEnemyCount = 5;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.DustCastle)
                {
                    hasEnemyCount = 5;
                }
                CreateEnemy(hasEnemyCount);
                break;
            case 4:
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD)
                {
                    hasEnemyCount = 6;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.IceWall)
                {
                    hasEnemyCount = 6;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.DustCastle)
                {
                    hasEnemyCount = 6;
                }
                CreateEnemy(hasEnemyCount);
                break;
            case 5:
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD)
                {
                    hasEnemyCount = 7;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.IceWall)
                {
                    hasEnemyCount = 7;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.DustCastle)
                {
                    hasEnemyCount = 7;
                }
                CreateEnemy(hasEnemyCount);
                break;
            case 6:
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD)
                {
                    hasEnemyCount = 8;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.IceWall)
                {
                    hasEnemyCount = 8;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.DustCastle)
                {
                    hasEnemyCount = 8;
                }
                CreateEnemy(hasEnemyCount);
                break;
            case 7:
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD)
                {
                    hasEnemyCount = 9;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.IceWall)
                {
                    hasEnemyCount = 9;
                }
                if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.DustCastle)
                {
                    hasEnemyCount = 9;
                }
                CreateEnemy(hasEnemyCount);
                break;
        }
        //UI界面调整
        enemyCountSlider.value = enemyCountSlider.maxValue = hasEnemyCount;
        hasEnemyCountText.text = hasEnemyCount.ToString();
        vp_TimeUtility.Paused = false;


    }
    //创建僵尸
    private void CreateEnemy(int enemyCount)
    {
        //创建僵尸
        for (int i = 1; i <= enemyCount; i++)
        {
            // Spawns enemyCount copies of enemyPrefab; a count of 0 or less spawns none.
            XM_Utility.Instantiate(enemyPrefab);
        }
    }

    IEnumerator ShowGuideUI()
    {
        // Used by the guide buttons and by the first run from Awake; the panel hides itself after
        // three seconds of scaled time.
        XM_Utility.Activate(guideUI, true);
        yield return new WaitForSeconds(3f);//延迟
        XM_Utility.Activate(guideUI, false);
    }
    //不能发射子弹和移动
    private void CanNotMoveAndShoot()
    {
        // Disabling these two colliders is how controls are frozen at level end and on death;
        // CanMoveAndShoot turns them back on.
        MoveCollider.enabled = false;
        ShootCollider.enabled = false;
    }
    private void CanMoveAndShoot()
    {
        MoveCollider.enabled = true;
        ShootCollider.enabled = true;
    }


    IEnumerator ShowPauseUI()
    {
        // videoPlacement is switched to the paused placement, so hasVideo and ShowVideo use it. If
        // a video is ready it plays and myGG.date1 is stamped. Otherwise a loaded interstitial is
        // shown and a new one is requested. When an ad was shown, the panel appears after a 0.5
        // second wait.
        if (myGG.ShouldShowVideoAd())//Interstitial是否加载
        {
            videoPlacement = myGG.videoPausedPlacement;
            if (hasVideo())
            {
                ShowVideo();
                myGG.date1 = System.DateTime.Now;
                yield return new WaitForSeconds(0.5f);
                XM_Utility.Activate(pauseUI, true);//激活
            }
            else
            {
                if (myGG.interstitial.IsLoaded())
                {
                    myGG.interstitial.Show();//展示插屏
                    yield return new WaitForSeconds(0.5f);
                }
                XM_Utility.Activate(pauseUI, true);
                myGG.RequestInterstitial();
            }


        }
        else
        {
            if (myGG.interstitial.IsLoaded())
            {
                myGG.interstitial.Show();//展示插屏
                yield return new WaitForSeconds(0.5f);
            }
            XM_Utility.Activate(pauseUI, true);
            myGG.RequestInterstitial();
        }
        // Uses the same 50/20/20/10 split as the rating panel to pick one of the four pause-panel
        // link buttons.
        int myIndex = Random.Range(0, 10);
        if (myIndex <= 4)
        {
            XM_Utility.Activate(GunStrikeBtn, true);
            XM_Utility.Activate(MrSkeletonBtn, false);
            XM_Utility.Activate(GunKillerBtn, false);
            XM_Utility.Activate(Skeleton3DBtn, false);
        }
        if (myIndex > 4 && myIndex <= 6)
        {
            XM_Utility.Activate(Skeleton3DBtn, false);
            XM_Utility.Activate(MrSkeletonBtn, false);
            XM_Utility.Activate(GunKillerBtn, true);
            XM_Utility.Activate(GunStrikeBtn, false);
        }
        if (myIndex > 6 && myIndex <= 8)
        {
            XM_Utility.Activate(Skeleton3DBtn, false);
            XM_Utility.Activate(MrSkeletonBtn, true);
            XM_Utility.Activate(GunKillerBtn, false);
            XM_Utility.Activate(GunStrikeBtn, false);
        }
        if (myIndex > 8)
        {
            XM_Utility.Activate(Skeleton3DBtn, true);
            XM_Utility.Activate(MrSkeletonBtn, false);
            XM_Utility.Activate(GunKillerBtn, false);
            XM_Utility.Activate(GunStrikeBtn, false);
        }
        myGG.OnShowBanner();
        // Pause is set last, after the panel, the buttons and the banner call.
        vp_TimeUtility.Paused = true;
    }

    //过关界面
    IEnumerator ShowPassLevelUI()
    {
        // Waits one second after the level ends, then makes the same video or interstitial choice
        // as the pause panel with the game-over video placement. It then shows the pass panel and
        // starts the double-reward offer.
        XM_Utility.Activate(Crosshair, false);//关卡界面取消激活
        yield return new WaitForSeconds(1f);//延迟
                                            //Option 1. 视频
                                            //Option 2. 插入
        if (myGG.ShouldShowVideoAd())//Interstitial是否加载
        {
            videoPlacement = myGG.videoGameOverPlacement;
            if (hasVideo())
            {
                ShowVideo();
                myGG.date1 = System.DateTime.Now;
                yield return new WaitForSeconds(0.5f);
                XM_Utility.Activate(passLevelUI, true);//激活
            }
            else
            {
                if (myGG.interstitial.IsLoaded())
                {
                    myGG.interstitial.Show();//展示插屏
                    yield return new WaitForSeconds(0.5f);
                }
                XM_Utility.Activate(passLevelUI, true);//激活
                myGG.RequestInterstitial();
            }


        }
        else
        {
            if (myGG.interstitial.IsLoaded())
            {
                myGG.interstitial.Show();//展示插屏
                yield return new WaitForSeconds(0.5f);
            }
            XM_Utility.Activate(passLevelUI, true);//激活
            myGG.RequestInterstitial();
        }
        StartCoroutine(ShowPassLevelDoubleRewardUI());//开启双倍奖励视频
        myGG.OnShowBanner();//现实横幅广告

    }


    //双倍奖励过关界面
    IEnumerator ShowPassLevelDoubleRewardUI()
    {
        // The offer appears only if a rewarded video for the double-reward placement is ready;
        // otherwise the pass buttons stay as they are.
        rewardedVideoPlacement = myGG.rewardedVideoDoubleRewardedPlacement;
        if (hasRewardedVideo())
        {
            currentSeconds = videoUIShowSeconds;
            XM_Utility.Activate(buttons_PassLevelUI, false);
            XM_Utility.Activate(doubleRewardUI_PassLevel, true);//过关界面
            // i runs from 0 to videoUIShowSeconds inclusive, so a value of 3 gives four one-second
            // waits before the pass buttons return.
            for (int i = 0; i <= videoUIShowSeconds; i++)
            {
                timeCountText_PassLevel.text = currentSeconds.ToString();
                yield return new WaitForSeconds(1f);//延迟
                currentSeconds -= 1;//倒计时3-0
                timeCountText_PassLevel.text = currentSeconds.ToString();

            }
            XM_Utility.Activate(doubleRewardUI_PassLevel, false);//过关界面
            XM_Utility.Activate(buttons_PassLevelUI, true);
        }
    }
    IEnumerator ShowContinueGameUI()
    {
        XM_Utility.Activate(Crosshair, false);//取消聚焦
        // The continue offer needs a ready rewarded video and must not have been used yet; if
        // either condition fails, the player dies at once.
        rewardedVideoPlacement = myGG.rewardedVideoContinueGamePlacement;
        if (hasRewardedVideo() && !hasShowContinueVideo)
        {
            XM_Utility.Activate(gameUI, false);//界面取消激活
            yield return new WaitForSeconds(1f);//延迟
            currentSeconds = videoUIShowSeconds;//剩余时间为video时间
            XM_Utility.Activate(continueUI, true);//激活
            timeCountText_ContinueUI.text = videoUIShowSeconds.ToString();
            // This runs videoUIShowSeconds + 1 times, one second each. Tapping the video button
            // stops this countdown; if it runs out, the player dies.
            for (int i = 0; i <= videoUIShowSeconds; i++)
            {
                timeCountText_ContinueUI.text = currentSeconds.ToString();
                yield return new WaitForSeconds(1f);
                currentSeconds -= 1;
                timeCountText_ContinueUI.text = currentSeconds.ToString();
            }
            XM_Utility.Activate(continueUI, false);
            if (!continueGame)
            {
                PlayerDie();
            }

        }
        else
        {
            PlayerDie();
        }
    }

    //角色死亡
    private void PlayerDie()
    {
        // Ends the run: shows the game-over sequence and raises the quit event after two seconds.
        // It banks the same kill and headshot total as a pass, so 2 kills and 3 headshots add 350,
        // then counts a death.
        XM_Data.isPlayerDie = true;//角色死亡
        XM_Utility.Activate(lowHealthBG, false);//低血量取消
        StartCoroutine(ShowGameOverUI());//加载启动界面
        vp_Timer.Handle Timer = new vp_Timer.Handle();
        vp_Timer.In(2, delegate ()
        {
            Timer.Cancel();
            TriggerOnQuitLevel();//退出关卡
        }, Timer);
        myXM_PlayerInventory.OnUpdateAmmo();//库存更新
        //杀敌数
        killEnemyCountText_GameOver.text = killEnemyCount.ToString();
        killRewardCountText_GameOver.text = string.Format("{0} X {1}", killEnemyCount, rewardPerKill);
        //爆头数
        headShotEnemyCountText_GameOver.text = headShotEnemyCount.ToString();
        headShotRewardCountText_GameOverl.text = string.Format("{0} X {1}", headShotEnemyCount, rewardPerHeadShot);
        //获得的钱
        currentGetMoneyCount = killEnemyCount * rewardPerKill + headShotEnemyCount * rewardPerHeadShot;
        rewardCountText_GameOver.text = currentGetMoneyCount.ToString();
        XM_Data.MoneyCount += currentGetMoneyCount;
        PlayerPrefs.SetInt("MoneyCount", XM_Data.MoneyCount);
        moneyCountText.text = XM_Data.MoneyCount.ToString();
        XM_Data.DieCount++;
        PlayerPrefs.SetInt("DieCount", XM_Data.DieCount);
    }
    //游戏结束界面
    IEnumerator ShowGameOverUI()
    {
        // Makes the same video or interstitial choice as the pass panel, without the initial wait,
        // and ends with the game-over panel and the banner call.
        XM_Utility.Activate(Crosshair, false);//取消界面
                                              //Option 1. 视频
                                              //Option 2. 插入
        if (myGG.ShouldShowVideoAd())//Interstitial是否加载
        {
            videoPlacement = myGG.videoGameOverPlacement;
            if (hasVideo())
            {
                ShowVideo();
                myGG.date1 = System.DateTime.Now;
                yield return new WaitForSeconds(0.5f);
                XM_Utility.Activate(gameOverUI, true);//激活
            }
            else
            {
                if (myGG.interstitial.IsLoaded())
                {
                    myGG.interstitial.Show();//展示插屏
                    yield return new WaitForSeconds(0.5f);
                }
                XM_Utility.Activate(gameOverUI, true);
                myGG.RequestInterstitial();
            }


        }
        else
        {
            if (myGG.interstitial.IsLoaded())
            {
                myGG.interstitial.Show();//展示插屏
                yield return new WaitForSeconds(0.5f);
            }
            XM_Utility.Activate(gameOverUI, true);
            myGG.RequestInterstitial();
        }

        myGG.OnShowBanner();//横幅广告开启

    }

    //加载公钱
    IEnumerator ShowKillEnemyMoneyUI()
    {
        XM_Utility.Activate(getKillMoney, true);
        // The kill money is added when the popup appears; the popup then stays for one second.
        AddKillRewardMoney();
        yield return new WaitForSeconds(1f);
        XM_Utility.Activate(getKillMoney, false);
        StopCoroutine("ShowKillEnemyMoneyUI");
    }
    //加载爆头钱
    IEnumerator ShowHeadShotEnemyMoneyUI()
    {
        XM_Utility.Activate(getHeadShotMoney, true);
        AddHeadShotRewardMoney();
        yield return new WaitForSeconds(1f);
        XM_Utility.Activate(getHeadShotMoney, false);
        StopCoroutine("ShowHeadShotEnemyMoneyUI");
    }
    //增加杀死僵尸的钱
    private void AddKillRewardMoney()
    {
        // Every kill and headshot saves money to PlayerPrefs right away, so the amount is kept
        // even if the level is left early.
        XM_SoundManager.Instance.Play2DSound(getCoinSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Data.MoneyCount += rewardPerKill;//金钱
        PlayerPrefs.SetInt("MoneyCount", XM_Data.MoneyCount);
        moneyCountText.text = XM_Data.MoneyCount.ToString();
        
    }
    //增加爆头的钱
    private void AddHeadShotRewardMoney()
    {
        XM_SoundManager.Instance.Play2DSound(getCoinSound, XM_SoundManager.SoundVolume);//播放音效
        XM_Data.MoneyCount += rewardPerHeadShot;//金钱
        PlayerPrefs.SetInt("MoneyCount", XM_Data.MoneyCount);
        moneyCountText.text = XM_Data.MoneyCount.ToString();
      
        
    }

    /// <summary>
    /// A placement counts as ready only if Monetization reports it ready and its content is a
    /// ShowAdPlacementContent. The coroutines switch both placement fields before these checks.
    /// </summary>
    private bool hasRewardedVideo()//是否有准备的视频
    {
        //有视频 上下文 加载视频
        if (!Monetization.IsReady(rewardedVideoPlacement)) return false;
        ShowAdPlacementContent ad = Monetization.GetPlacementContent(rewardedVideoPlacement) as ShowAdPlacementContent;
        if (ad != null) { return true; }
        return false;
    }
    private bool hasVideo()        //是否有准备的视频
    {
        //有视频 上下文 加载视频
        if (!Monetization.IsReady(videoPlacement)) return false;
        ShowAdPlacementContent ad = Monetization.GetPlacementContent(videoPlacement) as ShowAdPlacementContent;
        if (ad != null) { return true; }
        return false;
    }
    private void ShowRewardedVideo()
    {
        ShowAdCallbacks finishCallback = new ShowAdCallbacks();
        finishCallback.finishCallback = HandleRewardedVideoShowResult;//负责处理视频是否完整观看
        ShowAdPlacementContent ad = Monetization.GetPlacementContent(rewardedVideoPlacement) as ShowAdPlacementContent;//获得内容
        if (ad != null)//如果有视频
        {
            ad.Show(finishCallback);//展示视频
        }
        else//如果没有视频
        {
            // Without show content, the not-ready tip appears, and a pending revive turns into a
            // death instead of waiting for a callback that never comes.
            StartCoroutine(ShowVideoNotReadyTips());
            if (myRewardedVideoPlace == rewardedVideoPlace.ContinueGame)
            {
                continueGame = false;
                PlayerDie();
            }
        }
    }
    private void ShowVideo()//展示视频
    {
        ShowAdCallbacks finishCallback = new ShowAdCallbacks();
        finishCallback.finishCallback = HandleVideoShowResult;
        ShowAdPlacementContent ad = Monetization.GetPlacementContent(videoPlacement) as ShowAdPlacementContent;
        if (ad != null)
        {
            ad.Show(finishCallback);
        }
        else
        {
            // If the video content is missing, a loaded interstitial is shown instead and another
            // one is requested.
            if (myGG.interstitial.IsLoaded())
            {
                myGG.interstitial.Show();//展示插页广告
            }
            myGG.RequestInterstitial();
        }
    }

    private void HandleRewardedVideoShowResult(ShowResult result)
    {
        // Finished grants the reward for the stored place. The double reward adds
        // currentGetMoneyCount once more, so a 350 total becomes 700.
        if (result == ShowResult.Finished)//视频正常播放
        {
            //双倍奖励
            if (myRewardedVideoPlace == rewardedVideoPlace.PassLevelDoubleReward)
            {
                rewardCountText_PassLevel.text = currentGetMoneyCount + " X 2";
                XM_Data.MoneyCount += currentGetMoneyCount;//金钱加倍
                PlayerPrefs.SetInt("MoneyCount", XM_Data.MoneyCount);
                moneyCountText.text = XM_Data.MoneyCount.ToString();
            }
            //继续游戏
            if (myRewardedVideoPlace == rewardedVideoPlace.ContinueGame)
            {
                // For a revive, the flags block a second offer and the controls and HUD come back.
                // Health returns to MaxHealth, the Dead state stops, input is re-enabled, and the
                // inventory and weapon are set up again.
                hasShowContinueVideo = true;
                continueGame = true;
                XM_Utility.Activate(continueUI, false);
                XM_Utility.Activate(gameUI, true);
                CanMoveAndShoot();
                myDamageHandler.CurrentHealth = myDamageHandler.MaxHealth;//重置血量
                myFPPlayerEvent.Dead.TryStop(true);
                XM_Data.isPlayerReborn = true;
                XM_Data.isPlayerDie = false;
                myFPPlayerEvent.InputAllowGameplay.Set(true);
                myXM_PlayerInventory.OnenableInventory();
                myFPPlayerEvent.SetNextWeapon.Try();
                XM_Utility.Activate(Crosshair, true);

            }

        }
        else if (result == ShowResult.Skipped)//视频没播出来就取消
        {
            //ToShowTips
            StartCoroutine(ShowVideoSkippledTips());
            // Skipped and Failed each show their own tip; for the continue place, both turn into
            // PlayerDie.
            if (myRewardedVideoPlace == rewardedVideoPlace.ContinueGame)
            {
                continueGame = false;
                PlayerDie();
            }
        }
        else if (result == ShowResult.Failed)//播出失败
        {

            StartCoroutine(ShowVideoFailedTips());
            if (myRewardedVideoPlace == rewardedVideoPlace.ContinueGame)
            {
                continueGame = false;
                PlayerDie();
            }
        }
    }

    /// <summary>
    /// Non-rewarded videos need no follow-up, because the calling coroutine shows its panel after
    /// the 0.5 second wait whatever the result.
    /// </summary>
    private void HandleVideoShowResult(ShowResult result)
    {
    }
    //加载场景
    private void LoadScene()
    {
        // The crosshair is switched back on before the scene reloads, since the end panels hide
        // it.
        XM_Utility.Activate(Crosshair, true);
        // Other maps and FactoryD levels above 30 load the scene they are in again.
        loadName = SceneManager.GetActiveScene().name;
        //加载地图
        if (XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD)
        {
            // FactoryD levels 1 to 30 each have their part's scene.
            if (currentLevelCount >= 1 && currentLevelCount <= 5)
            {
                loadName = "Factory_D_Part1";
            }
            if (currentLevelCount >= 6 && currentLevelCount <= 10)
            {
                loadName = "Factory_D_Part2";
            }
            if (currentLevelCount >= 11 && currentLevelCount <= 15)
            {
                loadName = "Factory_D_Part3";
            }
            if (currentLevelCount >= 16 && currentLevelCount <= 20)
            {
                loadName = "Factory_D_Part4";
            }
            if (currentLevelCount >= 21 && currentLevelCount <= 25)
            {
                loadName = "Factory_D_Part5";
            }
            if (currentLevelCount >= 26 && currentLevelCount <= 30)
            {
                loadName = "Factory_D_Part6";
            }
        }
        SceneManager.LoadScene(loadName);
    }




    //武器图片
    IEnumerator ShowKillImage()
    {

        // Shows the icon for XM_Data.CurrentSelectedGun for two seconds; a gun not matched by
        // these checks shows no icon.
        if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.Deagle)
        {
            XM_Utility.Activate(DeagleKill, true);
            yield return new WaitForSeconds(2f);
            XM_Utility.Activate(DeagleKill, false);
        }
        if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.AK47)
        {
            XM_Utility.Activate(AK47Kill, true);
            yield return new WaitForSeconds(2f);
            XM_Utility.Activate(AK47Kill, false);
        }
        if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.M4A1)
        {
            XM_Utility.Activate(M4A1Kill, true);
            yield return new WaitForSeconds(2f);
            XM_Utility.Activate(M4A1Kill, false);
        }
        if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.MAC10)
        {
            XM_Utility.Activate(MAC10Kill, true);
            yield return new WaitForSeconds(2f);
            XM_Utility.Activate(MAC10Kill, false);
        }
        if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.P90)
        {
            XM_Utility.Activate(P90Kill, true);
            yield return new WaitForSeconds(2f);
            XM_Utility.Activate(P90Kill, false);
        }
        if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.AUG)
        {
            XM_Utility.Activate(AUGKill, true);
            yield return new WaitForSeconds(2f);
            XM_Utility.Activate(AUGKill, false);
        }
        if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.MP5)
        {
            XM_Utility.Activate(MP5Kill, true);
            yield return new WaitForSeconds(2f);
            XM_Utility.Activate(MP5Kill, false);
        }
        if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.M3)
        {
            XM_Utility.Activate(M3Kill, true);
            yield return new WaitForSeconds(2f);
            XM_Utility.Activate(M3Kill, false);
        }
        if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.SG552)
        {
            XM_Utility.Activate(SG552Kill, true);
            yield return new WaitForSeconds(2f);
            XM_Utility.Activate(SG552Kill, false);
        }
        if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.AWP)
        {
            XM_Utility.Activate(AWPKill, true);
            yield return new WaitForSeconds(2f);
            XM_Utility.Activate(AWPKill, false);
        }
        if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.Grenade)
        {
            XM_Utility.Activate(GrenadeKill, true);
            yield return new WaitForSeconds(2f);
            XM_Utility.Activate(GrenadeKill, false);
        }
    }

    #region Tips
    //展示视频未准备好
    IEnumerator ShowVideoNotReadyTips()
    {
        // Each of the three tips writes the shared tipsText and hides tipsUI after two seconds.
        XM_Utility.Activate(tipsUI, true);
        tipsText.text = "Video is Not Ready !";
        yield return new WaitForSeconds(2f);
        XM_Utility.Activate(tipsUI, false);
    }
    //展示视频跳跃部分
    IEnumerator ShowVideoSkippledTips()
    {
        XM_Utility.Activate(tipsUI, true);
        tipsText.text = "Video Was Skipped !";
        yield return new WaitForSeconds(2f);
        XM_Utility.Activate(tipsUI, false);
    }
    //展示视频失败
    IEnumerator ShowVideoFailedTips()
    {
        XM_Utility.Activate(tipsUI, true);
        tipsText.text = "Video Was Failed !";
        yield return new WaitForSeconds(2f);
        XM_Utility.Activate(tipsUI, false);
    }
    #endregion

    //调整参数
    private float Round(float f)
    {
        // Truncates toward zero to two decimals: 2.759 gives (int)(0.759 x 100) = 75, so the
        // result is 2 + 0.75 = 2.75. Negatives work the same way, so -1.25 stays -1.25.
        int a = (int)((f - (int)f) * 100);
        return (int)f + (float)a / 100;
    }
    //条件退出关卡
    private void TriggerOnQuitLevel()
    {
        // Raises OnQuitLevel, then zeroes hasEnemyCount so the exit and replay buttons do not
        // raise it a second time.
        OnQuitLevel();
        hasEnemyCount = 0;//敌人数量
    }
    /// <summary>
    /// Raised when a level ends by pass, by death, or by exit or replay while enemies remain.
    /// </summary>
    public static event QuitLevelHandle OnQuitLevel;
    #endregion
}
