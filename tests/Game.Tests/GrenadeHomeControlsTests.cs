// Grenade, home screen, editor help node and mobile controls, and their rules.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays level 1 or the home screen through typed commands and checks several things: the grenade's
/// count, saving, throw and fuse, the home soldier and music, help node placement by the gizmos
/// command, and the NGUI manager and on-screen buttons. Grenade cases read the player's
/// XM_GrenadeSet, found even when inactive, and the thrown XM_GrenadeThrow objects. Button cases
/// read each UISprite's alpha. PlayQuiet keeps the player out of the enemies' sight so no fight
/// interrupts.
/// </summary>
public class GrenadeHomeControlsTests : GameTest
{
    static XM_GrenadeSet Set
    {
        get { return Player.GetComponentInChildren<XM_GrenadeSet>(true); }
    }

    static XM_GrenadeThrow[] Thrown
    {
        get { return Object.FindObjectsOfType<XM_GrenadeThrow>(); }
    }

    static XM_HomeAI Soldier
    {
        get { return Object.FindObjectsOfType<XM_HomeAI>()[0]; }
    }

    static vp_NGUIManager Manager
    {
        get { return Object.FindObjectsOfType<vp_NGUIManager>()[0]; }
    }

    /// <summary>
    /// The alpha arrays in the button tests follow this order.
    /// </summary>
    static readonly string[] Buttons = { "AttackButton", "JumpButton", "ReloadButton", "ZoomButton", "RunButton" };

    static float Alpha(string button)
    {
        return GameObject.Find(button).GetComponent<UISprite>().color.a;
    }

    // Level 1 with the player out of the enemies' sight.
    void PlayQuiet()
    {
        Run("play FactoryD 1");
        Player.transform.position = new Vector3(0, 0, -35);
    }

    [Fact]
    public void ThrowTakesAGrenadeSavesItAndTheGrenadeFliesTowardTheAimPoint()
    {
        PlayQuiet();
        Run("tap grenade");
        Assert.True(Set.grenade.activeInHierarchy);
        Vector3 from = Set.grenade_Point.position;

        Run("tap grenadefire", "wait 0.5");

        // One throw leaves 2, and that count is saved to PlayerPrefs and shown in the on-screen
        // text.
        Assert.Equal(2, XM_Data.hasGrenadeCount);
        Assert.Equal(2, PlayerPrefs.GetInt("hasGrenadeCount"));
        Assert.Equal("2", UI.hasGrenadeCountText.text);
        Assert.False(Set.grenade.activeSelf);
        Assert.True(XM_Data.throwDir.z > 0.9f && XM_Data.throwDir.y > 0);
        Vector3 flown = Assert.Single(Thrown).transform.position - from;
        // At the throwDir × 100 speed checked in the reuse test, 0.5 s covers about 50 m, while
        // gravity drops the grenade only about 1.2 m (0.5 × 9.81 × 0.25), well within 3° of the
        // aim.
        Assert.True(flown.magnitude > 40 && Vector3.Angle(flown, XM_Data.throwDir) < 3, flown.ToString());
    }

    [Fact]
    public void GrenadeCountNeverGoesBelowZeroAndIsSaved()
    {
        // Set after the base constructor has reset the statics, so the level starts with one
        // grenade.
        XM_Data.hasGrenadeCount = 1;
        PlayQuiet();
        Run("tap grenade", "tap grenadefire");
        Assert.Equal(0, XM_Data.hasGrenadeCount);
        // The default of -1 would show a missing key, so a 0 proves the count was saved.
        Assert.Equal(0, PlayerPrefs.GetInt("hasGrenadeCount", -1));

        // A throw with none left changes nothing, and the count stays at 0 rather than going
        // below.
        Run("wait 3", "tap grenadefire");
        Assert.Equal(0, XM_Data.hasGrenadeCount);
        Assert.Equal(0, PlayerPrefs.GetInt("hasGrenadeCount", -1));
        Assert.Equal("0", UI.hasGrenadeCountText.text);

        // With none left the model stays hidden when the grenade is wielded again.
        Run("tap next");
        // Wields the grenade again after switching away; the set must show without its model.
        PlayerEvents.SetWeaponByName.Try("11Grenade");
        Assert.True(Set.gameObject.activeInHierarchy);
        Assert.False(Set.grenade.activeSelf);
    }

    [Fact]
    public void GrenadeFireButtonIsRefusedFor2Point9Seconds()
    {
        PlayQuiet();
        // 2.8 s after a throw, the fire button's collider is still off and the count stays at 2;
        // by 3.0 s another throw is accepted.
        Run("tap grenade", "tap grenadefire", "wait 2.8");
        Assert.Contains("refused: grenadefire's collider is off", Run("tap grenadefire"));
        Assert.Equal(2, XM_Data.hasGrenadeCount);

        Run("wait 0.2", "tap grenadefire");
        Assert.Equal(1, XM_Data.hasGrenadeCount);
    }

    [Fact]
    public void GrenadeExplodesAfter3SecondsAndAReusedOneIsThrownAfresh()
    {
        PlayQuiet();
        Run("tap grenade", "tap grenadefire", "wait 2.9");
        // The fuse runs 3 s: the grenade is intact at 2.9 s and has exploded by 3.1 s.
        XM_GrenadeThrow grenade = Assert.Single(Thrown);
        Assert.True(grenade.grenadeAlone.activeSelf);
        Assert.False(grenade.explosionFX.activeSelf);
        Run("wait 0.2");
        Assert.False(grenade.grenadeAlone.activeSelf);
        Assert.True(grenade.explosionFX.activeSelf);

        // Destroy pools the grenade, and the next throw reuses the same object. It must come back
        // unexploded near the throw point, moving at throwDir × 100, with its fuse restarted.
        XM_Utility.Destroy(grenade.gameObject);
        Run("tap grenadefire");
        Assert.Same(grenade, Assert.Single(Thrown));
        Assert.True(grenade.grenadeAlone.activeSelf);
        Assert.False(grenade.explosionFX.activeSelf);
        Assert.True(Vector3.Distance(grenade.transform.position, Set.grenade_Point.position) < 3);
        Assert.True(Vector3.Distance(grenade.GetComponent<Rigidbody>().velocity, XM_Data.throwDir * 100) < 1);
        Run("wait 2.9");
        Assert.False(grenade.explosionFX.activeSelf);
        Run("wait 0.2");
        Assert.True(grenade.explosionFX.activeSelf);
    }

    [Fact]
    public void HomeSoldierIdlesAndRunsToTheFactoryDTarget()
    {
        Run("tap crouchidle");
        Assert.Equal("CrouchIdle", Soldier.myAnimator.LastTrigger);
        Run("tap guardidle");
        Assert.Equal("GuardIdle", Soldier.myAnimator.LastTrigger);

        // Only with FactoryD selected does run take the soldier to its target within 5 s.
        Run("select FactoryD 1", "tap run", "wait 5");
        Assert.Equal("Run", Soldier.myAnimator.LastTrigger);
        Assert.True(Vector3.Distance(Soldier.FactoryDTargetPos.position, Soldier.transform.position) < 0.1f);
    }

    [Theory]
    [InlineData("Null")]
    [InlineData("HunterWall")]
    public void HomeSoldierRunsNowhereWithoutFactoryDSelected(string map)
    {
        Run("select " + map + " 1", "tap run", "wait 5");
        Assert.Equal("Run", Soldier.myAnimator.LastTrigger);
        // The Run trigger fires, but the soldier stays at the origin.
        Assert.True(Soldier.transform.position.magnitude < 0.01f);
    }

    [Fact]
    public void HomeMusicPlaysOneSecondAfterTheScreenOpensAtTheSoundVolume()
    {
        AudioSource music = Object.FindObjectsOfType<XM_HomeMusic>()[0].myAudioSource;
        // The music starts between 0.9 s and 1.1 s after the screen opens, at the default
        // SoundVolume of 0.8.
        Run("wait 0.9");
        Assert.False(music.isPlaying);
        Assert.DoesNotContain("HomeMusic", AudioSource.Played);
        Run("wait 0.2");
        Assert.True(music.isPlaying);
        Assert.Contains("HomeMusic", AudioSource.Played);
        Assert.Equal(0.8f, XM_SoundManager.SoundVolume);
        Assert.Equal(XM_SoundManager.SoundVolume, music.volume);
    }

    [Fact]
    public void GizmosSetsAHelpNodeNodeHightAboveTheGround()
    {
        Run("play FactoryD 1", "gizmos");
        XM_HelpNode node = GameObject.Find("HelpNode").GetComponent<XM_HelpNode>();
        // The gizmos command puts the node 3 above the ground, and GetPostion reports the ground
        // point below it.
        Assert.Equal(new Vector3(30, 3, 30), node.transform.position);
        Assert.Equal(new Vector3(30, 0, 30), node.GetPostion());
    }

    [Theory]
    [InlineData(4.9f, 3f)]
    [InlineData(5.1f, 5.1f)]
    [InlineData(9f, 9f)]
    public void HelpNodeWithNoGroundWithin5mStaysPut(float height, float expected)
    {
        Run("play FactoryD 1");
        Transform node = GameObject.Find("HelpNode").transform;
        node.position = new Vector3(30, height, 30);
        Run("gizmos");
        // With ground within 5 m below, the node snaps to 3 above it (4.9 becomes 3); at 5.1 m or
        // higher it stays where it is.
        Assert.Equal(expected, node.position.y, 3);
    }

    [Fact]
    public void NGUIManagerGathersTheAnchorsControlsAndCamera()
    {
        Run("play FactoryD 1");
        Assert.Equal(new[] { "TouchLook", "TouchMove", "Control" }, Manager.Controls.Select(c => c.name));
        // Ten transforms are gathered; adding one child control later raises this to 11.
        Assert.Equal(10, Manager.Transforms.Count);
        Assert.Equal("UICamera", Manager.UICamera.name);
    }

    [Fact]
    public void ForceUIRefreshPicksUpANewControlAndRegistersNoneTwice()
    {
        Run("play FactoryD 1");
        Camera camera = Manager.UICamera;
        GameObject added = new GameObject("Added");
        added.transform.SetParent(Manager.transform, false);
        vp_NGUIControl control = added.AddComponent<vp_NGUIControl>();

        // Refreshing twice must not register the new control twice.
        Manager.ForceUIRefresh();
        Manager.ForceUIRefresh();

        Assert.Equal(4, Manager.Controls.Count);
        Assert.Equal(4, Manager.Controls.Distinct().Count());
        Assert.Contains(control, Manager.Controls);
        Assert.Equal(11, Manager.Transforms.Count);
        Assert.Same(camera, Manager.UICamera);

        // A null list is rebuilt on refresh.
        Manager.Controls = null;
        Manager.ForceUIRefresh();
        Assert.Equal(4, Manager.Controls.Count);
    }

    [Fact]
    public void WeaponButtonsFadeInWhileArmedAndOutOnDeath()
    {
        PlayQuiet();
        // Before the weapon is ready, attack, reload and zoom are hidden while jump and run show;
        // 1 s later all five are fully shown, and death hides the three again.
        Assert.Equal(new[] { 0f, 1f, 0f, 0f, 1f }, Buttons.Select(Alpha));
        Run("wait 1");
        Assert.Equal(new[] { 1f, 1f, 1f, 1f, 1f }, Buttons.Select(Alpha));

        Player.GetComponent<vp_FPPlayerDamageHandler>().Damage(1000);
        Run("wait 1");
        Assert.Equal(new[] { 0f, 1f, 0f, 0f, 1f }, Buttons.Select(Alpha));
    }

    [Fact]
    public void ButtonFadeIsReplacedByANewerOneOnTheSameButton()
    {
        PlayQuiet();
        Run("wait 1");
        vp_UIContextualControls controls = Object.FindObjectsOfType<vp_UIContextualControlsNGUI>()[0];
        controls.FadeDuration = 2;
        Player.GetComponent<vp_FPPlayerDamageHandler>().Damage(1000);
        Run("wait 1.2");
        // A 2 s fade out from 1 leaves an alpha of about 0.4 at 1.2 s, inside 0.3 to 0.5.
        Assert.InRange(Alpha("AttackButton"), 0.3f, 0.5f);

        // A revive fades back in quickly; the slow fade out must not go on.
        controls.FadeDuration = 0.1f;
        // If the slow fade kept running, it would reach 0 about 0.8 s later; an alpha of 1 after 3
        // s shows the quick fade in replaced it.
        Run("tap continue", "wait 3");
        Assert.Equal(1f, Alpha("AttackButton"), 3);
    }
}
