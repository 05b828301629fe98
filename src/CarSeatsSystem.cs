using UnityEngine;

/// <summary>
/// The seats of a car: its transform is the driver's seat, its doors are CarDoor children.
/// </summary>
public class CarSeatsSystem : MonoBehaviour
{
    public CarDoor DriverDoor;
    public CarDoor DriverPassangerDoor;
    public Transform HumanDriver;
}
