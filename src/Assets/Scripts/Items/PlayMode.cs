/// <summary>
/// The two ways a level can be played: normal or mirrored.
/// </summary>
public enum PlayMode
{
    normal,
    mirror
}
