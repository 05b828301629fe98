/// <summary>
/// How a fraction stands toward another (FractionMap): fear below 0 flees, above 0 fights; respect takes sides.
/// A struct, so the default relation (0, 0) of a new map is usable.
/// </summary>
[System.Serializable]
public struct CharacterRelation
{
    public float fear;
    public float respect;
}
