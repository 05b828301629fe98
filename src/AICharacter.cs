/*
 * Drives one NPC as a state machine. ChangeState stores an AICharacterState and builds a matching
 * AIBehaviour, and that behaviour's OnFixedUpdate runs every physics step to set FollowPoint,
 * CurrentSpeed and targets. FixedUpdate then walks the character toward FollowPoint, using a
 * NavMeshAgent only to plan the path. Global NPC and traffic events, subscribed in Start and
 * removed in OnDestroy, switch the state to Attack, Escape or GetOutFromCar according to fraction
 * relations. Sitting in a vehicle forces DrivingCar, and losing the seat controller returns the
 * NPC to Neutral.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;
using CharacterAIBehaviour.OnFixedUpdate;

public enum AICharacterState {None, Patrol, Follow, Attack, GetOutFromCar, Neutral, Escape, DrivingCar, FollowRun, FakeAttack};

/// <summary>
/// Main class for npc orders system
/// NPC make action throw switch state
/// </summary>
public class AICharacter : MonoBehaviour {

	// controlled character private variables
	AICharacterState currentState;
	/// <summary>
	/// Holds the state before the last real change. ChangeState updates it only when the new state
	/// differs, so repeated calls with the same state keep it.
	/// </summary>
	AICharacterState previousState;
	GTAThirdPersonCharacter tpc; // controlled character
	CharLife charLife;
	RagdollHelper ragdoll;
	Transform attackTarget;
	Transform _followTarget;
	Vector3 _followPoint;
	/// <summary>
	/// Cached in InitComponents. Until then it is null and MoveToPoint returns without moving.
	/// </summary>
	Transform tform = null; // transform comp for performance

	[SerializeField]
	bool _changeStateOnStart = true;
	[SerializeField]
	public AICharacterState startingState = AICharacterState.Neutral; 

	[HeaderAttribute("Base Parameters")]
	private float _currentSpeed = 0.5f;
	public float runSpeed = 0.95f;
	public float walkSpeed = 0.5f;
	public float visionRadius = 20f;  // distance to vision radius
	public float escapeDistance = 30f; // distance for the looser, when the winner disable chasing
	[SerializeField]
	private float _fightIdleTime;

	[SerializeField]
	private float _preperingMeleeAttackTime = 2f;
	private bool _preperingMeleeAttackNow = false;
	[SerializeField]
	private float _damageMultiplier = 1f;

	[Range(0, 1)]
	[SerializeField]
	private float _superAttackProbability;


	AIBehaviour _currentAIBehaviour;


	NavMeshAgent _navMeshAgent;

	/// <summary>
	/// Reset to 0 whenever ChangeState switches to a different state.
	/// </summary>
	public float stateProgress;

	public AICharacterState PreviousState {
		get {return previousState;}
	}

	public GTAThirdPersonCharacter TPC {
		get { return tpc; }
	}

	public RagdollHelper CurrentRagdollHelper
	{
		get
		{
			return ragdoll;
		}
	}

	public float CurrentSpeed {
		get { return _currentSpeed; }
		set { _currentSpeed = value; }
	}

	public Transform FollowTarget {
		get {
			return _followTarget;
		}
	}

	public Vector3 FollowPoint {
		get {
			return _followPoint;
		}

		set {
			_followPoint = value;
		}
	}

	public float FightIdleTime {
		get {
			return _fightIdleTime;
		}
	}

	public float PreperingMeleeAttackTime {
		get {
			return _preperingMeleeAttackTime;
		}

		set {
			_preperingMeleeAttackTime = value;
		}
	}

	public bool PreperingMeleeAttackNow {
		get {
			return _preperingMeleeAttackNow;
		}

		set {
			_preperingMeleeAttackNow = value;
		}
	}

	public float DamageMultiplier {
		get {
			return _damageMultiplier;
		}

		set {
			_damageMultiplier = value;
		}
	}

	public float SuperAttackProbability {
		get {
			return _superAttackProbability;
		}

		set {
			_superAttackProbability = value;
		}
	}

	public AICharacterState CurrentState {
		get {
			return currentState;
		}
	}

	public Transform AttackTarget {
		get {
			return attackTarget;
		}
	}


	/// <summary>
	/// Fetches tpc itself when it is still unset, so ChangeState can call it from Awake before
	/// InitComponents has run. It is false when there is no character or no weapon.
	/// </summary>
	private bool HasRangedWeapon {
		get { 

			if (!tpc) {
				tpc = GetComponent <GTAThirdPersonCharacter> ();
			}

			if (!tpc || (tpc && !tpc.currentWeapon)) {
				return false;
			}

			return tpc.currentWeapon as RangedWeapon != null;
		}
	}

	/// <summary>
	/// ChangeState runs here before InitComponents, and Start calls it again once events are
	/// subscribed. The second call with the same state leaves previousState and stateProgress alone
	/// but builds a fresh behaviour, except for Attack on a running tactic fight.
	/// </summary>
	void Awake() {

		ChangeState (startingState);

		InitComponents ();

	}

	void Start () {
		SubscribeOnEvents ();

		ChangeState (startingState);
	}

	void OnDestroy() {
		UnsubscribeFromEvents ();
	}

	/// <summary>
	/// Each physics step syncs the car state, stops if stamina is almost gone, lets the behaviour
	/// choose target and speed, then moves. The behaviour runs before MoveToPoint so the movement
	/// uses the point it has just set.
	/// </summary>
	void FixedUpdate () {

		if (!tpc) {
			return;
		}

		// Entering a vehicle switches to DrivingCar from any state; once in DrivingCar, only
		// losing SitInCarController returns to Neutral.
		if (CurrentState != AICharacterState.DrivingCar) {
			if (tpc.SitInCarController && tpc.SitInCarController.Vehicle) {
				ChangeState (AICharacterState.DrivingCar);
			}
		} else {
			if (tpc.SitInCarController == null) {
				ChangeState (AICharacterState.Neutral);
			}
		}

		// Below 0.1 stamina the character is held in place and the behaviour is not updated this
		// step.
		if (tpc.staminaParam < 0.1f) {
			tpc.Move (Vector3.zero, false, false);
			return;
		}

		_currentAIBehaviour.OnFixedUpdate ();

		// In None the character gets no move command here.
		if (currentState != AICharacterState.None) {
			MoveToPoint (FollowPoint, CurrentSpeed);
		}

	}

	/// <summary>
	/// The agent is added at runtime and only plans a path. With updatePosition and updateRotation
	/// off it never moves the transform, so MoveToPoint copies the position into nextPosition every
	/// step.
	/// </summary>
	void InitComponents() {
		_navMeshAgent = gameObject.AddComponent <NavMeshAgent> ();
		_navMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;

		_navMeshAgent.updatePosition = false;
		_navMeshAgent.updateRotation = false;

		_navMeshAgent.speed = 1;
		_navMeshAgent.stoppingDistance = 0.5f;

		tpc = GetComponent <GTAThirdPersonCharacter> ();
		charLife = GetComponent <CharLife> ();
		tform = transform;
		ragdoll = GetComponent<RagdollHelper>();

	}

	/// <summary>
	/// Calculates the path to the target with NavMeshAgent
	/// </summary>
	/// <returns>The point towards which the npc needs to go</returns>
	/// <param name="targetPoint">Target point.</param>
	Vector3 CalculatePath(Vector3 targetPoint) {

		// Off the NavMesh, or when no destination can be set, the raw target is returned and the
		// character heads straight at it. Otherwise it returns one step along the planned path: at
		// (0,0,0) with desiredVelocity (0.6,0,0.8) it returns (0.6,0,0.8).
		if (_navMeshAgent.isOnNavMesh) {

			if (_navMeshAgent.SetDestination (targetPoint)) {
				return tform.position + _navMeshAgent.desiredVelocity;
			}

		}

		return targetPoint;
	}

	/// <summary>
	/// send MOVE command to controlled character
	/// </summary>
	/// <param name="point">Point to go to.</param>
	/// <param name="speed">Speed.</param>
	void MoveToPoint(Vector3 point, float speed) {

		if (tpc && tpc.SitInCarController) {
			return;
		}

		// Vector3.zero marks "no target" and makes the character stand, so a target exactly at the
		// world origin also makes it stand.
		if (point == Vector3.zero && tpc) {

			tpc.Move (Vector3.zero, false, false);
			return;
		}

		{

			if (tform == null) {
				return;
			}

			// Syncs the agent to the transform that the character controller moved, since the
			// agent does not move itself.
			_navMeshAgent.nextPosition = tform.position;
			point = CalculatePath (point);

			Vector3 dir = point - tform.position;

			if (tpc) {
				if (!tpc.GetIsStandable ()) {
					tpc.SetIsStandable (true);
				}

				if (tpc.SitInCarController) {
					return;
				}

				// Only the direction of the next path step is used; its length is replaced by
				// speed, such as walkSpeed 0.5 or runSpeed 0.95.
				tpc.Move (dir.normalized * speed, false, false);
			}

		}

	}

	/// <summary>
	/// Subscribes on event messages
	/// </summary>
	void SubscribeOnEvents() {

		// Both event singletons must exist by Start, and OnDestroy removes the same four handlers.
		NPCEventMaster.Instance.OnNPCDamaged += OnNPCDamaged;
		NPCEventMaster.Instance.OnNPCDied += OnNPCDied;

		TrafficEventMaster.Instance.OnGetInTheCar += OnGetInTheCar;
		TrafficEventMaster.Instance.OnGetOutTheCar += OnGetOutTheCar;
	}

	/// <summary>
	/// Unsubscribes from event messages
	/// </summary>
	void UnsubscribeFromEvents() {

		if (NPCEventMaster.Instance != null) {
			NPCEventMaster.Instance.OnNPCDamaged -= OnNPCDamaged;
			NPCEventMaster.Instance.OnNPCDied -= OnNPCDied;
		}

		if (TrafficEventMaster.Instance != null) {
			TrafficEventMaster.Instance.OnGetInTheCar -= OnGetInTheCar;
			TrafficEventMaster.Instance.OnGetOutTheCar -= OnGetOutTheCar;
		}
	}

	void OnNPCDied(CharLife charLife) {

	}

	/// <summary>
	/// Runs for damage to any NPC, not just this one. An NPC already in Attack or FakeAttack
	/// ignores it. Otherwise it reacts to the fractions of the attacker (source) and the victim
	/// (charLife), using the fear and respect that FractionMap gives for this NPC's fraction toward
	/// each.
	/// </summary>
	void OnNPCDamaged(CharLife charLife, GameObject source, float damage) {
		if (CurrentState == AICharacterState.Attack || CurrentState == AICharacterState.FakeAttack) {
			return;
		}

		GTAThirdPersonCharacter tpCharacter = source.GetComponentInParent<GTAThirdPersonCharacter>();
		if (tpCharacter) {

			if (tpCharacter == tpc) {
				return;
			}

			// This NPC was hit: same-fraction attackers are ignored, negative fear makes it flee,
			// and anything else makes it fight back.
			if (charLife == this.charLife) {
				CharacterRelation relToSource = FractionMap.Instance.GetRelation (tpc.characterFraction, tpCharacter.characterFraction);
				if (tpc.characterFraction == tpCharacter.characterFraction) {
					return;
				}
				if (relToSource.fear < 0) {
					Escape(tpCharacter.transform);
				} else {
					Attack(tpCharacter.transform);
				}

			} else {

				// The NPC is a bystander, so its relations toward both attacker and victim decide
				// whom, if anyone, it attacks.
				CharacterRelation relToSource = FractionMap.Instance.GetRelation (tpc.characterFraction, tpCharacter.characterFraction);
				CharacterRelation relToCharacter = FractionMap.Instance.GetRelation (tpc.characterFraction, charLife.GetComponent<GTAThirdPersonCharacter>().characterFraction);

				// The attacker is from this NPC's fraction. The NPC joins in against the victim
				// only if fear toward the victim and respect toward the attacker are both
				// positive; same-fraction victims are left alone.
				if (tpc.characterFraction == tpCharacter.characterFraction) {

					if (tpc.characterFraction == charLife.GetComponent<GTAThirdPersonCharacter>().characterFraction) {
						return;
					}

					if (relToCharacter.fear > 0 && relToSource.respect > 0) {
						Attack (charLife.transform);
					}
					return;
				}

				// The victim is from this NPC's fraction: positive fear toward the attacker means
				// attack it, otherwise flee from it.
				if (tpc.characterFraction == charLife.GetComponent<GTAThirdPersonCharacter>().characterFraction) {
					if (relToSource.fear > 0) {
						Attack (tpCharacter.transform);
					} else {
						Escape (tpCharacter.transform);
					}
					return;
				}

				// Neither side shares this NPC's fraction, so it turns on the side it respects
				// less. For example, respect 1 toward the attacker and 3 toward the victim, with
				// fear toward the attacker above 0, attacks the attacker; equal respect triggers
				// nothing.
				if (relToSource.respect < relToCharacter.respect && relToCharacter.respect > 0 && relToSource.fear > 0) {
					Attack (tpCharacter.transform);
				} else if (relToSource.respect > relToCharacter.respect && relToSource.respect > 0 && relToCharacter.fear > 0) {
					Attack (charLife.transform);
				}

			}

		} else {

			// The damage did not come from a character. Only a Neutral NPC reacts, and only to a
			// car with a human driver, which it attacks when holding a ranged weapon.
			if (CurrentState != AICharacterState.Neutral) {
				return;
			}

			CarLife cLife = source.GetComponentInParent<CarLife>();
			if (cLife) {
				
				if (cLife.transform.GetComponentInChildren<CarSeatsSystem>().HumanDriver == null) {
					return;
				}

				if (HasRangedWeapon) {
					Attack (cLife.transform.GetComponentInChildren<CarSeatsSystem>().HumanDriver);
				}

			}


		}


	}

	void OnGetInTheCar(CharLife charLife, CarLife carLife) {

		// When the target this NPC is attacking gets into a car, it switches to pulling that car's
		// driver out.
		if (currentState == AICharacterState.Attack && attackTarget && charLife == attackTarget.GetComponent<CharLife>()) {
			GetOutFromCar (carLife.GetComponent <GTAVehicleAdapter> ());
		}

	}

	void OnGetOutTheCar(CharLife charLife, CarLife carLife) {

		// When the car it was going after is left, it attacks whoever got out.
		if (currentState == AICharacterState.GetOutFromCar && _followTarget && carLife == _followTarget.GetComponent<CarLife>()) {
			Attack (charLife.transform);
		}

	}


	/// <summary>
	/// Sets to STOP state
	/// NPC stand
	/// </summary>
	public void Stop() {
		ChangeState (AICharacterState.None);
	}

	/// <summary>
	/// Sets to NEUTRAL state
	/// </summary>
	public void Walk() {
		// Clearing the point lets the neutral behaviour start from no waypoint.
		_followPoint = Vector3.zero;
		ChangeState (AICharacterState.Neutral);

	}

	public void FakeAttack(Transform target) {
		if (target == transform) {
			return;
		}

		attackTarget = target;
		ChangeState (AICharacterState.FakeAttack);
	}

	public void Attack(Transform target) {

		if (target == transform) {
			return;
		}

		// Only targets with GTAThirdPersonUserControl can be attacked. The state changes only if
		// the target's FightningController accepts this character as an enemy.
		if (!target.GetComponent <GTAThirdPersonUserControl> ()) {
			return;
		}

		if (target.GetComponent <FightningController> ().AddEnemy(tpc)) {
			attackTarget = target;
			ChangeState (AICharacterState.Attack);
		}
	}

	public void Follow(Transform target) {

		// The Transform overloads clear the point and set _followTarget; the Vector3 overloads set
		// only _followPoint.
		_followPoint = Vector3.zero;

		_followTarget = target;
		ChangeState (AICharacterState.Follow);

	}

	public void Follow(Vector3 point) {

		_followPoint = point;
		ChangeState (AICharacterState.Follow);

	}

	public void FollowRun(Transform target) {

		_followPoint = Vector3.zero;

		_followTarget = target;
		ChangeState (AICharacterState.FollowRun);

	}

	public void FollowRun(Vector3 point) {

		_followPoint = point;
		ChangeState (AICharacterState.FollowRun);

	}

	public void GetOutFromCar(GTAVehicleAdapter target) {

		// Follows the car and marks its human driver as the attack target, which the GetOutFromCar
		// state keeps.
		_followTarget = target.transform;
		attackTarget = target.transform.GetComponentInChildren <CarSeatsSystem> ().HumanDriver;
		ChangeState (AICharacterState.GetOutFromCar);

	}

	public void Escape(Transform target) {
		_followPoint = Vector3.zero;
		attackTarget = target;
		ChangeState (AICharacterState.Escape);

	}
		
	/// <summary>
	/// echange current npc state
	/// </summary>
	/// <param name="state">State.</param>
	public void ChangeState(AICharacterState state) {

		// previousState, the melee-preparation flag and stateProgress change only on a real
		// switch.
		if (currentState != state) {
			previousState = currentState;
			PreperingMeleeAttackNow = false;
			stateProgress = 0;
		}

		// Only Attack, Escape, GetOutFromCar and FakeAttack keep attackTarget. Every other state
		// clears it and stops an active ranged attack.
		if (state != AICharacterState.Attack && state != AICharacterState.Escape &&
		    state != AICharacterState.GetOutFromCar && state != AICharacterState.FakeAttack) {
			attackTarget = null;

			if (HasRangedWeapon) {
				if (tpc.currentWeapon) {
					tpc.currentWeapon.StopAttack ();
				}
			}

		}

		currentState = state;

		// Each call builds a new behaviour object, even for the same state, so data held in the
		// behaviour restarts. The one exception is Attack while a TacticFightStateAIBehaviour is
		// already running.
		switch (currentState) {
			case AICharacterState.None:
				_currentAIBehaviour = new NothingBehaviour (this);
				break;
			case AICharacterState.Neutral:

			// Enemy-fraction NPCs idle with the criminal behaviour; all others walk the sidewalks.
			if (tpc.characterFraction == CharacterFraction.Enemy) {
				_currentAIBehaviour = new CriminalNeutralStateAIBehaviour (this);
			} else {
				_currentAIBehaviour = new WalkingOnSideWalkAIBehaviour (this);
			}

				break;
			case AICharacterState.Patrol:
				_currentAIBehaviour = new NothingBehaviour (this);
				break;
			case AICharacterState.Follow:
				_currentAIBehaviour = new FollowTargetAIBehaviour (this);
				break;
			case AICharacterState.Attack:

				// Enemy-fraction NPCs attacking the object tagged Player use tactic fighting;
				// every other attack uses the plain attack behaviour.
				if (attackTarget && attackTarget.gameObject.CompareTag("Player") && tpc.characterFraction == CharacterFraction.Enemy) {
					if (!(_currentAIBehaviour is TacticFightStateAIBehaviour)) {
						_currentAIBehaviour = new TacticFightStateAIBehaviour (this);
					}
				} else {
					_currentAIBehaviour = new AttackStateAIBehaviour (this);
				}
			
			break;
			 case AICharacterState.GetOutFromCar:
				_currentAIBehaviour = new GetOutFromCarAIBehaviour (this);
				break;
			case AICharacterState.Escape:
				_currentAIBehaviour = new EscapeAIBehaviour (this);
				break;
			case AICharacterState.DrivingCar:
				_currentAIBehaviour = new DrivingByRoadsAIBehaviour (this);
				break;
			case AICharacterState.FollowRun:
				_currentAIBehaviour = new FollowTargetAIBehaviourRunning (this);
				break;
			case AICharacterState.FakeAttack:
				_currentAIBehaviour = new FakeFightAIBehaviour (this);
				break;
		}

	}

	/// <summary>
	/// A cube drawn above the head shows the tactic fight sub-state. Reposition uses a clear
	/// colour, so it draws nothing visible.
	/// </summary>
	void OnDrawGizmos() {
		if (_currentAIBehaviour is TacticFightStateAIBehaviour) {
			switch (((TacticFightStateAIBehaviour)_currentAIBehaviour).State) {
				case TacticFightStateAIBehaviour.TacticFightAIState.Reposition:
					Gizmos.color = Color.clear;
					break;
				case TacticFightStateAIBehaviour.TacticFightAIState.Idle:
					Gizmos.color = Color.white;
					break;
				case TacticFightStateAIBehaviour.TacticFightAIState.PrepareToAttack:
					Gizmos.color = Color.yellow;
					break;
				case TacticFightStateAIBehaviour.TacticFightAIState.GoToTarget:
					Gizmos.color = Color.red;
					break;
				case TacticFightStateAIBehaviour.TacticFightAIState.Attack:
					Gizmos.color = Color.magenta;
					break;
			}

			Gizmos.DrawCube (transform.position + Vector3.up * 2, Vector3.one * 0.5f);
		}

	}

}
