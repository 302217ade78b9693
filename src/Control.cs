/*
 * Turns player input into calls on the Prisoner component on the same object, and CheckCanUpdate
 * must pass each frame before any input is read. Update handles the pause and restart keys and
 * FixedUpdate drives horizontal movement. Both loops feed the jump buffer, so _jumpButtonDown and
 * _timer carry state between them. Subclasses change behaviour by overriding the virtual hooks:
 * Init, called from Awake, wires components and events, and LoadInput, CheckReset and the input
 * methods decide what each frame does.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(Prisoner))]
public class Control : MonoBehaviour
{
    protected Prisoner _pri;
    protected bool _jumpButtonDown = false;
    private float _timer = 0f;

    [Header("跳跃配置")]
    public float jumpBtnSaveTime = 0.3f;

    public bool Get_jumpButtonDown()
    {
        return _jumpButtonDown;
    }

    /// <summary>
    /// InitEvent fills this with the audio system's Play, so a pause press plays a sound before the
    /// game pauses; subclasses that override InitEvent without calling base leave it empty.
    /// </summary>
    private event EventBase.EventDelegate _openMenuEvent;

    public virtual void Reset()
    {
        _jumpButtonDown = false;
    }

    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        InitComponent();
        InitEvent();
    }

    protected virtual void InitComponent()
    {
        _pri = GetComponent<Prisoner>();
    }

    protected virtual void InitEvent()
    {
        _openMenuEvent +=  AudioSystem.GetInstance().Play;
    }

    protected virtual void Update()
    {
        if(!CheckCanUpdate())
        {
            return;
        }

        InputUpdate();
        JumpBtnUpdate();

    }

    protected virtual void FixedUpdate() 
    {
        if(!CheckCanUpdate())
        {
            return;
        }

        InputFixedUpdate();
        JumpBtnUpdate();
    }

    protected virtual void InputUpdate()
    {
        SystemInput();
    }

    protected virtual void InputFixedUpdate()
    {
        Move();
    }

    protected virtual bool CheckCanUpdate()
    {
        // &= on bool does not short-circuit, so LoadInput's side effects and every later check run
        // even when an earlier one fails.
        bool result = LoadInput();
        result &= CheckReset();
        // Passes only while the transition state is at or before ENTER_SET in enum order.
        result &= TransitionScene.GetInstance().GetTransitionState() <= TransitionScene.TransitionState.ENTER_SET ? true : false;
        result &= !LevelManager.GetInstance().Get_isComplete();
        return result;
    }

    /// <summary>
    /// Jump buffer: a press stays live for jumpBtnSaveTime seconds, so with 0.3 a press 0.2s before
    /// landing still jumps. Runs from both Update and FixedUpdate; only the physics step advances
    /// the timer, so each step's time counts once.
    /// </summary>
    protected void JumpBtnUpdate()
    {
        bool jumpDown = CrossPlatformInputManager.GetButtonDown("Jump");
        if (jumpDown)
        {
            _timer = 0f;
            _jumpButtonDown = true;
        }
        else
        {
            if (Time.inFixedTimeStep) _timer += Time.deltaTime;
            if (_timer >= jumpBtnSaveTime)
            {
                _jumpButtonDown = false;
            }
        }

        // Jump runs on every pass while the flag holds, so Prisoner.Jump is called again and again
        // through the buffer window.
        if (_jumpButtonDown) Jump();
    }

    protected virtual bool CheckReset()
    {
        return !GameSceneUI.GetInstance().Get_hasReset();
    }

    protected virtual bool LoadInput()
    {
        if (!TimeManager.GetInstance()) return true;

        // The key-up test comes before the LOAD check below, so releasing Space ends a load and
        // input resumes in the same frame.
        if(TimeManager.GetInstance().GetLoadState() == TimeManager.TimeMode.LOAD && Input.GetKeyUp(KeyCode.Space))
        {
            TimeManager.GetInstance().EndLoad();
        }

        if (TimeManager.GetInstance().GetLoadState() == TimeManager.TimeMode.LOAD) return false;

        // Pressing Space stops the prisoner and starts a load; this frame returns false, so no
        // movement or jump follows it.
        if(Input.GetKeyDown(KeyCode.Space))
        {
            _pri.Move(0f);
            TimeManager.GetInstance().StartLoad();
            return false;
        }

        return true;
    }

    protected virtual void SystemInput()
    {
        if(CrossPlatformInputManager.GetButtonDown("Pause"))
        {
            _openMenuEvent(null, EventBase.EventType.UI_OPEN_MENU); 
            GameManager.GetInstance().Pause();
        }

        if(Input.GetKeyDown(KeyCode.R))
        {
            GameSceneUI.GetInstance().Restart_Game();
        }
    }

    protected virtual void Move()
    {
        float h = CrossPlatformInputManager.GetAxis("Horizontal");
        _pri.Move(h);
    }

    protected virtual void Jump()
    {
        _pri.Jump();
    }
}
