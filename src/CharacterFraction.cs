/// <summary>
/// The side a character belongs to (GTAThirdPersonCharacter.characterFraction); FractionMap holds their relations.
/// Civilian (pedestrians, the default), Enemy (criminals), Player.
/// </summary>
public enum CharacterFraction { Civilian, Enemy, Player }
