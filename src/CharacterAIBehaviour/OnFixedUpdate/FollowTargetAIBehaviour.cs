using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate
{
	/// <summary>
	/// The AI character walks after its FollowTarget, or to the FollowPoint it was given instead, and stops near it
	/// </summary>
	public class FollowTargetAIBehaviour : AIBehaviour
	{
		private const float _stoppingDistance = 1.5f;

		private Transform _target;

		private Vector3 _point;

		public FollowTargetAIBehaviour(AICharacter character)
			: base(character)
		{
			// Follow(point) sets the point, Follow(target) clears it
			_point = _characterAI.FollowPoint;
			if (_point == Vector3.zero)
			{
				_target = _characterAI.FollowTarget;
			}
		}

		protected virtual float Speed
		{
			get { return _characterAI.walkSpeed; }
		}

		public override void OnFixedUpdate()
		{
			Vector3 point = _target ? _target.position : _point;
			_characterAI.FollowPoint = (point - _transform.position).magnitude > _stoppingDistance ? point : Vector3.zero;
			_characterAI.CurrentSpeed = Speed;
		}
	}
}
