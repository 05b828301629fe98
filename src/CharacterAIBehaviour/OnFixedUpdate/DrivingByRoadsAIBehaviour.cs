using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate
{
	/// <summary>
	/// The AI character drives its car by roads to a random target and then to the next one: the car's
	/// RCC_AICarController steers to a target moved point by point along StaticDrivingByRoadsPathBuilder's path,
	/// until the character gets out of the car
	/// </summary>
	public class DrivingByRoadsAIBehaviour : AIBehaviour
	{
		private const float _pointPassRadius = 5f;

		private RCC_AICarController _carAI;

		private Transform _car;

		private Transform _carTarget;

		private Vector3[] _path = new Vector3[0];

		private int _pointIndex;

		public DrivingByRoadsAIBehaviour(AICharacter character)
			: base(character)
		{
			_car = _characterController.SitInCarController.Vehicle.transform;
			_carAI = _car.GetComponent<RCC_AICarController>();
			if (!_carAI)
			{
				_carAI = _car.gameObject.AddComponent<RCC_AICarController>();
			}
			_carAI.limitSpeed = true;
			_carAI.maximumSpeed = 40;
			_carAI.nextWaypointPassRadius = 3;
			_carAI.enabled = true;
			_carTarget = new GameObject("DrivingByRoadsTarget").transform;
			_carTarget.position = _car.position;
			_carAI.SetTarget(_carTarget);
			TrafficEventMaster.Instance.OnGetOutTheCar += OnGetOutTheCar;
		}

		public override void OnFixedUpdate()
		{
			if (_pointIndex >= _path.Length)
			{
				StaticDrivingByRoadsPathBuilder.CalculatePathByRoads(_car, StaticDrivingByRoadsPathBuilder.GetRandomTargetPosition(_car.position, Vector3.zero), out _path);
				_pointIndex = 0;
			}

			while (_pointIndex < _path.Length && Vector3.Distance(_car.position, _path[_pointIndex]) < _pointPassRadius)
			{
				_pointIndex++;
			}
			if (_pointIndex < _path.Length)
			{
				_carTarget.position = _path[_pointIndex];
			}
		}

		private void OnGetOutTheCar(CharLife charLife, CarLife carLife)
		{
			if (charLife.transform != _transform)
			{
				return;
			}
			TrafficEventMaster.Instance.OnGetOutTheCar -= OnGetOutTheCar;
			_carAI.enabled = false;
			Object.Destroy(_carTarget.gameObject);
		}
	}
}
