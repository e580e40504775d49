/// <summary>
/// Animated dummies of a transition corridor.
/// </summary>
public class AnimatedDummiesChain : AnimatedDummies
{
}
