using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// The player's energy: the stamina of the player's character (a super attack gives back a hit's stamina cost,
/// 0.1 * 0.425, and spends more).
/// </summary>
public static class ControllerEnegryPlayer
{
    private static GTAThirdPersonCharacter Player
    {
        get { return CharParameters_Kostil.inst.GetComponent<GTAThirdPersonCharacter>(); }
    }

    public static float CurrentEnergy
    {
        get { return Player.staminaParam; }
        set { Player.staminaParam = value; }
    }

    public static float MaxEnergy
    {
        get { return Player.staminaMaxParam; }
    }
}
