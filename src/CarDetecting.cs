using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// The player's way into cars: while enabled, the "Use" button gets into the nearest car in reach,
/// or out of the car it is in.
/// </summary>
public class CarDetecting : MonoBehaviour
{
    [SerializeField] private float _detectingDistance = 5f;

    private GTAThirdPersonCharacter _character;

    void Awake()
    {
        _character = GetComponent<GTAThirdPersonCharacter>();
    }

    void Update()
    {
        if (!Input.GetButtonDown("Use"))
            return;

        if (_character.SitInCarController != null)
        {
            _character.SitInCar(null);
            return;
        }

        CarSeatsSystem nearest = null;
        float nearestDistance = _detectingDistance;
        foreach (CarSeatsSystem car in FindObjectsOfType<CarSeatsSystem>())
        {
            float distance = Vector3.Distance(car.transform.position, transform.position);
            if (distance < nearestDistance)
            {
                nearest = car;
                nearestDistance = distance;
            }
        }

        if (nearest != null)
            _character.SitInCar(nearest.transform);
    }
}
