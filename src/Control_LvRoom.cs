/*
 * Level-room input that DisactiveControl switches off and ActiveControl switches back on;
 * LoadInput returns true, so the time-load gate is skipped. Jump presses are latched in both loops
 * and used in FixedUpdate, and the base jump buffer still runs after each loop. Every jump also
 * readies the first follower.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(Prisoner_LvRoom))]
public class Control_LvRoom : Control
{
    private bool _canControl = true;
    [HideInInspector] public bool canPause = true;

    /// <summary>
    /// Separate from the base field: the overridden InitEvent wires this one and this class's
    /// SystemInput fires it.
    /// </summary>
    private event EventBase.EventDelegate _openMenuEvent;

    protected override void Init()
    {
        base.Init();
    }

    protected override void InitEvent()
    {
        _openMenuEvent += AudioSystem.GetInstance().Play;
    }

    protected override void Update()
    {
        if (!_canControl) return;
        base.Update();
    }

    protected override void FixedUpdate()
    {
        if (!_canControl) return;
        base.FixedUpdate();
    }

    protected override void InputUpdate()
    {
        if (!_jumpButtonDown)
        {
            _jumpButtonDown = CrossPlatformInputManager.GetButtonDown("Jump");
        }

        SystemInput();
    }

    protected override void InputFixedUpdate()
    {
        Move();
        if (!_jumpButtonDown)
        {
            _jumpButtonDown = CrossPlatformInputManager.GetButtonDown("Jump");
        }

        if(_jumpButtonDown) Jump();
        // Resets the latch to this step's press state rather than to false, so a press seen in
        // this step carries into the next.
        _jumpButtonDown = CrossPlatformInputManager.GetButtonDown("Jump");
    }

    protected override void SystemInput()
    {
        if (canPause && CrossPlatformInputManager.GetButtonDown("Pause"))
        {
            _openMenuEvent(null, EventBase.EventType.UI_OPEN_MENU);
            GameManager.GetInstance().Pause();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            GameSceneUI.GetInstance().Restart_Game();
        }
    }

    public void DisactiveControl()
    {
        _canControl = false;
        // Zeroing movement stops the prisoner from keeping its last input while updates are
        // skipped.
        _pri.Move(0f);
    }

    public void ActiveControl()
    {
        _canControl = true;
    }

    protected override void Jump()
    {
        base.Jump();

        if(Follower.Followers != null && Follower.Followers.Count > 0)
        {
            Follower.Followers[0].PrepareJump();
        }
    }

    protected override bool LoadInput()
    {
        return true;
    }
}
