/*
 * Input for a second character with pause and restart turned off; it acts only after another
 * Control exists, and only during a load or death.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// 该类专用于光塔垂直移动下的两人交互
/// </summary>
public class Control_Second : Control
{
    private bool _canControl;

    protected override void SystemInput()
    {

    }

    /// <summary>
    /// Stays idle until at least two Control components, this one included, exist in the scene;
    /// after that the flag stays set and the search stops.
    /// </summary>
    protected override void Update()
    {
        if(!_canControl)
        {
            Control[] controls = Object.FindObjectsOfType<Control>();
            if(controls.Length < 2)
            {
                return;
            }
            else
            {
                _canControl = true;
            }
        }
        base.Update();
    }

    protected override void FixedUpdate()
    {
        if (!_canControl)
        {
            Control[] controls = Object.FindObjectsOfType<Control>();
            if (controls.Length < 2)
            {
                return;
            }
            else
            {
                _canControl = true;
            }
        }
        base.FixedUpdate();
    }

    /// <summary>
    /// Inverted gate: input passes only while a load is running or the prisoner is DIED, and is
    /// blocked at all other times.
    /// </summary>
    protected override bool LoadInput()
    {
        if (TimeManager.GetInstance().GetLoadState() == TimeManager.TimeMode.LOAD || _pri.GetCurrentState() == StateManager.PrisonerStateEnum.DIED) return true;
        return false;
    }
}
