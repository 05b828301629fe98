/// <summary>
/// The character is flying (GTAThirdPersonCharacter.IsFlying).
/// </summary>
public class FlyState : AbstractState
{
}
