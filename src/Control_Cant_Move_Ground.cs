/*
 * Base input, except that horizontal input is forced to zero while the prisoner is in the GROUND
 * state.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(Prisoner))]
public class Control_Cant_Move_Ground : Control
{
    protected override void Move()
    {
        float h = CrossPlatformInputManager.GetAxis("Horizontal");
        if (_pri.GetCurrentState() == StateManager.PrisonerStateEnum.GROUND) h = 0;
        _pri.Move(h);
    }
}
