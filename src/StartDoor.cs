/*
 * Level entrance door, reached through a lazily found singleton, that spawns the Prisoner at the
 * start of a level. When no scene transition is running, Awake starts a spawn at once; otherwise
 * nothing here starts one until SpawnPrisoner is called. A spawn plays the open animation and
 * counts _openAnimsLength in FixedUpdate, with the count frozen while _timeLog reports loading. It
 * then resets a dead prisoner at the door or instantiates one from _normalPlayer.
 */
using UnityEngine;

public class StartDoor : MonoBehaviour
{
    private static StartDoor instance;
    
    public static StartDoor GetInstance()
    {
        // Falls back to a scene search when no door has run Awake yet; InitInstance overwrites the
        // field with the door whose Awake ran last.
        if (!instance)
        {
            instance = FindObjectOfType<StartDoor>();
        }

        return instance;
    }

    #region 组件相关

    public bool debug = true;

    [Tooltip("人物Prefab")] [Header("人物配置")] [SerializeField]
    private Prisoner _normalPlayer;

    [Tooltip("进入场景时是否震动")] [Header("震动配置")] [SerializeField]
    private bool _shakeEnter;

    [Header("组件配置")] [SerializeField] public Animator animator;
    [SerializeField] public SpriteRenderer spriteRenderer;
    [SerializeField] private CameraShake _cameraShake;


    #endregion

    private Prisoner _prisoner;

    private event EventBase.EventDelegate _spawnEvent;

    /// <summary>
    /// Public but hidden in the Inspector; FixedUpdate counts timer up only while startSpawn is
    /// set.
    /// </summary>
    [HideInInspector] public float timer;
    [HideInInspector] public bool startSpawn;
    [SerializeField] private StartDoorTimeLog _timeLog;

    [Header("属性配置")] [Tooltip("人物出生的位置偏移量")] [SerializeField]
    private Vector3 _spawnPositionOff = new Vector3(0, -0.4f, 0);

    [Header("动画配置")] [SerializeField] private float _openAnimsLength = 0.5f;
    [SerializeField] private string _idleAnimName = "Idle";
    [SerializeField] private string _openAnimName = "Open";

    /****************↑属性↑*****************/

    public Vector3 Get_spawnPositionOff()
    {
        return _spawnPositionOff;
    }

    public string Get_idleAnimName()
    {
        return _idleAnimName;
    }

    public string Get_openAnimName()
    {
        return _openAnimName;
    }

    public float Get_openAnimsLength()
    {
        return _openAnimsLength;
    }

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        InitInstance();
        InitComponent();
        InitVariable();
        InitEvent();
    }

    private void InitInstance()
    {
        instance = this;
    }

    private void InitComponent()
    {
    }

    private void InitVariable()
    {
        if (!TransitionScene.GetInstance() ||
            TransitionScene.GetInstance().GetTransitionState() == TransitionScene.TransitionState.NORMAL)
        {
            animator.enabled = true;
            SpawnPrisoner();
        }
    }

    private void InitEvent()
    {
        _spawnEvent += AudioSystem.GetInstance().Play;
    }

    private void FixedUpdate()
    {
        // While _timeLog reports loading, the countdown is frozen, so the prisoner cannot appear
        // before loading ends.
        if (_timeLog.IsLoad())
        {
            return;
        }

        if (startSpawn)
        {
            if (timer >= _openAnimsLength)
            {
                //生成人物
                ShowPrisoner();

                startSpawn = false;
                timer = 0;
            }

            // Also runs right after a spawn, leaving timer at one step; SpawnPrisoner zeroes it
            // before the next wait.
            timer += Time.deltaTime;
        }
    }

    private void SetCameraAttribute(Prisoner pri)
    {
        ProCameraScript cameraScript = FindObjectOfType<ProCameraScript>();
        ProCameraScript.followFunctionType followFunction = cameraScript.GetFollowFunctionType();
        switch (followFunction)
        {
            case ProCameraScript.followFunctionType.SINGLE:
                cameraScript.AddCameraTarget(pri.gameObject);
                break;
        }
    }

    //生成人物
    private void ShowPrisoner()
    {
        // Raised without a null check; InitEvent subscribes the audio system during Awake, and
        // this runs only later from FixedUpdate.
        _spawnEvent(gameObject, EventBase.EventType.SPAWN);

        if (_prisoner)
        {
            // A prisoner in any state other than DIED is left as it is, and the method ends here.
            if (_prisoner.GetCurrentState() != StateManager.PrisonerStateEnum.DIED)
            {
                return;
            }

            // Position, oxygen, water, motion, rope, wind and friction state are cleared before
            // Spawn is called last.
            _prisoner.transform.position = transform.position + _spawnPositionOff;
            _prisoner.currOxygen = _prisoner.Get_maxOxygen();
            _prisoner.ExitWater(null);
            _prisoner.animator.SetBool("LowOxygen", false);

            if (_prisoner.oxygenBar && _prisoner.oxygenBar.activeInHierarchy)
            {
                _prisoner.oxygenBar.SetActive(false);
            }

            _prisoner.rigidbody2D.velocity = Vector2.zero;
            _prisoner.isJumping = false;
            _prisoner.slopeObject = null;
            _prisoner.Get_movingPath().StartNewPath();
            _prisoner.PreVelocity = Vector2.zero;
            _prisoner.StandOnObject.Clear();
            _prisoner.control.Reset();

            _prisoner.transform.eulerAngles = Vector3.zero;
            _prisoner.rigidbody2D.velocity = Vector2.zero;
            _prisoner.rigidbody2D.angularVelocity = 0;

            if (_prisoner.GetComponent<HingeJoint2D>())
            {
                _prisoner.LeaveRope();
            }

            _prisoner.ExitWindZone();
            _prisoner.frictionManager.SetFriction(PrisonerFrictionManager.FrictionState.AIR);

            _prisoner.hasOverSpeed = false;

            _prisoner.Spawn();
        }
        else
        {
            // Instantiated only while this door holds no prisoner; ShowNewPrisoner and the camera
            // setup run just for a new object.
            _prisoner = Instantiate(_normalPlayer,
                gameObject.transform.position + _spawnPositionOff, Quaternion.identity);

            _prisoner.ShowNewPrisoner();
            SetCameraAttribute(_prisoner);

            if (DebugText.GetInstance())
            {
                DebugText.GetInstance().Prisoner = _prisoner;
            }
        }
    }

    public void SpawnPrisoner()
    {
        // The shake and the AutoDestroyBox triggers happen only when no Prisoner exists in the
        // scene yet, not when one is already present.
        if (_shakeEnter && !FindObjectOfType<Prisoner>())
        {
            _cameraShake.Shake();

            AutoDestroyBox[] autoBoxes = FindObjectsOfType<AutoDestroyBox>();
            foreach (var autoDestroyBox in autoBoxes)
            {
                autoDestroyBox.TriggerAutoDestroyBox();
            }
        }

        startSpawn = true;
        animator.enabled = true;
        timer = 0;
        animator.Play(_idleAnimName);
        // Open is requested right after Idle; the timer then waits _openAnimsLength before
        // ShowPrisoner.
        animator.Play(_openAnimName);
    }
}
