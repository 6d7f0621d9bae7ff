// The scenes of the game, built in code in place of Unity's scene files: the Home screen, and a
// level for any other scene name. Also the buttons each scene wires, for the `tap` command.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Program.Start assigns Build to Engine.BuildScene, so it runs with the name of each scene that is
/// loaded.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Registered by name in Program.Start. The AI bullet's mask and the player and enemy objects
    /// use these numbers.
    /// </summary>
    public const int EnemyLayer = 8;
    public const int PlayerLayer = 9;

    // Where each of XM_GameUI's objects sits, and which start hidden (-).
    static readonly string[] UILayout =
    {
        "UI: gameUI Crosshair -pauseUI -passLevelUI -gameOverUI -continueUI -settingUI -guideUI -tipsUI -rateUI",
        "gameUI: moneyCountText hasGrenadeCountText hasAmmoCountText currentLevelCountText healthCountSlider hasHealthCountText enemyCountSlider hasEnemyCountText -getKillMoney -getHeadShotMoney -lowHealthBG -DeagleKill -AK47Kill -M4A1Kill -MAC10Kill -AUGKill -M3Kill -SG552Kill -P90Kill -MP5Kill -AWPKill -GrenadeKill jumbBtn FireBtn -GrenadeFireBtn crouchStandBtnImage",
        "pauseUI: -GunStrikeBtn -GunKillerBtn -Skeleton3DBtn -MrSkeletonBtn",
        "rateUI: rateNowBtn laterBtn -rateContent -GunStrikeBtn2 -GunKillerBtn2 -Skeleton3DBtn2 -MrSkeletonBtn2",
        "rateContent: -star1 -star2 -star3 -star4 -star5 -sumbitBtn",
        "passLevelUI: killEnemyCountText_PassLevel killRewardCountText_PassLevel headShotEnemyCountText_PassLevel headShotRewardCountText_PassLevel rewardCountText_PassLevel buttons_PassLevelUI -doubleRewardUI_PassLevel",
        "doubleRewardUI_PassLevel: timeCountText_PassLevel",
        "gameOverUI: killEnemyCountText_GameOver killRewardCountText_GameOver headShotEnemyCountText_GameOver headShotRewardCountText_GameOverl rewardCountText_GameOver",
        "continueUI: timeCountText_ContinueUI",
        "settingUI: lookSlider lookValueText smoothSlider smoothValueText soundSlider soundVolumeText",
        "tipsUI: tipsText",
    };

    // Each tap name with the buttons that answer to it and what each calls.
    public static readonly Dictionary<string, List<KeyValuePair<GameObject, Action[]>>> Buttons = new Dictionary<string, List<KeyValuePair<GameObject, Action[]>>>();

    public static void Build(string name)
    {
        Buttons.Clear();
        // Only the exact name "Home" builds the home screen; every other name, including the
        // Factory_D parts, gets the same level.
        if (name == "Home")
            BuildHome();
        else
            BuildLevel();
    }

    static void BuildHome()
    {
        NavMesh.Bake(0, -20, -20, 20, 20);
        // The sound manager and GG are created only when missing, so loading Home again does not
        // add a second one.
        if (XM_SoundManager.Instance == null)
        {
            GameObject sound = new GameObject("SoundManager");
            sound.AddComponent<AudioSource>();
            sound.AddComponent<XM_SoundManager>();
        }
        if (GameObject.FindGameObjectWithTag("GG") == null)
        {
            GameObject ggObject = new GameObject("GG");
            ggObject.tag = "GG";
            GG gg = ggObject.AddComponent<GG>();
            gg.GunKillerURL = "https://example.com/store/GunKiller";
            gg.GunStrikeURL = "https://example.com/store/GunStrike";
            gg.Skeleton3DURL = "https://example.com/store/Skeleton3D";
            gg.MrSkeletonURL = "https://example.com/store/MrSkeleton";
        }
        // The home soldier has a NavMeshAgent and an Animator on a child Model; the animator's
        // LastTrigger is what Snapshot reports under home.
        GameObject soldier = new GameObject("HomeSoldier");
        XM_HomeAI homeAI = soldier.AddComponent<XM_HomeAI>();
        homeAI.myAgent = soldier.AddComponent<NavMeshAgent>();
        homeAI.myAnimator = Child("Model", soldier, Vector3.zero).AddComponent<Animator>();
        // FactoryDTarget is a root object at (6, 0, 8), not a child of the soldier.
        homeAI.FactoryDTargetPos = Child("FactoryDTarget", null, new Vector3(6, 0, 8)).transform;
        GameObject music = new GameObject("HomeMusic");
        XM_HomeMusic homeMusic = music.AddComponent<XM_HomeMusic>();
        homeMusic.myAudioSource = music.AddComponent<AudioSource>();
        homeMusic.myAudioSource.clip = new AudioClip("HomeMusic");
        GameObject homeUI = new GameObject("HomeUI");
        // The three home buttons have no collider, so Program.Tap only checks that they are
        // active.
        Tap("crouchidle", Child("CrouchIdleBtn", homeUI, Vector3.zero), homeAI.OnSetCrouchIdle);
        Tap("guardidle", Child("GuardIdleBtn", homeUI, Vector3.zero), homeAI.OnSetGuardIdle);
        Tap("run", Child("RunBtn", homeUI, Vector3.zero), homeAI.OnRun);
    }

    static void BuildLevel()
    {
        // A box 1 high centred at y -0.5 puts the ground's top at y 0, spanning 100 by 100.
        Box(Child("Ground", null, new Vector3(0, -0.5f, 0)), Vector3.zero, new Vector3(100, 1, 100));
        // A wall 8 wide and 3 high centred at (-8, 1.5, 6) fills x -12 to -4 and y 0 to 3, at z 6
        // ±0.25. It can block Aim's ray.
        Box(Child("Wall", null, new Vector3(-8, 1.5f, 6)), Vector3.zero, new Vector3(8, 3, 0.5f));
        NavMesh.Bake(0, -40, -40, 40, 40);

        GameObject cover = new GameObject("CoverNodes");
        cover.AddComponent<XM_CoverControl>();
        // Twelve nodes in rows of four: i % 4 gives x -15, -5, 5, 15 and i / 4 gives z 10, 18, 26,
        // all at y 3. For example, i = 5 lands at (-5, 3, 18).
        for (int i = 0; i < 12; i++)
            Child("CoverNode" + (i + 1), cover, new Vector3(-15 + 10 * (i % 4), 3, 10 + 8 * (i / 4))).AddComponent<XM_HelpNode>().groundLayer = 1;
        Child("HelpNode", null, new Vector3(30, 2, 30)).AddComponent<XM_HelpNode>().groundLayer = 1;
        Child("HighHelpNode", null, new Vector3(30, 9, -30)).AddComponent<XM_HelpNode>().groundLayer = 1;

        GameObject holder = new GameObject("Prefabs");
        // The holder is inactive, so the bullet, thrown grenade and enemy built under it are
        // inactive templates.
        holder.SetActive(false);
        GameObject bullet = Child("AIBullet", holder, Vector3.zero);
        XM_AIBullet aiBullet = bullet.AddComponent<XM_AIBullet>();
        // 1 | 1 << 9 is 513, which selects layer 0 (where Child puts root objects such as Ground
        // and Wall) and PlayerLayer 9, leaving out EnemyLayer 8.
        aiBullet.layerMask = 1 | 1 << PlayerLayer;
        aiBullet.ImpactEvent = new vp_ImpactEvent();
        GameObject thrown = Child("ThrownGrenade", holder, Vector3.zero);
        thrown.AddComponent<Rigidbody>();
        XM_GrenadeThrow grenadeThrow = thrown.AddComponent<XM_GrenadeThrow>();
        grenadeThrow.grenadeAlone = Child("Grenade", thrown, Vector3.zero);
        // Snapshot's grenade state reads this explosionFX child.
        grenadeThrow.explosionFX = Child("Explosion", thrown, Vector3.zero);

        // The player needs the thrown-grenade template and the enemy needs the bullet template;
        // BuildUI comes last because it links both.
        GameObject player = BuildPlayer(thrown);
        GameObject enemy = BuildEnemy(holder, bullet);
        BuildUI(player, enemy);
    }

    static GameObject BuildPlayer(GameObject thrownGrenade)
    {
        GameObject player = Child("Player", null, Vector3.zero);
        player.tag = "Player";
        // The layer is set before any child is created, so Child gives every later child, such as
        // the camera and weapons, the player layer.
        player.layer = PlayerLayer;
        CharacterController body = player.AddComponent<CharacterController>();
        // A capsule from y 0 to 1.8 (centre 0.9, height 1.8) with radius 0.4.
        body.center = new Vector3(0, 0.9f, 0);
        body.height = 1.8f;
        body.radius = 0.4f;
        player.AddComponent<vp_FPPlayerEventHandler>();
        player.AddComponent<vp_FPPlayerDamageHandler>();
        player.AddComponent<vp_FPInputMobile>();
        player.AddComponent<XM_PlayerInventory>();
        GameObject head = Child("Head", player, new Vector3(0, 1.75f, 0));
        head.tag = "Head";
        head.layer = PlayerLayer;
        // The head box is 0.3 wide at y 1.75, covering 1.6 to 1.9.
        Box(head, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));
        head.AddComponent<vp_HeadShotReceiver>();
        GameObject camera = Child("Camera", player, new Vector3(0, 1.7f, 0));
        camera.AddComponent<Camera>();
        camera.AddComponent<vp_FPCamera>();
        for (XM_Data.MyGun gun = XM_Data.MyGun.Deagle; gun <= XM_Data.MyGun.Grenade; gun++)
        {
            GameObject weaponObject = Child((int)gun + gun.ToString(), camera, new Vector3(0.2f, -0.2f, 0.4f));
            weaponObject.SetActive(false);
            vp_FPWeapon weapon = weaponObject.AddComponent<vp_FPWeapon>();
            // Clip sizes: Grenade 0, Deagle 7, M3 8, all others 30. Damage: AWP 100, M3 60, all
            // others 35.
            weapon.ClipSize = gun == XM_Data.MyGun.Grenade ? 0 : gun == XM_Data.MyGun.Deagle ? 7 : gun == XM_Data.MyGun.M3 ? 8 : 30;
            weapon.Damage = gun == XM_Data.MyGun.AWP ? 100 : gun == XM_Data.MyGun.M3 ? 60 : 35;
        }
        // GrenadeSet sits under the inactive Grenade weapon object, which is why Snapshot and
        // BuildUI look it up with GetComponentInChildren(true).
        GameObject set = Child("GrenadeSet", Child("Arm", camera.transform.Find("11Grenade").gameObject, Vector3.zero), Vector3.zero);
        XM_GrenadeSet grenadeSet = set.AddComponent<XM_GrenadeSet>();
        grenadeSet.grenade = Child("GrenadeModel", set, Vector3.zero);
        grenadeSet.grenade_Point = Child("GrenadePoint", set, new Vector3(0, 0.1f, 0.3f)).transform;
        grenadeSet.grenade_Explosion = thrownGrenade;
        return player;
    }

    static GameObject BuildEnemy(GameObject holder, GameObject bullet)
    {
        // The enemy template sits at (0, 0, 20) under the inactive holder; BuildUI hands it to
        // XM_GameUI as enemyPrefab.
        GameObject enemy = Child("Enemy", holder, new Vector3(0, 0, 20));
        enemy.layer = EnemyLayer;
        // The body box is centred 0.8 up and 1.6 high, covering y 0 to 1.6; Aim uses this box for
        // "body".
        Box(enemy, new Vector3(0, 0.8f, 0), new Vector3(0.6f, 1.6f, 0.6f));
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<XM_DamageHandler>();
        XM_AIShooter shooter = enemy.AddComponent<XM_AIShooter>();
        XM_AI ai = enemy.AddComponent<XM_AI>();
        GameObject model = Child("Body", enemy, Vector3.zero);
        Animator animator = model.AddComponent<Animator>();
        animator.BindEvent("IdleShoot", "Fire");
        // XM_FireAniEvent is added to the same object as the Animator that BindEvent set up, and
        // it gets the AI and shooter it acts on.
        XM_FireAniEvent fireEvent = model.AddComponent<XM_FireAniEvent>();
        fireEvent.myAI = ai;
        fireEvent.myAIShooter = shooter;
        // The head sits under the Body model and is tagged Head, which is how Aim finds it among
        // the children.
        GameObject head = Child("Head", model, new Vector3(0, 1.7f, 0));
        head.tag = "Head";
        head.layer = EnemyLayer;
        Box(head, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));
        shooter.bulletPrefab = bullet;
        shooter.firePoint = Child("FirePoint", model, new Vector3(0.2f, 1.4f, 0.4f)).transform;
        // These XM_AI fields are not public, so they are filled by reflection through Set.
        Set(ai, "myHeadTransform", head.transform);
        Set(ai, "myEyeTransform", Child("Eye", head, new Vector3(0, 0, 0.1f)).transform);
        Set(ai, "myAIBodyTransform", model.transform);
        Set(ai, "tellTeamFindPlayerSound", new AudioClip("tellTeamFindPlayerSound"));
        ai.EnemyMiniMap = Child("MiniMap", enemy, Vector3.zero);
        return enemy;
    }

    static void BuildUI(GameObject player, GameObject enemy)
    {
        GameObject root = new GameObject("UI");
        XM_GameUI ui = root.AddComponent<XM_GameUI>();
        foreach (string line in UILayout)
        {
            string[] parts = line.Split(':');
            // A panel's parent comes from the XM_GameUI field filled by an earlier layout line.
            GameObject parent = parts[0] == "UI" ? root : (GameObject)Get(ui, parts[0]);
            foreach (string entry in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string name = entry.TrimStart('-');
                GameObject obj = Child(name, parent, Vector3.zero);
                obj.SetActive(!entry.StartsWith("-"));
                FieldInfo field = typeof(XM_GameUI).GetField(name);
                // For fields of another type, a component of that type is added to the object and
                // stored.
                field.SetValue(ui, field.FieldType == typeof(GameObject) ? obj : obj.AddComponent(field.FieldType));
            }
        }
        foreach (FieldInfo field in typeof(XM_GameUI).GetFields())
        {
            // Every AudioClip field gets a clip named after the field, so the played log shows
            // field names.
            if (field.FieldType == typeof(AudioClip))
                field.SetValue(ui, new AudioClip(field.Name));
        }
        ui.standBtnSprite = new Sprite("StandTex");
        ui.crouchBtnSprite = new Sprite("CrouchTex");
        // The crouch button starts with the crouch sprite.
        ui.crouchStandBtnImage.sprite = ui.crouchBtnSprite;
        // The health slider's maximum comes from the player's damage handler.
        ui.healthCountSlider.maxValue = player.GetComponent<vp_FPPlayerDamageHandler>().MaxHealth;
        ui.enemyPrefab = enemy;
        ui.myXM_PlayerInventory = player.GetComponent<XM_PlayerInventory>();
        ui.myFPPlayerEvent = player.GetComponent<vp_FPPlayerEventHandler>();
        ui.myDamageHandler = player.GetComponent<vp_FPPlayerDamageHandler>();
        ui.playerCharacterController = player.GetComponent<CharacterController>();
        ui.PlayerTouchSmooth = player.GetComponent<vp_FPInputMobile>();
        // These colliders are what Program.Tap checks; while one is disabled, its button refuses
        // taps.
        ui.ShootCollider = ui.FireBtn.AddComponent<BoxCollider>();
        ui.GrenadeFireBtn.AddComponent<BoxCollider>();
        XM_GrenadeFireBtnSet grenadeFireBtn = ui.GrenadeFireBtn.AddComponent<XM_GrenadeFireBtnSet>();
        XM_GrenadeSet grenadeSet = player.GetComponentInChildren<XM_GrenadeSet>(true);

        GameObject anchor = new GameObject("Anchor");
        anchor.AddComponent<vp_NGUIManager>();
        Child("UICamera", anchor, Vector3.zero).AddComponent<Camera>();
        ui.LookSensitivityControl = Child("TouchLook", anchor, Vector3.zero).AddComponent<vp_UITouchLook>();
        GameObject touchMove = Child("TouchMove", anchor, Vector3.zero);
        ui.playerMoveControler = touchMove.AddComponent<vp_UITouchController>();
        ui.MoveCollider = touchMove.AddComponent<BoxCollider>();
        Child("Control", anchor, Vector3.zero).AddComponent<vp_NGUIControl>();
        GameObject contextual = Child("ContextualControls", anchor, Vector3.zero);
        vp_UIContextualControlsNGUI controls = contextual.AddComponent<vp_UIContextualControlsNGUI>();
        // Each contextual button gets a UISprite, whose alpha Snapshot reports, and is stored in
        // the field of vp_UIContextualControls with the same name.
        foreach (string name in new[] { "AttackButton", "JumpButton", "ReloadButton", "ZoomButton", "RunButton" })
        {
            GameObject button = Child(name, contextual, Vector3.zero);
            button.AddComponent<UISprite>();
            typeof(vp_UIContextualControls).GetField(name).SetValue(controls, button);
        }

        // Several names are registered more than once (close, exit, gunstrike, gunkiller,
        // skeleton3d, mrskeleton); Program.Tap uses the first one whose object is active.
        Tap("fire", ui.FireBtn, ui.OnClickHomeUIFireBtn);
        Tap("jump", ui.jumbBtn, ui.OnClickHomeUIJumpBtn);
        Tap("crouch", ui.crouchStandBtnImage.gameObject, ui.OnClickHomeUICrouchBtn);
        Tap("next", Child("NextWeaponBtn", ui.gameUI, Vector3.zero), ui.OnClickHomeUINextWeaponBtn, ui.OnShowFireBtn);
        Tap("grenade", Child("GrenadeBtn", ui.gameUI, Vector3.zero), ui.OnClickHomeUIGrenadeBtn, ui.OnShowGrenadeFireBtn);
        Tap("grenadefire", ui.GrenadeFireBtn, grenadeFireBtn.FireSet, grenadeSet.OnThrowNow);
        Tap("silencer", Child("M4A1SilencerBtn", ui.gameUI, Vector3.zero), ui.OnClickHomeUIM4A1SilencerBtn);
        Tap("guide", Child("GuideBtn", ui.gameUI, Vector3.zero), ui.OnClickHomeUIGuideBtn);
        Tap("settings", Child("SettingBtn", ui.gameUI, Vector3.zero), ui.OnClickHomeUISettingBtn);
        Tap("pause", Child("PauseBtn", ui.gameUI, Vector3.zero), ui.OnClickHomeUIPauseBtn);
        Tap("close", Child("CloseBtn", ui.settingUI, Vector3.zero), ui.OnClickSettingUICloseBtn);
        Tap("close", Child("CloseBtn", ui.pauseUI, Vector3.zero), ui.OnClickPauseUICloseBtn);
        Tap("exit", Child("ExitBtn", ui.pauseUI, Vector3.zero), ui.OnClickPauseUIExitBtn);
        Tap("gunstrike", ui.GunStrikeBtn, ui.OnClickPauseUIGunStrikeBtn);
        Tap("gunkiller", ui.GunKillerBtn, ui.OnClickRateUIGunKillerBtn);
        Tap("skeleton3d", ui.Skeleton3DBtn, ui.OnClickRateUISkeleton3DBtn);
        Tap("mrskeleton", ui.MrSkeletonBtn, ui.OnClickRateUIMrSkeletonBtn);
        Tap("ratenow", ui.rateNowBtn, ui.OnClickRateUIRateNowBtn);
        Tap("later", ui.laterBtn, ui.OnClickRateUILaterBtn);
        Action[] stars = { ui.OnClickRateUI1StarBtn, ui.OnClickRateUI2StarBtn, ui.OnClickRateUI3StarBtn, ui.OnClickRateUI4StarBtn, ui.OnClickRateUI5StarBtn };
        for (int i = 0; i < stars.Length; i++)
            Tap("star" + (i + 1), Child("Star" + (i + 1) + "Btn", ui.rateContent, Vector3.zero), stars[i]);
        Tap("submit", ui.sumbitBtn, ui.OnClickRateUISumbitBtn);
        Tap("gunstrike", ui.GunStrikeBtn2, ui.OnClickRateUIGunStrikeBtn);
        Tap("gunkiller", ui.GunKillerBtn2, ui.OnClickRateUIGunKillerBtn);
        Tap("skeleton3d", ui.Skeleton3DBtn2, ui.OnClickRateUISkeleton3DBtn);
        Tap("mrskeleton", ui.MrSkeletonBtn2, ui.OnClickRateUIMrSkeletonBtn);
        Tap("nextlevel", Child("NextLevelBtn", ui.buttons_PassLevelUI, Vector3.zero), ui.OnClickPassLevelUINextLevelBtn);
        Tap("exit", Child("ExitBtn", ui.buttons_PassLevelUI, Vector3.zero), ui.OnClickPassLevelUIExitBtn);
        Tap("share", Child("ShareBtn", ui.buttons_PassLevelUI, Vector3.zero), ui.OnClickPassLevelShareBtn);
        Tap("double", Child("DoubleRewardBtn", ui.doubleRewardUI_PassLevel, Vector3.zero), ui.OnClickDoubleRewardedVideoBtn);
        Tap("continue", Child("ContinueBtn", ui.continueUI, Vector3.zero), ui.OnClickContinueVideoBtn);
        Tap("replay", Child("ReplayBtn", ui.gameOverUI, Vector3.zero), ui.OnClickGameOverUIReplayBtn);
        Tap("exit", Child("ExitBtn", ui.gameOverUI, Vector3.zero), ui.OnClickGameOverUIExitBtn);
    }

    /// <summary>
    /// Adds to the list for the name and never replaces an earlier entry, so the registration order
    /// is kept.
    /// </summary>
    static void Tap(string name, GameObject button, params Action[] handlers)
    {
        if (!Buttons.ContainsKey(name))
            Buttons[name] = new List<KeyValuePair<GameObject, Action[]>>();
        Buttons[name].Add(new KeyValuePair<GameObject, Action[]>(button, handlers));
    }

    static GameObject Child(string name, GameObject parent, Vector3 localPosition)
    {
        GameObject obj = new GameObject(name);
        if (parent != null)
            obj.transform.SetParent(parent.transform, false);
        obj.transform.localPosition = localPosition;
        // The layer is copied from the parent only at creation, so a later change to the parent's
        // layer does not reach existing children. Root objects get layer 0.
        obj.layer = parent != null ? parent.layer : 0;
        return obj;
    }

    static void Box(GameObject obj, Vector3 center, Vector3 size)
    {
        BoxCollider box = obj.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
    }

    // Scene data that the inspector would hold in private serialized fields.
    public static void Set(object target, string field, object value)
    {
        // Looks up the field on the target's runtime type by name, public or not; a wrong name
        // makes GetField return null and the call throw.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static object Get(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
    }
}
