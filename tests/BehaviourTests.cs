/*
 * Scenario tests on the example scene that SceneTests rebuilds for each test. Each test sets
 * positions, AI state or weapon fields on Enemy, Ally and Player, then advances the scene with
 * Engine.Frame or with Run, which takes a condition and a budget of scene seconds. The checks read
 * AI state, animator parameters, objects found by tag, and the captured console text, where played
 * sounds and gizmo draws appear as lines that can be searched. Several tests deactivate the Ally
 * first so that only the enemy reacts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BehaviourTests : SceneTests
{
    /// <summary>
    /// The player stands 10 units ahead of the enemy in both cases, and only the ally moves. With
    /// the ally at z = 10 it is alerted to the player, while at z = -50 it is not; the enemy
    /// attacks either way.
    /// </summary>
    [Theory]
    [InlineData(10, true)]
    [InlineData(-50, false)]
    public void APlayerAheadOfTheEyeTurnsTheEnemyAndItsAllyInsideEngageDistanceToAttack(float allyZ, bool alerted)
    {
        Ally.transform.position = new Vector3(30, 1, allyZ);
        Player.transform.position = new Vector3(0, 1, 10);
        Engine.Frame(ExampleScene.Step);

        Assert.Equal(AIState.Attack, Enemy.state);
        Assert.Same(Player.transform, Enemy.Enemy);
        Assert.Equal(alerted, Ally.Enemy == Player.transform);
        Assert.Equal(alerted, Ally.state != AIState.Patrul);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void ARepositionRunsAtRunSpeedToASurfacePointAndReturnsToAttack(float blendAtStart)
    {
        Ally.gameObject.SetActive(false);
        Enemy.state = AIState.Attack;
        Enemy.Enemy = Player.transform;
        // A large AttackRepeat is set before the wait for ChangePos begins.
        Enemy.AttackRepeat = 10;
        Player.transform.position = new Vector3(0, 1, 8);
        Assert.True(Run(() => Enemy.state == AIState.ChangePos, 10));
        // Setting the animation blend to 0 or 1 just before the move shows that the starting blend
        // does not change the result.
        Enemy.curSpeed = blendAtStart;
        Assert.True(Run(() => !Enemy.Agent.isStopped, 5));
        Vector3 from = Enemy.transform.position;
        float speed = 0;
        float vertical = 0;

        // Speed and the Vertical blend are sampled on every frame of the reposition, so they keep
        // the values from the last frame before the state returns to Attack.
        Assert.True(Run(() =>
        {
            if (Enemy.state == AIState.Attack)
            {
                return true;
            }
            speed = Enemy.Agent.speed;
            vertical = Enemy.animator.GetFloat("Vertical");
            return false;
        }, 3));
        Assert.Equal(Enemy.RunSpeed, speed);
        Assert.Equal(1, vertical);
        Assert.True((Enemy.transform.position - from).magnitude > 4);
        // After 0.2 s back in Attack, the blend has fallen to 0.
        Run(() => false, 0.2f);
        Assert.Equal(0, Enemy.curSpeed);
    }

    [Fact]
    public void PatrolWalksToEachWaypointInTurnIdlesAndGoesOn()
    {
        Vector3[] route = Enemy.GetComponentInChildren<WayPointManager>().WayPoints.Select(t => t.position).ToArray();
        // Waypoint indices are visited in the order 1, 2, 0, which starts at the waypoint after
        // the first and ends back at it.
        foreach (int next in new[] { 1, 2, 0 })
        {
            float peak = 0;
            Assert.True(Run(() =>
            {
                peak = Math.Max(peak, Enemy.animator.GetFloat("Vertical"));
                return Enemy.statePatrul == AIStatePatrul.Idle;
            }, 10));
            // The squared distance to the waypoint is compared against StopDist.
            Assert.InRange((Enemy.transform.position - route[next]).sqrMagnitude, 0, Enemy.StopDist);
            // AnimSpeed is first drawn in Update, after Start has sent the enemy off with the blend at 0.
            Assert.True(peak > 0 || next == 1);
            Assert.Equal(0, Enemy.animator.GetFloat("Vertical"));
            float idleFrom = Time.timeSinceLevelLoad;
            Assert.True(Run(() => Enemy.statePatrul == AIStatePatrul.Go, 10));
            // Idling ends within 0.05 s either side of IdleTime, measured in scene time.
            Assert.InRange(Time.timeSinceLevelLoad - idleFrom, Enemy.IdleTime - 0.05f, Enemy.IdleTime + 0.05f);
        }
    }

    [Fact]
    public void ABurstSpendsMaxFireAndRepeatShotsOfBulletsFlyingAtThePlayer()
    {
        Ally.gameObject.SetActive(false);
        Player.transform.position = new Vector3(0, 1, 30);
        EnemyWeapon rifle = Enemy.Weapons[0];
        HashSet<GameObject> bullets = new HashSet<GameObject>();
        bool flashed = false;
        Assert.True(Run(() =>
        {
            // Each bullet is checked only once, on the frame it is first found, because
            // HashSet.Add returns false for a bullet that is already in the set.
            foreach (GameObject bullet in GameObject.FindGameObjectsWithTag("Bullet").Where(bullets.Add))
            {
                Assert.InRange((Player.transform.position - Enemy.transform.position).magnitude, 0, rifle.PreAttackDistance);
                Assert.Equal(rifle.DMG, bullet.GetComponent<Bullet>().DMG);
                // The bullet must fly within 1 degree of the line toward the player.
                Assert.InRange(Vector3.Angle(bullet.GetComponent<Rigidbody>().velocity, Player.transform.position - bullet.transform.position), 0, 1);
                Assert.True(Enemy.Agent.isStopped);
                Assert.Equal(1, Enemy.animator.GetLayerWeight(1));
            }
            flashed |= rifle.Muzzle.activeSelf;
            return bullets.Count == Enemy.maxFireAndRepeat && flashed;
        }, 10));
        // This assumes the rifle starts with a full magazine; each shot of the burst takes
        // AmmoFire rounds.
        int afterBurst = rifle.AmmoMax - Enemy.maxFireAndRepeat * rifle.AmmoFire;
        Assert.Equal(afterBurst, rifle.AmmoIn);
        // Splitting on the sound text gives one more piece than the number of times it appears, so
        // one is subtracted.
        Assert.Equal(Enemy.maxFireAndRepeat, Output.ToString().Split("Enemy plays RifleShot").Length - 1);

        // A wall with no parent in the line of sight, then gone: the enemy still fires.
        Assert.True(Run(() => Enemy.state == AIState.Attack, 10));
        Scene.PlacePlayerAhead(Enemy, 10);
        BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
        // The wall stands one fifth of the way from CheckHere to the player, with a height of 4 so
        // that it blocks the line.
        wall.transform.position = Enemy.CheckHere.position + (Player.transform.position - Enemy.CheckHere.position) * 0.2f;
        wall.size = new Vector3(1, 4, 1);
        Run(() => false, 1);
        wall.gameObject.SetActive(false);
        Assert.True(Run(() => rifle.AmmoIn < afterBurst, 6));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AClosePlayerGetsAMeleeStrike(bool withSound)
    {
        Ally.gameObject.SetActive(false);
        if (!withSound)
        {
            Enemy.Weapons[0].MeleeSound = new AudioClip[0];
        }
        Player.transform.position = new Vector3(0, 1, 1.5f);
        // At 1.5 units the melee strike must start within 0.1 s.
        Assert.True(Run(() => Enemy.animator.GetBool("Male"), 0.1f));
        Assert.Equal(withSound, Output.ToString().Contains("Enemy plays RiflePunch"));
        GameObject strike = null;
        Assert.True(Run(() => (strike = GameObject.FindGameObjectsWithTag("Bullet").FirstOrDefault()) != null, 1));
        // The strike is a spawned bullet object whose name shows it was cloned from MaleBullet.
        Assert.Equal("MaleBullet(Clone)", strike.name);
        Assert.InRange(Vector3.Angle(strike.GetComponent<Rigidbody>().velocity, Player.transform.position - strike.transform.position), 0, 1);
    }

    [Fact]
    public void AnEmptyMagazineIsRefilledAtTheNearestHideZoneTakingWhatIsLeft()
    {
        Ally.gameObject.SetActive(false);
        EnemyWeapon rifle = Enemy.Weapons[0];
        rifle.AmmoIn = 0;
        rifle.AmmoHave = 2;
        Player.transform.position = new Vector3(0, 1, 10);
        Assert.True(Run(() => Enemy.animator.GetBool("Reload"), 10));
        // The squared distance must be at most 8, which is within about 2.83 units of the hide
        // zone at (-12, 1, 8).
        Assert.InRange((Enemy.transform.position - new Vector3(-12, 1, 8)).sqrMagnitude, 0, 8);
        Assert.Contains("Enemy plays RifleReload", Output.ToString());

        Assert.True(Run(() => !Enemy.animator.GetBool("Reload"), 3));
        // Starting with an empty magazine and 2 spare rounds, the reload leaves the magazine at
        // AmmoMax and uses up all the spare rounds.
        Assert.Equal(rifle.AmmoMax, rifle.AmmoIn);
        Assert.Equal(0, rifle.AmmoHave);
    }

    [Fact]
    public void ARifleWithNoAmmoGivesWayToThePistol()
    {
        Enemy.Weapons[0].AmmoIn = 0;
        Enemy.Weapons[0].AmmoHave = 0;
        Player.transform.position = new Vector3(0, 1, 10);
        Assert.True(Run(() => Enemy.curWeapon == Enemy.Weapons[1], 1));
        Assert.False(Enemy.Weapons[0].Weapon.activeSelf);
        Assert.True(Enemy.Weapons[1].Weapon.activeSelf);
        Assert.True(Enemy.animator.GetBool("Pistol"));
        Assert.False(Enemy.animator.GetBool("Rifle"));
    }

    [Fact]
    public void ABulletHittingARagdollBodyDamagesItsAIMainThroughToAI()
    {
        Engine.Frame(ExampleScene.Step);
        // Index 1 among the ragdoll bodies is asserted to be the Team1-tagged chest; the shot
        // starts 3 units along z from it.
        Rigidbody chest = Enemy.RagdollControl.GetComponentsInChildren<Rigidbody>()[1];
        Assert.Equal("Team1", chest.tag);
        Scene.Shoot(chest.transform.position + new Vector3(0, 0, 3), chest.transform.position, 30);
        Run(() => false, 0.1f);
        // A hit of 30 is expected to leave health at 70, and the bullet is gone afterwards.
        Assert.Equal(70, Enemy.health);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
    }

    [Fact]
    public void DeathDropsTheWeaponAndGoesLimpOnceOnly()
    {
        Engine.Frame(ExampleScene.Step);
        // A second lethal hit is applied to check that death is handled once: only one weapon is
        // dropped.
        Enemy.ApplyDamage(100);
        Enemy.ApplyDamage(100);
        Assert.Equal(AIState.Die, Enemy.state);
        Assert.False(Enemy.Weapons[0].Weapon.activeSelf);
        GameObject dropped = Assert.Single(GameObject.FindGameObjectsWithTag("Weapon"));
        Assert.Equal(Enemy.WeaponSpawnPoint.position, dropped.transform.position);
        Assert.All(Enemy.RagdollControl.GetComponentsInChildren<Rigidbody>(), body => Assert.False(body.isKinematic));
        Assert.False(Enemy.animator.enabled);
        Assert.False(Enemy);

        // About two seconds after death, the EnemyChecker component is removed.
        Run(() => false, 2.1f);
        Assert.Null(Enemy.GetComponent<EnemyChecker>());
    }

    [Fact]
    public void GetNearZoneAnswersAsItsSummarySays()
    {
        Engine.Frame(ExampleScene.Step);
        float distance;
        Vector3 nearest = new Vector3(-12, 1, 8);
        Vector3 hidden = new Vector3(6, 1, 23);
        // With the second point at (-12, 1, 0), the zone at (-12, 1, 8) is passed over for (6, 1,
        // 23). The reported distance is squared and measured from the first point: 14² + 19² =
        // 557.
        Assert.Equal(hidden, Scene.ZoneControl.GetNearZone(new Vector3(-8, 1, 4), new Vector3(-12, 1, 0), out distance));
        Assert.Equal(557, distance);
        // With the second point at (-12, 1, 30), the nearest zone is returned, and the squared
        // distance is 4² + 4² = 32.
        Assert.Equal(nearest, Scene.ZoneControl.GetNearZone(new Vector3(-8, 1, 4), new Vector3(-12, 1, 30), out distance));
        Assert.Equal(32, distance);

        Engine.Clear();
        // A HideZoneControl in an otherwise empty scene has no zones, so it answers with
        // Vector3.zero and a distance of 0.
        HideZoneControl empty = new GameObject("System").AddComponent<HideZoneControl>();
        Engine.Frame(ExampleScene.Step);
        Assert.Equal(Vector3.zero, empty.GetNearZone(nearest, hidden, out distance));
        Assert.Equal(0, distance);
    }

    [Fact]
    public void TheGizmoPassDrawsThePatrolLoopAndTheSpheres()
    {
        Engine.Frame(ExampleScene.Step);
        Vector3[] w = Enemy.GetComponentInChildren<WayPointManager>().WayPoints.Select(t => t.position).ToArray();
        Engine.DrawGizmos();
        string drawn = Output.ToString();
        Assert.Contains("line " + w[0] + " to " + w[1], drawn);
        Assert.Contains("line " + w[1] + " to " + w[2], drawn);
        // The patrol loop is closed by a line between the last and first waypoints.
        Assert.Contains("line " + w[0] + " to " + w[2], drawn);
        Assert.Contains(Color.magenta + " wire sphere at " + Enemy.transform.position + " radius 50", drawn);
        Assert.Contains(Color.blue + " wire sphere at " + Enemy.transform.position + " radius 80", drawn);
        Assert.Contains(Color.white + " wire sphere at " + Enemy.transform.position + " radius 16000", drawn);
    }
}
