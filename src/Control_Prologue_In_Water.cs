/*
 * NPC that ignores player input: CheckCanUpdate blocks the inherited Update, and FixedUpdate
 * instead waits until a Prisoner_Prologue is within _workDist on x. From then on it pushes full
 * rightward movement and a jump every physics step.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class Control_Prologue_In_Water : Control
{
    private bool _canWork;
    private Prisoner_Prologue _prisoner;

    [Header("NPC 行为配置")]
    [SerializeField] private float _workDist = 10f;

    protected override void FixedUpdate()
    {
        if(_canWork)
        {
            _pri.Move(1f);
            Jump();
        }
        else if(!_prisoner)
        {
            // The search repeats each physics step until a Prisoner_Prologue exists in the scene.
            _prisoner = Object.FindObjectOfType<Prisoner_Prologue>();
        }
        else
        {
            if(Mathf.Abs(_prisoner.transform.position.x - transform.position.x) <= _workDist)
            {
                // Nothing here clears this, so once triggered the NPC keeps running.
                _canWork = true;
            }
        }
    }

    protected override bool CheckCanUpdate()
    {
        return false;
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
        base.Jump();
    }
}
