using UnityEngine;

/// <summary>
/// Switches a character between animation and ragdoll: while ragdolled its Animator is off, and its body may push NPCs.
/// </summary>
public class RagdollHelper : MonoBehaviour
{
    public bool ragdolled;

    private Animator _animator;

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void ManualFixedUpdate()
    {
        _animator.enabled = !ragdolled;
    }

    public bool AccessPushNPC()
    {
        return ragdolled;
    }
}
