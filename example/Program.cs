/*
 * Plays the example scene through as a script: build it, run one frame and the gizmo pass, then
 * phases that each step frames until their condition holds or their time runs out, moving the
 * player or firing a bullet between them. Each frame Watch prints a line, stamped with level time,
 * only when the enemy's or its ally's description has changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The start: builds the example scene and runs its frames, moving the player as a player would,
/// and prints a line for each change in what the enemies do.
/// </summary>
public static class Program
{
    static ExampleScene scene;
    /// <summary>
    /// Last line printed per AI; a missing key means none yet, so the first frame always prints.
    /// </summary>
    static Dictionary<AIMain, string> seen = new Dictionary<AIMain, string>();

    static string Describe(AIMain ai)
    {
        EnemyWeapon w = ai.curWeapon;
        // Patrolling shows the patrol sub-state, any other state the Enemy's name; aiming means
        // layer 1 weight exactly 1.
        return ai.state + (ai.state == AIState.Patrul ? " " + ai.statePatrul : " on " + ai.Enemy.name) + ", " + w.Name + " " + w.AmmoIn + "/" + w.AmmoHave
            + ", speed " + ai.Agent.speed + (ai.animator.GetLayerWeight(1) == 1 ? ", aiming" : "") + (w.Muzzle.activeSelf ? ", muzzle flash" : "")
            + (ai.animator.GetBool("Male") ? ", melee strike" : "") + (ai.animator.GetBool("Reload") ? ", reloading" : "") + ", health " + ai.health;
    }

    static bool Watch()
    {
        foreach (AIMain ai in new[] { scene.Enemy, scene.Ally })
        {
            string now = Describe(ai);
            if (!seen.ContainsKey(ai) || seen[ai] != now)
            {
                seen[ai] = now;
                Console.WriteLine("[{0:F2} s] {1}: {2}", Time.timeSinceLevelLoad, ai.name, now);
            }
        }
        // Always false, so Phase's || still evaluates done each frame and RunUntil(Watch, s) runs
        // all s seconds.
        return false;
    }

    static void Phase(string title, Func<bool> done, float seconds)
    {
        Console.WriteLine("== " + title + " ==");
        if (!ExampleScene.RunUntil(() => Watch() || done(), seconds))
        {
            Console.WriteLine("(not seen within " + seconds + " s)");
        }
    }

    public static void Main()
    {
        scene = ExampleScene.Build();
        AIMain enemy = scene.Enemy;
        // One frame first, so each behaviour's Start has run before the gizmos.
        Engine.Frame(ExampleScene.Step);
        Console.WriteLine("== The editor's gizmo pass ==");
        Engine.DrawGizmos();
        Phase("Patrol: to the next waypoint, idle, go on", () => enemy.statePatrul == AIStatePatrul.Idle, 10);
        Phase("Patrol: idle, then on to the next waypoint", () => enemy.statePatrul == AIStatePatrul.Go, 10);
        ExampleScene.RunUntil(Watch, 0.5f);
        scene.PlacePlayerAhead(enemy, 10);
        Phase("Spot and alert: the player walks in front of the enemy", () => enemy.state == AIState.Attack && scene.Ally.state != AIState.Patrul, 5);
        Phase("Fight: bursts, repositions, reload at a hide zone, swap to the pistol", () => enemy.curWeapon.AmmoIn == 0 && enemy.curWeapon.AmmoHave == 0 && enemy.curWeapon == enemy.Weapons[1], 120);
        Phase("Melee: the player walks up to the enemy", () =>
        {
            // Beyond 3 units (squared 9) the player is put back 1.5 ahead, squared 2.25, unless
            // the enemy's state is ChangePos.
            if (enemy.state != AIState.ChangePos && (scene.Player.transform.position - enemy.transform.position).sqrMagnitude > 9)
            {
                scene.PlacePlayerAhead(enemy, 1.5f);
            }
            return enemy.animator.GetBool("Male");
        }, 20);
        scene.Player.transform.position = new Vector3(0, 1, -90);
        Phase("Give up: the player runs far away", () => enemy.state == AIState.Patrul && enemy.statePatrul == AIStatePatrul.Go && scene.Ally.state == AIState.Patrul, 5);
        Phase("Patrol again, to a waypoint", () => enemy.statePatrul == AIStatePatrul.Idle, 20);
        Console.WriteLine("== Death: the player steps in front of the enemy and shoots its chest ==");
        scene.PlacePlayerAhead(enemy, 3);
        // RagdollControl itself holds no Rigidbody, then come Hips, Chest, Head in creation order:
        // index 1 is Chest.
        Rigidbody chest = enemy.RagdollControl.GetComponentsInChildren<Rigidbody>()[1];
        scene.Shoot(scene.Player.transform.position + Vector3.up, chest.transform.position, 100);
        ExampleScene.RunUntil(Watch, 3);
        // Counts only active Weapon-tagged objects; the weapon prefabs under the inactive Prefabs
        // holder are left out.
        Console.WriteLine("Dropped weapons: {0}; ragdoll kinematic: {1}; animator enabled: {2}; EnemyChecker left: {3}",
            GameObject.FindGameObjectsWithTag("Weapon").Length, chest.isKinematic, enemy.animator.enabled, enemy.GetComponent<EnemyChecker>() != null);
    }
}
