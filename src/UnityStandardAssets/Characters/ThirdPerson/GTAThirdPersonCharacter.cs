/*
 * Drives a humanoid character built on an Animator, a capsule collider and a rigidbody. Input
 * stored by Move is applied once per physics step in FixedUpdate, either by the built-in grounded,
 * airborne and climbing movement or, when a state object is assigned through TPCState, by that
 * state's FixedUpdate and LateUpdate. Awake adds and caches missing components, and Start fills
 * the animator hashes and equips the starting weapon, so hash-based triggers do nothing useful
 * before Start. Melee attacks are a timer machine shared by MeleeAttack, FixedUpdate, MovePrivate
 * and MakeUdar, while car seating and object pickup go through components this class adds on
 * demand. Ragdoll status from RagdollHelper gates ground checks, turning, IK and late updates
 * throughout.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    /// <summary>
    /// Only the Animator is required up front; Awake adds the capsule, rigidbody, RagdollHelper and
    /// CharLife when they are absent, and player-controlled objects also receive Inventory,
    /// CarDetecting and CharParameters_Kostil.
    /// </summary>
    [RequireComponent(typeof (Animator))]
    public class GTAThirdPersonCharacter : MonoBehaviour
    {
        /// <summary>
        /// Turn speeds in degrees per second, blended by m_ForwardAmount in ApplyExtraTurnRotation
        /// and Rotate; with both at 480, a turn amount of 1 at a 0.02 s step rotates 9.6 degrees.
        /// </summary>
        [SerializeField]
        private float m_MovingTurnSpeed = 480;
        [SerializeField]
        private float m_StationaryTurnSpeed = 480;
        /// <summary>
        /// Used instead of the ground turn speeds only when canFly is set, the character is
        /// airborne and its measured speed exceeds 3 units per second.
        /// </summary>
        [SerializeField]
        private float m_FlyTurnSpeed = 90;
        [SerializeField]
        public float m_FlySpeed = 20;
        /// <summary>
        /// Written straight into the rigidbody's vertical velocity on a jump, so 5 means a 5 units
        /// per second launch regardless of mass.
        /// </summary>
        [SerializeField]
        private float m_JumpPower = 5;
        /// <summary>
        /// The extra force added while airborne is gravity times (multiplier - 1), so 1 adds
        /// nothing and 2 adds one more gravity vector.
        /// </summary>
        [Range(1f, 4f)][SerializeField]
        private float m_GravityMultiplier = 1f;
        /// <summary>
        /// Added to the animator's normalized time before wrapping to [0,1) to choose the trailing
        /// jump leg in UpdateAnimator.
        /// </summary>
        [SerializeField]
        private float m_RunCycleLegOffset = 0.2f; //specific to the character in sample assets, will need to be modified to work with others
        /// <summary>
        /// Scales the animator's root-motion delta when it is turned into rigidbody velocity in
        /// OnAnimatorMove, so 1.5 makes grounded movement 50 percent faster than the clip.
        /// </summary>
        [SerializeField]
        public float m_MoveSpeedMultiplier = 1f;
        /// <summary>
        /// Sent to the animator only once, in Start; the FightingSpeedMultiplier setter just stores
        /// the value.
        /// </summary>
        [SerializeField]
        private float _fightingSpeedMultiplier = 1f;
        [SerializeField]
        public float m_AnimSpeedMultiplier = 1f;
        /// <summary>
        /// Copied to m_OrigGroundCheckDistance in Awake; jumping sets it to 0.1 and airborne
        /// movement switches it between the original value and 0.01.
        /// </summary>
        [SerializeField] private float m_GroundCheckDistance = 0.3f;

        #region EditorProperty
        /// <summary>
        /// Set by MeleeAttack and MeleeAttackInternal and cleared by StopMeleeAttack; MakeUdar
        /// applies damage only while it is true.
        /// </summary>
        [HideInInspector]
        public bool melleAttackInProgress = false;
        /// <summary>
        /// Position at the previous physics step, used by CalculateVelocity to measure movement
        /// from all causes.
        /// </summary>
        private Vector3 last_pos;
        private bool isSuperAttake=false;
        #endregion

        #region Project
        /// <summary>
        /// Name of the base-layer animator state the character must be in for a jump to start.
        /// </summary>
        private const string grounded = "Grounded";
        private Rigidbody m_Rigidbody;
        private Animator m_Animator;
        /// <summary>
        /// Ground check distance as configured, restored by HandleAirborneMovement whenever the
        /// body is falling.
        /// </summary>
        private float m_OrigGroundCheckDistance;
        private const float k_Half = 0.5f;
        /// <summary>
        /// Local sideways component of the move input, used as the turn amount.
        /// </summary>
        private float m_TurnAmount;
        /// <summary>
        /// Local forward component of the move input, driving the Forward parameter and the
        /// turn-speed blend.
        /// </summary>
        private float m_ForwardAmount;
        /// <summary>
        /// Normal of the ground below, onto which move input is projected; reset to up when not
        /// grounded.
        /// </summary>
        private Vector3 m_GroundNormal;
        /// <summary>
        /// Standing capsule height and center, cached by RenewCapsule and restored when leaving a
        /// crouch.
        /// </summary>
        private float m_CapsuleHeight;
        private Vector3 m_CapsuleCenter;
        [HideInInspector]
        public CapsuleCollider m_Capsule;
        private bool m_Crouching;
        private GameObject knife;
        /// <summary>
        /// Optional state object that replaces built-in movement and late update while non-null;
        /// assign it through TPCState so its start and end hooks run.
        /// </summary>
        private AbstractState _state;
        private RagdollHelper m_ragdolThis;
        /// <summary>
        /// Time of the last switch to ragdoll; SetIsStandable refuses to stand up until two seconds
        /// after it.
        /// </summary>
        private float lastTimeRagdoled = 0;

        /// <summary>
        /// Parent for spawned weapons; Awake falls back to the right-hand bone when nothing is
        /// assigned.
        /// </summary>
        public Transform boneForWeapons;
        public Weapon currentWeapon;
        private Inventory m_Inventory;
        private bool reloading;
        private Transform spine;
        /// <summary>
        /// Given from the Inventory and equipped in Start, only when an Inventory component exists.
        /// </summary>
        public Weapon.WeaponID startingWeapon;
        /// <summary>
        /// Lets a held jump with stamina left skip extra gravity while airborne, and switches
        /// turning to the arc-style fly turn.
        /// </summary>
        public bool canFly;

        /// <summary>
        /// Allow/Block pick up objects method. NPC class should not has this class ability
        /// </summary>
        [SerializeField]
        private bool _canPickUpObjects;

        private ThirdPersonalAimController _aimController;
        private Transform _myTransform;
        /// <summary>
        /// Ray hit distance minus one, because the ground ray starts one unit above the character's
        /// position; negative when the ground is above the feet.
        /// </summary>
        private float distToGround;
        /// <summary>
        /// Car remembered when forced seating is requested before Start has filled the hashes;
        /// Update retries the seating once and clears it.
        /// </summary>
        private Transform forcedSitInCarOnStart;
        public CharacterFraction characterFraction;
        private IKFootPlacer _ikFootPlacer;
        private CharLife _charLife;
        private AICharacter _charAI;
        /// <summary>
        /// True for one second after the most recent OnTakeDamage call.
        /// </summary>
        private bool _isResivingDamage;
        private CharSitInCarController _sitInCarController;
        private CharPickingUpObject _pickUpObjectController;
        private ShieldController _shield;
        private bool m_IsGrounded = true;
        /// <summary>
        /// Scales melee damage as 10 * strangthParam * multiplier in AddDamageToTransform.
        /// </summary>
        public float strangthParam = 1f;
        /// <summary>
        /// Lowered by attacks, ragdolling and weapon use, clamped to [0, staminaMaxParam] on each
        /// MovePrivate, and refilled to the maximum every step for non-players.
        /// </summary>
        public float staminaParam = 1f;
        public float staminaMaxParam = 1f;
        /// <summary>
        /// -1 marks the mask as not yet resolved; CheckGroundStatus fills it with the Default and
        /// Vehicles layers on first use.
        /// </summary>
        private int groundMask = -1;
        [HideInInspector]
        public float _capsuleColliderRadius = 0.3f;
        /// <summary>
        /// Consumable type remembered by DrinkConsumables so DrinkConsumablesEvent can show the
        /// matching effect later.
        /// </summary>
        private ItemInventory.TypeAction _lastUsedConsumableType;
        #endregion

        #region Properties

        public Vector3 AimTargetPos{ get{ return _aimTargetPos;} set{ _aimTargetPos = value;} }
        public float FightingSpeedMultiplier { get { return _fightingSpeedMultiplier; } set { _fightingSpeedMultiplier = value; } }
        public Rigidbody M_Rigidbody { get { return m_Rigidbody; } }
        public Animator M_Animator { get { return m_Animator; } }
        public bool M_IsGrounded { get { return m_IsGrounded; } set { m_IsGrounded = value; } }

        /// <summary>
        /// Swapping states always ends the old one before starting the new one; assigning the same
        /// instance ends and restarts it, and assigning null ends it and hands control back to the
        /// built-in movement.
        /// </summary>
        public AbstractState TPCState
        {
            set
            {
                if (_state != null)
                {
                    _state.OnEndState();
                }
                _state = value;
                if (_state != null)
                {
                    _state.OnStartState();
                }
            }
            get { return _state; }
        }

        public bool CanPickUpObjects { get { return _canPickUpObjects; } set { _canPickUpObjects = value; } }

        public Quaternion PrevRotationY
        {
            get { return prevRotationY; }
            set { prevRotationY = value; }
        }

        public bool IsClimbing
        {
            get
            {
                return mClimbing;
            }
        }

        /// <summary>
        /// True only while the current state is a FlyState.
        /// </summary>
        public bool IsFlying
        {
            get { return TPCState as FlyState != null; }
        }

        private bool _isPlayer;

        public bool IsPlayer
        {
            get { return _isPlayer; }
            set { _isPlayer = value; }
        }

        public AICharacter CharAI
        {
            get{ return _charAI;}
        }

        [SerializeField]
        private CarrybleObject _objectInHand;

        /// <summary>
        /// Handing over a new object makes the character carry it, drop the previous one and follow
        /// the new one's destruction; null drops the current object and zeroes the Carrying
        /// parameter.
        /// </summary>
        public CarrybleObject ObjectInHand
        {
            get { return _objectInHand; }
            set
            {
                if (value != null)
                {
                    // A new object is refused while ragdolled, while a car or pickup controller
                    // exists, or while a real weapon is held; the refusal only zeroes Carrying and
                    // leaves the current object in hand.
                    if (!GetIsStandable() || SitInCarController != null || _pickUpObjectController != null ||
                        (currentWeapon != null && currentWeapon.weaponID != Weapon.WeaponID.noWeapon))
                    {
                        m_Animator.SetFloat("Carrying", 0);
                        return;
                    }
                }

                // The new object is taken before the old one is dropped, and the destruction
                // handler moves from the old object to the new one.
                if (value != null)
                {
                    m_Animator.SetFloat("Carrying", value.CarryingAnimation);
                    value.OnTake();
                    value.OnDestroyObject += OnCarryObjectDestroy;
                }
                else
                {
                    m_Animator.SetFloat("Carrying", 0);
                }

                if (_objectInHand)
                {
                    _objectInHand.OnDrop();
                    _objectInHand.OnDestroyObject -= OnCarryObjectDestroy;
                }

                _objectInHand = value;
            }
        }

        public void OnEndCurrentState()
        {
            TPCState = null;
        }

        /// <summary>
        /// Clearing through the property runs the drop and unsubscribe steps, so a destroyed
        /// carried object is released cleanly.
        /// </summary>
        private void OnCarryObjectDestroy()
        {
            ObjectInHand = null;
        }

        /// <summary>
        /// Each call restarts a one-second timer, so hits at 0 s and 0.8 s keep the flag set until
        /// 1.8 s.
        /// </summary>
        public void OnTakeDamage()
        {
            _isResivingDamage = true;
            CancelInvoke("ResivingDamageOff");
            Invoke("ResivingDamageOff", 1.0f);
        }

        public bool IsResivingDamage()
        {
            return _isResivingDamage;
        }

        private void ResivingDamageOff()
        {
            _isResivingDamage = false;
        }

        #endregion

        #region MonoBehaviour methods
        /// <summary>
        /// Builds and caches every component the character depends on; it must finish before Start,
        /// which uses the animator and inventory found here.
        /// </summary>
        void Awake()
        {
            _myTransform = transform;
            _aimController = new ThirdPersonalAimController(GetComponent<Animator>(), _myTransform);

            if (GetComponent<CapsuleCollider>() == null)
            {
                var capsule = gameObject.AddComponent<CapsuleCollider>();
                // Sizes are divided by the local Y scale so the world capsule is always 1.8 tall
                // with radius 0.3 and center 0.9; at scale 2 the stored height is 0.9. Direction 1
                // is the Y axis.
                capsule.center = new Vector3(0,0.9f,0) / transform.localScale.y;
                capsule.radius = 0.3f / _myTransform.localScale.y;
                capsule.height = 1.8f / _myTransform.localScale.y;
                capsule.direction = 1;
            }

            if (GetComponent<Rigidbody>() == null)
            {
                var body = gameObject.AddComponent<Rigidbody>();
                body.mass = 80;
                body.drag = 0.0f;
                body.angularDrag = 0.05f;
                // Continuous dynamic detection is enforced on existing bodies too, so a
                // fast-moving character does not pass through thin colliders.
                body.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }
            else
            {
                GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }

            if (GetComponent<RagdollHelper>() == null)
            {
                gameObject.AddComponent<RagdollHelper>();
            }

            _charAI = GetComponent<AICharacter>();
            // Without an AICharacter the melee delay is zero, which puts MeleeAttack on its
            // immediate path.
            if (_charAI == null)
            {
                _meleeAttackDelay = 0f;
            }

            if (GetComponent<CharLife>() == null)
            {
                _charLife = gameObject.AddComponent<CharLife>();
            }
            else
            {
                _charLife = gameObject.GetComponent<CharLife>();
            }

            // Only objects with an enabled GTAThirdPersonUserControl get an Inventory; for others
            // m_Inventory stays null, so Start equips nothing and TakeWeapon does nothing.
            if (GetComponent<GTAThirdPersonUserControl>() && GetComponent<GTAThirdPersonUserControl>().enabled)
            {
                if (GetComponent<Inventory>() == null)
                {
                    gameObject.AddComponent<Inventory>();
                }

                if (GetComponent<CharParameters_Kostil>() == null)
                {
                    gameObject.AddComponent<CharParameters_Kostil>();
                }

                if (GetComponent<CarDetecting>() == null)
                {
                    gameObject.AddComponent<CarDetecting>();
                }
            }

            prevRotationY = _myTransform.rotation;
            last_pos = _myTransform.position;
            m_ragdolThis = GetComponent<RagdollHelper>();
            m_Animator = GetComponent<Animator>();
            // The animator then advances with the physics step, matching OnAnimatorMove's division
            // by fixedDeltaTime.
            m_Animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
            m_Rigidbody = GetComponent<Rigidbody>();
            m_Rigidbody.useGravity = true;
            m_Capsule = GetComponent<CapsuleCollider>();
            m_Inventory = GetComponent<Inventory>();

            // Runs after m_Capsule is cached and before the radius is saved, so the cached
            // standing values describe the adjusted capsule.
            RenewCapsule();

            _capsuleColliderRadius = m_Capsule.radius;
            // Physics may not rotate the body; rotation comes only from code through prevRotationY
            // and explicit turns.
            m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            m_OrigGroundCheckDistance = m_GroundCheckDistance;

            spine = m_Animator.GetBoneTransform(HumanBodyBones.Spine);

            if (boneForWeapons == null)
            {
                boneForWeapons = m_Animator.GetBoneTransform(HumanBodyBones.RightHand);
            }
        }

        /// <summary>
        /// Each call shrinks the capsule again: height 1.8 becomes 1.44 and the center rises by
        /// 0.288, from 0.9 to 1.188, putting the bottom about 0.47 above the origin. The result is
        /// cached as the standing shape.
        /// </summary>
        public void RenewCapsule()
        {
            m_Capsule.height *= 0.8f;
            m_Capsule.center += Vector3.up*m_Capsule.height*0.2f;

            m_CapsuleHeight = m_Capsule.height;
            m_CapsuleCenter = m_Capsule.center;
        }

        void Start()
        {
            // The Player tag decides combo counting, stamina refill and the bonuses applied in
            // AddDamageToTransform.
            _isPlayer = gameObject.CompareTag("Player");

            // Until this runs every hash field is zero, which SitInCar uses to detect seating
            // requested too early.
            UpdateAnimatorStringToHash();
            m_Animator.SetFloat(_hashFightingMultiplier, _fightingSpeedMultiplier);

            if (m_Inventory)
            {
                Weapon starter = m_Inventory.GiveWeapon(startingWeapon);
                SetCurrentWeapon(starter); // take starting weapon
            }

            // Created here, so OnAnimatorIK skips foot placement before Start.
            _ikFootPlacer = new IKFootPlacer(GetComponent<Animator>());
        }

        void Update()
        {
            // The player's combo counter restarts whenever no enemies are registered with the
            // fighting controller.
            if (IsPlayer && FightningController.Instance.Enemies.Count == 0)
            {
                _comboCounter = 0;
            }

            // Deferred forced seating is retried here, after Start has produced the hashes, and
            // only once.
            if (forcedSitInCarOnStart)
            {
                SitInCar(forcedSitInCarOnStart, true);
                forcedSitInCarOnStart = null;
            }

            // The timer counts up to resetComboDelay and stops there; ResetAttack receives the
            // time left, so 1.2 s after an attack it reads 1.8 and reaches 0 at 3 s.
            if (resetComboTimer < resetComboDelay)
            {
                resetComboTimer += Time.deltaTime;
            }

            m_Animator.SetFloat("ResetAttack", resetComboDelay - resetComboTimer);

            if (TPCState != null)
                TPCState.Update(Time.deltaTime);
        }

        void FixedUpdate()
        {
            // A dead character gets no velocity update, melee timing or movement at all.
            if (_charLife.CurrentHealth <= 0)
                return;

            // Velocity is measured first so every later step this tick sees the current value.
            CalculateVelocity();

            // With a delayed target attack the countdown runs here; when it drops below zero it is
            // pinned at -1 and the hit fires, after which LerpToTarget keeps steering toward the
            // target until StopMeleeAttack clears it. A 2 s delay at 50 Hz takes 100 steps.
            if (_meleeAttackTarget)
            {
                if (_meleeAttackMoveToTargetTime < 0)
                {
                    LerpToTarget(_meleeAttackTarget);
                }
                else
                {
                    _meleeAttackMoveToTargetTime -= Time.fixedDeltaTime;
                    if (_meleeAttackMoveToTargetTime < 0)
                    {
                        _meleeAttackMoveToTargetTime = -1;
                        MeleeAttackInternal(_meleeMultiplier, _meleeAttackTarget, string.Empty, _superAttack);
                    }
                }
            }

            // A break time of -1 means no attack; otherwise the attack is cancelled once the game
            // clock passes it.
            if (_meleeAttackBreakeTime > 0 && _meleeAttackBreakeTime < Time.time)
            {
                StopMeleeAttack();
            }

            if (_state == null)
                MovePrivate(mMove, mCrouch, mJump);
            else
                _state.FixedUpdate(Time.fixedDeltaTime);
        }

        [SerializeField]
        private float _meleeAttackDelay = 2;
        private float _meleeAttackMoveToTargetTime = -1;

        /// <summary>
        /// Turns by the target's bearing divided by 40 through Rotate, signed by which side it lies
        /// on, and slides the transform toward it at speed units per second while farther than one
        /// unit; a target 80 degrees to the right gives 2, which at 480 degrees per second and 0.02
        /// s turns 19.2 degrees.
        /// </summary>
        private void LerpToTarget(Transform target, float speed = 5)
        {
            if (!GetIsStandable())
                return;

            Vector3 localDist = transform.InverseTransformPoint(target.position);
            float angle = Vector3.Angle(Vector3.forward, localDist.normalized)/40f;

            if (localDist.x > 0)
            {
                Rotate(angle);
            }
            else
            {
                Rotate(-angle);
            }

            if (localDist.sqrMagnitude > 1)
            {
                _myTransform.position += (target.position - _myTransform.position).normalized*Time.fixedDeltaTime*speed;
            }
        }

        /// <summary>
        /// LateUpdate runs every frame but does its work only when a new physics step has happened,
        /// so aim and weapon updates match the fixed rate.
        /// </summary>
        private float lastFixedTime;

        void LateUpdate()
        {
            if (Time.fixedTime > lastFixedTime)
            {
                lastFixedTime = Time.fixedTime;

                if (m_ragdolThis.ragdolled == false)
                {
                    if (_state == null)
                        ManualLateUpdate();
                    else
                        _state.LateUpdate();
                }
            }
        }

        /// <summary>
        /// A physically picked object is released when the character is disabled, so it is not left
        /// attached to an inactive hand.
        /// </summary>
        private void OnDisable()
        {
            if (_pickUpObjectController != null && _pickUpObjectController.PickedObject != null)
            {
                _pickUpObjectController.GetDropped();
            }
        }

        public event System.Action OnDestroyMainCharacter;
        /// <summary>
        /// Weapon events are unsubscribed so the surviving weapon no longer calls into this
        /// destroyed character, then listeners are told.
        /// </summary>
        void OnDestroy()
        {
            if (currentWeapon)
            {
                currentWeapon.OnReloading -= ReloadHandler;
                currentWeapon.OnStaminaConsuming -= ConsumeStamina;
            }

            if (OnDestroyMainCharacter != null)
                OnDestroyMainCharacter();
        }

        void OnAnimatorIK()
        {
            // The carried object follows the left hand unless it asks to connect to the right
            // hand.
            if (_objectInHand)
            {
                Transform pivot = m_Animator.GetBoneTransform(HumanBodyBones.LeftHand);
                if (_objectInHand.BodyPartForConnect == AvatarIKGoal.RightHand)
                {
                    pivot = m_Animator.GetBoneTransform(HumanBodyBones.RightHand);
                }
                _objectInHand.PositionByPivot(pivot.position, pivot.rotation);
            }
            
            // Foot IK runs only when grounded, not ragdolled and with no car controller present.
            if (_ikFootPlacer != null && m_IsGrounded && GetIsStandable() && SitInCarController == null)
            {
                _ikFootPlacer.OnAnimatorIK();
            }
        }

        #endregion

        #region Ragdoll feature
        public void OnAnimatorMove()
        {
            // While kinematic, as when seated in a car, root motion moves the transform directly.
            if (m_Rigidbody.isKinematic)
            {
                // we implement this function to override the default root motion.
                // this allows us to modify the positional speed before it's applied.
                transform.position += m_Animator.deltaPosition;
                transform.rotation *= m_Animator.deltaRotation;
            }
            else
            {
                // On the ground the animation's displacement becomes velocity: 0.03 units in a
                // 0.02 s step with multiplier 1 gives 1.5 units per second. The whole velocity,
                // including its vertical part, is replaced; airborne bodies are left to physics,
                // and the step check avoids dividing by zero.
                if (m_IsGrounded && Time.fixedDeltaTime > 0)
                {
                    Vector3 v = (m_Animator.deltaPosition*m_MoveSpeedMultiplier)/Time.fixedDeltaTime;
                    m_Rigidbody.velocity = v;
                }
            }
        }

        public bool GetIsStandable()
        {
            if (m_ragdolThis && m_ragdolThis.ragdolled)
            {
                return false;
            }
            return true;
        }

        public event System.Action OnRagdolled;
        /// <summary>
        /// Standing up is refused while the second rigidbody in the hierarchy still moves faster
        /// than 0.3 or within two seconds of ragdolling, so ragdolling at 10.0 s and asking at 11.5
        /// s does nothing. Each call with false stamps the time, costs 0.1 stamina, drops the
        /// carried object and raises OnRagdolled.
        /// </summary>
        public void SetIsStandable(bool isSt)
        {
            if (isSt && m_ragdolThis.ragdolled && GetComponentsInChildren<Rigidbody>().Length > 2 && GetComponentsInChildren<Rigidbody>()[1].velocity.magnitude > 0.3f)
            {
                return;
            }

            if (!isSt)
            {
                lastTimeRagdoled = Time.time;
                staminaParam -= 0.1f;
                ObjectInHand = null;
            }
            else
            {
                if (Time.time < lastTimeRagdoled + 2f)
                {
                    return;
                }
            }

            if (GetComponent<RagdollHelper>())
            {
                GetComponent<RagdollHelper>().ragdolled = !isSt;
            }

            if (!isSt && OnRagdolled != null)
            {
                OnRagdolled();
            }
        }

        /// <summary>
        /// Per-axis limit on the summed rigidbody velocity above which a push from a ragdolled
        /// character knocks this one over.
        /// </summary>
        [SerializeField] private float _forceRagdolled = 1;

        #endregion

        #region characteristics

        /// <summary>
        /// False clears whatever state is active at once; true installs a StunState after delay
        /// seconds, and a stun already waiting in its coroutine still applies later.
        /// </summary>
        public void SetStun(bool stunned, float lifeTime, float delay)
        {
            if (!stunned)
            {
                TPCState = null;
                return;
            }

            StartCoroutine(StunCoroutine(stunned, lifeTime, delay));
        }

        IEnumerator StunCoroutine(bool stunned, float lifeTime, float delay)
        {
            yield return new WaitForSeconds(delay);

            TPCState = new StunState(this, lifeTime);
        }

        #endregion

        #region Shield, Weapon

        /// <summary>
        /// The shield is put away without animation before cycling to the next weapon.
        /// </summary>
        public void TakeGun()
        {
            HideShield(false);
            NextWeapon();
        }

        public CharSitInCarController SitInCarController { get { return _sitInCarController; } }

        public CharPickingUpObject PickUpObjectController { get { return _pickUpObjectController; } }

        /// <summary>
        /// Searches inactive children too; a shield in the arm is thrown, while one on the back is
        /// moved to the arm after the weapon is put away. The found shield is kept in _shield.
        /// </summary>
        public void ThrowShield()
        {
            ShieldController shied = GetComponentInChildren<ShieldController>(true);
            if (shied == null)
                return;

            _shield = shied;

            switch (shied.ActualShieldPosition)
            {
                case ShieldController.ShieldPosition.inArm:
                    m_Animator.SetTrigger(_throwShield);
                    shied.ThrowShield();
                    break;
                case ShieldController.ShieldPosition.onBack:
                    m_Animator.SetTrigger(_takeShied);
                    TakeWeapon(Weapon.WeaponID.noWeapon);
                    shied.TakeShied(true);
                    break;
            }
        }

        /// <summary>
        /// Only a shield in the arm is moved to the back; the trigger plays only when withAnimation
        /// is true.
        /// </summary>
        public void HideShield(bool withAnimation)
        {
            ShieldController shied = GetComponentInChildren<ShieldController>(true);
            if (shied == null)
                return;

            switch (shied.ActualShieldPosition)
            {
                case ShieldController.ShieldPosition.inArm:
                    if (withAnimation)
                    {
                        m_Animator.SetTrigger(_takeShied);
                    }
                    shied.TakeShied(false);
                    break;
                case ShieldController.ShieldPosition.onBack:
                    break;
            }
        }

        /// <summary>
        /// Pickup works in two calls: the first adds a CharPickingUpObject and assigns the object,
        /// and a call while that controller is lifting completes the pick into the right hand.
        /// Nothing is picked while ObjectInHand is set, and a null object asks to throw whatever is
        /// held.
        /// </summary>
        public CharPickingUpObject PickUpObject(Transform obj)
        {
            if (ObjectInHand != null)
                return null;

            if (obj == null)
            {
                if (_pickUpObjectController.PickingUpState == CharPickingUpObject.PickingState.holding)
                {
                    _pickUpObjectController.ThrowObject();
                    m_Animator.SetTrigger(_throwObject);
                }
                return _pickUpObjectController;
            }

            PickableObject po = obj.GetComponentInChildren<PickableObject>();
            if (po != null)
            {
                if (_pickUpObjectController != null)
                {
                    switch (_pickUpObjectController.PickingUpState)
                    {
                        // An idle controller from an earlier attempt is destroyed.
                        case CharPickingUpObject.PickingState.idle:
                            Destroy(_pickUpObjectController);
                            break;
                        case CharPickingUpObject.PickingState.lifting:
                            if (obj.InverseTransformPoint(transform.position).x < 0)
                            {
                                m_Animator.SetTrigger(_pickUpObject);
                            }
                            else
                            {
                                m_Animator.SetTrigger(_pickUpObject);
                            }

                            // The weapon is put away before the object attaches to the right hand,
                            // and the camera component on the main camera's parent is switched on.
                            TakeWeapon(Weapon.WeaponID.noWeapon);
                            _pickUpObjectController.GetPicked(m_Animator.GetBoneTransform(HumanBodyBones.RightHand));
                            Camera.main.GetComponentInParent<PickingUpObjectCamera>().enabled = true;
                            return _pickUpObjectController;
                    }
                }

                if (_pickUpObjectController == null)
                {
                    _pickUpObjectController = gameObject.AddComponent<CharPickingUpObject>();
                }

                // Returns the controller so the caller can track the pickup's progress; an object
                // without a PickableObject yields null.
                _pickUpObjectController.CurrentObject = po;
                return _pickUpObjectController;
            }

            return null;
        }

        #endregion

        #region Car sitting
        void OnEnable()
        {
            // A re-enabled character that was seated is sent back to the seated animation through
            // the forced entry trigger.
            if (_sitInCarController != null)
            {
                if (_sitInCarController.CurState == CharSitInCarController.CharState.sitting)
                {
                    m_Animator.SetTrigger(_enterCarTriggerForced);
                }
            }
        }

        /// <summary>
        /// Seating also works in two calls: the first adds a CharSitInCarController bound to the
        /// car's seats, and a call while entering plays the entry animation and turns physics off.
        /// A null car requests exit; forcedInit skips straight to seated, or destroys the
        /// controller on exit.
        /// </summary>
        public CharSitInCarController SitInCar(Transform car, bool forcedInit = false)
        {
            // A zero hash means Start has not run, so forced seating is stored for Update to
            // retry.
            if (_enterCarTriggerForced == 0 && forcedInit)
            {
                forcedSitInCarOnStart = car;
                return null;
            }

            if (car == null)
            {
                if(_sitInCarController != null)
                {
                    // A forced exit drops the controller immediately and restores physics without
                    // any door check.
                    if (forcedInit)
                    {
                        Destroy(_sitInCarController);
                        m_Animator.SetTrigger(_exitCarTrigger);
                        SwitchPhysic(true);
                        return null;
                    }

                    if (_sitInCarController.CurState == CharSitInCarController.CharState.sitting)
                    {
                        // The driver side is probed from one unit behind and one unit right of the
                        // door, casting two units to the left; any hit on another object with a
                        // Rigidbody or MeshCollider sends the character out through the passenger
                        // door with the mirrored exit trigger.
                        Ray doorRay = new Ray(_sitInCarController.CurrentCar.DriverDoor.transform.position - _sitInCarController.CurrentCar.DriverDoor.transform.forward,
                            -_sitInCarController.CurrentCar.DriverDoor.transform.right);
                        // Editor-only visual of the door probe.
                        Debug.DrawRay(doorRay.origin, doorRay.direction, Color.red);
                        RaycastHit[] hits = Physics.RaycastAll(
                            _sitInCarController.CurrentCar.DriverDoor.transform.position -
                            _sitInCarController.CurrentCar.DriverDoor.transform.forward +
                            _sitInCarController.CurrentCar.DriverDoor.transform.right,
                            -_sitInCarController.CurrentCar.DriverDoor.transform.right, 2
                            );

                        var driverSideBlocked = false;
                        foreach (RaycastHit item in hits)
                        {
                            if (item.transform.root != _sitInCarController.CurrentCar.transform.root)
                            {
                                if (item.transform.GetComponent<Rigidbody>() || item.transform.GetComponent<MeshCollider>())
                                {
                                    driverSideBlocked = true;
                                }
                            }
                        }

                        if (driverSideBlocked)
                        {
                            _sitInCarController.Exit(_sitInCarController.CurrentCar.DriverPassangerDoor);
                            m_Animator.SetTrigger(_exitCarTriggerPassanger);
                        }
                        else
                        {
                            _sitInCarController.Exit(_sitInCarController.CurrentCar.DriverDoor);
                            m_Animator.SetTrigger(_exitCarTrigger);
                        }
                    }

                    // Physics comes back only on a call made after the controller reports
                    // exitComplited.
                    if (_sitInCarController.CurState == CharSitInCarController.CharState.exitComplited)
                    {
                        SwitchPhysic(true);
                    }
                }
                return _sitInCarController;
            }

            // The car counts only if a CarSeatsSystem is found in its children; otherwise null is
            // returned.
            CarSeatsSystem door = car.GetComponentInChildren<CarSeatsSystem>();
            if (door != null)
            {
                if (_sitInCarController != null)
                {
                    switch (_sitInCarController.CurState)
                    {
                        case CharSitInCarController.CharState.idle:
                            Destroy(_sitInCarController);
                            break;
                        case CharSitInCarController.CharState.entering:
                            // A character on the car's local left plays the normal entry, one on
                            // the right the mirrored entry.
                            if (car.InverseTransformPoint(transform.position).x < 0)
                            {
                                m_Animator.SetTrigger(_enterCarTrigger);
                            }
                            else
                            {
                                m_Animator.SetTrigger(_enterCarTriggerMirror);
                            }

                            TakeWeapon(Weapon.WeaponID.noWeapon);
                            HideShield(false);
                            SwitchPhysic(false);
                            return _sitInCarController;
                    }
                }

                if (_sitInCarController == null)
                {
                    _sitInCarController = gameObject.AddComponent<CharSitInCarController>();
                }

                _sitInCarController.CurrentCar = door;

                // Forced seating skips the entering phase and sets the sitting state directly.
                if (forcedInit)
                {
                    m_Animator.SetTrigger(_enterCarTriggerForced);
                    _sitInCarController.CurState = CharSitInCarController.CharState.sitting;
                    TakeWeapon(Weapon.WeaponID.noWeapon);
                    HideShield(false);
                    SwitchPhysic(false);
                }

                return _sitInCarController;
            }

            return null;
        }

        /// <summary>
        /// Off makes the body kinematic and disables the capsule so the character can ride the car;
        /// nothing changes while ragdolled, leaving the ragdoll's own physics alone.
        /// </summary>
        private void SwitchPhysic(bool switchOn)
        {
            if (m_ragdolThis.ragdolled)
                return;

            if (switchOn)
            {
                m_Rigidbody.isKinematic = false;
                m_Capsule.enabled = true;
            }
            else
            {
                m_Rigidbody.isKinematic = true;
                m_Capsule.enabled = false;
            }
        }

        #endregion

        #region Unity methods

        public float MeleeAttackDelay { get { return _meleeAttackDelay; } set { _meleeAttackDelay = value; } }

        /// <summary>
        /// Normal attacks are cut off this many seconds after they start.
        /// </summary>
        private const float _meleeAttackMaxDuration = 2f;
        private float _meleeAttackBreakeTime = -1;
        private float _meleeMultiplier = 1;
        private Transform _meleeAttackTarget;
        private bool _superAttack;

        /// <summary>
        /// A normal attack is refused while another is running, while stamina is below 0.025, or
        /// while any clip plays on the top animator layer; a super attack skips all three checks.
        /// </summary>
        public void MeleeAttack(float multiplier = 1, Transform target = null, bool superAttack = false)
        {
            if (!superAttack)
            {
                if (_meleeAttackBreakeTime > 0 ||
                    (staminaParam - 0.1f*0.25f) < 0 ||
                    m_Animator.GetCurrentAnimatorClipInfo(m_Animator.layerCount - 1).Length > 0)
                {
                    return;
                }
            }


            melleAttackInProgress = true;
            // The break time includes the delay so a delayed attack is not cancelled before it
            // lands: at time 10 with delay 2 it is 14.
            _meleeAttackBreakeTime = Time.time + _meleeAttackMaxDuration + _meleeAttackDelay;
            // Delays up to 0.3 s strike now, using the jumpAttack animation when a target is more
            // than two units away.
            if (_meleeAttackDelay <= 0.3f)
            {
                if (target && Vector3.Distance(target.position, transform.position) > 2)
                {
                    MeleeAttackInternal(multiplier, target, "jumpAttack", superAttack);
                }
                else
                {
                    MeleeAttackInternal(multiplier, target, string.Empty, superAttack);
                }
                _meleeAttackMoveToTargetTime = -1;
            }
            else
            {
                // Longer delays are stored; FixedUpdate counts them down when there is a target,
                // otherwise an Invoke by method name fires the hit after the delay.
                _meleeAttackMoveToTargetTime = _meleeAttackDelay;
                _meleeMultiplier = multiplier;
                _meleeAttackTarget = target;
                _superAttack = superAttack;
                if (_meleeAttackTarget == null)
                {
                    Invoke("MeleeAttackInvoke", _meleeAttackDelay);
                }
            }
        }

        private void MeleeAttackInvoke()
        {
            MeleeAttackInternal(_meleeMultiplier, _meleeAttackTarget, string.Empty, _superAttack);
        }

        /// <summary>
        /// Starts the attack animation and sets the two-second break time; a super attack only
        /// flags the animator and, for the player, adds 0.0425 of max energy and removes 0.17, a
        /// net loss of 12.75 at a maximum of 100.
        /// </summary>
        private void MeleeAttackInternal(float multiplier = 1, Transform target = null, string attackAnimationName = "", bool superAttack = false)
        {
            if (superAttack)
            {
                m_Animator.SetBool("SuperAttack", true);
                _meleeMultiplier = multiplier;
                if (_isPlayer)
                {
                    ControllerEnegryPlayer.CurrentEnergy += ControllerEnegryPlayer.MaxEnergy*0.1f*0.425f;
                    ControllerEnegryPlayer.CurrentEnergy -= ControllerEnegryPlayer.MaxEnergy*0.17f;
                }
                return;
            }

            melleAttackInProgress = true;
            _meleeMultiplier = multiplier;
            _meleeAttackTarget = target;
            _meleeAttackBreakeTime = Time.time + _meleeAttackMaxDuration;

            // With a ranged weapon the attack becomes a kick with a randomly chosen leg.
            if (currentWeapon && currentWeapon is RangedWeapon)
            {
                if (Random.value > 0.5f)
                {
                    KickingRightLeg();
                }
                else
                {
                    KickingLeftLeg();
                }
            }
            else if (attackAnimationName != string.Empty)
            {
                m_Animator.Play(attackAnimationName);
            }
            else
            {
                m_Animator.SetBool(_hashAttack, true);
            }
            
            // Restarts the combo window that Update counts toward resetComboDelay.
            resetComboTimer = 0;
        }

        /// <summary>
        /// Clears the target, break time and attack flag and cancels any pending delayed hit.
        /// </summary>
        public void StopMeleeAttack()
        {
            _meleeAttackTarget = null;
            _meleeAttackBreakeTime = -1;
            m_Animator.SetBool(_hashAttack, false);
            resetComboTimer = 0;
            melleAttackInProgress = false;
            CancelInvoke("MeleeAttackInvoke");
        }

        /// <summary>
        /// Resolves a hit: the target is read before StopMeleeAttack clears it and 0.0425 stamina
        /// is spent. A target within two units is damaged directly; otherwise a one-unit ray from
        /// chest height finds the first object not rooted at this character, which takes damage
        /// only if its root has a Rigidbody.
        /// </summary>
        public void MakeUdar()
        {
            if (!melleAttackInProgress)
            {
                StopMeleeAttack();
                return;
            }

            Transform target = _meleeAttackTarget;
            StopMeleeAttack();
            staminaParam -= 0.1f * 0.425f;

            if (target && Vector3.Distance(target.position, _myTransform.position) < 2)
            {
                AddDamageToTransform(target, _meleeMultiplier);
                FightingFX.Instance.CreateHitFX(target.position + Vector3.up * 1.3f);
            }
            else
            {
                var raycastHits = Physics.RaycastAll(_myTransform.position + Vector3.up, _myTransform.forward, 1);
                foreach (var item in raycastHits)
                {
                    if (item.transform.root.GetInstanceID() != _myTransform.GetInstanceID())
                    {
                        if (item.transform.root.GetComponent<Rigidbody>() != null &&
                            item.transform.root.GetInstanceID() != _myTransform.GetInstanceID())
                        {
                            AddDamageToTransform(item.transform.root, _meleeMultiplier);
                            FightingFX.Instance.CreateHitFX(item.transform.root.position);
                        }
                        break;
                    }
                }
            }
        }

        private int _comboCounter;

        /// <summary>
        /// For the player each hit raises the combo and multiplies by 1 + Strength / 10, and with
        /// Strength 4 or more every fifth hit doubles it; Strength 5 on the fifth hit turns 1 into
        /// 3, so CharLife receives 10 * 1 * 3 = 30. Only a CharLife on the given transform itself
        /// takes damage.
        /// </summary>
        private void AddDamageToTransform(Transform target, float multiplier)
        {
            Transform damageDoneTo = null;

            if (gameObject.CompareTag("Player"))
            {
                FightningController.Instance.IncreaseComboIndex();
                _comboCounter++;
                multiplier += multiplier * (CharacterParameters.Strength / 10f);
                if (CharacterParameters.Strength >= 4 && _comboCounter > 4 && _comboCounter % 5 == 0)
                {
                    multiplier *= 2f;
                }
            }

            if (target.GetComponent<CharLife>())
            {
                target.GetComponent<CharLife>().TakeDamage(10*strangthParam*multiplier
                    , gameObject, 0);
                damageDoneTo = target;
            }

            if (damageDoneTo != null)
            {
                var raycastHits = Physics.RaycastAll(transform.position + Vector3.up, transform.forward, 1);
                foreach (var item in raycastHits)
                {
                    if (item.transform.root.GetInstanceID() == damageDoneTo.GetInstanceID())
                    {
                        if (item.rigidbody)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Raised at the end of every built-in late update.
        /// </summary>
        public event System.Action charManualLateUpdateEvent;

        void ManualLateUpdate()
        {
            if (m_ragdolThis.ragdolled == false)
            {
                // Without a ranged weapon, or while reloading, the aim target is zero; otherwise
                // the fire-spot-local target passed in is the one computed on the previous call.
                if (currentWeapon == null || !(currentWeapon is RangedWeapon) || currentWeapon.reloading)
                {
                    _aimController.ManualUpdate(Vector3.zero);
                }
                else
                {
                    _aimController.ManualUpdate(_aimTargetPosByFireSpot);
                    _aimTargetPosByFireSpot = (currentWeapon as RangedWeapon).InverseTransformPointByFireSpot(_aimTargetPos);
                }
            }

            // Above 10 units per second (squared speed 100) the radius doubles, and it returns to
            // the saved base once slower.
            if (m_Rigidbody.velocity.sqrMagnitude > 100)
            {
                m_Capsule.radius = _capsuleColliderRadius*2;
            }
            else
            {
                m_Capsule.radius = _capsuleColliderRadius;
            }

            if (currentWeapon)
            {
                // Weapons advance by the fixed step because this method runs once per physics
                // step.
                currentWeapon.ManualUpdate(Time.fixedDeltaTime);
            }

            if (charManualLateUpdateEvent != null)
            {
                charManualLateUpdateEvent();
            }
        }

        /// <summary>
        /// Input stored by Move and consumed by FixedUpdate only when no state is active.
        /// </summary>
        Vector3 mMove;
        bool mCrouch;
        bool mJump;

        /// <summary>
        /// Save movement data but not call a Move method
        /// </summary>
        /// <param name="move"></param>
        /// <param name="crouch"></param>
        /// <param name="jump"></param>
        public void Move(Vector3 move, bool crouch, bool jump)
        {
            mMove = move;
            mCrouch = crouch;
            mJump = jump;
        }

        /// <summary>
        /// Measures velocity from position change, including root motion and teleports: 0.1 units
        /// in a 0.02 s step gives 5 units per second.
        /// </summary>
        void CalculateVelocity()
        {
            prevVelocity = velocity;
            velocity = (_myTransform.position - last_pos) / Time.fixedDeltaTime;
            last_pos = _myTransform.position;
        }

        /// <summary>
        /// Aim target in world space, set through AimTargetPos.
        /// </summary>
        Vector3 _aimTargetPos = Vector3.zero;
        private Vector3 _aimTargetPosByFireSpot = Vector3.zero;

        [SerializeField] [HideInInspector]
        public Vector3 velocity = Vector3.zero;
        [HideInInspector]
        public Vector3 prevVelocity = Vector3.zero;

        /// <summary>
        /// Applies movement at once, bypassing stored input and any active state.
        /// </summary>
        public void ForceMove(Vector3 move, bool crouch, bool jump)
        {
            MovePrivate(move, crouch, jump);
        }

        private void MovePrivate(Vector3 move, bool crouch, bool jump)
        {
            // During a melee countdown, input is replaced by steering toward the target with
            // strength clamp(distance / time left / 3, 0.5, 1): 6 units with 2 s left gives 1,
            // with 4 s left gives 0.5; within 1.5 units the character stops.
            if (_meleeAttackTarget && _meleeAttackMoveToTargetTime > 0 && GetIsStandable())
            {
                Vector3 dist = _meleeAttackTarget.position - transform.position;
                float distMagnitude = dist.magnitude;
                if (distMagnitude > 1.5f)
                {
                    float speed = distMagnitude/_meleeAttackMoveToTargetTime;

                    move = dist.normalized*Mathf.Clamp(speed/3, 0.5f, 1);
                }
                else
                {
                    move = Vector3.zero;
                }
            }

            // Nothing moves while in a vehicle, or while kinematic and not ragdolled, as when
            // seated.
            if (_sitInCarController != null && _sitInCarController.Vehicle != null)
                return;

            if (m_Rigidbody.isKinematic && !m_ragdolThis.ragdolled)
                return;

            m_ragdolThis.ManualFixedUpdate();

            isJumpPressed = jump;
            // Rotation is reset to the last rotation the code chose, discarding physics or
            // root-motion drift; every intentional turn writes prevRotationY.
            _myTransform.rotation = prevRotationY;
            move = _myTransform.InverseTransformDirection(move);

            // Forward input above 0.2 asks to stand up from a ragdoll, subject to SetIsStandable's
            // speed and two-second checks.
            if (Mathf.Abs(move.z) > 0.2f)
            {
                SetIsStandable(true);
            }
            if (m_ragdolThis.ragdolled)
            {
                move = Vector3.zero;
            }


            if (!_isPlayer)
            {
                staminaParam = staminaMaxParam;
            }

            staminaParam = Mathf.Clamp(staminaParam, 0, staminaMaxParam);

            // Runs after the clamp, so it sees stamina within [0, max].
            CheckKneeling(staminaParam);

            CheckClimbing(move, crouch, jump);

            // Grounding is refreshed before projection so the move follows the current slope
            // normal.
            CheckGroundStatus();
            move = Vector3.ProjectOnPlane(move, m_GroundNormal);
            m_TurnAmount = move.x;
            m_ForwardAmount = move.z;

            // Climbing faces the wall with LookAt, so the extra turn is skipped.
            if (!mClimbing)
            {
                ApplyExtraTurnRotation();
            }

            // control and velocity handling is different when grounded and airborne:
            if (m_IsGrounded)
            {
                // Only grounded movement saves the rotation here; airborne turns are saved inside
                // ApplyExtraTurnRotation.
                HandleGroundedMovement(crouch, jump);
                prevRotationY = _myTransform.rotation;
            }
            else
            {
                HandleAirborneMovement();
            }

            // send input and other state parameters to the animator
            UpdateAnimator(move);
        }

        /// <summary>
        /// At stamina 0.025 or less the field is forced to zero and the character kneels only when
        /// grounded with enemies present; above that kneeling is always cleared.
        /// </summary>
        private void CheckKneeling( float staminaParam)
        {
            if (staminaParam <= 0.1f * 0.25f)
            {
                if (M_IsGrounded && FightningController.Instance.Enemies.Count > 0)
                {
                    m_Animator.SetBool("Kneeling", true);
                }
                else
                {
                    m_Animator.SetBool("Kneeling", false);
                }
                this.staminaParam = 0.0f;
            }
            else
            {
                m_Animator.SetBool("Kneeling", false);
            }
        }

        /// <summary>
        /// Runs only with canClimbing; climbing is cleared each step and stays off while enemies
        /// exist. In the air a forward ray at centerRaycastHeight must hit a wall without a
        /// Rigidbody in its parents; an upper-ray hit continues the climb, a miss means the top was
        /// reached and ClimbUp fires. On the ground the gravity flag is left unchanged.
        /// </summary>
        private void CheckClimbing( Vector3 move, bool crouch, bool jump)
        {
            if (canClimbing)
            {
                mClimbing = false;
                if (FightningController.Instance.Enemies.Count > 0)
                {
                    m_Animator.SetBool(_hashClimbing, false);
                    m_Rigidbody.useGravity = true;
                    climbingHit = new RaycastHit();
                    return;
                }

                if (!m_IsGrounded)
                {
                    centerRay = new Ray(_myTransform.position + Vector3.up*centerRaycastHeight, _myTransform.forward);
                    if (Physics.Raycast(centerRay, out climbingHit, climbRadius))
                    {
                        Rigidbody wallBody = climbingHit.collider.GetComponentInParent<Rigidbody>();
                        if (wallBody == null)
                        {
                            mClimbing = true;
                            m_Rigidbody.useGravity = false;
                            upperRay = new Ray(_myTransform.position + Vector3.up*upperRaycastHeight, _myTransform.forward);
                            if (Physics.Raycast(upperRay, out upperClimbingHit, climbRadius))
                            {
                                HandleClimbingMovement(jump);
                            }
                            else
                            {
                                ClimbUp();
                            }
                        }
                    }
                    else
                    {
                        m_Rigidbody.useGravity = true;
                    }
                }

            }
        }

        /// <summary>
        /// Pushes up now and forward 0.3 s later through an Invoke by method name, so renaming
        /// AddForce breaks the second push.
        /// </summary>
        private void ClimbUp()
        {
            m_Rigidbody.AddForce(transform.up * 50, ForceMode.Impulse);
            Invoke("AddForce", 0.3f);
        }

        void AddForce()
        {
            m_Rigidbody.AddForce(transform.forward * 50, ForceMode.Impulse);
        }

        /// <summary>
        /// Entering a crouch only sets the flag. Leaving it casts a sphere upward over the standing
        /// height; if that reports a hit the crouch flag stays set, otherwise the cached standing
        /// height and center are restored.
        /// </summary>
        void ScaleCapsuleForCrouching(bool crouch)
        {
            if (m_IsGrounded && crouch)
            {
                if (m_Crouching) return;
                m_Capsule.height = m_Capsule.height;
                m_Capsule.center = m_Capsule.center;
                m_Crouching = true;
            }
            else
            {

                Ray crouchRay = new Ray(m_Rigidbody.position + Vector3.up*m_Capsule.radius*k_Half, Vector3.up);
                float crouchRayLength = m_CapsuleHeight - m_Capsule.radius*k_Half;
                if (Physics.SphereCast(crouchRay, m_Capsule.radius*k_Half, crouchRayLength, 0))
                {
                    m_Crouching = true;
                    return;
                }
                m_Capsule.height = m_CapsuleHeight;
                m_Capsule.center = m_CapsuleCenter;
                m_Crouching = false;
            }
        }

        /// <summary>
        /// A sphere cast upward over the standing height forces the crouch flag on when it reports
        /// a hit.
        /// </summary>
        void PreventStandingInLowHeadroom()
        {
            // prevent standing up in crouch-only zones
            if (!m_Crouching)
            {
                Ray crouchRay = new Ray(m_Rigidbody.position + Vector3.down*m_Capsule.radius*k_Half, Vector3.up);
                float crouchRayLength = m_CapsuleHeight - m_Capsule.radius*k_Half;
                if (Physics.SphereCast(crouchRay, m_Capsule.radius*k_Half, crouchRayLength, 1))
                {
                    m_Crouching = true;
                }
            }
        }

        void UpdateAnimator(Vector3 move)
        {
            // update the animator parameters
            if (currentWeapon != null)
            {
                // Weapon id and reload flag are pushed on each call, which SetCurrentWeapon also
                // makes right after a swap.
                m_Animator.SetFloat(_hashWeaponID, (float) currentWeapon.weaponID);
                if (currentWeapon.reloading)
                {
                    m_Animator.SetBool(_hashReload, true);
                }
                else
                {
                    m_Animator.SetBool(_hashReload, false);
                }
            }

            // Forward is damped over 0.1 s; Turn follows input only when nearly stationary
            // (forward within ±0.1) and otherwise eases to zero.
            m_Animator.SetFloat(_hashForward, m_ForwardAmount, 0.1f, Time.fixedDeltaTime);

            if (m_ForwardAmount < 0.1f && m_ForwardAmount > -0.1f)
            {
                m_Animator.SetFloat(_hashTurn, m_TurnAmount, 0.1f, Time.fixedDeltaTime);
            }
            else
            {
                m_Animator.SetFloat(_hashTurn, 0f, 0.1f, Time.fixedDeltaTime);
            }


            // Crouch is always sent as false.
            m_Animator.SetBool(_hashCrouch, false);
            m_Animator.SetBool(_hashOnGround, m_IsGrounded);
            m_Animator.SetBool(_hashClimbing, mClimbing);
            
            if (!m_IsGrounded)
            {
                // While airborne the Jump parameter carries vertical speed, letting the animator
                // tell rising from falling.
                m_Animator.SetFloat(_hashJump, m_Rigidbody.velocity.y);
            }

            // calculate which leg is behind, so as to leave that leg trailing in the jump animation
            // (This code is reliant on the specific run cycle offset in our animations,
            // and assumes one leg passes the other at the normalized clip times of 0.0 and 0.5)
            float runCycle =
                Mathf.Repeat(
                    m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime + m_RunCycleLegOffset, 1);
            // With normalized time 3.4 and offset 0.2 the cycle is 0.6, so the leg value is minus
            // the forward amount.
            float jumpLeg = (runCycle < k_Half ? 1 : -1)*m_ForwardAmount;
            if (m_IsGrounded)
            {
                m_Animator.SetFloat(_hashJumpLeg, jumpLeg);
            }

            // the anim speed multiplier allows the overall speed of walking/running to be tweaked in the inspector,
            // which affects the movement speed because of the root motion.
            if (m_IsGrounded && move.magnitude > 0)
            {
                m_Animator.speed = m_AnimSpeedMultiplier;
            }
            else
            {
                // but we don't want to use that while airborne
                m_Animator.speed = 1;
            }

            // While climbing, the animation plays at input strength times climbSpeed, freezing
            // when there is no input.
            if (mClimbing)
            {
                if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Climbing"))
                {
                    if (m_Animator.GetCurrentAnimatorStateInfo(1).IsName("New State"))
                    {
                        m_Animator.speed = move.magnitude*climbSpeed;
                    }
                }
            }

            if (climbingUp)
            {
                m_Animator.speed = 1f;
            }
        }

        /// <summary>
        /// The guard reads as grounded, or flying with jump held and stamina left, since &amp;&amp;
        /// binds tighter than ||.
        /// </summary>
        void HandleAirborneMovement()
        {
            if (m_IsGrounded || canFly && isJumpPressed && staminaParam > 0)
                return;

            // apply extra gravity from multiplier:
            Vector3 extraGravityForce = (Physics.gravity*m_GravityMultiplier) - Physics.gravity;
            m_Rigidbody.AddForce(extraGravityForce);

            // A falling body uses the configured check distance, a rising one 0.01.
            m_GroundCheckDistance = m_Rigidbody.velocity.y < 0 ? m_OrigGroundCheckDistance : 0.01f;
        }

        /// <summary>
        /// A jump starts only from the Grounded animator state; horizontal velocity is kept, and
        /// root motion is turned off with grounding so OnAnimatorMove stops overwriting velocity.
        /// </summary>
        void HandleGroundedMovement(bool crouch, bool jump)
        {
            // check whether conditions are right to allow a jump:
            if (jump && !crouch)
            {
                if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName(grounded))
                {
                    m_Rigidbody.velocity = new Vector3(m_Rigidbody.velocity.x, m_JumpPower, m_Rigidbody.velocity.z);
                    m_IsGrounded = false;
                    m_Animator.applyRootMotion = false;
                    m_GroundCheckDistance = 0.1f;
                }
            }
        }

        /// <summary>
        /// Climbing rays start centerRaycastHeight and upperRaycastHeight above the position and
        /// reach climbRadius forward.
        /// </summary>
        public bool canClimbing;
        [HideInInspector]
        public bool mClimbing;
        bool climbingUp;
        public float climbRadius = 1.0f;
        RaycastHit climbingHit;
        RaycastHit upperClimbingHit;
        Ray upperRay;
        Ray centerRay;
        public float climbSpeed = 1.0f;
        public float upperRaycastHeight = 1.7f;
        public float centerRaycastHeight = 1.0f;

        /// <summary>
        /// Places the body 0.7 * climbRadius off the wall with its center ray at the hit point,
        /// unless facing the wall exactly head-on. Stored forward input becomes vertical speed of 3
        /// * climbSpeed, zero without input; jumping with downward input turns away by reflection,
        /// pushes up and out with an impulse of 200, and ends the climb.
        /// </summary>
        private void HandleClimbingMovement(bool jump)
        {
            if (Vector3.Dot(centerRay.direction, climbingHit.normal) > -1)
            {
                base.transform.position = climbingHit.point + climbingHit.normal * climbRadius * 0.7f - base.transform.up * centerRaycastHeight;
            }
            HideShield(false);
            Vector3 relativeMovement = base.transform.InverseTransformDirection(mMove);
            relativeMovement.y = relativeMovement.z;
            relativeMovement.z = 0	;
            relativeMovement = base.transform.TransformDirection(relativeMovement);
            m_Rigidbody.velocity = relativeMovement.normalized * 3.0f  * climbSpeed;

            Vector3 lookAt = new Vector3(climbingHit.point.x, _myTransform.position.y, climbingHit.point.z);

            // Faces the hit point at the character's own height so the body stays upright.
            _myTransform.LookAt(lookAt);
            prevRotationY = base.transform.rotation;
            if (jump && relativeMovement.y < 0)
            {
                _myTransform.LookAt(_myTransform.position + Vector3.Reflect(_myTransform.forward, climbingHit.normal));
                m_Rigidbody.AddForce((base.transform.up + base.transform.forward) * 200, ForceMode.Impulse);
                mClimbing = false;
            }
        }

        /// <summary>
        /// Lerp clamps to [0,1], so backward input uses the stationary speed. When flying fast the
        /// character orbits a point 1.5 units ahead along its velocity; a turn of 1 at 90 degrees
        /// per second and 0.02 s sweeps 1.8 degrees.
        /// </summary>
        void ApplyExtraTurnRotation()
        {
            // help the character turn faster (this is in addition to root rotation in the animation)
            float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);
            if (canFly && !m_IsGrounded && velocity.magnitude > 3f)
            {
                _myTransform.RotateAround(_myTransform.position + velocity.normalized*1.5f, Vector3.up,
                    m_TurnAmount*m_FlyTurnSpeed*Time.fixedDeltaTime);
            }
            else
            {
                _myTransform.Rotate(0, m_TurnAmount*turnSpeed*Time.fixedDeltaTime, 0);
            }
            prevRotationY = _myTransform.rotation;
        }

        /// <summary>
        /// Refused while airborne, ragdolled or exhausted; the angle is scaled like input, so
        /// callers pass a turn amount, not degrees.
        /// </summary>
        public void Rotate(float angle)
        {
            if (!m_IsGrounded || m_ragdolThis.ragdolled || staminaParam <= 0.1f*0.25f)
                return;

            float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);

            _myTransform.Rotate(0, angle * turnSpeed * Time.fixedDeltaTime, 0);

            prevRotationY = _myTransform.rotation;
        }
        

        public void PublicGroundStatus()
        {
            CheckGroundStatus();
        }

        /// <summary>
        /// helper to keep us grounded on sloped surfaces better.
        /// </summary>
        void CheckGroundStatus()
        {
            // A ragdolled character keeps its last grounded value.
            if (m_ragdolThis.ragdolled)
                return;

            RaycastHit groundHit;
            groundHit = new RaycastHit();
            // The ray starts one unit up, so 1.2 reaches 0.2 below the feet and a hit at 1.25
            // gives 0.25, grounded under the 0.35 limit. Falling faster than 10 extends this to
            // 3.6 and 1.75; rising shortens the ray to the feet. A miss sets the distance equal to
            // the limit, which is not grounded.
            float rayLength = 1.2f;
            float groundedDistance = 0.35f;
            if (velocity.y < -10f)
            {
                rayLength *= 3;
                groundedDistance *= 5;
            }
            else if (velocity.y > 0)
            {
                rayLength = 1.0f;
            }
            if (groundMask == -1) groundMask = LayerMask.GetMask("Default", "Vehicles");
            if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out groundHit, rayLength, groundMask))
            {
                distToGround = groundHit.distance - 1;
            }
            else
            {
                distToGround = groundedDistance;
            }
            if (distToGround < groundedDistance)
            {
                // we dont want it to be super accurate as that would cause it to hop when going down staris or slopes
                m_GroundNormal = groundHit.normal;
                m_IsGrounded = true;
                m_Animator.applyRootMotion = true;
            }
            else
            {
                m_IsGrounded = false;
                m_GroundNormal = Vector3.up;
                m_Animator.applyRootMotion = false;
            }

            // Grounded bodies are pulled toward the hit point, up or down, by 3 * step *
            // clamp(speed, 1, 1000); at speed 5 and 0.02 s that is 0.3 units per step.
            if (m_IsGrounded && distToGround != 0)
            {
                _myTransform.position = Vector3.MoveTowards(_myTransform.position, groundHit.point, Time.fixedDeltaTime * 3 * Mathf.Clamp(velocity.magnitude, 1, 1000));
            }
        }

        #endregion

        #region Weapons
        /// <summary>
        /// Needs both an inventory and a current weapon, since the next weapon is chosen relative
        /// to the current id.
        /// </summary>
        public void NextWeapon()
        {
            Weapon redy = m_Inventory.NextWeapon(currentWeapon.weaponID);
            SetCurrentWeapon(redy);
        }

        public Weapon GetNextWeaponType()
        {
            return m_Inventory.NextWeapon(currentWeapon.weaponID);
        }

        /// <summary>
        /// Does nothing when the character has no Inventory.
        /// </summary>
        public void TakeWeapon(Weapon.WeaponID weaponID)
        {
            if (m_Inventory)
            {
                SetCurrentWeapon(m_Inventory.GiveWeapon(weaponID));
            }
        }

        /// <summary>
        /// Refused while carrying an object or given null. The old weapon's loaded ammo goes back
        /// to the inventory before it is destroyed, and the new copy is attached to boneForWeapons
        /// and loaded with up to maxWeaponAmmo bullets taken from the inventory.
        /// </summary>
        private void SetCurrentWeapon(Weapon weapon)
        {
            if (_objectInHand)
                return;

            if (weapon == null)
            {
                return;
            }

            if (currentWeapon != null)
            {
                m_Inventory.AddBullets(currentWeapon.weaponID, currentWeapon.WeaponAmmo);
                currentWeapon.OnReloading -= ReloadHandler;
                Destroy(currentWeapon.gameObject);
            }

            // A copy is spawned, so the Weapon returned by the inventory is never parented or
            // destroyed here.
            var goWeapon = Instantiate(weapon.gameObject);

            currentWeapon = goWeapon.GetComponent<Weapon>();
            currentWeapon.OnReloading += ReloadHandler;
            currentWeapon.OnStaminaConsuming += ConsumeStamina;
            currentWeapon.transform.SetParent(boneForWeapons);
            currentWeapon.transform.localPosition = Vector3.zero;
            currentWeapon.transform.localRotation = new Quaternion();
            int bullets = m_Inventory.TakeBullets(currentWeapon.weaponID, currentWeapon.maxWeaponAmmo);
            currentWeapon.WeaponAmmo = bullets;
            UpdateAnimator(Vector3.zero);
        }

        void ConsumeStamina()
        {
            staminaParam -= currentWeapon.staminaConsuming;
        }

        /// <summary>
        /// Runs when the current weapon raises OnReloading.
        /// </summary>
        void ReloadHandler()
        {
            StartCoroutine(ReloadWeapon());
        }

        /// <summary>
        /// Marks both this character and the weapon as reloading, which shows the reload animation
        /// and zeroes aiming, then after reloadingTime loads up to maxWeaponAmmo from the
        /// inventory.
        /// </summary>
        public IEnumerator ReloadWeapon()
        {
            this.reloading = true;
            currentWeapon.reloading = true;
            yield return new WaitForSeconds(currentWeapon.reloadingTime);
            int bullets = m_Inventory.TakeBullets(currentWeapon.weaponID, currentWeapon.maxWeaponAmmo);
            currentWeapon.WeaponAmmo = bullets;
            this.reloading = false;
            currentWeapon.reloading = false;
        }
        #endregion

        #region Animator

        /// <summary>
        /// Animator parameter hashes, all zero until Start calls UpdateAnimatorStringToHash.
        /// </summary>
        int _hashAttack,
            _hashJumpLeg,
            _hashJump,
            _hashCrouch,
            _hashOnGround,
            _hashTurn,
            _hashForward,
            _hashReload,
            _hashWeaponID,
            _hashFlyMode,
            _hashKikFootType1,
            _hashKikFootType2,
            _hashClimbing,
            _hashClimbingUp,
            _enterCarTrigger,
            _enterCarTriggerMirror,
            _enterCarTriggerForced,
            _exitCarTrigger,
            _exitCarTriggerPassanger,
            _pickUpObject,
            _throwObject,
            _pickedUpObject,
            _hashFightingMultiplier,
            _throwShield,
            _takeShied,
            _hashKickingLeftLeg,
            _hashKickingRightLeg,
            _hashBackward,
            _hashStepLeft,
            _hashStepRight,
            _hashDrink;

        /// <summary>
        /// Rotation the character is held to at the start of each built-in movement step.
        /// </summary>
        Quaternion prevRotationY;
        float angleFly;
        bool isJumpPressed;
        float turnXInFly;
        private float resetComboTimer;
        /// <summary>
        /// Seconds of inactivity after which the ResetAttack parameter reaches zero.
        /// </summary>
        private float resetComboDelay = 3;
        float velAngle;
        Transform hips;
        Quaternion rotHips;
        Quaternion rotHipsNew;

        private void UpdateAnimatorStringToHash()
        {
            _hashAttack = Animator.StringToHash("Attack");
            _hashJumpLeg = Animator.StringToHash("JumpLeg");
            _hashJump = Animator.StringToHash("Jump");
            _hashCrouch = Animator.StringToHash("Crouch");
            _hashOnGround = Animator.StringToHash("OnGround");
            _hashTurn = Animator.StringToHash("Turn");
            _hashForward = Animator.StringToHash("Forward");
            _hashReload = Animator.StringToHash("Reload");
            _hashWeaponID = Animator.StringToHash("WeaponID");
            _hashFlyMode = Animator.StringToHash("FlyMode");
            _hashClimbing = Animator.StringToHash("Climbing");
            _enterCarTrigger = Animator.StringToHash("EnterInCar");
            _enterCarTriggerMirror = Animator.StringToHash("EnterInCarMirror");
            _enterCarTriggerForced = Animator.StringToHash("EnterInCarForced");
            _exitCarTriggerPassanger = Animator.StringToHash("ExitFromCarmir");
            _exitCarTrigger = Animator.StringToHash("ExitFromCar");

            _pickUpObject = Animator.StringToHash("PickUpObject");
            _throwObject = Animator.StringToHash("ThrowObject");
            _pickedUpObject = Animator.StringToHash("PickedUpObject");

            _throwShield = Animator.StringToHash("ThrowShield");
            _takeShied = Animator.StringToHash("TakeShield");

            _hashKickingLeftLeg = Animator.StringToHash("KickingLeftLeg");
            _hashKickingRightLeg = Animator.StringToHash("KickingRightLeg");
            _hashBackward = Animator.StringToHash("Backward");
            _hashStepLeft = Animator.StringToHash("StepLeft");
            _hashStepRight = Animator.StringToHash("StepRight");

            _hashFightingMultiplier = Animator.StringToHash("FightingMultiplier");
            _hashDrink = Animator.StringToHash("Drink");
        }

        /// <summary>
        /// Creates a ball only when a MagicAttack child and an attack target both exist; the object
        /// needs an AICharacter.
        /// </summary>
        private void OnCreateMagicBall()
        {
            Transform target = GetComponent<AICharacter>().AttackTarget;
            MagicAttack mAttack = GetComponentInChildren<MagicAttack>();
            if (mAttack && target)
            {
                mAttack.OnCreateMagicBall();
            }
        }

        /// <summary>
        /// The ball is aimed at the target's CharLife; without a target nothing happens.
        /// </summary>
        private void OnThrowMagicBall()
        {
            Transform target = GetComponent<AICharacter>().AttackTarget;
            if (target == null)
                return;

            MagicAttack mAttack = GetComponentInChildren<MagicAttack>();
            if (mAttack)
            {
                mAttack.OnThrowMagicBall(target.GetComponent<CharLife>());
            }
        }

        /// <summary>
        /// Clears queued kick and step triggers so they do not fire after the character recovers
        /// from a ragdoll.
        /// </summary>
        public void ResetAnimationWithRagDolled()
        {
            m_Animator.ResetTrigger(_hashKickingLeftLeg);
            m_Animator.ResetTrigger(_hashKickingRightLeg);
            m_Animator.ResetTrigger(_hashBackward);
            m_Animator.ResetTrigger(_hashStepLeft);
            m_Animator.ResetTrigger(_hashStepRight);
        }

        private void KickingLeftLeg()
        {
            m_Animator.SetTrigger(_hashKickingLeftLeg);
        }

        private void KickingRightLeg()
        {
            m_Animator.SetTrigger(_hashKickingRightLeg);
        }

        public void Backward()
        {
            m_Animator.SetTrigger(_hashBackward);
        }

        public void StepLeft()
        {
            m_Animator.SetTrigger(_hashStepLeft);
        }

        public void StepRight()
        {
            m_Animator.SetTrigger(_hashStepRight);
        }

        /// <summary>
        /// Own parts are ignored only when this object is the root. A non-player that is standing
        /// and not being pushed goes ragdoll when a ragdolled, pushing character hits it while its
        /// summed velocity exceeds _forceRagdolled on any axis; with limit 1, (0.4, -1.3, 0)
        /// qualifies through Y.
        /// </summary>
        void OnCollisionEnter(Collision collision)
        {
            Transform enemy = collision.transform.root;
            if(enemy == this.transform)
                return;

            _hasContactWithAnyColliders = true;

            if (!GetComponent<RagdollHelper>() || GetComponent<RagdollHelper>().ragdolled || GetComponent<RagdollHelper>().AccessPushNPC())
                return;

            GTAThirdPersonCharacter character = enemy.GetComponent<GTAThirdPersonCharacter>();
            if (character && !gameObject.CompareTag("Player") && character.GetComponent<RagdollHelper>() &&
                character.GetComponent<RagdollHelper>().ragdolled && character.GetComponent<RagdollHelper>().AccessPushNPC())
            {
                Vector3 force = GetSummVeolocity();
                testRagdole = force;
                if (System.Math.Abs(force.x) > _forceRagdolled || System.Math.Abs(force.y) > _forceRagdolled || System.Math.Abs(force.z) > _forceRagdolled)
                {
                    SetIsStandable(false);
                    ResetAnimationWithRagDolled();
                }
            }
        }

        private bool _hasContactWithAnyColliders;

        /// <summary>
        /// Any exit clears the flag, whatever other contacts remain.
        /// </summary>
        void OnCollisionExit(Collision collisionInfo)
        {
            _hasContactWithAnyColliders = false;
        }

        /// <summary>
        /// Last summed velocity checked in OnCollisionEnter, kept public for inspection.
        /// </summary>
        public Vector3 testRagdole;

        /// <summary>
        /// Sums the velocities of every rigidbody in the hierarchy, the main body and any ragdoll
        /// bones alike.
        /// </summary>
        private Vector3 GetSummVeolocity()
        {
            Vector3 allVelocity = Vector3.zero;
            Rigidbody[] allRigidbodys = GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody body in allRigidbodys)
            {
                allVelocity += body.velocity;
            }
            return allVelocity;
        }

        /// <summary>
        /// The trigger starts the drinking animation; the effect appears only when
        /// DrinkConsumablesEvent runs, one unit above the feet.
        /// </summary>
        public void DrinkConsumables(ItemInventory.TypeAction consumableType)
        {
            m_Animator.SetTrigger(_hashDrink);
            _lastUsedConsumableType = consumableType;
        }

        private void DrinkConsumablesEvent()
        {
            FightingFX.Instance.CreateUseConsumablesEffect(transform.position + Vector3.up, _lastUsedConsumableType);
        }
        #endregion
    }
}
