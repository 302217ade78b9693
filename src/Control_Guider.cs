/*
 * Scripted walker that moves a Prisoner_Guider to preset x positions on request instead of reading
 * player input. CheckCanUpdate returns false, so the inherited Update does nothing. The overridden
 * FixedUpdate steers toward _targetX once MoveToPoint has switched the behaviour to MOVE.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class Control_Guider : Control
{
    private enum GuiderBehavior
    {
        IDLE,
        MOVE,
    }

    [SerializeField] private Prisoner_Guider _guider;
    [SerializeField] private List<float> _pointList = new List<float>() { -10.25f, -3.83f, 0.68f };
    private GuiderBehavior _guiderBehavior;
    private float _targetX;

    protected override void FixedUpdate()
    {
        float h = 0f;
        // In IDLE the target stays at the current x, so the distance is zero and the guider holds
        // still.
        float targetPosX = _guider.transform.position.x;
        float currPosX = _guider.transform.position.x;

        switch (_guiderBehavior)
        {
            case GuiderBehavior.IDLE:
                h = 0;
                break;
            case GuiderBehavior.MOVE:
                targetPosX = _targetX;
                break;

            default:
                break;
        }

        float diff = Mathf.Abs(targetPosX - currPosX);
        if (diff <= 0.01f)
        {
            SwitchBehavior(GuiderBehavior.IDLE);
        }
        else
        {
            // Input is always full strength, 1 or -1; arrival means within 0.01 units, e.g. target
            // 0.68 reached from 0.675 switches to IDLE with h left at 0.
            h = (targetPosX > currPosX) ? 1 : -1;
        }

        _guider.Move(h);
    }

    protected override bool CheckCanUpdate()
    {
        return false;
    }

    private void SwitchBehavior(GuiderBehavior behavior)
    {
        if (_guiderBehavior == behavior) return;
        _guiderBehavior = behavior;

        switch (_guiderBehavior)
        {
            case GuiderBehavior.IDLE:
                break;
            case GuiderBehavior.MOVE:
                
                break;

            default:
                break;
        }
    }

    protected override bool CheckReset()
    {
        return !GameSceneUI.GetInstance().Get_hasReset();
    }

    protected override bool LoadInput()
    {
        return false;
    }

    protected override void SystemInput()
    {
        
    }

    protected override void Move()
    {
        
    }

    protected override void Jump()
    {
        
    }

    public void MoveToPoint(int num)
    {
        // Out-of-range indices are ignored, and the current target and behaviour stay unchanged.
        if(num >= _pointList.Count || num < 0)
        {
            return;
        }

        _targetX = _pointList[num];
        SwitchBehavior(GuiderBehavior.MOVE);
    }
}
