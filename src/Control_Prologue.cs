/*
 * Prologue input with the time-load gate turned off, so Space never starts a load; a pause press
 * plays the menu sound through this class's own event before the game pauses.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class Control_Prologue : Control
{
    private event EventBase.EventDelegate _openMenuEvent;

    protected override void InitEvent()
    {
        _openMenuEvent += AudioSystem.GetInstance().Play;
    }

    protected override void SystemInput()
    {
        if (CrossPlatformInputManager.GetButtonDown("Pause"))
        {
            _openMenuEvent(null, EventBase.EventType.UI_OPEN_MENU);
            GameManager.GetInstance().Pause();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            GameSceneUI.GetInstance().Restart_Game();
        }
    }

    protected override bool LoadInput()
    {
        return true;
    }
}
