/*
 * Spawns a random prefab of its NPC type at its own position and rotation, criminals unless set.
 */
using UnityEngine;

public class SpawnPointNPCAsset : MonoBehaviour
{
    [SerializeField] private NpcTypes.NpcType _npcType = NpcTypes.NpcType.criminals;

    public Transform SpawnNpc()
    {
        return Instantiate(NpcAsset.Instance.GetRandomNpc(_npcType), transform.position, transform.rotation);
    }
}
