using UnityEngine;

/// <summary>
/// On the camera rig: enabled when the player holds a picked-up object.
/// </summary>
public class PickingUpObjectCamera : MonoBehaviour
{
}
