/*
 * Edge-case tests on the same rebuilt scene: spotting limits, giving up a chase, a pistol with no
 * ammo, a reposition where no probe meets a surface, and a weapon with no fire sounds. As in the
 * behaviour tests, each one changes scene fields and then waits with Run. Some of them assert that
 * a condition stays false for the whole time budget.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class RuleTests : SceneTests
{
    [Fact]
    public void APlayerBehindTheEyeOrOutsideRadiusIsNotSpotted()
    {
        Player.transform.position = new Vector3(0, 1, -10);
        Assert.False(Run(() => Enemy.state != AIState.Patrul, 2.1f));
        // The player is placed straight ahead, one unit beyond the checker's Radius.
        Player.transform.position = Enemy.transform.position + Enemy.transform.forward * (Enemy.GetComponent<EnemyChecker>().Radius + 1);
        Assert.False(Run(() => Enemy.state != AIState.Patrul, 2.1f));
    }

    [Fact]
    public void PastStopFindDistTheEnemyGivesUpAndPatrols()
    {
        Player.transform.position = new Vector3(0, 1, 10);
        Engine.Frame(ExampleScene.Step);
        // The test expects the give-up distance to lie between these two offsets: the chase
        // continues at 38 units and ends at 42.
        Player.transform.position = Enemy.transform.position + new Vector3(0, 0, 38);
        Assert.False(Run(() => Enemy.state == AIState.Patrul, 0.5f));
        Player.transform.position = Enemy.transform.position + new Vector3(0, 0, 42);
        Assert.True(Run(() => Enemy.state == AIState.Patrul && !Enemy.Agent.isStopped, 2));
        Assert.Equal(AIStatePatrul.Go, Enemy.statePatrul);
    }

    [Fact]
    public void GivingUpInsideWeaponRangeLeavesNoRepositionPending()
    {
        Ally.gameObject.SetActive(false);
        Enemy.StopFindDist = 15;
        float distance = 18;
        // While the enemy is patrolling, the player is moved back into view at the current
        // distance, so each loss of the target is followed by a new sighting. First this runs at
        // 18 units, beyond StopFindDist, and then at 10.
        Func<bool> inSight = () =>
        {
            if (Enemy.state == AIState.Patrul)
            {
                Scene.PlacePlayerAhead(Enemy, distance);
            }
            return Enemy.state == AIState.ChangePos;
        };
        Run(inSight, 20);
        distance = 10;
        Assert.True(Run(inSight, 10));
    }

    [Fact]
    public void APistolWithNoAmmoAtAllStrikesOnlyInsideMaleAttackDist()
    {
        Ally.gameObject.SetActive(false);
        foreach (EnemyWeapon weapon in Enemy.Weapons)
        {
            weapon.AmmoIn = 0;
            weapon.AmmoHave = 0;
        }
        Player.transform.position = new Vector3(0, 1, 6);
        Assert.True(Run(() => Enemy.animator.GetBool("Male"), 10));
        Assert.Same(Enemy.Weapons[1], Enemy.curWeapon);
        // With no ammo in either weapon, the enemy must be within 2 units before the melee strike,
        // and no shot sound is played.
        Assert.InRange((Player.transform.position - Enemy.transform.position).magnitude, 0, 2);
        Assert.DoesNotContain("Shot", Output.ToString());
    }

    [Fact]
    public void WhenNoProbeMeetsASurfaceTheRepositionEndsWhereTheEnemyStands()
    {
        Ally.gameObject.SetActive(false);
        foreach (Transform cast in Enemy.RandomCasts)
        {
            // Every probe points straight up, so none of them can meet a surface.
            cast.rotation = Quaternion.LookRotation(Vector3.up);
        }
        Player.transform.position = new Vector3(0, 1, 8);
        Assert.True(Run(() => Enemy.state == AIState.ChangePos, 10));
        Vector3 from = Enemy.transform.position;
        // The wait runs on a worker task limited to 20 s of real time, so a hang fails the test
        // instead of blocking it.
        Task<bool> back = Task.Run(() => Run(() => Enemy.state == AIState.Attack, 5));
        Assert.True(back.Wait(20000) && back.Result);
        Assert.Equal(from, Enemy.transform.position);
    }

    [Fact]
    public void AWeaponWithNoFireSoundFiresInSilence()
    {
        Ally.gameObject.SetActive(false);
        Enemy.Weapons[0].FireSound = new AudioClip[0];
        Player.transform.position = new Vector3(0, 1, 10);
        // The wait ends once shots have brought the rifle's magazine down to 3.
        Assert.True(Run(() => Enemy.Weapons[0].AmmoIn == 3, 10));
        Assert.DoesNotContain("Shot", Output.ToString());
    }
}
