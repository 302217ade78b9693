/*
 * Checkpoints for the prologue. Reaching one marks it as the latest activated point. The point
 * flagged last also ends the prologue by disabling every Control, playing the ending animation and
 * storing a PlayerPrefs flag. A spawn focuses the camera on the point and plays its opening
 * animation. Once _openAnimsLength has passed in FixedUpdate, it either resets the dead prisoner
 * there or instantiates one from the prefab. The prisoner is held in a static field, so every
 * point resets the same instance. The first point activates itself and starts a spawn in Awake.
 */
using UnityEngine;

public class LogPoint : MonoBehaviour
{
    public static LogPoint LAST_LOG_POINT = null; //最后一个记录点
    public static LogPoint LATEST_LOG_POINT = null; //最近激活的记录点
    private static Prisoner_Prologue _PRISONER; //用于复位人物（必须静态）

    [Header("记录点属性配置")] [SerializeField] private bool _isFirstLogPoint; //是否是第一个记录点
    [SerializeField] private bool _isLastLogPoint; //是否是最后一个记录点

    [Header("人物配置")] [Tooltip("人物Prefab")] [SerializeField]
    private Prisoner_Prologue _prisonerPrefab;

    [Header("结束动画配置")] [SerializeField] private Animator _endPrologueAnimator;

    private Animator _animator;

    private float _timer;

    private bool _startSpawn;

    /// <summary>
    /// _spawnEvent receives the audio system's Play in InitEvent and is raised without a null
    /// check; _activeLogPointEvent is checked before use.
    /// </summary>
    private event EventBase.EventDelegate _spawnEvent;
    private event EventBase.EventDelegate _activeLogPointEvent;

    private Prisoner_Prologue _prisoner;

    [Header("属性配置")] [Tooltip("人物出生的位置偏移量")] [SerializeField]
    private Vector3 _spawnPositionOff = new Vector3(0, -0.4f, 0);

    [Header("动画配置")] [SerializeField] private float _openAnimsLength = 0.5f;
    [SerializeField] private string _idleAnimName = "Idle";
    [SerializeField] private string _openAnimName = "Open";
    [SerializeField] private string _openFirstAnimName = "OpenFirst";
    [SerializeField] private string _endPrologueAnimName = "EndPrologueAnimation";


    public Vector3 Get_spawnPositionOff()
    {
        return _spawnPositionOff;
    }


    /***********************************↑属性↑*****************************************/

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        InitInstance();
        InitComponent();
        InitVariable();
        // InitEvent runs after InitVariable may have started a spawn; the event is raised only
        // later from FixedUpdate, so it is subscribed by then.
        InitEvent();
    }

    private void InitInstance()
    {
        // Only a point flagged last registers itself; if several are flagged, the one whose Awake
        // runs last is kept.
        if (_isLastLogPoint)
        {
            LAST_LOG_POINT = this;
        }
    }

    private void InitComponent()
    {
        _animator = GetComponent<Animator>();
    }

    private void InitVariable()
    {
        if (_isFirstLogPoint)
        {
            _animator.enabled = true;
            ActiveLogPoint();
            SpawnPrisoner(true);
        }
    }

    private void InitEvent()
    {
        _spawnEvent += AudioSystem.GetInstance().Play;
    }

    private void FixedUpdate()
    {
        if (_startSpawn)
        {
            // The check comes before the increment; with the default 0.5 and a 0.02 s step the
            // prisoner appears after about 25 steps.
            if (_timer >= _openAnimsLength)
            {
                //生成人物
                ShowPrisoner();

                _startSpawn = false;
                _timer = 0;
            }

            // Also runs right after a spawn, leaving _timer at one step; SpawnPrisoner zeroes it
            // before the next wait.
            _timer += Time.deltaTime;
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        CommonTriggerEnter(collider);
    }

    private void CommonTriggerEnter(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            // The test looks at the root object, so a tagged child collider of either prologue
            // prisoner also counts.
            if (collider.transform.root.GetComponent<Prisoner_Prologue>() ||
                collider.transform.root.GetComponent<Prisoner_Prologue_In_Water>())
            {
                //到达终点记录点，禁用人物的控制
                if (_isLastLogPoint)
                {
                    Control[] controls = FindObjectsOfType<Control>();
                    foreach (var control in controls)
                    {
                        control.enabled = false;
                    }

                    // Played from normalized time 0 on layer 0, so the ending starts at its first
                    // frame.
                    _endPrologueAnimator.Play(_endPrologueAnimName, 0, 0);

                    PlayerPrefs.SetInt("PrologueHasPass", 1); //标记序章已经通关
                }

                ActiveLogPoint(); //到达记录点，记录
            }
        }
    }

    private void SetCameraAttribute(Prisoner pri)
    {
        ProCameraScript cameraScript = FindObjectOfType<ProCameraScript>();
        // Only the SINGLE follow mode adds the new prisoner as a target here.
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
        _spawnEvent(gameObject, EventBase.EventType.SPAWN);

        if (_PRISONER)
        {
            // A player in any state other than DIED (one that escaped, say) is not reset, yet the
            // camera below is still retargeted.
            if (_PRISONER.GetCurrentState() != StateManager.PrisonerStateEnum.DIED)
            {
                return;
            }

            // The dead prisoner is moved to this point, and its oxygen, water, motion, rope, wind
            // and friction state are cleared before Spawn is called last.
            _PRISONER.transform.position = transform.position + _spawnPositionOff;
            _PRISONER.currOxygen = _PRISONER.Get_maxOxygen();
            _PRISONER.ExitWater(null);
            _PRISONER.animator.SetBool("LowOxygen", false);

            if (_PRISONER.oxygenBar && _PRISONER.oxygenBar.activeInHierarchy)
            {
                _PRISONER.oxygenBar.SetActive(false);
            }

            _PRISONER.rigidbody2D.velocity = Vector2.zero;
            _PRISONER.isJumping = false;
            _PRISONER.slopeObject = null;
            _PRISONER.Get_movingPath().StartNewPath();
            _PRISONER.PreVelocity = Vector2.zero;
            _PRISONER.StandOnObject.Clear();
            _PRISONER.control.Reset();

            _PRISONER.transform.eulerAngles = Vector3.zero;
            _PRISONER.rigidbody2D.velocity = Vector2.zero;
            _PRISONER.rigidbody2D.angularVelocity = 0;

            // A HingeJoint2D on the prisoner means it hangs on a rope, which is released first.
            if (_PRISONER.GetComponent<HingeJoint2D>())
            {
                _PRISONER.LeaveRope();
            }

            _PRISONER.ExitWindZone();
            _PRISONER.frictionManager.SetFriction(PrisonerFrictionManager.FrictionState.AIR);

            _PRISONER.hasOverSpeed = false;

            _PRISONER.Spawn();
        }
        else
        {
            // Instantiates only while no prisoner is held; later spawns at any log point reuse
            // this object through the static field.
            _PRISONER = Instantiate(_prisonerPrefab,
                gameObject.transform.position + _spawnPositionOff, Quaternion.identity);

            _PRISONER.ShowNewPrisoner();
            SetCameraAttribute(_PRISONER);

            if (DebugText.GetInstance())
            {
                DebugText.GetInstance().Prisoner = _PRISONER;
            }
        }

        // Reached only after a reset or a new instance; a prisoner that is not dead returns
        // earlier, leaving the camera on the log point chosen in SpawnPrisoner.
        Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance.RemoveAllCameraTargets(0);
        Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance.AddCameraTarget(_PRISONER.transform, 1, 1, 0, new Vector2());
    }

    public void SpawnPrisoner(bool isFirst)
    {
        // The camera frames the log point during the opening animation; ShowPrisoner later moves
        // it onto the prisoner.
        Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance.RemoveAllCameraTargets(0);
        Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance.AddCameraTarget(transform, 1, 1, 0, new Vector2());

        _startSpawn = true;
        _animator.enabled = true;
        _timer = 0;
        _animator.Play(_idleAnimName);

        if (!_prisoner)
        {
            _prisoner = FindObjectOfType<Prisoner_Prologue>();
        }

        if (isFirst)
        {
            // The first point plays its own opening animation from the start.
            _animator.Play(_openFirstAnimName, 0, 0);
        }
        else
        {
            _animator.Play(_openAnimName, 0, 0);
        }
    }

    //激活当前记录点
    private void ActiveLogPoint()
    {
        // Reactivating the current latest point does nothing, so the event fires once per change
        // of point.
        if (LATEST_LOG_POINT == this)
        {
            return;
        }

        LATEST_LOG_POINT = this;

        if (_activeLogPointEvent != null)
        {
            _activeLogPointEvent(gameObject, EventBase.EventType.ACTIVE_LOG_POINT);
        }
    }

    //退出关卡
    public void Escape()
    {
        // Level data are saved before the transition home.
        LevelManager.GetInstance().SaveData();
        TransitionScene.GetInstance().ReturnHome();
    }
}
