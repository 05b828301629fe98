using UnityEngine;

/// <summary>
/// The game's side of a car (on its root, beside RCC_CarControllerV3): what a character drives.
/// </summary>
public class GTAVehicleAdapter : MonoBehaviour
{
}
