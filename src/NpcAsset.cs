/*
 * A Resources asset loaded on first use hands out a random prefab from the first group listed with
 * the asked NPC type.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The NPC prefabs by type: an asset in Resources ("NpcAsset").
/// </summary>
public class NpcAsset : ScriptableObject
{
    [System.Serializable]
    public class NpcGroup
    {
        public NpcTypes.NpcType npcType;
        public List<Transform> prefabs;
    }

    private static NpcAsset _instance;

    public static NpcAsset Instance
    {
        get
        {
            if (_instance == null)
                _instance = Resources.Load<NpcAsset>("NpcAsset");
            return _instance;
        }
    }

    [SerializeField] private List<NpcGroup> _npcs = new List<NpcGroup>();

    public Transform GetRandomNpc(NpcTypes.NpcType type)
    {
        // With no group of that type, Find gives null and reading prefabs throws.
        List<Transform> prefabs = _npcs.Find(group => group.npcType == type).prefabs;
        // The int Range excludes its upper end, so any listed prefab may come.
        return prefabs[Random.Range(0, prefabs.Count)];
    }
}
