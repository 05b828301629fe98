using UnityEngine.AI;
using UnityEngine;

/// <summary>
/// The AI character is walking on the sidewalk from one random way point to the next
/// </summary>
namespace CharacterAIBehaviour.OnFixedUpdate{
	public class WalkingOnSideWalkAIBehaviour : AIBehaviour {

		public WalkingOnSideWalkAIBehaviour(AICharacter character) : base(character){

			_characterAI.FollowPoint = Vector3.zero;

		}

		public override void OnFixedUpdate ()
		{
			if (_characterAI.FollowPoint == Vector3.zero) {

				_characterAI.FollowPoint = GetRandomWayPoint (10f, 1);

			} else if ((_characterAI.FollowPoint - _transform.position).magnitude < 1) {

				_characterAI.FollowPoint = GetRandomWayPoint (10f, 1);

			}

			_characterAI.CurrentSpeed = _characterAI.walkSpeed;

		}

	}
}
