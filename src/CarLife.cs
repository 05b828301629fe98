using UnityEngine;

/// <summary>
/// Marks the root of a car (beside its GTAVehicleAdapter); named by the traffic events.
/// </summary>
public class CarLife : MonoBehaviour
{
}
