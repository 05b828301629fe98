/// <summary>
/// Kinds of NPC whose prefabs spawn points ask NpcAsset for.
/// </summary>
public static class NpcTypes
{
    public enum NpcType { footPassangers, criminals }
}
