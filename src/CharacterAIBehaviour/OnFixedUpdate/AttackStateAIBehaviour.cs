/*
 * Each physics step drives an AI character's fight. It equips the best weapon it holds, follows
 * the target, aims and fires ranged weapons or winds up melee strikes, and leaves the attack state
 * one second after the target is lost, inactive or dead. Fields carry state between steps: a
 * weapon re-selection timer, an aim throttle, an attack budget that drains while attacking, and
 * cached target references.
 */
using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate
{
	public class AttackStateAIBehaviour : AIBehaviour
	{
		/// <summary>
		/// Aim scatter as a fraction of distance: at 20 units the aim point jitters up to 2 units
		/// along world X and Z.
		/// </summary>
		private const float _aimAccurancy = 0.1f;

		private Inventory _inventar;

		private const float _attackTimeLimit = 1f;

		/// <summary>
		/// Attack budget in seconds. It drops by one fixed step per attacking step and snaps to -1
		/// once below zero. When not attacking it climbs back and jumps to the full second on
		/// reaching zero, so a drained budget needs one second of rest.
		/// </summary>
		private float _attackTimeAvalible = _attackTimeLimit;

		private float _distanceToTarget;

		private float meleeAttackDistance = 1.2f;

		private float rangeAttackDistance = 30f;

		/// <summary>
		/// Starts at zero, so the first step with a live target runs weapon selection.
		/// </summary>
		private float _recalcParamsTimeStamp;

		/// <summary>
		/// Aim point on the target: its spine bone when it has an Animator, otherwise the target
		/// itself.
		/// </summary>
		private Transform _targetForAttack;

		private CharLife _targetForAttackCharLife;

		private float _lastFixedDeltaTime;

		private float _delayBeforeMeleeAttack;

		/// <summary>
		/// Negative means no exit is pending; otherwise it holds the time after which the previous
		/// state is restored.
		/// </summary>
		private float _exitAttakeStateTimeStamp = -1f;

		private float _nextTimeAiming;

		public AttackStateAIBehaviour(AICharacter character)
			: base(character)
		{
			_inventar = _characterAI.transform.GetComponent<Inventory>();
		}

		/// <summary>
		/// Sets CurrentSpeed and returns true only in the Attack state, with a non-melee weapon,
		/// against a target that is not ragdolled; false lets the caller use its own range-based
		/// speed.
		/// </summary>
		private bool SpeedUpdate()
		{
			bool result = false;
			if (_characterAI.CurrentState != AICharacterState.Attack)
			{
				return result;
			}
			RagdollHelper targetRagdoll = _characterAI.AttackTarget.GetComponent<RagdollHelper>();
			if (!_characterController || !_characterAI.AttackTarget || !targetRagdoll || targetRagdoll.ragdolled || Weapon.WeaponID.noWeapon == _characterController.currentWeapon.weaponID || _characterController.currentWeapon.weaponID == Weapon.WeaponID.baseBallMetalic || _characterController.currentWeapon.weaponID == Weapon.WeaponID.baseBallRed || _characterController.currentWeapon.weaponID == Weapon.WeaponID.baseBallWood || _characterController.currentWeapon.weaponID == Weapon.WeaponID.knife || _characterController.currentWeapon.weaponID == Weapon.WeaponID.molotov)
			{
				return result;
			}
			float distance = Vector3.Distance(_characterAI.AttackTarget.position, _characterAI.transform.position);
			// Within 0.9 units the character moves at full speed unless it roughly faces the
			// target (dot of at least 0.3), then slows to 0.3. Between 1 and 10 units the facing
			// threshold is 0.5. Any other distance, including 0.9 to 1, gives full speed.
			if (distance <= 0.9f)
			{
				Vector3 direction = (_characterAI.AttackTarget.position - _characterAI.transform.position).normalized;
				float facing = Vector3.Dot(direction, _characterAI.transform.forward);
				_characterAI.CurrentSpeed = ((facing < 0.3f) ? 1f : 0.3f);
				result = true;
			}
			else if (distance > 1f && distance <= 10f)
			{
				Vector3 direction = (_characterAI.AttackTarget.position - _characterAI.transform.position).normalized;
				float facing = Vector3.Dot(direction, _characterAI.transform.forward);
				_characterAI.CurrentSpeed = ((facing < 0.5f) ? 1f : 0.3f);
				result = true;
			}
			else
			{
				_characterAI.CurrentSpeed = 1f;
				result = true;
			}
			return result;
		}

		private bool CanAttack
		{
			get
			{
				// Low stamina or a ragdolled target also blocks attacks; callers then take the
				// refill branch, which restores a still-positive budget to full at once.
				return _attackTimeAvalible > 0f && _characterController.staminaParam > 0.1f && !TargetPlayerIsRagDolled();
			}
		}

		private void TakeBestRangedWeapon()
		{
			// A ranged weapon with ammo in hand is kept, so the order below only applies when the
			// current weapon is melee, empty or absent.
			if (_characterController.currentWeapon is RangedWeapon && _characterController.currentWeapon.WeaponAmmo > 0)
			{
				return;
			}
			// Priority: fireballs 1 to 5, then automatic, shotgun, pistol and rocketgun; the first
			// one held with bullets wins.
			Weapon.WeaponID weaponID = Weapon.WeaponID.noWeapon;
			if (Weapon.WeaponID.noWeapon == weaponID)
			{
				weaponID = CheckWeapon(Weapon.WeaponID.fireBall1);
			}
			if (Weapon.WeaponID.noWeapon == weaponID)
			{
				weaponID = CheckWeapon(Weapon.WeaponID.fireBall2);
			}
			if (Weapon.WeaponID.noWeapon == weaponID)
			{
				weaponID = CheckWeapon(Weapon.WeaponID.fireBall3);
			}
			if (Weapon.WeaponID.noWeapon == weaponID)
			{
				weaponID = CheckWeapon(Weapon.WeaponID.fireBall4);
			}
			if (Weapon.WeaponID.noWeapon == weaponID)
			{
				weaponID = CheckWeapon(Weapon.WeaponID.fireBall5);
			}
			if (Weapon.WeaponID.noWeapon == weaponID)
			{
				weaponID = CheckWeapon(Weapon.WeaponID.automatic);
			}
			if (Weapon.WeaponID.noWeapon == weaponID)
			{
				weaponID = CheckWeapon(Weapon.WeaponID.shotgun);
			}
			if (Weapon.WeaponID.noWeapon == weaponID)
			{
				weaponID = CheckWeapon(Weapon.WeaponID.pistol);
			}
			if (Weapon.WeaponID.noWeapon == weaponID)
			{
				weaponID = CheckWeapon(Weapon.WeaponID.rocketgun);
			}
			if (Weapon.WeaponID.noWeapon != weaponID)
			{
				if (_characterController.currentWeapon && _characterController.currentWeapon.weaponID != weaponID)
				{
					_characterController.TakeWeapon(weaponID);
				}
			}
			else
			{
				TakeBestMeeleeWeapon();
			}
		}

		/// <summary>
		/// Returns noWeapon as the not-found marker unless the inventory holds this weapon with
		/// bullets.
		/// </summary>
		private Weapon.WeaponID CheckWeapon(Weapon.WeaponID weapon)
		{
			if (_inventar && _inventar.HasWeapon(weapon) && _inventar.BulletsCount(weapon) > 0)
			{
				return weapon;
			}
			return Weapon.WeaponID.noWeapon;
		}

		private void TakeBestMeeleeWeapon()
		{
			// Each later check overwrites the earlier one, so the effective priority is metal bat,
			// wood bat, red bat, then knife.
			Weapon.WeaponID weaponID = Weapon.WeaponID.noWeapon;
			if (_inventar && _inventar.HasWeapon(Weapon.WeaponID.knife))
			{
				weaponID = Weapon.WeaponID.knife;
			}
			if (_inventar && _inventar.HasWeapon(Weapon.WeaponID.baseBallRed))
			{
				weaponID = Weapon.WeaponID.baseBallRed;
			}
			if (_inventar && _inventar.HasWeapon(Weapon.WeaponID.baseBallWood))
			{
				weaponID = Weapon.WeaponID.baseBallWood;
			}
			if (_inventar && _inventar.HasWeapon(Weapon.WeaponID.baseBallMetalic))
			{
				weaponID = Weapon.WeaponID.baseBallMetalic;
			}
			if (_characterController.currentWeapon && _characterController.currentWeapon.weaponID != weaponID)
			{
				_characterController.TakeWeapon(weaponID);
			}
		}

		public override void OnFixedUpdate()
		{
			// Close-range handling runs on its own 0.1 s tick. A character with a non-melee weapon
			// closer than 0.9 units strikes when the facing dot is between 0.8 and 1. Otherwise it
			// backs off with a 50 percent chance, or steps left or right with 25 percent each.
			_lastFixedDeltaTime += Time.fixedDeltaTime;
			if (_lastFixedDeltaTime >= 0.1f)
			{
				_lastFixedDeltaTime = 0f;
				if (_characterAI.CurrentState == AICharacterState.Attack)
				{
					if (_characterAI.AttackTarget == null)
					{
						return;
					}
					RagdollHelper currentRagdollHelper = _characterAI.CurrentRagdollHelper;
					if (_characterController && _characterAI.AttackTarget && currentRagdollHelper && !currentRagdollHelper.ragdolled && _characterController.currentWeapon && Weapon.WeaponID.noWeapon != _characterController.currentWeapon.weaponID && _characterController.currentWeapon.weaponID != Weapon.WeaponID.baseBallMetalic && _characterController.currentWeapon.weaponID != Weapon.WeaponID.baseBallRed && _characterController.currentWeapon.weaponID != Weapon.WeaponID.baseBallWood && _characterController.currentWeapon.weaponID != Weapon.WeaponID.knife && _characterController.currentWeapon.weaponID != Weapon.WeaponID.molotov && Vector3.Distance(_characterAI.AttackTarget.position, _characterAI.transform.position) < 0.9f)
					{
						Vector3 direction = (_characterAI.AttackTarget.position - _characterAI.transform.position).normalized;
						float facing = Vector3.Dot(direction, _characterAI.transform.forward);
						if (facing > 0.8f && facing < 1f)
						{
							_characterController.MeleeAttack(1f, null, false);
						}
						else
						{
							float value = Random.value;
							if (value < 0.5f)
							{
								_characterController.Backward();
							}
							else if (value < 0.75f)
							{
								_characterController.StepLeft();
							}
							else
							{
								_characterController.StepRight();
							}
						}
					}
				}
			}
			// The first step without a valid target stops firing and clears the aim point. Once
			// the one-second grace period passes, the previous state returns and noWeapon is
			// taken. A live target resets the pending exit.
			if (_characterAI.AttackTarget == null || !_characterAI.AttackTarget.gameObject.activeInHierarchy || (_targetForAttackCharLife && _targetForAttackCharLife.CurrentHealth <= 0f))
			{
				if (_exitAttakeStateTimeStamp < 0f)
				{
					_exitAttakeStateTimeStamp = Time.time + 1f;
					_targetForAttack = null;
					if (_characterController.currentWeapon)
					{
						_characterController.currentWeapon.StopAttack();
					}
				}
				else if (Time.time > _exitAttakeStateTimeStamp)
				{
					_characterAI.ChangeState(_characterAI.PreviousState);
					_characterController.TakeWeapon(Weapon.WeaponID.noWeapon);
				}
				return;
			}
			_exitAttakeStateTimeStamp = -1f;
			_distanceToTarget = (_transform.position - _characterAI.AttackTarget.position).magnitude;
			// The aim point and health reference are refreshed only when the cached aim transform
			// is lost.
			if (_targetForAttack == null || !_targetForAttack.gameObject.activeInHierarchy)
			{
				_targetForAttack = RecalcTargetForAttack(_characterAI.AttackTarget);
				_targetForAttackCharLife = _characterAI.AttackTarget.GetComponent<CharLife>();
			}
			if (Time.time > _recalcParamsTimeStamp)
			{
				TakeBestRangedWeapon();
				_recalcParamsTimeStamp = Time.time + 3f;
			}
			if (_characterController.currentWeapon is RangedWeapon)
			{
				if (_distanceToTarget < rangeAttackDistance)
				{
					// A normalized local z above 0.3 puts the target within about 72 degrees of
					// forward. Otherwise the character aims three units straight ahead and holds
					// fire.
					if (_transform.InverseTransformPoint(_characterAI.AttackTarget.position).normalized.z > 0.3f)
					{
						if (CanAttack)
						{
							// A Player target is only fired on when FightningController lists this
							// character as an active enemy, but the budget drains either way.
							if ((!_characterAI.AttackTarget.CompareTag("Player") || FightningController.Instance.IsActiveEnemy(_characterController)) && _characterController.currentWeapon && _characterController.currentWeapon is RangedWeapon)
							{
								_characterController.currentWeapon.StartAttack(_characterController.strangthParam);
							}
							_attackTimeAvalible -= Time.fixedDeltaTime;
							if (_attackTimeAvalible < 0f)
							{
								_attackTimeAvalible = -1f;
							}
						}
						else
						{
							_attackTimeAvalible += Time.fixedDeltaTime;
							if (_attackTimeAvalible >= 0f)
							{
								_attackTimeAvalible = _attackTimeLimit;
							}
							if (_characterController.currentWeapon)
							{
								_characterController.currentWeapon.StopAttack();
							}
						}
						float distance = Vector3.Distance(_transform.position, _targetForAttack.position);
						// Scatter scales with the distance to the aim point, and
						// SetAimingTargetPos applies it at most once per second.
						SetAimingTargetPos(_targetForAttack.position + Vector3.right * Random.Range(-_aimAccurancy, _aimAccurancy) * distance + Vector3.forward * Random.Range(-_aimAccurancy, _aimAccurancy) * distance);
					}
					else
					{
						SetAimingTargetPos(_transform.position + _transform.forward * 3f);
						if (_characterController.currentWeapon)
						{
							_characterController.currentWeapon.StopAttack();
						}
					}
					_characterAI.FollowPoint = _characterAI.AttackTarget.position;
					// When SpeedUpdate declines, the 30-unit range gives 0.2 speed up to 22.5
					// units (75 percent) and full speed beyond that.
					if (!SpeedUpdate())
					{
						_characterAI.CurrentSpeed = 0.2f;
						float rangePercent = rangeAttackDistance / 100f;
						if (_distanceToTarget < rangePercent * 15f)
						{
							_characterAI.CurrentSpeed = 0.2f;
						}
						if (_distanceToTarget > rangePercent * 75f)
						{
							_characterAI.CurrentSpeed = 1f;
						}
					}
				}
				else
				{
					SetAimingTargetPos(_transform.position + _transform.forward * 3f);
					if (_characterController.currentWeapon)
					{
						_characterController.currentWeapon.StopAttack();
					}
					_characterAI.FollowPoint = _characterAI.AttackTarget.position;
					_characterAI.CurrentSpeed = _characterAI.runSpeed;
				}
				_characterAI.PreperingMeleeAttackNow = false;
			}
			else
			{
				_characterAI.FollowPoint = _characterAI.AttackTarget.position;
				// Inside 1.2 units, a Player that is not engaging this character makes it back off
				// and raise SwitchToFight instead of striking.
				if (_distanceToTarget < meleeAttackDistance)
				{
					if (_characterAI.AttackTarget.CompareTag("Player") && !FightningController.Instance.IsActiveEnemy(_characterController))
					{
						_characterAI.PreperingMeleeAttackNow = false;
						_characterController.Backward();
						_characterController.GetComponent<Animator>().SetBool("SwitchToFight", true);
						return;
					}
					// Rotate receives the target's signed sideways offset in this character's
					// local space.
					_characterController.Rotate(TurnToFightingTarget(_characterAI.AttackTarget));
					_characterAI.CurrentSpeed = 0.2f;
					if (CanAttack)
					{
						// With a wind-up time, the first step arms the flag, later steps count the
						// delay down, and the step after it expires strikes and disarms the flag.
						// Each hit therefore needs a fresh wind-up: 0.5 s at 0.02 s steps is about
						// 25 countdown steps. Without a wind-up, a strike is issued every step
						// while CanAttack holds.
						if (_characterAI.PreperingMeleeAttackTime > 0f)
						{
							if (!_characterAI.PreperingMeleeAttackNow)
							{
								_characterAI.PreperingMeleeAttackNow = true;
								_delayBeforeMeleeAttack = _characterAI.PreperingMeleeAttackTime;
							}
							else if (_delayBeforeMeleeAttack > 0f)
							{
								_delayBeforeMeleeAttack -= Time.fixedDeltaTime;
							}
							else
							{
								_characterAI.PreperingMeleeAttackNow = false;
								_characterController.MeleeAttack(1f, null, false);
								_attackTimeAvalible -= Time.fixedDeltaTime;
								if (_attackTimeAvalible < 0f)
								{
									_attackTimeAvalible = -1f;
								}
							}
						}
						else
						{
							_characterAI.PreperingMeleeAttackNow = false;
							_characterController.MeleeAttack(1f, null, false);
							_attackTimeAvalible -= Time.fixedDeltaTime;
							if (_attackTimeAvalible < 0f)
							{
								_attackTimeAvalible = -1f;
							}
						}
					}
					else
					{
						_characterAI.PreperingMeleeAttackNow = false;
						_attackTimeAvalible += Time.fixedDeltaTime;
						if (_attackTimeAvalible >= 0f)
						{
							_attackTimeAvalible = _attackTimeLimit;
						}
					}
				}
				else
				{
					// Beyond melee range, the character stands and faces a non-engaging Player
					// within 3 units; otherwise it runs in and clears SwitchToFight.
					if (_characterAI.AttackTarget.CompareTag("Player") && !FightningController.Instance.IsActiveEnemy(_characterController) && _distanceToTarget < 3f)
					{
						_characterAI.CurrentSpeed = 0f;
						_characterController.Rotate(TurnToFightingTarget(_characterAI.AttackTarget));
						_characterController.GetComponent<Animator>().SetBool("SwitchToFight", true);
						return;
					}
					_characterAI.CurrentSpeed = _characterAI.runSpeed;
					_characterController.GetComponent<Animator>().SetBool("SwitchToFight", false);
				}
			}
		}

		private float TurnToFightingTarget(Transform target)
		{
			return _transform.InverseTransformPoint(target.position).x;
		}

		private void SetAimingTargetPos(Vector3 position)
		{
			// Updates AimTargetPos at most once per second and ignores calls in between.
			if (!(Time.time < _nextTimeAiming))
			{
				_nextTimeAiming = Time.time + 1f;
				_characterController.AimTargetPos = position;
			}
		}

		private bool TargetPlayerIsRagDolled()
		{
			Transform attackTarget = _characterAI.AttackTarget;
			if (attackTarget != null)
			{
				if (!attackTarget.GetComponent<RagdollHelper>())
				{
					return false;
				}
				return attackTarget.GetComponent<RagdollHelper>().ragdolled;
			}
			return false;
		}

		private Transform RecalcTargetForAttack(Transform target)
		{
			Animator animator = target.GetComponent<Animator>();
			if (animator)
			{
				return animator.GetBoneTransform(HumanBodyBones.Spine);
			}
			return target;
		}
	}
}
