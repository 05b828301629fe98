using UnityEngine;

/// <summary>
/// An object a character carries in a hand (GTAThirdPersonCharacter.ObjectInHand): its body rests while carried and
/// it is put at the hand each IK pass; the carrier drops it when it is destroyed.
/// </summary>
public class CarrybleObject : MonoBehaviour
{
    [SerializeField]
    private float _carryingAnimation = 1f;
    [SerializeField]
    private AvatarIKGoal _bodyPartForConnect = AvatarIKGoal.RightHand;

    private Rigidbody _rigidbody;

    public event System.Action OnDestroyObject;

    public float CarryingAnimation
    {
        get { return _carryingAnimation; }
    }

    public AvatarIKGoal BodyPartForConnect
    {
        get { return _bodyPartForConnect; }
    }

    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    public void OnTake()
    {
        _rigidbody.isKinematic = true;
    }

    public void OnDrop()
    {
        _rigidbody.isKinematic = false;
    }

    public void PositionByPivot(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
    }

    void OnDestroy()
    {
        if (OnDestroyObject != null)
            OnDestroyObject();
    }
}
