/*
 * Gives an AIMain its target: every 2 s while it patrols, it scans a sphere of Radius for a
 * collider tagged with the AI's enemy name. If that collider lies within MaxAngle of the eye's
 * forward direction, the AI switches to Attack. It also sends SetEnemy to each object that shares
 * this object's tag within EngageDistance, itself included, so nearby allies take the same target.
 * The loop destroys this component once the AIMain is gone.
 */
using UnityEngine;

public class EnemyChecker : MonoBehaviour
{
    public AIMain AIMain;
    string EnemyTag;
    [Header("Место глаза")]
    public Transform Eye;
    Transform tr;
    public LayerMask Mask;
    public float Radius = 50;
    Transform enemy;
    Transform myTransform;
    public float MaxAngle = 35;
    public float EngageDistance = 50;
    void Start()
    {
        myTransform = transform;
        // EngageDistance is squared so it can be compared with sqrMagnitude. The default of 50
        // becomes 2500.
        EngageDistance = EngageDistance * EngageDistance;
        EnemyTag = AIMain.MyEnemyName;
        AutoUpdate();
    }

    void AutoUpdate()
    {
        if (AIMain.state == AIState.Patrul)
        {
            Collider[] cols = Physics.OverlapSphere(transform.position, Radius);
            foreach (Collider col in cols)
            {
                if (col.tag == EnemyTag)
                {
                    enemy = col.transform;
                    if (Vector3.Angle(Eye.forward, enemy.position - Eye.position) < MaxAngle)
                    {
                        AIMain.Enemy = enemy;
                        AIMain.state = AIState.Attack;
                        GameObject[] allies = GameObject.FindGameObjectsWithTag(tag);
                        Vector3 MyPos = myTransform.position;
                        foreach (GameObject x in allies)
                        {
                            if ((x.transform.position - MyPos).sqrMagnitude < EngageDistance)
                            {
                                x.SendMessage("SetEnemy", enemy);
                            }
                        }
                    }
                    // Only the first tagged collider is examined, whether or not it is in view.
                    break;
                }
            }
        }
        if (!AIMain)
        {
            Destroy(this);
        }
        Invoke("AutoUpdate", 2f);
    }
    void SetEnemy(Transform Enemy)
    {
        AIMain.Enemy = Enemy;
        AIMain.state = AIState.Attack;
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        // Once Start has run, EngageDistance holds the square of the range.
        Gizmos.DrawWireSphere(transform.position, myTransform != null ? Mathf.Sqrt(EngageDistance) : EngageDistance);
    }
}
