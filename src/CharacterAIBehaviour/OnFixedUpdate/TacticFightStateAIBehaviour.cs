using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate
{
	/// <summary>
	/// An Enemy-fraction AI character fights the player by turns: it keeps around the player (Reposition, Idle for
	/// FightIdleTime) and, while the player's FightningController lets it, prepares (PreperingMeleeAttackTime), runs in
	/// and hits (DamageMultiplier, super attack by SuperAttackProbability).
	/// Shooting with a ranged weapon and leaving the fight when the target is gone or dead are AttackStateAIBehaviour's.
	/// </summary>
	public class TacticFightStateAIBehaviour : AttackStateAIBehaviour
	{
		public enum TacticFightAIState { Reposition, Idle, PrepareToAttack, GoToTarget, Attack }

		private const float _fightDistance = 3f;

		private const float _meleeAttackDistance = 1.2f;

		private TacticFightAIState _state;

		private float _stateTimer;

		private Vector3 _repositionOffset;

		public TacticFightAIState State
		{
			get { return _state; }
		}

		public TacticFightStateAIBehaviour(AICharacter character)
			: base(character)
		{
			Reposition(_characterAI.AttackTarget);
		}

		public override void OnFixedUpdate()
		{
			Transform target = _characterAI.AttackTarget;
			if (!target || !target.gameObject.activeInHierarchy || target.GetComponent<CharLife>().CurrentHealth <= 0f || _characterController.currentWeapon is RangedWeapon)
			{
				base.OnFixedUpdate();
				return;
			}

			float distance = Vector3.Distance(_transform.position, target.position);
			bool mayAttack = FightningController.Instance.IsActiveEnemy(_characterController);
			_stateTimer -= Time.fixedDeltaTime;
			_characterAI.FollowPoint = Vector3.zero;
			_characterAI.CurrentSpeed = _characterAI.walkSpeed;

			switch (_state)
			{
				case TacticFightAIState.Reposition:
					_characterAI.FollowPoint = target.position + _repositionOffset;
					if (distance > 2f * _fightDistance)
					{
						_characterAI.CurrentSpeed = _characterAI.runSpeed;
					}
					if ((_characterAI.FollowPoint - _transform.position).magnitude < 1f)
					{
						SetState(TacticFightAIState.Idle, _characterAI.FightIdleTime);
					}
					break;
				case TacticFightAIState.Idle:
					if (distance > 2f * _fightDistance)
					{
						Reposition(target);
					}
					else if (_stateTimer <= 0f && mayAttack)
					{
						SetState(TacticFightAIState.PrepareToAttack, _characterAI.PreperingMeleeAttackTime);
					}
					break;
				case TacticFightAIState.PrepareToAttack:
					if (!mayAttack)
					{
						Reposition(target);
					}
					else if (_stateTimer <= 0f)
					{
						SetState(TacticFightAIState.GoToTarget, 0f);
					}
					break;
				case TacticFightAIState.GoToTarget:
					_characterAI.FollowPoint = target.position;
					_characterAI.CurrentSpeed = _characterAI.runSpeed;
					if (!mayAttack)
					{
						Reposition(target);
					}
					else if (distance < _meleeAttackDistance)
					{
						_characterController.MeleeAttack(_characterAI.DamageMultiplier, target, Random.value < _characterAI.SuperAttackProbability);
						SetState(TacticFightAIState.Attack, 0f);
					}
					break;
				case TacticFightAIState.Attack:
					if (!_characterController.melleAttackInProgress)
					{
						Reposition(target);
					}
					break;
			}

			if (_state == TacticFightAIState.Idle || _state == TacticFightAIState.PrepareToAttack)
			{
				Vector3 toTarget = _transform.InverseTransformPoint(target.position).normalized;
				_characterController.Rotate(toTarget.z > 0f ? toTarget.x : Mathf.Sign(toTarget.x));
			}
		}

		/// <summary>
		/// Goes to a point at the fight distance from the target, on a random side of the way from the target to this character
		/// </summary>
		private void Reposition(Transform target)
		{
			_repositionOffset = Quaternion.Euler(0f, Random.Range(-90f, 90f), 0f) * (_transform.position - target.position).normalized * _fightDistance;
			SetState(TacticFightAIState.Reposition, 0f);
		}

		private void SetState(TacticFightAIState state, float time)
		{
			_state = state;
			_stateTimer = time;
			_characterAI.PreperingMeleeAttackNow = state == TacticFightAIState.PrepareToAttack;
			_characterController.M_Animator.SetBool("SwitchToFight", state == TacticFightAIState.Idle || state == TacticFightAIState.PrepareToAttack);
		}
	}
}
