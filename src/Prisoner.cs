/*
 * Drives one prisoner character by handing every Unity update, collision, trigger, movement, jump
 * and death call to a StateManager, which holds the current state and does the work. Awake runs
 * Init, which sets things up in this order: it wires components, sets oxygen and collision sizes
 * and starts the moving path, parents the scene's AudioListener to the prisoner, and subscribes
 * the sound events to the AudioSystem. Water, wind, damp and rope flags and the current liquid are
 * kept here and exposed through the Get_ accessors. Showing, hiding, dropping items, building
 * corpses and choosing idle expressions are done directly on the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Prisoner : MonoBehaviour
{
    /// <summary>
    /// These tuning values are static, so every prisoner shares them and a change made through one
    /// prisoner applies to all.
    /// </summary>
    protected static float _speed = 2.4f;
    protected static float _maxSpeed = 2.4f;
    protected static float _startSpeed = 0.5f;
    protected static float _acceleration = 1.0f;
    protected static float _moveForce = 60f;
    protected static float _moveRopeForce = 10f;
    protected static float _ropeTime = 0.2f;
    protected static float _hitRecoverTime = 1.0f;
    protected static float _groundedSizeOff = -0.03f;
    protected static float _dieVelocity = 8.4f;
    [Header("Debug部分"), SerializeField]
    protected bool _debugState = false;
    [SerializeField]
    protected bool _debugCollision = false, _debugTrigger = false;
    /// <summary>
    /// Margin added to the body's half-width in UpdateCollisionInformation; with extents.x of 0.3
    /// the collision width becomes 0.4.
    /// </summary>
    protected static float _checkWallDistance = .1f;
    
    [Header("移动轨迹"), SerializeField]
    protected PrisonerMovingPath _movingPath;

    [Header("地面检测"), SerializeField]
    protected LayerMask _whatIsGround;

    [Header("死亡配置"), SerializeField, Tooltip("尸体")]
    protected Corpse _corpsePrefab;
    [SerializeField, Tooltip("不死")]
    public bool athanasy = false;

    [Header("火炬配置"), SerializeField, Tooltip("火炬Prefab")]
    protected GameObject _torchPrefab;

    [Header("跳跃配置"), SerializeField, Tooltip("跳跃力")]
    protected float _jumpForce = 320f;
    [SerializeField, Tooltip("起跳速度")]
    protected float _jumpVelocity = 6.4f;
    [SerializeField, Tooltip("干燥时间")]
    protected float _dryTime = 3f;

    [SerializeField]
    protected float _jumpMaxSpeed = 6.4f;

    [Header("表情列表"), SerializeField, Tooltip("空闲表情")]
    List<string> _idleAnimationList = new List<string>() { IdleAnimation.DAMP.ToString() };
    /// <summary>
    /// Member order matters: the ordinal, from DAMP 0 to LOOK 4, is the value sent to the
    /// animator's IdleState parameter.
    /// </summary>
    public enum IdleAnimation
    {
        DAMP, BLINK, EAT, SHIVER, LOOK
    }

    [Header("组件配置")]
    public Rigidbody2D rigidbody2D;
    public Collider2D collider2D;
    public GameObject oxygenBar;
    public GameObject myTorch;
    public Animator animator;
    public Control control;
    public SpriteRenderer spriteRenderer;
    public PrisonerSkinManager prisonerSkinManager;
    [SerializeField]
    PrisonerTimeLog _timeLog;
    public PrisonerFrictionManager frictionManager;
    [SerializeField]
    ParticleSystem breathParticle;

    public static bool IsShowMovingPath;

    [SerializeField]
    protected float _maxOxygen = 100f;

    [SerializeField]
    protected float _recoverOxygenPerSecond = 50f;

    [HideInInspector]
    public GameObject slopeObject;

    [HideInInspector]
    public List<GameObject> StandOnObject = new List<GameObject>();

    [HideInInspector]
    public Text prisonerNameText;
    [HideInInspector]
    public string prisonerName;

    [HideInInspector]
    public Text prisonerChargeNameText;
    [HideInInspector]
    public string prisonerChargeName;   
    
    [HideInInspector]
    public Image prisonerPhoto;

    [HideInInspector]
    public float currOxygen;
    [HideInInspector]
    public bool isJumping = false;
    [HideInInspector]
    public bool onRope = false;

    protected SplatterSystem.MeshSplatterManager _meshSplatterManager;

    [HideInInspector]
    public Vector2 PreVelocity;
    [HideInInspector]
    public Vector2 _groundedSize;
    [HideInInspector]
    public Vector2 _groundedPoint;
    [HideInInspector]
    public RaycastHit2D raycastLeft, raycastRight;

    /// <summary>
    /// Created in the constructor, so it already exists when the first Unity callback reaches the
    /// prisoner.
    /// </summary>
    protected StateManager _stateManager;


    /// <summary>
    /// Each event is raised by its matching Event method below; InitEvent adds the AudioSystem's
    /// Play as a handler to all nine.
    /// </summary>
    protected event EventBase.EventDelegate _landEvent;
    protected event EventBase.EventDelegate _swimEvent;
    protected event EventBase.EventDelegate _walkEvent;
    protected event EventBase.EventDelegate _jumpEvent;
    protected event EventBase.EventDelegate _overSpeedEvent;
    protected event EventBase.EventDelegate _dieFallenEvent;
    protected event EventBase.EventDelegate _dieFrozenEvent;
    protected event EventBase.EventDelegate _dieDrownEvent;
    protected event EventBase.EventDelegate _dieWeaponEvent;
    public bool Get_debugState()
    {
        return _debugState;
    }
    public PrisonerMovingPath Get_movingPath()
    {
        return _movingPath;
    }
    public LayerMask Get_WhatIsGrounded()
    {
        return _whatIsGround;
    }
    public Corpse Get_corpsePrefab()
    {
        return _corpsePrefab;
    }
    public GameObject Get_torchPrefab()
    {
        return _torchPrefab;
    }
    public float Get_jumpForce()
    {
        return _jumpForce;
    }
    public float Get_jumpVelocity()
    {
        return _jumpVelocity;
    }
    public float Get_jumpMaxSpeed()
    {
        return _jumpMaxSpeed;
    }
    public float Get_speed()
    {
        return _speed;
    }
    public float Get_maxSpeed()
    {
        return _maxSpeed;
    }
    public float Get_startSpeed()
    {
        return _startSpeed;
    }
    public float Get_acceleration()
    {
        return _acceleration;
    }
    public float Get_moveForce()
    {
        return _moveForce;
    }
    public float Get_moveRopeForce()
    {
        return _moveRopeForce;
    }
    public float Get_hitRecoverTime()
    {
        return _hitRecoverTime;
    }
    public float Get_groundedSizeOff()
    {
        return _groundedSizeOff;
    }
    /// <summary>
    /// Virtual so a subclass can use a different fall-death threshold than the shared static value.
    /// </summary>
    public virtual float Get_dieVelocity()
    {
        return _dieVelocity;
    }
    public float Get_maxOxygen()
    {
        return _maxOxygen;
    }
    public float Get_recoverOxygenPerSecond()
    {
        return _recoverOxygenPerSecond;
    }
    public SplatterSystem.MeshSplatterManager Get_meshSplatterManager()
    {
        return _meshSplatterManager;
    }
    public float Get_collisionWidth()
    {
        return _collisionWidth;
    }

    public float Get_collisionHeight()
    {
        return _collisionHeight;
    }
    public float Get_RaycastDistance()
    {
        return _RaycastDistance;
    }
    public bool Get_isInWindZone()
    {
        return _isInWindZone;
    }
    public bool Get_isInWater()
    {
        return _isInWater;
    }
    public FakeLiquid Get_fakeLiquid()
    {
        return _fakeLiquid;
    }

    /// <summary>
    /// Filled by UpdateCollisionInformation during InitVariable; both stay zero until Awake has
    /// run.
    /// </summary>
    protected float _collisionWidth, _collisionHeight;
    protected const float _RaycastDistance = 0.05f;

    [HideInInspector]
    public GameObject ropeObject;
    [HideInInspector]
    public Vector3 ropeAngle;

    /// <summary>
    /// _isDamp can outlast _isInWater: Damp sets it outside water, and the Dry coroutine clears it
    /// later; RandomIdleAnimation reads it.
    /// </summary>
    protected bool _isInWindZone, _isInWater, _isDamp;

    protected FakeLiquid _fakeLiquid;

    [HideInInspector]
    public bool hasOverSpeed;

    /// <summary>
    /// Only builds the StateManager; all setup that touches components waits for Awake.
    /// </summary>
    public Prisoner()
    {
        _stateManager = new StateManager();
    }

    protected void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        InitComponent();
        InitVariable();
        InitAudioListener();
        InitEvent();
    }

    protected virtual void InitComponent()
    {
        _meshSplatterManager = FindObjectOfType<SplatterSystem.MeshSplatterManager>();
        // frictionManager is dereferenced without a check, so it has to be assigned before Awake.
        frictionManager.Init(this);
    }

    protected virtual void InitVariable()
    {
        // Every prisoner starts with full oxygen and outside water; the oxygen bar is hidden only
        // if it is currently shown.
        currOxygen = _maxOxygen;
        _isInWater = false;
        if (oxygenBar && oxygenBar.activeInHierarchy)
            oxygenBar.SetActive(false);

        UpdateCollisionInformation();

        // The path receives its owner through Init before StartNewPath is called.
        _movingPath.Init(this.gameObject);
        _movingPath.StartNewPath();

        // Rotation stays locked so contacts cannot tip the body; ShowPrisoner restores this lock
        // after HidePrisoner widens it to FreezeAll.
        rigidbody2D.freezeRotation = true;
    }

    protected virtual void InitAudioListener()
    {
        // The scene's AudioListener is moved under the prisoner and centred on it, so sounds are
        // heard from the prisoner's position; with several prisoners, the last one to wake holds
        // it.
        AudioListener listener = FindObjectOfType<AudioListener>();
        listener.transform.SetParent(transform);
        listener.transform.localPosition = new Vector3(0, 0, 0);
    }

    protected virtual void InitEvent()
    {
        // Play handles every event and receives the prisoner's GameObject together with the
        // EventType passed by the raise method.
        _landEvent += AudioSystem.GetInstance().Play;
        _swimEvent += AudioSystem.GetInstance().Play;
        _walkEvent += AudioSystem.GetInstance().Play;
        _jumpEvent += AudioSystem.GetInstance().Play;
        _overSpeedEvent += AudioSystem.GetInstance().Play;
        _dieFallenEvent += AudioSystem.GetInstance().Play;
        _dieFrozenEvent += AudioSystem.GetInstance().Play;
        _dieDrownEvent += AudioSystem.GetInstance().Play;
        _dieWeaponEvent += AudioSystem.GetInstance().Play;
    }

    /// <summary>
    /// The On-prefixed methods are Unity's physics callbacks; the debug flags only add logging
    /// before the state manager receives the contact.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D other)
    {
        if (_debugCollision)
        {
            Debug.Log("Collision Enter - other:" + other.gameObject.name);
        }
        _stateManager.CollisionEnter2D(this, other);
    }

    public void OnCollisionStay2D(Collision2D other)
    {
        _stateManager.CollisionStay2D(this, other);
    }

    public void OnCollisionExit2D(Collision2D other)
    {
        if (_debugCollision)
        {
            Debug.Log("Collision Exit - other:" + other.gameObject.name);
        }
        _stateManager.CollisionExit2D(this, other);
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (_debugTrigger)
        {
            Debug.Log("Trigger Enter - other:" + other.gameObject.name);
        }
        _stateManager.TriggerEnter2D(this, other);
    }

    public void OnTriggerStay2D(Collider2D other)
    {
        _stateManager.TriggerStay2D(this, other);
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        if (_debugTrigger)
        {
            Debug.Log("Trigger Exit - other:" + other.gameObject.name);
        }
        _stateManager.TriggerExit2D(this, other);
    }

    /// <summary>
    /// The same forwarding without logging, so other scripts can pass a contact to this prisoner's
    /// state manager.
    /// </summary>
    public void CollisionEnter2D(Collision2D other)
    {
        _stateManager.CollisionEnter2D(this, other);
    }

    public void CollisionStay2D(Collision2D other)
    {
        _stateManager.CollisionStay2D(this, other);
    }

    public void CollisionExit2D(Collision2D other)
    {
        _stateManager.CollisionExit2D(this, other);
    }

    public void TriggerEnter2D(Collider2D other)
    {
        _stateManager.TriggerEnter2D(this, other);
    }

    public void TriggerStay2D(Collider2D other)
    {
        _stateManager.TriggerStay2D(this, other);
    }

    public void TriggerExit2D(Collider2D other)
    {
        _stateManager.TriggerExit2D(this, other);
    }

    /// <summary>
    /// Both branches read the collider from the child named Body. Width is its half-width plus
    /// _checkWallDistance and height is its half-height, so both are measured from the centre. The
    /// polygon branch is chosen when a PolygonCollider2D is found; otherwise Body must carry a
    /// BoxCollider2D.
    /// </summary>
    protected void UpdateCollisionInformation()
    {
        if (GetComponent<PolygonCollider2D>() || transform.Find("Body").GetComponent<PolygonCollider2D>())
        {
            PolygonCollider2D bodyCollider = null;
            bodyCollider = transform.Find("Body").GetComponent<PolygonCollider2D>();
            _collisionWidth = bodyCollider.bounds.extents.x + _checkWallDistance;
            _collisionHeight = bodyCollider.bounds.extents.y;
        }
        else
        {
            BoxCollider2D bodyCollider = null;
            bodyCollider = transform.Find("Body").GetComponent<BoxCollider2D>();
            _collisionWidth = bodyCollider.bounds.extents.x + _checkWallDistance;
            _collisionHeight = bodyCollider.bounds.extents.y;
        }
    }

    protected virtual void FixedUpdate()
    {
        // While the time log reports IsLoad, the state machine is not stepped, so state logic that
        // runs on physics steps pauses for that time.
        if (_timeLog && _timeLog.IsLoad())
        {
            return;
        }
        _stateManager.OnFixedUpdate(this);
    }

    protected void Update()
    {
        // This check comes before the load test, so a key press changes the idle expression even
        // while state updates are skipped.
        if (Input.anyKeyDown)
        {
            RandomIdleAnimation();
        }

        if (_timeLog && _timeLog.IsLoad())
        {
            return;
        }
        _stateManager.OnUpdate(this);
    }

    /// <summary>
    /// Steps the state manager directly, without the time-log check that Update and FixedUpdate
    /// make.
    /// </summary>
    public void OnUpdate()
    {
        _stateManager.OnUpdate(this);
    }

    public void OnFixedUpdate()
    {
        _stateManager.OnFixedUpdate(this);
    }


    /// <summary>
    /// Each Die method lets the state manager carry out that kind of death and returns the Corpse
    /// it gives back.
    /// </summary>
    public virtual Corpse DieWithWeapon()
    {
        return _stateManager.DieWithWeapon(this);
    }

    public virtual Corpse DieFrozen()
    {
        return _stateManager.DieFrozen(this);
    }

    public virtual Corpse DieScalde()
    {
        return _stateManager.DieScalde(this);
    }
    public virtual Corpse DieFallen()
    {
        return _stateManager.DieFallen(this);
    }

    public virtual Corpse DieDrown()
    {
        return _stateManager.DieDrown(this);
    }

    public virtual Corpse DieBeyondBorder()
    {
        return _stateManager.DieBeyondBorder(this);
    }

    public virtual Corpse DieEaten()
    {
        return _stateManager.DieEaten(this);
    }

    public virtual  Corpse DieFire()
    {
        return _stateManager.DieFire(this);
    }
    public virtual void Spawn()
    {
        _stateManager.Spawn(this);
    }

    /// <summary>
    /// When called from AIR, the prisoner is switched to GROUND with ground friction before it
    /// becomes visible again.
    /// </summary>
    public void ShowPrisoner()
    {
        if (GetCurrentState() == StateManager.PrisonerStateEnum.AIR)
        {
            SwitchNewState(StateManager.PrisonerStateEnum.GROUND);
            frictionManager.SetGroundFriction();
        }
        // Undoes HidePrisoner: full scale, only rotation frozen, collider on, and the torch shown
        // if one is held.
        transform.localScale = new Vector3(1f, 1f, 1f);
        rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        collider2D.enabled = true;

        if (myTorch)
            myTorch.SetActive(true);

    }

    public virtual void ShowNewPrisoner()
    {
        // ID-card data and a new skin are applied only when their providers exist; ShowPrisoner
        // then makes the prisoner visible.
        if (RandomInformation.GetInstance())
        {
            RandomInformation.GetInstance().SetPrisonerInformation(this);
        }
        if(prisonerSkinManager)
        {
            prisonerSkinManager.SetNewSkin();
        }
        ShowPrisoner();
    }

    public void HidePrisoner()
    {
        // Hiding keeps the object active but scaled to zero, fully frozen and without collisions,
        // so ShowPrisoner can bring it back.
        transform.localScale = Vector3.zero;
        rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;
        collider2D.enabled = false;

        if (myTorch)
            myTorch.SetActive(false);
    }

    public virtual void DropItem()
    {
        if (myTorch)
        {
            // A loose copy of the torch prefab is placed at the held torch's world position and
            // rotation; the held torch itself is not changed here.
            GameObject newTorch = GameObject.Instantiate(Get_torchPrefab());
            newTorch.transform.parent = null;
            newTorch.transform.position = myTorch.transform.position;
            newTorch.transform.eulerAngles = myTorch.transform.eulerAngles;
        }

        if(prisonerSkinManager)
        {
            prisonerSkinManager.LoseSkin();
        }
    }

    /// <summary>
    /// Only stores the UI references; RandomInformation fills in their text and sprite later.
    /// </summary>
    public void SetPrisonerIDCard(Text name, Text charge, Image photo)
    {
        prisonerNameText = name;
        prisonerChargeNameText = charge;
        prisonerPhoto = photo;
    }

    public void SwitchNewState(StateManager.PrisonerStateEnum prisonerState)
    {
        _stateManager.SwitchNewState(this, prisonerState);
    }

    public void SwitchEscapeState()
    {
        _stateManager.SwitchEscapeState(this);
    }

    public StateManager.PrisonerStateEnum GetCurrentState()
    {
        return _stateManager.GetCurrentState();
    }


    /// <summary>
    /// Called by name through Invoke in LeaveRope, so renaming it breaks that call without a
    /// compile error.
    /// </summary>
    protected void ResetRopeState()
    {
        onRope = false;
    }

    public virtual void EnterWater(FakeLiquid liquid)
    {
        // _isDamp is set together with the water flags, and unlike Damp no Dry timer is started;
        // ExitWater clears it again.
        _isInWater = true;
        _isDamp = true;
        _fakeLiquid = liquid;

        PutOutTorchFire();
        // The animator's water and jump flags are changed here only while the prisoner is in the
        // AIR state.
        if (GetCurrentState() == StateManager.PrisonerStateEnum.AIR)
        {
            animator.SetBool("isWater", true);
            animator.SetBool("isJump", true);
        }

        // The breath effect stops in water; ExitWater restarts it only from the stopped state.
        if(breathParticle && breathParticle.isPlaying)
        {
            breathParticle.Stop();
        }
    }

    /// <summary>
    /// With no liquid given, or the same liquid as the current one, the stored liquid is cleared;
    /// leaving another liquid keeps the prisoner in the current one.
    /// </summary>
    public virtual void ExitWater(FakeLiquid liquid = null)
    {
        // Example: while in pool A, leaving an overlapping pool B returns here, so the prisoner
        // stays wet. A call with no argument always passes this check.
        if (liquid && _fakeLiquid && _fakeLiquid != liquid) return;
        RandomIdleAnimation();

        _isInWater = false;
        _isDamp = false;
        // _isInWater is already false at this point, so this clears LowOxygen.
        animator.SetBool("LowOxygen", _isInWater);
        if (!liquid || _fakeLiquid == liquid)
        {
            _fakeLiquid = null;
        }
        if (GetCurrentState() == StateManager.PrisonerStateEnum.AIR)
        {
            animator.SetBool("isWater", false);
        }

        // Restarts the breath effect only when it is fully stopped, which matches the Stop in
        // EnterWater.
        if (breathParticle && breathParticle.isStopped)
        {
            breathParticle.Play();
        }
    }

    public virtual void EnterWindZone()
    {
        Debug.Log("Enter Wind Zone");
        _isInWindZone = true;
        animator.SetBool("isWindZone", true);
    }

    public virtual void ExitWindZone()
    {
        _isInWindZone = false;
        animator.SetBool("isWindZone", false);
    }

    public void LeaveRope()
    {
        // Calling this when not on a rope does nothing.
        if (!onRope)
        {
            return;
        }
        if (GetComponent<HingeJoint2D>())
            Destroy(GetComponent<HingeJoint2D>());

        transform.eulerAngles = Vector3.zero;
        // onRope stays true for _ropeTime (0.2 s) after the joint is removed and rotation is
        // reset; then ResetRopeState clears it.
        Invoke("ResetRopeState", _ropeTime);
    }

    public void Escape(Collider2D escapeDoorCollider2D)
    {
        _stateManager.Escape(this, escapeDoorCollider2D);
    }

    public void Move(float move)
    {
        _stateManager.Move(this, move);
    }

    public virtual void Jump()
    {
        _stateManager.Jump(this);
    }

    public Corpse CreateCorpse(Corpse.CorpseState type, Vector2 position, Vector3 localScale, Vector3 eulerAngles, Vector2 v)
    {
        // The corpse is spawned unrotated and then given eulerAngles; its sprite takes the
        // prisoner's sprite local scale, including any flip.
        Corpse newCorpse = GameObject.Instantiate(_corpsePrefab, position, Quaternion.identity);
        newCorpse.transform.eulerAngles = eulerAngles;
        newCorpse.name = "Corpse" + Time.time;
        // Parented to the object named Scene; GameObject.Find returns only active objects, so that
        // object must exist and be active.
        newCorpse.transform.parent = GameObject.Find("Scene").transform;
        newCorpse.spriteRenderer.transform.localScale = spriteRenderer.transform.localScale;

        // Init runs last, after position, rotation, parent and sprite scale are set.
        newCorpse.Init(this, type, v);

        return newCorpse;
    }
    public void PutOutTorchFire()
    {
        if (myTorch)
            myTorch.SetActive(false);
    }

    /// <summary>
    /// Each raise method invokes its event directly, and invoking an event with no handlers throws
    /// in C#, so InitEvent must have run first.
    /// </summary>
    public void LandEvent()
    {
        _landEvent(gameObject, EventBase.EventType.PRI_LAND);
    }

    public void SwimEvent()
    {
        _swimEvent(gameObject, EventBase.EventType.PRI_SWIM);
    }

    public void WalkEvent()
    {
        _walkEvent(gameObject, EventBase.EventType.PRI_WALK);
    }

    public void JumpEvent()
    {
        _jumpEvent(gameObject, EventBase.EventType.PRI_JUMP);
    }

    public void OverSpeedEvent()
    {
        _overSpeedEvent(gameObject, EventBase.EventType.PRI_OVER_SPEED);
    }

    public void DieFallenEvent()
    {
        _dieFallenEvent(gameObject, EventBase.EventType.CORPSE_DIE_FALLEN);
    }

    public void DieFrozenEvent()
    {
        _dieFrozenEvent(gameObject, EventBase.EventType.CORPSE_DIE_FROZEN);
    }

    public void DieWeaponEvent()
    {
        _dieWeaponEvent(gameObject, EventBase.EventType.CORPSE_DIE_WEAPON);
    }

    public void DieDrownEvent()
    {
        _dieDrownEvent(gameObject, EventBase.EventType.CORPSE_DIE_DROWN);
    }


    /// <summary>
    /// Asks the StartDoor singleton to spawn a prisoner, and does nothing if there is none.
    /// </summary>
    public virtual void PrisonerSpawn()
    {
        if (StartDoor.GetInstance())
            StartDoor.GetInstance().SpawnPrisoner();
    }

    public void RandomIdleAnimation()
    {
        int idleAnimation;

        // While damp the draw covers every entry; otherwise index 0, which is DAMP in the default
        // list, is skipped.
        if(_isDamp)
        {
            idleAnimation = Random.Range(0, _idleAnimationList.Count);
        }
        else
        {
            idleAnimation = Random.Range(1, _idleAnimationList.Count);
        }
        
        string idleAnimationString = _idleAnimationList[idleAnimation];
        // Example: the entry SHIVER parses to IdleAnimation.SHIVER, whose ordinal is 3, and the
        // animator gets IdleState 3.0.
        idleAnimation = (int)System.Enum.Parse(typeof(IdleAnimation), idleAnimationString);

        animator.SetFloat("IdleState", idleAnimation);
    }

    private Coroutine _dryCoroutine;

    public void Damp()
    {
        _isDamp = true;
        // The earlier Dry is stopped, so the dry time starts again from this damping.
        if (_dryCoroutine != null) StopCoroutine(_dryCoroutine);
        _dryCoroutine = StartCoroutine(Dry());
    }

    /// <summary>
    /// Clears _isDamp after _dryTime seconds (3 by default), unless Damp restarts the timer first.
    /// </summary>
    IEnumerator Dry()
    {
        yield return new WaitForSeconds(_dryTime);
        _isDamp = false;
    }
}
