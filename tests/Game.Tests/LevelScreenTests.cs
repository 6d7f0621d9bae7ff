// Issue 4: the level screen's jobs (J1-J13) and the rules they rest on.
using UnityEngine;
using Xunit;

public class LevelScreenTests : GameTest
{
    [Fact]
    public void J1_PlayStartsTheLevelWithTierPlusTwoEnemiesOnCoverNodes()
    {
        Run("play FactoryD 1", "wait 1");

        Assert.Equal(3, Enemies.Count);
        Assert.Equal("3", UI.hasEnemyCountText.text);
        Assert.Equal(3, UI.enemyCountSlider.value);
        Assert.Equal("1", UI.currentLevelCountText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("PlayTimes"));
        Assert.Equal(9, XM_CoverControl.Instance.validNodeCount);
    }
}
