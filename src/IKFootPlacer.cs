/*
 * Both feet go through the same ground probe on each OnAnimatorIK call, using the Animator given
 * at construction.
 */
using UnityEngine;

/// <summary>
/// Puts the character's feet on the ground under them by foot IK.
/// </summary>
public class IKFootPlacer
{
    private readonly Animator _animator;

    public IKFootPlacer(Animator animator)
    {
        _animator = animator;
    }

    public void OnAnimatorIK()
    {
        PlaceFoot(AvatarIKGoal.LeftFoot, HumanBodyBones.LeftFoot);
        PlaceFoot(AvatarIKGoal.RightFoot, HumanBodyBones.RightFoot);
    }

    private void PlaceFoot(AvatarIKGoal foot, HumanBodyBones bone)
    {
        RaycastHit hit;
        // The ray starts 0.3 above the bone and is 0.6 long, so it finds ground up to 0.3 below
        // the foot.
        bool grounded = Physics.Raycast(_animator.GetBoneTransform(bone).position + Vector3.up * 0.3f, Vector3.down,
            out hit, 0.6f);
        // With no ground hit the weight is 0, so the point set next has no effect.
        _animator.SetIKPositionWeight(foot, grounded ? 1 : 0);
        _animator.SetIKPosition(foot, hit.point);
    }
}
