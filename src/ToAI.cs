/*
 * Passes ApplyDamage and Damage messages from a ragdoll body part on to its AIMain.
 */
using UnityEngine;

public class ToAI : MonoBehaviour {

    public AIMain AI;
    void ApplyDamage(float dmg)
    {
        AI.ApplyDamage(dmg);
    }
    void Damage(float dmg)
    {
        AI.ApplyDamage(dmg);
    }
}
