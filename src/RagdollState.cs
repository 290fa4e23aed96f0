/// <summary>
/// Names the two modes a ragdoll switches between: Animated and Ragdolled.
/// </summary>
public enum RagdollState
{
    Animated,
    Ragdolled
}
