// The enemy soldiers: cover, sighting, shooting, hits, death and bullets, and the rules they rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>
/// Plays level 1 of FactoryD through typed commands and checks the enemy soldiers: how they claim
/// and free cover nodes, see the player, alert the team, shoot, reload, take hits, die, retreat and
/// reset when reused from the pool. Alone sets up the single-enemy cases by moving the player out
/// of sight, removing every enemy but the first and holding the cover picking flag so it stays put.
/// Shoot fires a bullet from the enemy prefab with no enemy involved. Private state is read through
/// Field, and timing rests on "wait" commands.
/// </summary>
public class EnemyTests : GameTest
{
    /// <summary>
    /// The cover nodes, indexed by the IDs the enemies keep in currentCoverNodeID and
    /// currentTargetCoverNodeID.
    /// </summary>
    static XM_HelpNode[] Nodes
    {
        get { return XM_CoverControl.Instance.myXM_CoverNodes; }
    }

    static XM_AI.CurrentState State(XM_AI e)
    {
        return Field<XM_AI.CurrentState>(e, "myCurrentState");
    }

    static float Health(XM_AI e)
    {
        return Field<float>(e.GetComponent<XM_DamageHandler>(), "currentHealth");
    }

    static string Anim(XM_AI e)
    {
        return e.GetComponentInChildren<Animator>().LastTrigger;
    }

    /// <summary>
    /// Counted straight from the nodes, so tests can compare it with validNodeCount, the running
    /// count kept by the cover control.
    /// </summary>
    static int FreeNodes()
    {
        return Nodes.Count(n => !n.IsOccupied());
    }

    // Level 1 with the player out of sight, only enemy 1 left, at (x, 0, 12) facing south, not patrolling.
    XM_AI Alone(float x)
    {
        Run("play FactoryD 1");
        Player.transform.position = new Vector3(0, 0, -39);
        // Only Enemies[0] stays, so no other enemy can see the player or take cover nodes.
        foreach (XM_AI other in Enemies.Skip(1))
            XM_Utility.Destroy(other.gameObject);
        XM_AI e = Enemies[0];
        e.transform.position = new Vector3(x, 0, 12);
        // Yaw 180 turns the enemy to face -z, so positions with smaller z lie in front of it.
        e.transform.rotation = Quaternion.Euler(0, 180, 0);
        // Holding the picking flag keeps the enemy from choosing a new cover node; tests clear it
        // when they want it to pick.
        XM_CoverControl.Instance.SetPickingTarget(true);
        return e;
    }

    GameObject Shoot(Vector3 from, Vector3 to)
    {
        // Takes the bullet prefab from the enemy prefab's shooter and aims it along to - from;
        // CanFire then starts its flight.
        GameObject bullet = XM_Utility.Instantiate(UI.enemyPrefab.GetComponent<XM_AIShooter>().bulletPrefab, from, Quaternion.LookRotation(to - from), null);
        bullet.GetComponent<XM_AIBullet>().CanFire();
        return bullet;
    }

    [Fact]
    public void EnemiesTakeFreeCoverNodesAndPatrolToOthers()
    {
        Run("play FactoryD 1");
        Player.transform.position = new Vector3(0, 0, -39);
        // Each enemy starts on its own node: three distinct IDs, with each enemy standing exactly
        // on its node's position, which leaves 9 nodes free.
        int[] spawn = Enemies.Select(e => Field<int>(e, "currentCoverNodeID")).ToArray();
        Assert.Equal(3, spawn.Distinct().Count());
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Nodes[spawn[i]].IsOccupied());
            Assert.Equal(Nodes[spawn[i]].GetPostion(), Enemies[i].transform.position);
        }
        Assert.Equal(9, XM_CoverControl.Instance.validNodeCount);

        // At 1.9 s no enemy has a target node yet; 20 s later each is guarding again.
        Run("wait 1.9");
        Assert.All(Enemies, e => Assert.Equal(-1, Field<int>(e, "currentTargetCoverNodeID")));
        Run("wait 20");
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(XM_AI.CurrentState.Guard, State(Enemies[i]));
            // An enemy that moved off its spawn node must have freed that node.
            Assert.False(Nodes[spawn[i]].IsOccupied() && Field<int>(Enemies[i], "currentCoverNodeID") != spawn[i]);
        }
        // At least one enemy moved, and the free count still agrees with the nodes.
        Assert.Contains(Enemies, e => Field<int>(e, "currentCoverNodeID") != spawn[Enemies.IndexOf(e)]);
        Assert.Equal(FreeNodes(), XM_CoverControl.Instance.validNodeCount);
    }

    [Fact]
    public void ASightingAlertsTheWholeTeam()
    {
        Run("play FactoryD 1");
        Player.transform.position = new Vector3(0, 0, -39);
        XM_AI e = Enemies[0];
        // The enemy stands 10 m north of the player and faces south, so the player is straight
        // ahead; the large health keeps the player alive through the fight.
        PlayerEvents.Health.Set(10000);
        e.transform.position = new Vector3(0, 0, -29);
        e.transform.rotation = Quaternion.Euler(0, 180, 0);
        Run("wait 1");
        Assert.Equal(XM_AI.CurrentState.SeePlayer, State(e));
        Assert.True(XM_Data.allAIFindPlayer);
        Assert.Contains("tellTeamFindPlayerSound", AudioSource.Played);

        // 1.5 s after the sighting, the other two switch to TeamFindPlayer, and within 20 s more
        // they are running or shooting.
        Run("wait 1.5");
        Assert.All(Enemies.Skip(1), o => Assert.Equal(XM_AI.CurrentState.TeamFindPlayer, State(o)));
        Run("wait 20");
        Assert.All(Enemies.Skip(1), o => Assert.Contains(State(o), new[] { XM_AI.CurrentState.CombatRun, XM_AI.CurrentState.CombatShoot }));
    }

    [Fact]
    public void EnemyShootsReloadsStopsOnDeathAndResumesAfterRevive()
    {
        XM_AI e = Alone(10);
        Player.transform.position = new Vector3(10, 0, 2);
        // With one round left, the first shot empties the magazine, so the reload back to 30 must
        // also happen within the 4 s.
        Scenes.Set(e, "currentAmmoCount", 1);
        string printed = Run("wait 4");
        Assert.Equal(XM_AI.CurrentState.CombatShoot, State(e));
        Assert.Contains("impact on Player", printed);
        // 80 is one 20-point body hit taken from the starting 100.
        Assert.Equal(80f, PlayerEvents.Health.Get());
        Assert.Equal(30, Field<int>(e, "currentAmmoCount"));

        // A health of 20 leaves room for exactly one body hit, so the next shot kills the player.
        PlayerEvents.Health.Set(20);
        Run("wait 4");
        Assert.True(PlayerEvents.Dead.Active);
        Assert.Equal(XM_AI.CurrentState.PlayerDie, State(e));
        // After continue revives the player, the enemy goes back to shooting and lands at least
        // one more hit.
        Run("tap continue", "wait 5");
        Assert.False(PlayerEvents.Dead.Active);
        Assert.Equal(XM_AI.CurrentState.CombatShoot, State(e));
        Assert.True(PlayerEvents.Health.Get() < 100);
    }

    [Fact]
    public void AHitAlertsTheTeamAndDeathStopsTheEnemy()
    {
        Run("play FactoryD 1", "aim 1 body", "tap fire");
        XM_AI e = Enemies[0];
        Assert.True(XM_Data.allAIFindPlayer);
        Assert.Equal("Damage", Anim(e));
        // One body shot takes the enemy from 100 to 65, so three shots (105 in all) kill it; the
        // hit by itself sets the team alert.
        Assert.Equal(65f, Health(e));

        Run("aim 1 body", "tap fire", "aim 1 body", "tap fire");
        Vector3 at = e.transform.position;
        Run("wait 2");
        Assert.True(e.isDie);
        Assert.Equal(XM_AI.CurrentState.Die, State(e));
        Assert.False(e.GetComponent<NavMeshAgent>().enabled);
        // Once dead, the enemy stops where it stood, drops off the minimap, and the enemy count
        // falls from three to 2.
        Assert.Equal(at, e.transform.position);
        Assert.False(e.EnemyMiniMap.activeSelf);
        Assert.Equal("2", UI.hasEnemyCountText.text);

        // Its patrol wait ends after death, and it claims no cover node.
        Run("wait 5");
        Assert.Equal(-1, Field<int>(e, "currentTargetCoverNodeID"));
    }

    [Fact]
    public void AIBulletFliesAtThePlayersBodyForTwenty()
    {
        Run("play FactoryD 1");
        // The enemy fires with no sighting first; within 0.1 s the bullet hits the player for 20
        // and is made inactive.
        Enemies[0].GetComponent<XM_AIShooter>().Fire();
        string printed = Run("wait 0.1");
        Assert.Contains("impact on Player", printed);
        Assert.Equal(80f, PlayerEvents.Health.Get());
        Assert.DoesNotContain(Object.FindObjectsOfType<XM_AIBullet>(), b => b.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(5, 1.5f, 1.8f)]
    [InlineData(6, 1.4f, 1.7f)]
    [InlineData(15, 1.3f, 1.6f)]
    [InlineData(16, 1.2f, 1.5f)]
    [InlineData(25, 1.1f, 1.4f)]
    [InlineData(26, 1f, 1.3f)]
    public void FireAndBurstRateFollowTheLevel(int level, float fire, float burst)
    {
        Run("play FactoryD " + level);
        Assert.All(Enemies, e => Assert.Equal(fire, Field<float>(e, "fireRate")));
        Assert.All(Enemies, e => Assert.Equal(burst, Field<float>(e, "burstFireRate")));
    }

    [Fact]
    public void CoverNodeIsTakenWhenPickedAndFreedOverOneMetreAway()
    {
        XM_AI e = Alone(0);
        int node = Field<int>(e, "currentCoverNodeID");
        // Standing on its node with the picking flag held, the enemy picks no target even after 6
        // s.
        e.transform.position = Nodes[node].GetPostion();
        Run("wait 6");
        Assert.Equal(-1, Field<int>(e, "currentTargetCoverNodeID"));

        XM_CoverControl.Instance.SetPickingTarget(false);
        Run("wait 0.2");
        // The agent is stopped so the test can place the enemy by hand; the new target is taken,
        // dropping the free count from 9 to 8 while the old node is still held.
        e.GetComponent<NavMeshAgent>().isStopped = true;
        int target = Field<int>(e, "currentTargetCoverNodeID");
        Assert.True(Nodes[target].IsOccupied());
        Assert.Equal(8, XM_CoverControl.Instance.validNodeCount);
        // At 0.9 m off its old node the node stays taken; at 1.1 m it is freed and the count
        // returns to 9, so the limit lies between the two.
        e.transform.position = Nodes[node].GetPostion() + new Vector3(0.9f, 0, 0);
        Run("wait 1.1");
        Assert.True(Nodes[node].IsOccupied());
        e.transform.position = Nodes[node].GetPostion() + new Vector3(1.1f, 0, 0);
        Run("wait 1.1");
        Assert.False(Nodes[node].IsOccupied());
        Assert.Equal(9, XM_CoverControl.Instance.validNodeCount);
        Assert.Equal(FreeNodes(), XM_CoverControl.Instance.validNodeCount);
    }

    [Fact]
    public void WithNoCoverNodeFreeTheEnemyWalksToARandomPointAndLetsOthersPick()
    {
        XM_AI e = Alone(0);
        foreach (XM_HelpNode n in Nodes)
            n.SetOccupied(true);
        // Every node is taken and the count is 0, so no node can be picked.
        XM_CoverControl.Instance.validNodeCount = 0;
        XM_CoverControl.Instance.SetPickingTarget(false);
        // After 5.5 s the picking flag is set again, and only this enemy is left to have set it; 4
        // s later the flag has been released and the enemy has walked more than 1 m from its
        // start.
        Run("wait 5.5");
        Assert.True(XM_CoverControl.Instance.IsPickingTarget());

        Run("wait 4");
        Assert.False(XM_CoverControl.Instance.IsPickingTarget());
        Assert.True((e.transform.position - new Vector3(0, 0, 12)).magnitude > 1);
    }

    [Fact]
    public void ANodeFreedInCombatIsNotFreedAgainOnceAnotherEnemyTakesIt()
    {
        XM_AI e = Alone(10);
        int node = Field<int>(e, "currentCoverNodeID");
        Player.transform.position = new Vector3(10, 0, 2);
        PlayerEvents.Health.Set(10000);
        // By 6 s the enemy is shooting and has freed its own cover node.
        Run("wait 6");
        Assert.Equal(XM_AI.CurrentState.CombatShoot, State(e));
        Assert.False(Nodes[node].IsOccupied());

        // Takes the node as another enemy would, marking it and lowering the count together; the
        // enemy must not free it a second time.
        Nodes[node].SetOccupied(true);
        XM_CoverControl.Instance.validNodeCount--;
        Run("wait 3");
        Assert.True(Nodes[node].IsOccupied());
        Assert.Equal(FreeNodes(), XM_CoverControl.Instance.validNodeCount);
    }

    [Theory]
    [InlineData(10, 0, 29, true)]
    [InlineData(10, 0, 31, false)]
    [InlineData(10, 55, 10, true)]
    [InlineData(10, 65, 10, false)]
    [InlineData(-8, 0, 12, false)]
    public void SightNeedsThirtyMetresSixtyDegreesAndAClearLine(float x, float bearing, float distance, bool seen)
    {
        XM_AI e = Alone(x);
        float a = bearing * Mathf.Deg2Rad;
        // Places the player at the given bearing from the enemy's facing (south) and at the given
        // distance from z 11.9. At 29 m or 55° the player is seen; at 31 m or 65° the player is
        // not. The x = -8 case is near and straight ahead yet unseen, so the clear line is the
        // rule that fails there.
        Player.transform.position = new Vector3(x + distance * Mathf.Sin(a), 0, 11.9f - distance * Mathf.Cos(a));
        Run("wait 1");
        Assert.Equal(seen, Field<bool>(e, "hasFindPlayer"));
    }

    [Theory]
    [InlineData(4.5f, true)]
    [InlineData(5.5f, false)]
    public void RetreatsWhenThePlayerIsWithinFiveMetres(float distance, bool retreats)
    {
        XM_AI e = Alone(10);
        // The player is straight ahead at 4.5 or 5.5 m. Retreating means moving more than 1 m from
        // (10, 0, 12), and in both cases the enemy never ends closer to the player than it
        // started, within 0.01.
        Player.transform.position = new Vector3(10, 0, 12 - distance);
        PlayerEvents.Health.Set(10000);
        Run("wait 8");
        Assert.Equal(retreats, Vector3.Distance(e.transform.position, new Vector3(10, 0, 12)) > 1);
        Assert.True(Vector3.Distance(e.transform.position, Player.transform.position) >= distance - 0.01f);
    }

    [Theory]
    [InlineData(0, XM_Data.MyGun.Deagle, "BackDie")]
    [InlineData(59, XM_Data.MyGun.M3, "BigDie")]
    [InlineData(61, XM_Data.MyGun.M3, "BackDie")]
    [InlineData(89, XM_Data.MyGun.M3, "BackDie")]
    [InlineData(91, XM_Data.MyGun.M3, "ForwardDie")]
    public void DeathAnimationFollowsThePlayersAngle(float bearing, XM_Data.MyGun gun, string animation)
    {
        XM_AI e = Alone(10);
        float a = bearing * Mathf.Deg2Rad;
        // The player stands 3 m from the enemy at the given bearing from its facing. With an M3,
        // 59° gives BigDie, 61° to 89° give BackDie and 91° gives ForwardDie; the Deagle case
        // shows a head-on kill gives BackDie without the M3.
        Player.transform.position = new Vector3(10 + 3 * Mathf.Sin(a), 0, 12 - 3 * Mathf.Cos(a));
        XM_Data.CurrentSelectedGun = gun;
        e.GetComponent<XM_DamageHandler>().Damage(1000);
        Assert.Equal(animation, Anim(e));
    }

    [Fact]
    public void AIBulletKillsWithAHeadshotButTakesTwentyFromTheBody()
    {
        Run("play FactoryD 1");
        // Both shots start at z 5 and fly toward z 0. At 0.9 m height the body takes 20 (100 to
        // 80); at 1.85 m the head hit drops the player to 0.
        GameObject body = Shoot(new Vector3(0, 0.9f, 5), new Vector3(0, 0.9f, 0));
        Run("wait 0.1");
        Assert.Equal(80f, PlayerEvents.Health.Get());
        Assert.Equal(20f, body.GetComponent<XM_AIBullet>().damage);
        GameObject head = Shoot(new Vector3(0, 1.85f, 5), new Vector3(0, 1.85f, 0));
        Run("wait 0.1");
        Assert.Equal(0f, PlayerEvents.Health.Get());
        Assert.True(PlayerEvents.Dead.Active);
        Assert.False(head.activeSelf);
    }

    [Fact]
    public void AIBulletDespawnsAfterThreeSeconds()
    {
        Run("play FactoryD 1");
        // The bullet is fired straight up from 10 m, so it hits nothing; it is still active at 2.9
        // s and gone by 3.1 s.
        GameObject bullet = Shoot(new Vector3(0, 10, 0), new Vector3(0, 20, 0));
        Run("wait 2.9");
        Assert.True(bullet.activeSelf);
        Run("wait 0.2");
        Assert.False(bullet.activeSelf);
    }

    [Fact]
    public void PooledEnemyStartsAfreshWhenSpawnedAgain()
    {
        XM_AI e = Alone(10);
        Player.transform.position = new Vector3(10, 0, 2);
        Run("aim 1 body", "tap fire", "wait 4");
        Assert.NotEqual(XM_AI.CurrentState.Guard, State(e));

        // Destroy returns the enemy to the pool, and Instantiate hands back the same object. It
        // must come back reset: guarding, full health and ammo, no sighting flags, the team alert
        // cleared and a cover node taken.
        XM_Utility.Destroy(e.gameObject);
        Assert.Same(e.gameObject, XM_Utility.Instantiate(UI.enemyPrefab));
        Assert.Equal(XM_AI.CurrentState.Guard, State(e));
        Assert.Equal(100f, Health(e));
        Assert.Equal(30, Field<int>(e, "currentAmmoCount"));
        Assert.False(Field<bool>(e, "hasFindPlayer") || Field<bool>(e, "hasFirstBlood") || XM_Data.allAIFindPlayer);
        Assert.True(Nodes[Field<int>(e, "currentCoverNodeID")].IsOccupied());
    }
}
