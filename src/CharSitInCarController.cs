using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Takes its character into a car as the driver and out again. GTAThirdPersonCharacter.SitInCar adds it and
/// switches physics and animation at each state.
/// idle: walks to the driver door; entering: gets in through it; sitting: drives the car (HumanDriver, Vehicle);
/// after Exit(door) it gets out through that door: exitComplited, and the component goes.
/// </summary>
public class CharSitInCarController : MonoBehaviour
{
    public enum CharState { idle, entering, sitting, exitComplited }

    [SerializeField] private float _walkSpeed = 2f;
    [SerializeField] private float _doorTime = 1f; // time to get in or out through a door

    private CharState _curState;
    private CarSeatsSystem _currentCar;
    private GTAVehicleAdapter _vehicle;
    private GTAThirdPersonCharacter _character;
    private CarDoor _door; // the door it is going through
    private float _doorTimer;

    public CharState CurState
    {
        get { return _curState; }
        set
        {
            _curState = value;
            if (value == CharState.sitting)
                Sit();
        }
    }

    public CarSeatsSystem CurrentCar { get { return _currentCar; } set { _currentCar = value; } }

    public GTAVehicleAdapter Vehicle { get { return _vehicle; } }

    void Awake()
    {
        _character = GetComponent<GTAThirdPersonCharacter>();
    }

    void FixedUpdate()
    {
        if (_curState == CharState.idle)
        {
            _character.Move(Vector3.zero, false, false); // its own walk stops while it goes to the door
            Vector3 door = _currentCar.DriverDoor.transform.position;
            transform.position = Vector3.MoveTowards(transform.position, door, _walkSpeed * Time.fixedDeltaTime);
            if (transform.position == door)
            {
                _curState = CharState.entering;
                UseDoor(_currentCar.DriverDoor);
                _character.SitInCar(_currentCar.transform);
            }
            return;
        }

        if (_door == null)
            return;

        _doorTimer += Time.fixedDeltaTime;
        if (_doorTimer < _doorTime)
            return;

        if (_curState == CharState.entering)
            CurState = CharState.sitting;
        else
            GetOut();
    }

    public void Exit(CarDoor door)
    {
        UseDoor(door);
    }

    private void UseDoor(CarDoor door)
    {
        if (_door)
            _door.IsOpened = false;
        _door = door;
        _doorTimer = 0;
        if (_door)
            _door.IsOpened = true;
    }

    private void Sit()
    {
        UseDoor(null);
        _vehicle = _currentCar.GetComponentInParent<GTAVehicleAdapter>();
        _currentCar.HumanDriver = transform;
        transform.SetParent(_currentCar.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        _vehicle.GetComponent<RCC_CarControllerV3>().canControl = true;
        SetPlayerCar(_vehicle.transform);
        TrafficEventMaster.Instance.GetInTheCar(GetComponent<CharLife>(), _vehicle.GetComponent<CarLife>());
    }

    private void GetOut()
    {
        transform.SetParent(null);
        transform.position = _door.transform.position;
        UseDoor(null);
        _currentCar.HumanDriver = null;
        _vehicle.GetComponent<RCC_CarControllerV3>().canControl = false;
        SetPlayerCar(null);
        CarLife carLife = _vehicle.GetComponent<CarLife>();
        _vehicle = null;
        _curState = CharState.exitComplited;
        _character.SitInCar(null);
        TrafficEventMaster.Instance.GetOutTheCar(GetComponent<CharLife>(), carLife);
        Destroy(this);
    }

    // When the player drives, the main camera's RCC_Camera follows that car.
    private void SetPlayerCar(Transform car)
    {
        if (GetComponent<GTAThirdPersonUserControl>() && Camera.main && Camera.main.transform.root.GetComponent<RCC_Camera>())
            Camera.main.transform.root.GetComponent<RCC_Camera>().playerCar = car;
    }
}
