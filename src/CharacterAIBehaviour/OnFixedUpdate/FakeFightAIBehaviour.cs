/*
 * Steers the character at its attack target on every physics step, and does nothing when there is
 * no target. Beyond 1.5 units it runs toward the target. Within range it stands in fight stance
 * and builds up a timer. Once the timer passes the preparation time, it melee attacks and restarts
 * the timer.
 */
using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate
{
	public class FakeFightAIBehaviour : AIBehaviour
	{
		private float _distanceToTarget;

		private float _preparingAttackTimer;

		private Animator _animator;

		public FakeFightAIBehaviour(AICharacter character)
			: base(character)
		{
			_animator = _characterController.M_Animator;
		}

		public override void OnFixedUpdate()
		{
			if (!_characterAI.AttackTarget)
			{
				return;
			}
			_distanceToTarget = Vector3.Distance(_characterAI.AttackTarget.transform.position, _transform.position);
			_characterController.Rotate(TurnToFightingTarget(_characterAI.AttackTarget));
			if (_distanceToTarget > 1.5f)
			{
				_animator.SetBool("SwitchToFight", false);
				_characterAI.FollowPoint = _characterAI.AttackTarget.position;
				_characterAI.CurrentSpeed = _characterAI.runSpeed;
			}
			else if (_preparingAttackTimer < _characterAI.PreperingMeleeAttackTime)
			{
				_preparingAttackTimer += Time.deltaTime;
				_characterController.Move(Vector3.zero, false, false);
				_animator.SetBool("SwitchToFight", true);
			}
			else
			{
				_characterController.MeleeAttack(0f, _characterAI.AttackTarget, false);
				_preparingAttackTimer = 0f;
			}
		}

		/// <summary>
		/// Returns the sideways part of the unit direction to the target when the target is ahead,
		/// so a target straight ahead gives 0. A target behind gives a full turn of ±1 toward its
		/// side, so one behind and to the right gives 1.
		/// </summary>
		private float TurnToFightingTarget(Transform target)
		{
			Vector3 vector = _transform.InverseTransformPoint(target.position).normalized;
			if (vector.z > 0f)
			{
				return vector.x;
			}
			if (vector.x > 0f)
			{
				return 1f;
			}
			return -1f;
		}
	}
}
