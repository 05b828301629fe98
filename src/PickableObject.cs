using UnityEngine;

/// <summary>
/// Marks an object (with a Rigidbody) that a character can pick up and throw (GTAThirdPersonCharacter.PickUpObject).
/// </summary>
public class PickableObject : MonoBehaviour
{
}
