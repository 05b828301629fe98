/*
 * While the attack target is within escapeDistance, the character runs between random waypoints.
 * It picks a new one when none is set or the current one is under a unit away, and otherwise it
 * restores its previous state.
 */
using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate
{
	public class EscapeAIBehaviour : AIBehaviour
	{
		public EscapeAIBehaviour(AICharacter character)
			: base(character)
		{
		}

		public override void OnFixedUpdate()
		{
			if (_characterAI.AttackTarget == null || Vector3.Distance(_characterAI.AttackTarget.position, _transform.position) > _characterAI.escapeDistance)
			{
				_characterAI.ChangeState(_characterAI.PreviousState);
				// Vector3.zero serves as the no-waypoint marker that the escape branch tests.
				_characterAI.FollowPoint = Vector3.zero;
				_characterAI.CurrentSpeed = _characterAI.walkSpeed;
			}
			else
			{
				if (_characterAI.FollowPoint == Vector3.zero)
				{
					_characterAI.FollowPoint = GetRandomWayPoint(10f, 1);
				}
				else if ((_transform.position - _characterAI.FollowPoint).magnitude < 1f)
				{
					_characterAI.FollowPoint = GetRandomWayPoint(10f, 1);
				}
				_characterAI.CurrentSpeed = _characterAI.runSpeed;
			}
		}
	}
}
