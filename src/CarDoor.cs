using UnityEngine;

/// <summary>
/// A car door. Its transform marks the spot outside the car where a character stands to get in or out;
/// it is open while someone goes through it.
/// </summary>
public class CarDoor : MonoBehaviour
{
    public bool IsOpened;
}
