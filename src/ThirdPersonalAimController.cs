using UnityEngine;

/// <summary>
/// Turns the character's spine toward the aim target, given in the fire spot's space (zero: no aim, spine straight).
/// </summary>
public class ThirdPersonalAimController
{
    private readonly Transform _spine;
    private readonly Transform _transform;

    public ThirdPersonalAimController(Animator animator, Transform transform)
    {
        _spine = animator.GetBoneTransform(HumanBodyBones.Spine);
        _transform = transform;
    }

    public void ManualUpdate(Vector3 aimTargetPos)
    {
        if (aimTargetPos == Vector3.zero)
            _spine.rotation = _transform.rotation;
        else
            _spine.rotation = _transform.rotation * Quaternion.LookRotation(aimTargetPos);
    }
}
