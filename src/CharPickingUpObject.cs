/*
 * Tracks one picked object through three states. Setting CurrentObject starts lifting. GetPicked
 * then makes that object kinematic, parents it at the hand's origin and marks it held. GetDropped
 * unparents it, gives it back to physics and returns to idle; ThrowObject drops it and launches it
 * along the character's facing. GetPicked needs CurrentObject set first; dropping and throwing
 * need a held object.
 */
using UnityEngine;

/// <summary>
/// A character picking up an object: lifting the current object, holding it in the hand, throwing or dropping it.
/// </summary>
public class CharPickingUpObject : MonoBehaviour
{
    public enum PickingState { idle, lifting, holding }

    [SerializeField]
    private float _throwSpeed = 10f;

    private PickingState _pickingUpState;
    private PickableObject _currentObject;
    private PickableObject _pickedObject;

    public PickingState PickingUpState
    {
        get { return _pickingUpState; }
    }

    public PickableObject CurrentObject
    {
        get { return _currentObject; }
        set
        {
            _currentObject = value;
            // Any assignment, null included, puts the state back to lifting.
            _pickingUpState = PickingState.lifting;
        }
    }

    public PickableObject PickedObject
    {
        get { return _pickedObject; }
    }

    public void GetPicked(Transform hand)
    {
        _pickedObject = _currentObject;
        _pickedObject.GetComponent<Rigidbody>().isKinematic = true;
        _pickedObject.transform.SetParent(hand);
        _pickedObject.transform.localPosition = Vector3.zero;
        _pickingUpState = PickingState.holding;
    }

    public void ThrowObject()
    {
        Rigidbody body = _pickedObject.GetComponent<Rigidbody>();
        // The body is taken before GetDropped clears _pickedObject. The velocity is set after the
        // body stops being kinematic; facing +z with speed 10 gives (0, 0, 10).
        GetDropped();
        body.velocity = transform.forward * _throwSpeed;
    }

    public void GetDropped()
    {
        _pickedObject.transform.SetParent(null);
        _pickedObject.GetComponent<Rigidbody>().isKinematic = false;
        _pickedObject = null;
        _pickingUpState = PickingState.idle;
    }
}
