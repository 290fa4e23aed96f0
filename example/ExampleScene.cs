using System.Linq;
using UnityEngine;

/// <summary>
/// The example scene, built in code as a Unity scene and its prefabs would be: a level with hide
/// zones, an enemy, its ally and the player. The example program and the tests both start here.
/// </summary>
public class ExampleScene
{
    public const float Step = 0.02f;
    public AIMain Enemy;
    public AIMain Ally;
    public GameObject Player;
    public HideZoneControl ZoneControl;
    public Rigidbody BulletPrefab;
    GameObject prefabs;

    static GameObject Make(string name, GameObject parent, Vector3 position)
    {
        GameObject g = new GameObject(name);
        g.transform.position = position;
        g.transform.parent = parent == null ? null : parent.transform;
        return g;
    }

    static BoxCollider Box(string name, GameObject parent, Vector3 position, Vector3 size, int layer)
    {
        BoxCollider box = Make(name, parent, position).AddComponent<BoxCollider>();
        box.size = size;
        box.gameObject.layer = layer;
        return box;
    }

    Rigidbody BulletLike(string name)
    {
        Rigidbody body = Make(name, prefabs, Vector3.zero).AddComponent<Rigidbody>();
        body.gameObject.AddComponent<Bullet>();
        body.tag = "Bullet";
        return body;
    }

    static AudioClip Sound(string name)
    {
        return new AudioClip { name = name };
    }

    static AnimationClip Clip(float length)
    {
        return new AnimationClip { length = length };
    }

    public static ExampleScene Build()
    {
        Engine.Clear();
        ExampleScene scene = new ExampleScene();
        // Prefabs are kept under an inactive holder, out of play; their clones are active.
        scene.prefabs = Make("Prefabs", null, Vector3.zero);
        scene.prefabs.SetActive(false);
        scene.BulletPrefab = scene.BulletLike("Bullet");

        GameObject level = Make("Level", null, Vector3.zero);
        // The floor's top is at height 1, where the enemies and the player stand.
        Box("Floor", level, new Vector3(0, 0.5f, 0), new Vector3(200, 1, 200), 0);
        Box("Wall", level, new Vector3(6, 1.5f, 21), new Vector3(6, 3, 1), 0);
        Box("Wall", level, new Vector3(-10, 1.5f, 8), new Vector3(1, 3, 6), 0);
        GameObject system = Make("System", null, Vector3.zero);
        system.tag = "System";
        scene.ZoneControl = system.AddComponent<HideZoneControl>();
        Make("HideZone", null, new Vector3(6, 1, 23)).tag = "HideZone";
        Make("HideZone", null, new Vector3(-12, 1, 8)).tag = "HideZone";

        scene.Enemy = scene.MakeEnemy("Enemy", new Vector3(0, 1, 0), new Vector3(0, 1, 10), new Vector3(8, 1, 10));
        scene.Ally = scene.MakeEnemy("Ally", new Vector3(30, 1, 10), new Vector3(30, 1, 0), new Vector3(36, 1, 0));

        // The player: a root collider on a layer that line of sight leaves out, and a hitbox on a
        // layer that it meets, both a hair above its feet. It starts far out of sight.
        BoxCollider body = Box("Player", null, new Vector3(0, 1, 150), new Vector3(0.8f, 1.8f, 0.8f), 10);
        body.center = new Vector3(0, 0.91f, 0);
        scene.Player = body.gameObject;
        scene.Player.tag = "Player";
        Box("Hitbox", scene.Player, scene.Player.transform.position, new Vector3(0.6f, 1.6f, 0.6f), 8).center = new Vector3(0, 0.81f, 0);
        return scene;
    }

    /// <summary>
    /// An enemy as its prefab would be: it stands at the first waypoint, facing the second, and its
    /// eye looks a little down at the ground ahead.
    /// </summary>
    AIMain MakeEnemy(string name, params Vector3[] route)
    {
        Vector3 at = route[0];
        GameObject root = Make(name, null, at);
        root.tag = "Enemy";
        AIMain ai = root.AddComponent<AIMain>();
        EnemyChecker checker = root.AddComponent<EnemyChecker>();
        ai.Agent = root.AddComponent<NavMeshAgent>();
        ai.animator = root.AddComponent<Animator>();
        ai.SoundHere = root.AddComponent<AudioSource>();
        GameObject wayPoints = Make("WayPoints", root, at);
        wayPoints.AddComponent<WayPointManager>().WayPoints = route.Select(p => Make("WayPoint", wayPoints, p).transform).ToArray();
        checker.AIMain = ai;
        checker.Eye = Make("Eye", root, at + new Vector3(0, 1.5f, 0.2f)).transform;
        checker.Eye.rotation = Quaternion.LookRotation(new Vector3(0, -0.5f, 1));
        ai.CheckHere = Make("CheckHere", root, at + new Vector3(0, 1.4f, 0.3f)).transform;
        ai.RandomCasts = new[] { Vector3.right, Vector3.forward, Vector3.right * -1, Vector3.forward * -1 }.Select(d =>
        {
            Transform cast = Make("RandomCast", root, at + Vector3.up).transform;
            cast.rotation = Quaternion.LookRotation(d - Vector3.up * 0.12f);
            return cast;
        }).ToArray();
        ai.WeaponSpawnPoint = Make("WeaponSpawnPoint", root, at + new Vector3(0.3f, 0, 0.3f)).transform;
        ai.RagdollControl = Make("RagdollControl", root, at);
        Box("Hips", ai.RagdollControl, at + new Vector3(0, 0.6f, 0), new Vector3(0.4f, 0.4f, 0.3f), 9).gameObject.AddComponent<Rigidbody>();
        Box("Chest", ai.RagdollControl, at + new Vector3(0, 1.1f, 0), new Vector3(0.5f, 0.6f, 0.3f), 9).gameObject.AddComponent<Rigidbody>();
        Box("Head", ai.RagdollControl, at + new Vector3(0, 1.55f, 0), new Vector3(0.3f, 0.3f, 0.3f), 9).gameObject.AddComponent<Rigidbody>();
        ai.Weapons = new[] { Weapon(root, "Rifle", WeaponState.Rifle, 6, 20), Weapon(root, "Pistol", WeaponState.Pistol, 3, 15) };
        ai.MaleBullet = BulletLike("MaleBullet");
        ai.FirePistol = Clip(0.8f);
        ai.FireRifle = Clip(0.8f);
        ai.MalePistol = Clip(1);
        ai.MaleRifle = Clip(1);
        ai.ReloadPistol = Clip(1.5f);
        ai.ReloadRifle = Clip(2);
        ai.IdleTime = 2;
        ai.MaleAttackDist = 2;
        ai.StopFindDist = 40;
        ai.statePatrul = AIStatePatrul.Idle;
        ai.List = 1 << 0 | 1 << 8;
        return ai;
    }

    EnemyWeapon Weapon(GameObject root, string name, WeaponState type, int ammo, float distance)
    {
        Vector3 at = root.transform.position + new Vector3(0.25f, 1.2f, 0.3f);
        GameObject weapon = Make(name, root, at);
        GameObject muzzle = Make("Muzzle", weapon, at + new Vector3(0, 0, 0.5f));
        muzzle.SetActive(false);
        GameObject dropped = Make(name + "Prefab", prefabs, Vector3.zero);
        dropped.tag = "Weapon";
        return new EnemyWeapon
        {
            Name = name,
            WeaponType = type,
            AmmoIn = ammo,
            AmmoMax = ammo,
            AmmoHave = ammo,
            Weapon = weapon,
            Point = Make("Point", weapon, at + new Vector3(0, 0, 0.4f)).transform,
            Bullet = BulletPrefab,
            WeaponPrefab = dropped,
            Muzzle = muzzle,
            AttackDistance = distance,
            FireSound = new[] { Sound(name + "Shot") },
            MeleeSound = new[] { Sound(name + "Punch") },
            ReloadSound = Sound(name + "Reload"),
            DMG = 10
        };
    }

    /// <summary>
    /// Runs frames until done answers true, or the given seconds run out.
    /// </summary>
    public static bool RunUntil(System.Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds; t += Step)
        {
            Engine.Frame(Step);
            if (done())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the player where the enemy's eye looks, at the given distance.
    /// </summary>
    public void PlacePlayerAhead(AIMain ai, float distance)
    {
        Vector3 ahead = ai.transform.position + ai.transform.forward * distance;
        Player.transform.position = new Vector3(ahead.x, 1, ahead.z);
    }

    /// <summary>
    /// Fires a clone of the Bullet prefab from the given point, as the player's gun would.
    /// </summary>
    public void Shoot(Vector3 from, Vector3 target, float damage)
    {
        Rigidbody bullet = Object.Instantiate(BulletPrefab, from, Quaternion.LookRotation(target - from));
        bullet.GetComponent<Bullet>().DMG = damage;
        bullet.AddForce(bullet.transform.forward * 10000);
    }
}
