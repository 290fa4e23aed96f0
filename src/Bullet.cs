using UnityEngine;

/// <summary>
/// Bullet sends what it hits ApplyDamage with its DMG, which ToAI passes on from a ragdoll body,
/// and is gone.
/// </summary>
public class Bullet : MonoBehaviour
{
    public float DMG;
    void OnCollisionEnter(Collision collision)
    {
        collision.collider.gameObject.SendMessage("ApplyDamage", DMG);
        Destroy(gameObject);
    }
}
