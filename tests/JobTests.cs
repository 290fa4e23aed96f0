using UnityEngine;
using Xunit;

public class JobTests : SceneTests
{
    [Fact]
    public void APlayerAheadOfTheEyeTurnsTheEnemyAndItsAllyToAttack()
    {
        Player.transform.position = new Vector3(0, 1, 10);
        Engine.Frame(ExampleScene.Step);

        Assert.Equal(AIState.Attack, Enemy.state);
        Assert.Same(Player.transform, Enemy.Enemy);
        Assert.Same(Player.transform, Ally.Enemy);
        Assert.NotEqual(AIState.Patrul, Ally.state);
    }

    [Fact]
    public void ARepositionRunsAtRunSpeedToASurfacePointAndReturnsToAttack()
    {
        Ally.gameObject.SetActive(false);
        Enemy.state = AIState.Attack;
        Enemy.Enemy = Player.transform;
        Enemy.AttackRepeat = 10;
        Player.transform.position = new Vector3(0, 1, 8);
        Assert.True(Run(() => Enemy.state == AIState.ChangePos && !Enemy.Agent.isStopped, 10));
        Vector3 from = Enemy.transform.position;
        float speed = 0;
        float vertical = 0;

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
        Run(() => false, 0.2f);
        Assert.Equal(0, Enemy.curSpeed);
    }
}
