/// <summary>
/// The game's sound volume.
/// </summary>
public static class MSound
{
    public static float volume = 1f;
}
