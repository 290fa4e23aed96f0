using UnityEngine;
using Xunit;

public class RuleTests : SceneTests
{
    [Fact]
    public void APlayerBehindTheEyeOrOutsideRadiusIsNotSpotted()
    {
        Player.transform.position = new Vector3(0, 1, -10);
        Assert.False(Run(() => Enemy.state != AIState.Patrul, 2.1f));
        Player.transform.position = Enemy.transform.position + Enemy.transform.forward * (Enemy.GetComponent<EnemyChecker>().Radius + 1);
        Assert.False(Run(() => Enemy.state != AIState.Patrul, 2.1f));
    }

    [Fact]
    public void PastStopFindDistTheEnemyGivesUpAndPatrols()
    {
        Player.transform.position = new Vector3(0, 1, 10);
        Engine.Frame(ExampleScene.Step);
        Player.transform.position = Enemy.transform.position + new Vector3(0, 0, 52);
        Assert.False(Run(() => Enemy.state == AIState.Patrul, 0.5f));
        Player.transform.position = Enemy.transform.position + new Vector3(0, 0, 70);
        Assert.True(Run(() => Enemy.state == AIState.Patrul && !Enemy.Agent.isStopped, 2));
        Assert.Equal(AIStatePatrul.Go, Enemy.statePatrul);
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
        Assert.InRange((Player.transform.position - Enemy.transform.position).sqrMagnitude, 0, Enemy.MaleAttackDist);
        Assert.DoesNotContain("Shot", Output.ToString());
    }

    [Fact]
    public void AWeaponWithNoFireSoundFiresInSilence()
    {
        Ally.gameObject.SetActive(false);
        Enemy.Weapons[0].FireSound = new AudioClip[0];
        Player.transform.position = new Vector3(0, 1, 10);
        Assert.True(Run(() => Enemy.Weapons[0].AmmoIn == 3, 10));
        Assert.DoesNotContain("Shot", Output.ToString());
    }
}
