// The level screen: HUD, buttons, settings, pause, exit and guide, and the rules they rest on.
using UnityEngine;
using Xunit;

public class LevelScreenTests : GameTest
{
    // Out of every enemy's sight.
    static void Quiet()
    {
        // Tests that check ammo, health or timing move the player here so enemy fire cannot change
        // the values they check.
        Player.transform.position = new Vector3(48, 0, 0);
    }

    static int Weapon
    {
        // This is compared with casts of XM_Data.MyGun members.
        get { return PlayerEvents.CurrentWeaponIndex.Get(); }
    }

    static bool Banner
    {
        // The private bannerView field is read by name through Field, so renaming that field
        // breaks these checks.
        get { return Field<GoogleMobileAds.Api.BannerView>(GameObject.FindGameObjectWithTag("GG").GetComponent<GG>(), "bannerView").Showing; }
    }

    [Fact]
    public void PlayStartsTheLevelWithTierPlusTwoEnemiesOnCoverNodes()
    {
        // The enemy count is the tier plus 2, where the tier is level ÷ 5 rounded up: level 1
        // gives tier 1, so 3 enemies.
        Run("play FactoryD 1", "wait 1");

        Assert.Equal(3, Enemies.Count);
        Assert.Equal("3", UI.hasEnemyCountText.text);
        Assert.Equal(3, UI.enemyCountSlider.value);
        Assert.Equal("1", UI.currentLevelCountText.text);
        Assert.Equal("1000", UI.moneyCountText.text);
        Assert.Equal("3", UI.hasGrenadeCountText.text);
        Assert.Equal("0.5", UI.lookValueText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("PlayTimes"));
        // The level is expected to have nine valid cover nodes.
        Assert.Equal(9, XM_CoverControl.Instance.validNodeCount);
    }

    [Fact]
    public void HudShowsAmmoAndHealthWithinTheSlider()
    {
        Run("play FactoryD 1");
        Quiet();
        // Health above the maximum shows as 100: setting 150 displays 100.
        PlayerEvents.Health.Set(150);
        Run("wait 0.1");
        Assert.Equal("7/93", UI.hasAmmoCountText.text);
        Assert.Equal("100", UI.hasHealthCountText.text);

        PlayerEvents.Health.Set(40);
        PlayerEvents.Dead.TryStart();
        Run("wait 0.1");
        Assert.Equal("40", UI.hasHealthCountText.text);
        // A dead player's ammo shows as 0/0.
        Assert.Equal("0/0", UI.hasAmmoCountText.text);
    }

    [Fact]
    public void FireSpendsARoundAndDamagesTheEnemyAimedAt()
    {
        Run("play FactoryD 1");
        Quiet();
        Run("aim 1 body", "tap fire");

        // The magazine drops from 7 to 6 while the reserve of 93 stays the same.
        Assert.Equal("6/93", UI.hasAmmoCountText.text);
        // One body shot leaves this enemy at 65; KillPaysAHundredAndCountsDown needs three such
        // shots.
        Assert.Equal(65f, Field<float>(Enemies[0].GetComponent<XM_DamageHandler>(), "currentHealth"));
    }

    [Fact]
    public void JumpStartsTheJumpActivity()
    {
        Run("play FactoryD 1", "tap jump");

        Assert.True(PlayerEvents.Jump.Active);
    }

    [Fact]
    public void CrouchThenStandAgain()
    {
        Run("play FactoryD 1", "tap crouch");
        Assert.True(PlayerEvents.XMCrouch.Active);
        Assert.Equal("StandTex", UI.crouchStandBtnImage.sprite.name);
        // While crouched, the button icon switches to stand and the jump button is hidden.
        Assert.False(UI.jumbBtn.activeSelf);

        Run("tap crouch");
        Assert.False(PlayerEvents.XMCrouch.Active);
        Assert.Equal("CrouchTex", UI.crouchStandBtnImage.sprite.name);
        Assert.True(UI.jumbBtn.activeSelf);
    }

    [Fact]
    public void NextWieldsTheNextOwnedWeapon()
    {
        XM_Data.hasAK47Count = 1;
        XM_Data.hasAK47BulletCount = 60;
        Run("play FactoryD 1", "tap next");

        Assert.Equal((int)XM_Data.MyGun.AK47, Weapon);
        // The 60 owned rounds are split into a full 30-round magazine and 30 in reserve.
        Assert.Equal("30/30", UI.hasAmmoCountText.text);
    }

    [Fact]
    public void GrenadeButtonWieldsTheGrenadeAndItsFireButton()
    {
        Run("play FactoryD 1", "tap grenade");
        Assert.Equal((int)XM_Data.MyGun.Grenade, Weapon);
        // Holding the grenade swaps the fire button for the grenade fire button.
        Assert.True(UI.GrenadeFireBtn.activeSelf);
        Assert.False(UI.FireBtn.activeSelf);

        // The next level, not owning the grenade yet, wields a gun.
        Run("play FactoryD 1");
        Assert.Equal((int)XM_Data.MyGun.Deagle, Weapon);
    }

    [Fact]
    public void SettingsHideTheCrosshairAndShowTheBannerUntilClosed()
    {
        Run("play FactoryD 1", "tap settings");
        Assert.True(UI.settingUI.activeSelf);
        Assert.False(UI.Crosshair.activeSelf);
        // Opening settings hides the crosshair and shows the banner; closing them reverses both.
        Assert.True(Banner);

        Run("tap close");
        Assert.False(UI.settingUI.activeSelf);
        Assert.True(UI.Crosshair.activeSelf);
        Assert.False(Banner);
    }

    [Fact]
    public void SlidersAreShownSavedAndApplied()
    {
        Run("play FactoryD 1");
        Quiet();
        Run("tap settings", "slide look 0.25", "slide smooth 0.3", "slide sound 0.4", "tap close");
        float yaw = Player.transform.eulerAngles.y;
        Run("drag 40 0");

        // With sensitivity 0.25, a 40-pixel drag turns the player 40 × 0.25 = 10 degrees, checked
        // to three decimal places.
        Assert.Equal(10, Mathf.DeltaAngle(yaw, Player.transform.eulerAngles.y), 3);
        Assert.Equal(0.3f, UI.PlayerTouchSmooth.MouseLookSmoothWeight);
        Assert.Equal(0.4f, XM_SoundManager.SoundVolume);
        Assert.Equal("0.25", UI.lookValueText.text);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("SmoothSensitivity"));
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("SoundVolume"));
    }

    [Fact]
    public void PauseSavesAmmoShowsAnAdAndOnePromo()
    {
        Run("play FactoryD 1");
        Quiet();
        Run("aim 1 body", "tap fire");
        string shown = Run("tap pause", "wait 0.5");
        Assert.Contains("video ad videoPaused", shown);
        // The saved count is the 7 + 93 rounds at start minus the one fired: 99.
        Assert.Equal(99, PlayerPrefs.GetInt("hasDeagleBulletCount"));
        Assert.True(UI.pauseUI.activeSelf);
        Assert.True(Banner);
        GameObject[] promos = { UI.GunStrikeBtn, UI.GunKillerBtn, UI.Skeleton3DBtn, UI.MrSkeletonBtn };
        // Exactly one of the four promo buttons is active.
        Assert.Single(promos, p => p.activeSelf);

        Run("tap gunstrike", "tap gunkiller", "tap skeleton3d", "tap mrskeleton");
        // Taps on the hidden promos open nothing, so the four taps open a single link.
        Assert.Single(Application.OpenedURLs);
        Run("tap close");
        Assert.False(UI.pauseUI.activeSelf);
        Assert.False(Banner);
    }

    [Fact]
    public void ExitGoesHomeUnpausedAndEndsTheLevel()
    {
        Run("play FactoryD 1", "tap pause", "wait 0.5", "tap exit");

        Assert.Equal("Home", Engine.SceneName);
        // Exiting after a pause sets the time scale back to 1.
        Assert.Equal(1, Time.timeScale);
        // An exit in mid-level sends the five level scores.
        Assert.Equal(5, Social.Reports.Count);
        // These are Unity null checks: the level's UI and player objects are gone once the Home
        // scene has loaded.
        Assert.True(UI == null);
        Assert.True(Player == null);
    }

    [Fact]
    public void GuideButtonShowsTheGuideForThreeSeconds()
    {
        Run("play FactoryD 1");
        Quiet();
        // The first play shows the guide by itself for 3 s, so waiting 3.1 s lets it close before
        // the button is tested.
        Run("wait 3.1", "tap guide");
        Assert.True(UI.guideUI.activeSelf);

        Run("wait 3");
        Assert.False(UI.guideUI.activeSelf);
    }

    [Fact]
    public void SilencerTogglesOnlyWhileTheM4A1IsHeld()
    {
        Run("play FactoryD 1 M4A1", "tap silencer");
        Assert.True(XM_Data.hasSliencer_b);

        Run("tap next", "tap silencer");
        Assert.Equal((int)XM_Data.MyGun.Deagle, Weapon);
        // Away from the M4A1 the tap is ignored, and the silencer flag stays set.
        Assert.True(XM_Data.hasSliencer_b);
    }

    [Theory]
    [InlineData("FactoryD", 5, 3)]
    [InlineData("FactoryD", 6, 4)]
    [InlineData("FactoryD", 30, 8)]
    [InlineData("FactoryD", 31, 9)]
    [InlineData("HunterWall", 1, 0)]
    public void EnemyCountFollowsTheLevelTierAndTheMap(string map, int level, int enemies)
    {
        Run("play " + map + " " + level);

        Assert.Equal(enemies, Enemies.Count);
        Assert.Equal(enemies.ToString(), UI.hasEnemyCountText.text);
    }

    [Theory]
    [InlineData(0.737f, "0.73")]
    [InlineData(0.999f, "0.99")]
    public void SliderValuesAreCutToTwoDecimals(float value, string cut)
    {
        Run("play FactoryD 1", "tap settings", "slide look " + value);

        // The value is cut, not rounded: 0.999 gives "0.99", not "1.00".
        Assert.Equal(cut, UI.lookValueText.text);
        // The cut value, not the raw slider value, is what is stored.
        Assert.Equal(float.Parse(cut), XM_Data.LookSensitivity);
    }

    [Fact]
    public void GuideShowsByItselfOnlyOnTheFirstPlay()
    {
        Run("play FactoryD 1");
        Assert.True(UI.guideUI.activeSelf);

        Run("play FactoryD 1");
        // The second play in the same test does not show the guide by itself.
        Assert.False(UI.guideUI.activeSelf);
    }

    [Fact]
    public void TapIsRefusedWhileItsColliderIsOff()
    {
        Run("play FactoryD 1");
        UI.ShootCollider.enabled = false;

        Assert.Contains("refused", Run("tap fire"));
        // A refused tap leaves the ammo unchanged at 7/93.
        Assert.Equal("7/93", UI.hasAmmoCountText.text);
    }

    [Fact]
    public void NextFromTheGrenadeGoesBackToTheWeaponHeldBefore()
    {
        XM_Data.hasAK47Count = 1;
        XM_Data.hasAK47BulletCount = 60;
        Run("play FactoryD 1", "tap next", "tap grenade", "tap next");

        // Leaving the grenade returns to the weapon held before it (the AK47), not to the weapon
        // that follows the grenade.
        Assert.Equal((int)XM_Data.MyGun.AK47, Weapon);
        Assert.True(UI.FireBtn.activeSelf);
        Assert.False(UI.GrenadeFireBtn.activeSelf);
    }

    [Fact]
    public void GrenadeButtonWithNoGrenadesKeepsTheWeapon()
    {
        XM_Data.hasGrenadeCount = 0;
        Run("play FactoryD 1", "tap grenade");

        Assert.Equal((int)XM_Data.MyGun.Deagle, Weapon);
        // With no grenades, the private grenade flag also stays false.
        Assert.False(Field<bool>(UI, "currentWeaponIsGrenade"));
    }

    [Fact]
    public void PauseAndSettingsStopScaledTimeUntilClosed()
    {
        Run("play FactoryD 1", "tap settings");
        float time = Time.time;
        Run("wait 1");
        // While settings are open, scaled time stands still through a 1 s wait.
        Assert.Equal(time, Time.time);
        Run("tap close");
        Assert.Equal(1, Time.timeScale);

        Run("tap pause", "wait 0.5");
        // The pause screen also stops scaled time, and closing it sets the scale back to 1.
        Assert.Equal(0, Time.timeScale);
        Run("tap close");
        Assert.Equal(1, Time.timeScale);
    }
}
