/*
 * Leads a character to a followed car and, after it stays near the car for the full delay, pulls
 * out the human driver and attacks them. Ejection also needs the character to be standable and the
 * car to move slower than 5 units per second. The constructor falls back to Neutral when there is
 * no car, seat system or driver, and losing the car restores the previous state.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

namespace CharacterAIBehaviour.OnFixedUpdate
{
	public class GetOutFromCarAIBehaviour : AIBehaviour
	{
		private float _getoutTimer;

		private float _getoutDelay = 3f;

		public GetOutFromCarAIBehaviour(AICharacter character)
			: base(character)
		{
			if (_characterAI.FollowTarget == null || _characterAI.FollowTarget.GetComponentInChildren<CarSeatsSystem>() == null || _characterAI.FollowTarget.GetComponentInChildren<CarSeatsSystem>().HumanDriver == null)
			{
				_characterAI.FollowPoint = Vector3.zero;
				_characterAI.ChangeState(AICharacterState.Neutral);
			}
		}

		public override void OnFixedUpdate()
		{
			if (_characterAI.FollowTarget == null)
			{
				_characterAI.ChangeState(_characterAI.PreviousState);
				return;
			}
			_characterAI.FollowPoint = _characterAI.FollowTarget.position;
			_characterAI.CurrentSpeed = _characterAI.runSpeed;
			if (Vector3.Distance(_transform.position, _characterAI.FollowTarget.position) > 4f)
			{
				_getoutTimer = 0f;
				return;
			}
			// Time adds up from fixed steps and resets whenever the character drifts beyond four
			// units, so the three seconds must be spent in range without a break.
			if (_getoutTimer < _getoutDelay)
			{
				_getoutTimer += Time.fixedDeltaTime;
				return;
			}
			if (_characterController.GetIsStandable() && _characterAI.FollowTarget.GetComponent<Rigidbody>().velocity.magnitude < 5f && _characterAI.FollowTarget.GetComponentInChildren<CarSeatsSystem>() && _characterAI.FollowTarget.GetComponentInChildren<CarSeatsSystem>().HumanDriver)
			{
				_characterAI.FollowTarget.GetComponentInChildren<CarSeatsSystem>().HumanDriver.GetComponent<GTAThirdPersonCharacter>().SitInCar(null, false);
				_characterAI.Attack(_characterAI.FollowTarget.GetComponentInChildren<CarSeatsSystem>().HumanDriver);
			}
			// The timer resets whether or not ejection happened, so a failed attempt waits another
			// full delay.
			_getoutTimer = 0f;
		}
	}
}
