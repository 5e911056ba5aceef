/// <summary>
/// Two choices for overlaps: do nothing, or cut after a collision.
/// </summary>
public enum overlapHandlingChoices
{
    Do_Nothing,
    Cut_After_Collision
}
