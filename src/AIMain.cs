/*
 * Drives one enemy character through patrol, attack and reposition states on a self-rescheduling
 * timer, steering a NavMeshAgent and an Animator. Start fills the waypoints and squares the
 * distances, then AutoUpdate reruns itself by Invoke. On each pass it uses the current state to
 * start the Invoke ramps for walk speed and weapon raise, the fire and melee coroutines, or the
 * Reload coroutine. Those coroutines share flags such as FiringNaw and ReloadingNaw with
 * AutoUpdate. AutoUpdate starts no new action while a flag is set and relies on the coroutine to
 * clear it. Damage arrives through ApplyDamage, and health at or below zero turns the body into a
 * ragdoll.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public enum AIState
{
    Patrul,
    Attack,
    Die,
    ChangePos
}
/// <summary>
/// One weapon slot: AmmoIn is the loaded count, AmmoHave the reserve, and AmmoMax the amount loaded
/// and taken from the reserve on each reload.
/// </summary>
[System.Serializable]
public class EnemyWeapon
{
    public string Name;
    public WeaponState WeaponType;
    public int AmmoIn;
    public int AmmoMax;
    public int AmmoHave;
    public GameObject Weapon;
    public Transform Point;
    public Rigidbody Bullet;
    public GameObject WeaponPrefab;
    public GameObject Muzzle;
    [Header("Минимальная дистанция стрельбы")]
    public float AttackDistance;
    [Header("Назначится автоматом")]
    public float PreAttackDistance;
    public AudioClip[] FireSound;
    public AudioClip[] MeleeSound;
    public AudioClip ReloadSound;
    public float DMG;
    public int AmmoFire = 1;
    public float BulletSpeed = 10;

}
public enum AIStatePatrul
{
    Go,
    Idle
}
public class AIMain : MonoBehaviour
{
    public string MyEnemyName = "Player";
    public NavMeshAgent Agent;
    [Header("Дистанция Остановки")]
    public float StopDist = 2;
    [Header("Дистанция прекращения следования")]
    public float StopFindDist = 15;
    [Header("Idle время")]
    public float IdleTime = 5;
    private float UpdateTime = 2;
    [Header("Время повтора атаки")]
    public float AttackRepeat = 2;
    //WayPoint
    private WayPointManager WayPointManager;
    private Vector3[] WayPoints;

    private Vector3 curWayPoint;
    //End
    public Animator animator;
    public AIState state;
    public AIStatePatrul statePatrul;
    private bool AgentGo;
    private float LastIdleTime;
    private int WayPointId;
    private Transform myTransform;
    private Color c = Color.white;
    private bool LastStateGo;

    //Selecting AttackTarget
    public Transform Enemy;
    /// <summary>
    /// Squared distance to Enemy, refreshed on each Attack pass.
    /// </summary>
    private float curDist;
    private Vector3 myPos;
    [Header("Место проверки полязрения")]
    public Transform CheckHere;
    private Vector3 CheckPos;
    private Vector3 EnemyPos;
    private float LastAttack;
    public float AmmoIn = 0;
    //End
    //Ragdoll Control
    [Header("Контроль Ragdoll")]
    public GameObject RagdollControl;
    private Rigidbody[] rgs;
    //End
    //Animation
    public float curSpeed;
    public AnimationClip FirePistol;
    public AnimationClip FireRifle;
    public AnimationClip MalePistol;
    public AnimationClip MaleRifle;
    public AnimationClip ReloadPistol;
    public AnimationClip ReloadRifle;
    //End
    //CurWeapon
    public EnemyWeapon[] Weapons;
    public EnemyWeapon curWeapon;
    bool ReloadingNaw;
    bool FiringNaw;
    public float health = 100;
    [Header("Вытрелы и ожидание")]
    public int maxFireAndRepeat = 3;
    [Header("Скорость ходьбы")]
    public float NormalSpeed = 3.5f;
    [Header("Скорость бега")]
    public float RunSpeed = 8;
    [Header("Ближний бой")]
    public float MaleAttackDist;
    float NormalASpeed = 0.2f;
    float RunASPeed = 1;
    int curWeaponID;
    //HideZone
    private HideZoneControl ZoneControl;
    //SoungHere
    public AudioSource SoundHere;
    //Fire
    float curFire;
    /// <summary>
    /// True once FireOne has brought animator layer 1 fully up; FireZero clears it.
    /// </summary>
    bool WeaponUped;
    /// <summary>
    /// Time after which Update lowers a raised weapon; FireOne sets it 5 s ahead.
    /// </summary>
    float LastFire;
    /// <summary>
    /// Set when movement asks for the weapon to be lowered, so the request is made once; FireOne
    /// clears it.
    /// </summary>
    bool LastLock;
    bool oneFireNaw;
    bool zeroFireNaw;
    int curFired;
    //RandomMove
    public Transform[] RandomCasts;
    bool Randomed;
    bool SetRandom;
    Vector3 LockHit;
    float LastRandomTime;
    float AnimSpeed;
    bool SetSpeedNaw;
    bool OneRandom;
    /// <summary>
    /// Bounds for the random draws in Update and AutoUpdate: a draw from Random.Range(int.MinValue,
    /// int.MaxValue) lands between -1000000000 and 1000000000 with a chance of about 2e9 / 4.29e9,
    /// roughly 47 %.
    /// </summary>
    int thalf;
    int lhalf;
    //WeaponSpawn
    public Transform WeaponSpawnPoint;
    bool Dead;
    public Rigidbody MaleBullet;
    public LayerMask List;
    #region Speed
    /// <summary>
    /// Start squares StopFindDist and MaleAttackDist, and StartWeapons squares each AttackDistance,
    /// so they can be compared against sqrMagnitude values: 15 becomes 225. StopDist is cubed, so 2
    /// becomes 8 (about 2.8 squared), which gives the arrival checks room past the agent's stopping
    /// distance of StopDist. Start must run once only, or the values change again.
    /// </summary>
    void Start()
    {
        thalf = 1000000000;
        lhalf = -1000000000;
        OneRandom = true;
        StartWeapons(0);
        // Needs an object tagged System that carries HideZoneControl; Reload asks it for cover
        // points.
        ZoneControl = GameObject.FindWithTag("System").GetComponent<HideZoneControl>();
        rgs = RagdollControl.GetComponentsInChildren<Rigidbody>();
        // rgs, filled just above, must exist before SetBlood attaches a ToAI to each body part.
        SetRagdoll(RagdollState.Animated);
        SetBlood();
        myTransform = transform;
        Agent.stoppingDistance = StopDist;
        StopDist = StopDist * StopDist * StopDist;
        StopFindDist = StopFindDist * StopFindDist;
        MaleAttackDist = MaleAttackDist * MaleAttackDist;
        // The waypoint transforms are copied to positions once, so moving the waypoint objects
        // later does not change the patrol.
        WayPointManager = GetComponentInChildren<WayPointManager>();
        List<Vector3> WP = new List<Vector3>(0);
        foreach (Transform T in WayPointManager.WayPoints)
        {
            WP.Add(T.position);
        }
        WayPoints = WP.ToArray();
        AutoUpdate();
    }
    /// <summary>
    /// Ramps the Vertical animator float toward AnimSpeed by 10 × deltaTime per call and
    /// reschedules itself one frame later. At 60 fps each step adds about 0.17, so a target of 0.2
    /// is reached on the second step. The ramp ends and snaps to AnimSpeed as soon as AgentGo is
    /// false.
    /// </summary>
    void SpeedGo()
    {
        SetSpeedNaw = true;
        curSpeed += Time.deltaTime * 10;
        if (curSpeed < AnimSpeed && AgentGo)
        {
            Invoke("SpeedGo", Time.deltaTime);
            Agent.speed = NormalSpeed;
        }
        else
        {
            SetSpeedNaw = false;
            curSpeed = AnimSpeed;
        }
        animator.SetFloat("Vertical", curSpeed);
    }
    /// <summary>
    /// Same ramp with RunASPeed as the target and RunSpeed on the agent; ChangePos uses it for the
    /// reposition run.
    /// </summary>
    void SpeedRun()
    {
        curSpeed += Time.deltaTime * 10;
        Agent.speed = RunSpeed;
        if (curSpeed < RunASPeed && AgentGo)
        {
            Invoke("SpeedRun", Time.deltaTime);
        }
        else
        {
            curSpeed = RunASPeed;
        }
        animator.SetFloat("Vertical", curSpeed);
    }
    /// <summary>
    /// Ramps Vertical down to zero and sets OneRandom, so Update draws a new walk animation speed.
    /// Callers that clear AgentGo first, as the patrol and attack stops do, reach zero in a single
    /// step. The ChangePos arrival keeps AgentGo true and so ramps down gradually.
    /// </summary>
    void SpeedIdle()
    {
        OneRandom = true;
        curSpeed -= Time.deltaTime * 10;
        if (curSpeed > 0 && AgentGo)
        {
            Invoke("SpeedIdle", Time.deltaTime);
        }
        else
        {
            curSpeed = 0;
        }
        animator.SetFloat("Vertical", curSpeed);
    }
    #endregion
    void Update()
    {
        foreach (Transform T in RandomCasts)
        {
            Debug.DrawRay(T.position, T.forward);
        }

        // Lowers a raised weapon once LastFire has passed, unless a raise or lower is already
        // running or a movement lowering holds LastLock; ChangePos lowers the weapon itself.
        if (!LastLock && WeaponUped && LastFire < Time.timeSinceLevelLoad && !zeroFireNaw && !oneFireNaw)
        {
            if (state != AIState.ChangePos)
            {
                FireZero();

            }
        }
        // After Start and after each SpeedIdle, this chooses whether the next walk plays the run
        // animation value 1 or the walk value 0.2; SpeedGo still moves the agent at NormalSpeed.
        if (OneRandom)
        {
            int Lucky = Random.Range(int.MinValue, int.MaxValue);
            if (Lucky > lhalf && Lucky < thalf)
            {
                AnimSpeed = RunASPeed;
            }
            else
            {
                AnimSpeed = NormalASpeed;
            }
            OneRandom = false;
        }
        DrawPath(Agent.path);
    }
    /// <summary>
    /// Editor line display of the agent's path, white, red or yellow by path status.
    /// </summary>
    void DrawPath(NavMeshPath path)
    {

        if (path.corners.Length < 2)
            return;
        switch (path.status)
        {
            case NavMeshPathStatus.PathComplete:
                c = Color.white;
                break;
            case NavMeshPathStatus.PathInvalid:
                c = Color.red;
                break;
            case NavMeshPathStatus.PathPartial:
                c = Color.yellow;
                break;
        }

        Vector3 previousCorner = path.corners[0];

        for (int i = 1; i < path.corners.Length; i++)
        {
            Vector3 currentCorner = path.corners[i];
            Debug.DrawLine(previousCorner, currentCorner, c);
            previousCorner = currentCorner;
        }
    }
    void PlaySound(AudioClip sound)
    {
        SoundHere.PlayOneShot(sound);
    }
    /// <summary>
    /// Hides the held weapon and its muzzle, drops a copy of its prefab at WeaponSpawnPoint, hands
    /// the bones to physics and removes this component. Dead stops ApplyDamage from calling Die
    /// again before the Destroy takes effect at the end of the frame.
    /// </summary>
    void Die()
    {
        curWeapon.Weapon.SetActive(false);
        Dead = true;
        curWeapon.Muzzle.SetActive(false);
        Instantiate(curWeapon.WeaponPrefab, WeaponSpawnPoint.position, WeaponSpawnPoint.rotation);
        state = AIState.Die;
        SetRagdoll(RagdollState.Ragdolled);
        animator.enabled = false;
        Destroy(this);
    }

    /// <summary>
    /// Raises animator layer 1 by deltaTime per frame, so the weapon comes up over about one
    /// second. When it is done, it sets WeaponUped, releases LastLock and sets LastFire 5 s ahead
    /// for Update's automatic lowering. oneFireNaw marks the ramp as running.
    /// </summary>
    void FireOne()
    {
        oneFireNaw = true;
        curFire += Time.deltaTime;
        if (curFire < 1)
        {
            Invoke("FireOne", Time.deltaTime);
        }
        else
        {
            curFire = 1;
            WeaponUped = true;
            LastLock = false;
            LastFire = Time.timeSinceLevelLoad + 5;
            oneFireNaw = false;
        }
        animator.SetLayerWeight(1, curFire);
    }
    /// <summary>
    /// Mirror of FireOne: lowers layer 1 to zero over about one second and clears WeaponUped;
    /// zeroFireNaw marks it as running.
    /// </summary>
    void FireZero()
    {
        zeroFireNaw = true;
        curFire -= Time.deltaTime;
        if (curFire > 0)
        {
            Invoke("FireZero", Time.deltaTime);
        }
        else
        {
            curFire = 0;
            WeaponUped = false;
            zeroFireNaw = false;
        }
        animator.SetLayerWeight(1, curFire);
    }
    void Fire()
    {
        StartCoroutine("fire");
    }
    /// <summary>
    /// Shows the flash after a third of time and hides it half of time later; with time 0.3 s it
    /// appears at 0.1 s and is gone at 0.25 s.
    /// </summary>
    IEnumerator Muzzle(GameObject muzzle, float time)
    {
        yield return new WaitForSeconds(time / 3);
        muzzle.SetActive(true);
        yield return new WaitForSeconds(time / 2);
        muzzle.SetActive(false);
    }
    /// <summary>
    /// Raises the weapon, waits frame by frame until WeaponUped, then fires maxFireAndRepeat
    /// bullets spaced by a sixteenth of the pistol or rifle fire clip. FiringNaw, set by Attack, is
    /// cleared only after a further 1.5 s, which keeps AutoUpdate from starting another attack.
    /// </summary>
    IEnumerator fire()
    {
        if (!oneFireNaw)
        {
            FireOne();
        }
        while (!WeaponUped)
        {
            yield return new WaitForEndOfFrame();
        }
        StartCoroutine(Muzzle(curWeapon.Muzzle, FirePistol.length / 8 * maxFireAndRepeat));
        while (curFired < maxFireAndRepeat)
        {
            if (curWeapon.FireSound.Length > 0)
            {
                PlaySound(curWeapon.FireSound[Random.Range(0, curWeapon.FireSound.Length)]);
            }
            if (!oneFireNaw)
            {
                FireOne();
            }
            // LastAttack moves AttackRepeat seconds past each shot, so the next attack waits that
            // long after the last bullet.
            LastAttack = Time.timeSinceLevelLoad + AttackRepeat;
            curWeapon.Point.LookAt(EnemyPos);
            Rigidbody bullet = Instantiate(curWeapon.Bullet, curWeapon.Point.position, curWeapon.Point.rotation);
            // The force is forward × 1000 × BulletSpeed; the default of 10 gives 10000.
            bullet.AddForce(bullet.transform.forward * 1000 * curWeapon.BulletSpeed);
            bullet.GetComponent<Bullet>().DMG = curWeapon.DMG;
            // Each shot spends AmmoFire, so with the default of 1 and maxFireAndRepeat 3 a burst
            // spends 3. AutoUpdate clamps a negative AmmoIn to 0 on its next pass.
            curWeapon.AmmoIn -= curWeapon.AmmoFire;
            if (curWeapon.WeaponType == WeaponState.Pistol)
            {
                yield return new WaitForSeconds(FirePistol.length / 16);
            }
            if (curWeapon.WeaponType == WeaponState.Rifle)
            {
                yield return new WaitForSeconds(FireRifle.length / 16);
            }
            curFired++;
        }
        yield return new WaitForSeconds(1.5f);
        curFired = 0;
        FiringNaw = false;

    }
    void MaleFire()
    {
        animator.SetBool("Male", true);
        StartCoroutine("Malefire");
    }
    /// <summary>
    /// Plays a melee sound, waits half the melee clip and spawns MaleBullet aimed at EnemyPos as
    /// the hit. It then waits the other half before clearing Male and FiringNaw.
    /// </summary>
    IEnumerator Malefire()
    {
        if (curWeapon.MeleeSound.Length > 0)
        {
            PlaySound(curWeapon.MeleeSound[Random.Range(0, curWeapon.MeleeSound.Length)]);
        }
        if (curWeapon.WeaponType == WeaponState.Pistol)
        {
            yield return new WaitForSeconds(MalePistol.length / 2);
        }
        if (curWeapon.WeaponType == WeaponState.Rifle)
        {
            yield return new WaitForSeconds(MaleRifle.length / 2);
        }
        LastAttack = Time.timeSinceLevelLoad + MaleRifle.length;
        curWeapon.Point.LookAt(EnemyPos);
        Rigidbody bullet = Instantiate(MaleBullet, curWeapon.Point.position, curWeapon.Point.rotation);
        bullet.AddForce(bullet.transform.forward * 1000 * curWeapon.BulletSpeed);
        if (curWeapon.WeaponType == WeaponState.Pistol)
        {
            yield return new WaitForSeconds(MalePistol.length / 2);
        }
        if (curWeapon.WeaponType == WeaponState.Rifle)
        {
            yield return new WaitForSeconds(MaleRifle.length / 2);
        }
        animator.SetBool("Male", false);
        FiringNaw = false;
    }
    /// <summary>
    /// Moves to cover first when HideZoneControl reports a zone closer than 1000 squared units,
    /// about 31.6 units. The walk ends when a Linecast from the agent to the enemy hits something
    /// or the zone is within StopDist. myPos and EnemyPos are fields that AutoUpdate keeps
    /// refreshing while in Attack.
    /// </summary>
    IEnumerator Reload()
    {
        float DistTo;
        Vector3 point = ZoneControl.GetNearZone(myPos, EnemyPos, out DistTo);
        if (DistTo < 1000)
        {
            Agent.destination = point;
            Agent.Resume();
            if (!LastLock && WeaponUped && !zeroFireNaw)
            {
                LastLock = true;
                FireZero();
            }
            SpeedGo();
            bool seePlayer = true;
            while (seePlayer)
            {
                if (Physics.Linecast(myPos, EnemyPos) || (myPos - point).sqrMagnitude < StopDist)
                {
                    seePlayer = false;
                }
                // Polls roughly every ten frames.
                yield return new WaitForSeconds(Time.deltaTime * 10);
            }
        }
        Agent.Stop();
        PlaySound(curWeapon.ReloadSound);
        animator.SetFloat("Vertical", 0);
        animator.SetBool("Reload", true);
        if (curWeapon.WeaponType == WeaponState.Pistol)
        {
            // Waits the reload clip less 0.05 s, so the refill and the clearing of Reload happen
            // just before the clip ends.
            yield return new WaitForSeconds(ReloadPistol.length - 0.05f);
        }
        if (curWeapon.WeaponType == WeaponState.Rifle)
        {
            yield return new WaitForSeconds(ReloadRifle.length - 0.05f);
        }
        // Loads AmmoMax and takes AmmoMax from the reserve, clamped at 0: with AmmoMax 30 and
        // AmmoHave 20 the result is 30 loaded and 0 in reserve.
        curWeapon.AmmoIn = curWeapon.AmmoMax;
        curWeapon.AmmoHave -= curWeapon.AmmoMax;
        if (curWeapon.AmmoHave < 0)
        {
            curWeapon.AmmoHave = 0;
        }
        animator.SetBool("Reload", false);
        // Clearing ReloadingNaw lets AutoUpdate steer and attack again.
        ReloadingNaw = false;
    }
    #region WeaponUpdate
    /// <summary>
    /// Shows only the weapon whose Name matches, makes it current and sets the Pistol and Rifle
    /// animator bools. With no match, every weapon is hidden and curWeapon keeps its old value.
    /// </summary>
    void UpdateWeapons(string Weapon)
    {
        foreach (EnemyWeapon x in Weapons)
        {
            x.Weapon.SetActive(false);
            if (x.Name == Weapon)
            {
                x.Weapon.SetActive(true);
                curWeapon = x;
            }

        }
        if (curWeapon.WeaponType == WeaponState.Pistol)
        {
            animator.SetBool("Pistol", true);
            animator.SetBool("Rifle", false);
        }
        else if (curWeapon.WeaponType == WeaponState.Rifle)
        {
            animator.SetBool("Pistol", false);
            animator.SetBool("Rifle", true);
        }
    }
    /// <summary>
    /// Same selection by index. AutoUpdate calls it with 1 when the rifle is empty, so Weapons
    /// needs at least two entries.
    /// </summary>
    void UpdateWeapons(int id)
    {
        foreach (EnemyWeapon x in Weapons)
        {
            x.Weapon.SetActive(false);
        }
        curWeapon = Weapons[id];
        curWeapon.Weapon.SetActive(true);
        if (curWeapon.WeaponType == WeaponState.Pistol)
        {
            animator.SetBool("Pistol", true);
            animator.SetBool("Rifle", false);
        }
        else if (curWeapon.WeaponType == WeaponState.Rifle)
        {
            animator.SetBool("Pistol", false);
            animator.SetBool("Rifle", true);
        }

        curWeaponID = id;
    }
    /// <summary>
    /// Also keeps each raw AttackDistance in PreAttackDistance before squaring it: a range of 20
    /// stays 20 there and becomes 400 for the sqrMagnitude tests.
    /// </summary>
    void StartWeapons(int id)
    {
        foreach (EnemyWeapon x in Weapons)
        {
            x.Weapon.SetActive(false);
            x.PreAttackDistance = x.AttackDistance;
            x.AttackDistance = x.AttackDistance * x.AttackDistance;
        }
        curWeapon = Weapons[id];
        curWeapon.Weapon.SetActive(true);
        if (curWeapon.WeaponType == WeaponState.Pistol)
        {
            animator.SetBool("Pistol", true);
            animator.SetBool("Rifle", false);
        }
        else if (curWeapon.WeaponType == WeaponState.Rifle)
        {
            animator.SetBool("Pistol", false);
            animator.SetBool("Rifle", true);
        }

        curWeaponID = id;
    }
    #endregion
    /// <summary>
    /// One decision pass for the current state; it ends by scheduling itself again.
    /// </summary>
    void AutoUpdate()
    {
        if (curWeapon.AmmoIn < 0)
        {
            curWeapon.AmmoIn = 0;
        }
        if (curWeapon.AmmoHave < 0)
        {
            curWeapon.AmmoHave = 0;
        }
        #region SearchControl
        #region Patrul
        if (state == AIState.Patrul)
        {
            UpdateTime = Time.deltaTime;

            // Starts the next leg when the idle time has run out, or at once when a chase has just
            // been given up (LastStateGo).
            if ((statePatrul == AIStatePatrul.Idle && !AgentGo && LastIdleTime < Time.timeSinceLevelLoad) || LastStateGo)
            {
                LastStateGo = false;
                AgentGo = true;
                // Wraps around: with three waypoints, index 2 goes to 3 and then back to 0.
                // WayPointId starts at 0, so the first leg heads to WayPoints[1] when there is
                // more than one waypoint.
                WayPointId++;
                if (WayPointId == WayPoints.Length)
                {
                    WayPointId = 0;
                }
                curWayPoint = WayPoints[WayPointId];
                Agent.destination = curWayPoint;
                statePatrul = AIStatePatrul.Go;
                if (!LastLock && WeaponUped)
                {
                    LastLock = true;
                    FireZero();
                }
                Agent.Resume();
                SpeedGo();
            }
            else if (statePatrul == AIStatePatrul.Go && AgentGo)
            {
                // Arrival compares the squared distance with the cubed StopDist, 8 for the default
                // of 2, then idles for IdleTime seconds.
                if ((transform.position - curWayPoint).sqrMagnitude <= StopDist)
                {
                    Agent.Stop();
                    statePatrul = AIStatePatrul.Idle;
                    LastIdleTime = Time.timeSinceLevelLoad + IdleTime;
                    AgentGo = false;
                    SpeedIdle();
                }
            }
        }
        #endregion
        #region Attack
        else if (state == AIState.Attack)
        {
            EnemyPos = Enemy.position;
            myPos = myTransform.position;
            CheckPos = CheckHere.position;
            UpdateTime = Time.deltaTime;
            curDist = (myPos - Enemy.position).sqrMagnitude;
            //Randomd
            Debug.Log(curDist);
            // While in weapon range and not reloading, each pass after LastRandomTime has about a
            // 47 % chance of switching to ChangePos. Randomed blocks further draws until the
            // reposition ends.
            if (!Randomed && !ReloadingNaw && Time.timeSinceLevelLoad > LastRandomTime && (curDist < curWeapon.AttackDistance))
            {
                int Lucky = Random.Range(int.MinValue, int.MaxValue);
                if (Lucky > lhalf && Lucky < thalf)
                {
                    state = AIState.ChangePos;
                    SetRandom = true;
                    Randomed = true;
                }

            }
            //End
            if (!ReloadingNaw)
            {
                // Chases the enemy's position except during a reload, which steers to cover
                // instead.
                Agent.destination = EnemyPos;
            }
            //Check
            Debug.DrawLine(CheckPos, EnemyPos);

            #region Dist
            // Past StopFindDist the agent gives up the chase and resumes patrol, and a reposition
            // drawn in this same pass is dropped.
            if (curDist > StopFindDist)
            {
                LastStateGo=true;
                state = AIState.Patrul;
                Randomed = false;

            }
            else
            {
                #region  Attack
                if (curDist < curWeapon.AttackDistance || curDist < MaleAttackDist)
                {
                    // Engages when ammo is loaded, or when an empty pistol with no reserve is
                    // within melee range.
                    if (curWeapon.AmmoIn > 0 || (curWeapon.WeaponType == WeaponState.Pistol && curWeapon.AmmoHave == 0 && curWeapon.AmmoIn == 0 && curDist < MaleAttackDist))
                    {

                        // Turns toward the enemy by a Slerp factor of 15 × deltaTime per pass
                        // while engaging.
                        myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(EnemyPos - myPos), 15 * Time.deltaTime);

                        Debug.DrawLine(CheckPos, EnemyPos, Color.red);

                        //Ray Set
                        RaycastHit hit;
                        //End
                        if (Physics.Linecast(CheckPos, EnemyPos, out hit, List))
                        {
                            // Angle is how far forward is off the direction to the enemy: facing
                            // it straight gives 180 − 180 = 0, and facing away gives 180.
                            float Angle = Mathf.Abs(Vector3.Angle(myPos - EnemyPos, myTransform.forward) - 180);
                            //Selecting Weapon
                            if (curWeapon.AmmoIn == 0 && curWeapon.AmmoHave == 0 && curWeapon.WeaponType == WeaponState.Rifle && !ReloadingNaw && !FiringNaw)
                            {
                                UpdateWeapons(1);
                            }
                            Debug.LogError(hit.collider.tag + " " + MyEnemyName + " " + hit.collider.name);
                            // The hit collider's parent must be tagged MyEnemyName. The 2 unit slack
                            // is compared against the unsquared weapon range.
                            if (hit.collider.transform.parent != null && hit.collider.transform.parent.tag == MyEnemyName && hit.distance - 2 < curWeapon.PreAttackDistance && !FiringNaw)
                            {
                                // Ranged attacks need the enemy within 7 degrees of forward, while
                                // in melee range 50 degrees is enough; LastAttack enforces the
                                // pause after the previous attack.
                                if ((Angle < 7 || (Angle < 50 && curDist < MaleAttackDist)) && LastAttack < Time.timeSinceLevelLoad)
                                {
                                    AgentGo = false;
                                    Debug.Log("Bad " + curDist + " " + MaleAttackDist);


                                    // Fires when ammo remains and the enemy is between melee range
                                    // and weapon range, strikes in melee when closer, and
                                    // otherwise walks on with the weapon lowered.
                                    if ((curWeapon.AmmoIn > 0 || curWeapon.AmmoHave > 0) && curDist > MaleAttackDist && curDist < curWeapon.AttackDistance)
                                    {
                                        Agent.Stop();
                                        SpeedIdle();
                                        Attack();
                                        Debug.Log("Stop");
                                    }
                                    else if (curDist < MaleAttackDist && LastAttack < Time.timeSinceLevelLoad)
                                    {
                                        Agent.Stop();
                                        SpeedIdle();
                                        MaleAttack();
                                    }
                                    else if (LastAttack < Time.timeSinceLevelLoad)
                                    {
                                        SpeedGo();
                                        if (!LastLock && WeaponUped && !zeroFireNaw)
                                        {
                                            LastLock = true;
                                            FireZero();
                                        }
                                        Agent.Resume();
                                        Debug.Log("GO");
                                    }
                                }
                                else if (Angle > 7)
                                {
                                    Agent.Stop();
                                    animator.SetFloat("Vertical", 0);
                                    AgentGo = false;
                                }
                            }
                            else
                            {
                                // Line of sight not on the enemy, or beyond the unsquared range:
                                // walks toward the enemy with the weapon lowered.
                                if (!ReloadingNaw && !FiringNaw)
                                {
                                    if (!LastLock && WeaponUped && !zeroFireNaw)
                                    {
                                        LastLock = true;
                                        FireZero();
                                    }
                                    Debug.Log("GO2");
                                    Agent.Resume();
                                    SpeedGo();
                                    AgentGo = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Nothing loaded: switches an empty rifle, reloads from the reserve, or
                        // keeps approaching.
                        if (curWeapon.AmmoIn == 0 && curWeapon.AmmoHave == 0 && curWeapon.WeaponType == WeaponState.Rifle && !ReloadingNaw && !FiringNaw)
                        {
                            UpdateWeapons(1);
                        }
                        else if (curWeapon.AmmoIn == 0 && curWeapon.AmmoHave > 0 && !ReloadingNaw && !FiringNaw)
                        {
                            ReloadingNaw = true;
                            StartCoroutine("Reload");
                        }
                        else if (!ReloadingNaw && !FiringNaw)
                        {

                            AgentGo = true;
                            if (!LastLock && WeaponUped && !zeroFireNaw && !oneFireNaw)
                            {
                                LastLock = true;
                                FireZero();
                            }
                            Agent.Resume();
                            SpeedGo();
                        }
                    }

                }
                else
                {
                    // Outside both ranges, the same three choices apply as when nothing is loaded.
                    if (curWeapon.AmmoIn == 0 && curWeapon.AmmoHave == 0 && curWeapon.WeaponType == WeaponState.Rifle && !ReloadingNaw && !FiringNaw)
                    {
                        UpdateWeapons(1);
                    }
                    else if (curWeapon.AmmoIn == 0 && curWeapon.AmmoHave > 0 && !ReloadingNaw && !FiringNaw)
                    {
                        ReloadingNaw = true;
                        StartCoroutine("Reload");
                    }
                    else if (!ReloadingNaw && !FiringNaw)
                    {

                        AgentGo = true;
                        if (!LastLock && WeaponUped && !zeroFireNaw && !oneFireNaw)
                        {
                            LastLock = true;
                            FireZero();
                        }
                        Agent.Resume();
                        SpeedGo();
                    }
                }
                #endregion
            }
            #endregion
        }
        #endregion
        #region ChangePos
        else if (state == AIState.ChangePos)
        {
            // The first pass picks a point and runs to it with the weapon lowered. Later passes
            // wait for arrival within StopDist, then set a 5 s pause before the next random
            // reposition and return to Attack.
            if (Randomed)
            {
                myPos = myTransform.position;
                if (!ReloadingNaw && !FiringNaw && SetRandom)
                {
                    FireZero();
                    bool ok = false;
                    RaycastHit hit;
                    // This draws random probes until one ray hits an untagged collider within 15
                    // units. If none does within ten draws for each probe, the point is where it
                    // stands, so it arrives at once and attacks again.
                    int tries = RandomCasts.Length * 10;
                    do
                    {
                        Transform CurRandomCast = RandomCasts[Random.Range(0, RandomCasts.Length)];
                        if (Physics.Raycast(CurRandomCast.position, CurRandomCast.forward, out hit, 15) && hit.collider.CompareTag("Untagged"))
                        {
                            ok = true;
                        }
                    } while (!ok && --tries > 0);
                    if (!ok)
                    {
                        hit.point = myPos;
                    }
                    Agent.destination = hit.point;
                    Agent.Resume();
                    AgentGo = true;
                    SpeedRun();
                    // LockHit keeps the chosen point for the arrival checks.
                    LockHit = hit.point;
                    SetRandom = false;
                }
                else if (!SetRandom)
                {
                    if ((myPos - LockHit).sqrMagnitude < StopDist)
                    {
                        LastRandomTime = Time.timeSinceLevelLoad + 5;
                        Agent.Stop();
                        SpeedIdle();
                        state = AIState.Attack;
                        Randomed = false;
                    }
                }
            }
        }
        #endregion
        #endregion
        // This schedules the next pass. The interval is the last frame's deltaTime, or 2 s until
        // one has been set.
        Invoke("AutoUpdate", UpdateTime);
    }

    /// <summary>
    /// Tags each ragdoll rigidbody Team1 and adds a ToAI that passes hits on that body part to
    /// ApplyDamage.
    /// </summary>
    void SetBlood()
    {
        foreach (Rigidbody R in rgs)
        {
            R.tag = "Team1";
            ToAI ai= R.gameObject.AddComponent<ToAI>();
            ai.AI = this;
        }
    }
    /// <summary>
    /// Animated makes the bones kinematic and gravity-free so the Animator drives them, while
    /// Ragdolled hands them to physics; rgs is fetched again on each call.
    /// </summary>
    void SetRagdoll(RagdollState state)
    {
        rgs = RagdollControl.GetComponentsInChildren<Rigidbody>();
        if (state == RagdollState.Animated)
        {
            foreach (Rigidbody R in rgs)
            {
                R.isKinematic = true;
                R.useGravity = false;
            }
        }
        else if (state == RagdollState.Ragdolled)
        {
            foreach (Rigidbody R in rgs)
            {
                R.isKinematic = false;
                R.useGravity = true;
            }
        }
    }

    /// <summary>
    /// FiringNaw is set before the coroutine starts, so AutoUpdate starts no second attack until
    /// the coroutine clears it.
    /// </summary>
    void Attack()
    {
        FiringNaw = true;
        Fire();
    }
    void MaleAttack()
    {
        FiringNaw = true;
        MaleFire();
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, StopDist * curWeapon.BulletSpeed);
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, StopFindDist * curWeapon.BulletSpeed);
    }
    /// <summary>
    /// Reached directly or through ToAI; health can fall below zero, and only the first drop to
    /// zero or below calls Die.
    /// </summary>
    public void ApplyDamage(float dmg)
    {
        health -= dmg;
        if (health <= 0 && !Dead)
        {
            Die();
        }
    }
}
