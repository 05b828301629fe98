using System;
using UnityEngine;

/// <summary>
/// Scene hub of the characters' events: a character was damaged (by the source object) or died.
/// </summary>
public class NPCEventMaster : MonoBehaviour
{
    public static NPCEventMaster Instance;

    public event Action<CharLife, GameObject, float> OnNPCDamaged;
    public event Action<CharLife> OnNPCDied;

    void Awake()
    {
        Instance = this;
    }

    public void NPCDamaged(CharLife charLife, GameObject source, float damage)
    {
        if (OnNPCDamaged != null)
            OnNPCDamaged(charLife, source, damage);
    }

    public void NPCDied(CharLife charLife)
    {
        if (OnNPCDied != null)
            OnNPCDied(charLife);
    }
}
