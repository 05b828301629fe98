using System.Collections;
using UnityEngine;

/// <summary>
/// A character's shield (a child of the character): in the left arm or on the back (spine). Thrown from the arm, it
/// flies ahead of the character and comes back into the arm.
/// </summary>
public class ShieldController : MonoBehaviour
{
    public enum ShieldPosition { inArm, onBack }

    [SerializeField]
    private float _flyDistance = 10f;
    [SerializeField]
    private float _flySpeed = 20f;

    private ShieldPosition _actualShieldPosition = ShieldPosition.onBack;
    private Animator _owner;

    public ShieldPosition ActualShieldPosition
    {
        get { return _actualShieldPosition; }
    }

    void Awake()
    {
        _owner = GetComponentInParent<Animator>();
    }

    public void TakeShied(bool take)
    {
        _actualShieldPosition = take ? ShieldPosition.inArm : ShieldPosition.onBack;
        transform.SetParent(_owner.GetBoneTransform(take ? HumanBodyBones.LeftHand : HumanBodyBones.Spine));
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    public void ThrowShield()
    {
        StartCoroutine(Fly());
    }

    private IEnumerator Fly()
    {
        Vector3 end = transform.position + _owner.transform.forward * _flyDistance;
        transform.SetParent(null);
        while (transform.position != end)
        {
            transform.position = Vector3.MoveTowards(transform.position, end, _flySpeed * Time.deltaTime);
            yield return null;
        }

        Transform arm = _owner.GetBoneTransform(HumanBodyBones.LeftHand);
        while (transform.position != arm.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, arm.position, _flySpeed * Time.deltaTime);
            yield return null;
        }
        TakeShied(true);
    }
}
