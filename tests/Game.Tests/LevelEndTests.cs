// Kill rewards, level pass, rating, pass screen, death and replay, and their rules.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelEndTests : GameTest
{
    /// <summary>
    /// Counts the money leaderboard reports, so 0 means the level-end scores have not been sent yet
    /// and 1 means they were sent once.
    /// </summary>
    static int Scores
    {
        get { return Social.Reports.Count(r => r.StartsWith("score LEADERBOARD_ID_MONEY_COUNT")); }
    }

    /// <summary>
    /// This is looked up again on every access, so it always finds the tagged object in whichever
    /// scene is loaded at that moment.
    /// </summary>
    static GG GG
    {
        get { return GameObject.FindGameObjectWithTag("GG").GetComponent<GG>(); }
    }

    // Kills all three enemies of level 1 with headshots.
    void Pass(int level = 1)
    {
        // One headshot kills an enemy, as HeadshotKillAlsoPaysFifty shows, so three aim-and-fire
        // pairs clear the level and the third kill triggers the pass.
        Run("play FactoryD " + level, "aim 1 head", "tap fire", "aim 2 head", "tap fire", "aim 3 head", "tap fire");
    }

    // Waits until an enemy's bullet kills the player, whose health was set low.
    string Die()
    {
        string output = "";
        // At 1 health, any enemy hit kills the player.
        PlayerEvents.Health.Set(1);
        // The cap of 300 steps of 0.1 s allows up to 30 s of game time. The loop stops as soon as
        // Dead starts, so the callers' later waits are timed from the moment of death.
        for (int i = 0; i < 300 && !PlayerEvents.Dead.Active; i++)
            output += Run("wait 0.1");
        // The output of every wait is joined together, so callers can search it for logged events.
        return output;
    }

    [Fact]
    public void KillPaysAHundredAndCountsDown()
    {
        // Body shots pay no headshot bonus, and three of them kill enemy 2. Money goes from 1000
        // to 1100, and the enemy count drops from 3 to 2.
        Run("play FactoryD 1", "aim 2 body", "tap fire", "tap fire", "tap fire");

        Assert.True(Enemies[1].isDie);
        Assert.Equal(1100, PlayerPrefs.GetInt("MoneyCount"));
        Assert.Equal("1100", UI.moneyCountText.text);
        Assert.Equal("2", UI.hasEnemyCountText.text);
        Assert.Equal(2, UI.enemyCountSlider.value);
        Assert.Equal(1, PlayerPrefs.GetInt("KillCount"));
        // Only the kill achievement is reported here; no scores are sent while the level is still
        // running.
        Assert.Equal(new[] { "progress YOUR_ACHIEVEMENT_ID_KILLER 100" }, Social.Reports);
        Assert.True(UI.getKillMoney.activeSelf && UI.DeagleKill.activeSelf);
        // After 1.1 s the money popup is gone but the weapon kill badge stays; by 2.1 s the badge
        // is gone too.
        Run("wait 1.1");
        Assert.True(!UI.getKillMoney.activeSelf && UI.DeagleKill.activeSelf);
        Run("wait 1");
        Assert.False(UI.DeagleKill.activeSelf);
    }

    [Fact]
    public void HeadshotKillAlsoPaysFifty()
    {
        // A single headshot pays 100 for the kill plus 50 for the headshot, so money goes from
        // 1000 to 1150.
        Run("play FactoryD 1", "aim 1 head", "tap fire");

        Assert.True(Enemies[0].isDie);
        Assert.Equal(1150, PlayerPrefs.GetInt("MoneyCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("HeadShotCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("KillCount"));
        Assert.True(UI.getHeadShotMoney.activeSelf);
        Assert.Contains("progress YOUR_ACHIEVEMENT_ID_THE_BONG 100", Social.Reports);
    }

    [Fact]
    public void LastKillPassesUnlocksAndReportsTwoSecondsLater()
    {
        Pass();

        // Passing level 1 while it is the highest unlocked level raises the unlocked maximum from
        // 1 to 2.
        Assert.Equal(2, PlayerPrefs.GetInt("FactoryD_MaxLevelCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("PassLevelTime"));
        Assert.True(UI.rateUI.activeSelf);
        Assert.Equal("3 X 100", UI.killRewardCountText_PassLevel.text);
        Assert.Equal("3 X 50", UI.headShotRewardCountText_PassLevel.text);
        Assert.Equal("450", UI.rewardCountText_PassLevel.text);
        // Each kill paid as it happened, giving 3×100 + 3×50 = 450. The pass then pays that level
        // total again, so 1000 + 450 + 450 = 1900.
        Assert.Equal(1000 + 450 + 450, PlayerPrefs.GetInt("MoneyCount"));
        // With the shoot collider off, later taps on it are refused.
        Assert.False(UI.ShootCollider.enabled);
        // The scores go out between 1.9 s and 2.1 s after the last kill.
        Run("wait 1.9");
        Assert.Equal(0, Scores);
        Run("wait 0.2");
        // Substring(21) strips the prefix "score LEADERBOARD_ID_", so "score
        // LEADERBOARD_ID_MONEY_COUNT 1900" becomes "MONEY_COUNT 1900".
        Assert.Equal(new[] { "MONEY_COUNT 1900", "KILL_COUNT 3", "HEAD_SHOT_COUNT 3", "DIE_COUNT 0", "PLAY_TIMES 1" },
            Social.Reports.Where(r => r.StartsWith("score")).Select(r => r.Substring(21)));
    }

    [Theory]
    [InlineData("star4", false)]
    [InlineData("star5", true)]
    public void RateScreenStarsSubmitThenPassScreen(string star, bool opensStore)
    {
        Pass();
        Run("tap ratenow", "tap " + star);

        // Four stars are lit for either choice, and the fifth only when it was tapped.
        Assert.True(UI.star4.activeSelf && UI.sumbitBtn.activeSelf);
        Assert.Equal(opensStore, UI.star5.activeSelf);
        Run("tap submit");
        // Only a five-star submit opens the store link; the rated flag below is stored in both
        // cases.
        Assert.Equal(opensStore, Application.OpenedURLs.Contains(GG.ThisURL));
        Assert.Equal(1, PlayerPrefs.GetInt("hasClickRateBtn_1_0"));
        Assert.False(UI.rateUI.activeSelf);
        Run("wait 1.6");
        Assert.True(UI.passLevelUI.activeSelf);
    }

    [Fact]
    public void RateLaterGoesToPassScreenAndPromoOpensItsUrl()
    {
        Pass();
        // Picks whichever promo button is active under the rate screen; First throws if none of
        // the four is shown.
        string promo = new[] { "gunstrike", "gunkiller", "skeleton3d", "mrskeleton" }
            .First(p => Scenes.Buttons[p].Any(b => b.Key.transform.parent == UI.rateUI.transform && b.Key.activeSelf));
        Run("tap " + promo);
        Assert.StartsWith("https://example.com/store/", Assert.Single(Application.OpenedURLs));
        Run("tap later", "wait 1.6");

        Assert.False(UI.rateUI.activeSelf);
        Assert.True(UI.passLevelUI.activeSelf);
    }

    [Fact]
    public void PassScreenOffersDoubleRewardSharesAndLoadsNextLevel()
    {
        // One earlier pass means the rate prompt is skipped, so the pass screen follows the kill
        // directly.
        XM_Data.PassLevelTime = 1;
        Pass();
        Run("wait 1.6");

        Assert.True(UI.passLevelUI.activeSelf && UI.doubleRewardUI_PassLevel.activeSelf);
        // The double-reward countdown runs from 3 to 0 in 3 s. One second later it gives way to
        // the normal buttons.
        Assert.Equal("3", UI.timeCountText_PassLevel.text);
        Run("wait 3");
        Assert.Equal("0", UI.timeCountText_PassLevel.text);
        Run("wait 1");
        Assert.True(UI.buttons_PassLevelUI.activeSelf && !UI.doubleRewardUI_PassLevel.activeSelf);
        // The share text holds the message twice, with the store link after the second copy.
        Assert.Contains("share: Join me on this game, it's awesome! | Join me on this game, it's awesome! " + GG.ThisURL, Run("tap share"));
        Run("tap nextlevel", "wait 0.1");
        Assert.Equal(2, XM_Data.CurrentSelectLevelCount);
        Assert.Equal("2", UI.currentLevelCountText.text);
        // Level 2 is in the same tier as level 1, so it again starts with three live enemies.
        Assert.Equal(3, Enemies.Count(e => !e.isDie));
    }

    [Theory]
    [InlineData("skipped", "Video Was Skipped !")]
    [InlineData("failed", "Video Was Failed !")]
    public void DoubleRewardSkippedOrFailedShowsItsTip(string result, string tip)
    {
        XM_Data.PassLevelTime = 1;
        Pass();
        Run("wait 1.6", "ads ready " + result, "tap double");

        // A video that was skipped or failed shows its tip, leaves the total at 450 and pays
        // nothing extra.
        Assert.Equal(tip, UI.tipsText.text);
        Assert.Equal("450", UI.rewardCountText_PassLevel.text);
        Assert.Equal(1900, XM_Data.MoneyCount);
    }

    [Fact]
    public void DeathOffersContinueAndAFinishedVideoRevives()
    {
        Run("play FactoryD 1");
        Die();
        Run("wait 1.1");

        // The continue screen replaces the game screen about 1 s after the death, and its
        // countdown starts at 3.
        Assert.True(UI.continueUI.activeSelf && !UI.gameUI.activeSelf);
        Assert.Equal("3", UI.timeCountText_ContinueUI.text);
        Run("tap continue");
        Assert.False(PlayerEvents.Dead.Active);
        // A revive restores health to 100, sets the weapon index to 1, and turns input and
        // shooting back on.
        Assert.Equal(100, PlayerEvents.Health.Get());
        Assert.Equal(1, PlayerEvents.CurrentWeaponIndex.Get());
        Assert.True(PlayerEvents.InputAllowGameplay.Get() && UI.ShootCollider.enabled && UI.gameUI.activeSelf);
        Run("wait 1.5"); // enemies shoot again
        // Enemies keep firing after the revive, so within 1.5 s health falls below 100 but not to
        // 0.
        Assert.InRange(PlayerEvents.Health.Get(), 1, 99);
    }

    [Fact]
    public void CountdownEndGivesGameOverWithTotals()
    {
        Run("play FactoryD 1", "aim 1 head", "tap fire");
        Die();
        // By 5.6 s the continue countdown has run out without a tap, which leads to game over.
        Run("wait 5.6");

        Assert.True(UI.gameOverUI.activeSelf && !UI.continueUI.activeSelf);
        Assert.Equal("1 X 100", UI.killRewardCountText_GameOver.text);
        Assert.Equal("1 X 50", UI.headShotRewardCountText_GameOverl.text);
        Assert.Equal("150", UI.rewardCountText_GameOver.text);
        // 1000 + 150 from the kill itself + 150 for the level total at game over = 1300.
        Assert.Equal(1300, PlayerPrefs.GetInt("MoneyCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("DieCount"));
        Assert.Equal(0, Scores);
        // As with a pass, the scores follow the game-over screen by about 2 s.
        Run("wait 2");
        Assert.Equal(1, Scores);
    }

    [Theory]
    [InlineData("FactoryD 1", "Factory_D_Part1")]
    [InlineData("IceWall 3", "IceWall")]
    public void ReplayLoadsTheLevelAgain(string level, string scene)
    {
        // With no video ready, the player can be at the replay button one second after death.
        Run("ads none finished", "play " + level);
        Die();
        Run("wait 1", "tap replay", "wait 0.1");

        // FactoryD level 1 maps to the Factory_D_Part1 scene, and IceWall level 3 maps to the
        // IceWall scene.
        Assert.Equal(scene, Engine.SceneName);
        Assert.False(UI.gameOverUI.activeSelf);
        // The replay counts as a second play.
        Assert.Equal(2, PlayerPrefs.GetInt("PlayTimes"));
        Assert.Equal(3, Enemies.Count(e => !e.isDie));
        Assert.False(PlayerEvents.Dead.Active);
    }

    [Theory]
    [InlineData(0, 0, true)]
    [InlineData(1, 0, false)]
    [InlineData(2, 0, true)]
    [InlineData(2, 1, false)]
    public void RatePromptOnFirstAndEveryThirdPassUntilRated(int passesBefore, int rated, bool prompt)
    {
        // Traced cases: 0 earlier passes prompts (the first pass), 1 does not, and 2 does (the
        // third pass). A stored rating stops the prompt in every case.
        XM_Data.PassLevelTime = passesBefore;
        XM_Data.hasClickRateBtn_1_0 = rated;
        Pass();
        Run("wait 1.6");

        Assert.Equal(prompt, UI.rateUI.activeSelf);
        Assert.Equal(!prompt, UI.passLevelUI.activeSelf);
    }

    [Theory]
    [InlineData(1, 1, 2)]
    [InlineData(1, 3, 3)]
    [InlineData(3, 3, 4)]
    public void PassUnlocksOnlyFromTheHighestUnlockedLevel(int level, int max, int unlocked)
    {
        // Passing level 1 with max 1 gives 2. Passing level 1 with max 3 leaves 3. Passing level 3
        // with max 3 gives 4.
        XM_Data.FactoryD_MaxLevelCount = max;
        Pass(level);

        Assert.Equal(unlocked, XM_Data.FactoryD_MaxLevelCount);
        // Setting the maximum through XM_Data above does not create the PlayerPrefs key; only a
        // pass that raises it writes the key.
        Assert.Equal(unlocked != max, PlayerPrefs.HasKey("FactoryD_MaxLevelCount"));
    }

    [Fact]
    public void PassTotalIsKillsAndHeadshotsPaidAgainByDoubleReward()
    {
        // Level 6 is the first level of tier 2, so it has four enemies, and the last two sit past
        // a wall.
        XM_Data.FactoryD_MaxLevelCount = 6;
        XM_Data.PassLevelTime = 1;
        Run("play FactoryD 6");
        // Moving to z = 7 puts the player past that wall, giving a line of fire to enemies 3 and
        // 4.
        Player.transform.position = new Vector3(0, 0, 7); // past the wall
        Run("aim 1 head", "tap fire", "aim 2 head", "tap fire");
        Run("aim 3 body", "tap fire", "tap fire", "tap fire", "aim 4 body", "tap fire", "tap fire", "tap fire");

        // The reward is 4 kills × 100 + 2 headshots × 50 = 500. Each body kill takes three shots.
        Assert.Equal("500", UI.rewardCountText_PassLevel.text);
        Assert.Equal(1000 + 500 + 500, XM_Data.MoneyCount);
        Run("wait 1.6", "tap double");
        Assert.Equal("500 X 2", UI.rewardCountText_PassLevel.text);
        // The double reward pays the 500 total one more time: 2000 + 500 = 2500.
        Assert.Equal(2500, PlayerPrefs.GetInt("MoneyCount"));
    }

    [Fact]
    public void OneRevivePerLevel()
    {
        Run("play FactoryD 1");
        Die();
        Run("wait 1.1", "tap continue");
        Die();
        // The second death goes to game over within 0.6 s, since the level's only revive is used
        // up. The revived death does not count toward DieCount.
        Run("wait 0.6");

        Assert.False(UI.continueUI.activeSelf);
        Assert.True(UI.gameOverUI.activeSelf);
        Assert.Equal(1, XM_Data.DieCount);
    }

    [Theory]
    [InlineData("ready skipped", "Video Was Skipped !")]
    [InlineData("ready failed", "Video Was Failed !")]
    [InlineData("none finished", "Video is Not Ready !")]
    public void UnwatchedReviveVideoEndsInGameOverWithItsTip(string ads, string tip)
    {
        Run("play FactoryD 1", "aim 1 head", "tap fire");
        Die();
        Run("wait 1.1", "ads " + ads, "tap continue", "wait 0.6");

        Assert.Equal(tip, UI.tipsText.text);
        Assert.True(UI.gameOverUI.activeSelf && PlayerEvents.Dead.Active);

        // The die count and the level total are added once, even after the time the continue
        // countdown would have ended.
        Run("wait 5"); // past the end of the continue countdown
        Assert.Equal(1, PlayerPrefs.GetInt("DieCount"));
        // 1150 comes from the headshot kill, and the level total of 150 is added once at game
        // over.
        Assert.Equal(1150 + 150, XM_Data.MoneyCount); // the kill, then the level's total once
    }

    [Theory]
    [InlineData(true, true, true)]
    [InlineData(false, true, false)]
    [InlineData(true, false, false)]
    public void VideoAdOnlyWhenAllowedElseInterstitial(bool allowed, bool ready, bool video)
    {
        XM_Data.PassLevelTime = 1;
        Pass();
        // A date1 of MinValue allows the video; setting it to Now blocks the video.
        GG.date1 = allowed ? DateTime.MinValue : DateTime.Now;
        string output = Run("ads " + (ready ? "ready" : "none") + " finished", "wait 1.6");

        Assert.Equal(video, output.Contains("video ad videoGameOver"));
        Assert.Equal(!video, output.Contains("interstitial ad"));
        // date1 moves past MinValue only when a video played or when it had already been set to
        // Now. Allowed but not ready leaves it at MinValue and falls back to an interstitial.
        Assert.Equal(video || !allowed, GG.date1 > DateTime.MinValue);
        Assert.True(UI.passLevelUI.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void QuitLevelEventRaisedOncePerLevel(bool pass)
    {
        XM_Data.PassLevelTime = 1;
        if (pass)
            Pass();
        else
        {
            Run("ads none finished", "play FactoryD 1");
            Die();
        }
        // By 6 s the level-end scores have already gone out. Exiting then does not send them
        // again, whereas an exit in mid-level sends the full set.
        Run("wait 6", "tap exit");

        Assert.Equal("Home", Engine.SceneName);
        Assert.Equal(1, Scores);
    }
}
