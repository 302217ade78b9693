/*
 * Rewinds the start door's spawn countdown. Each save pushes the timer and the spawn flag
 * together, and each load pops both together, so their stacks keep equal counts.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Time log of the start door's spawn countdown.
/// </summary>
public class StartDoorTimeLog : BaseTimeLog
{
    private StartDoor _startDoor;

    private Stack<float> _timerStack = new Stack<float>();
    private Stack<bool> _startSpawnStack = new Stack<bool>();

    #region Init
    protected override void Awake()
    {
        base.Awake();
        Init();
    }

    void Init()
    {
        InitComponent();
    }

    void InitComponent()
    {
        _startDoor = GetComponent<StartDoor>();
    }
    #endregion

    #region TimeLog
    public override void SaveTime()
    {
        base.SaveTime();
        _timerStack.Push(_startDoor.timer);
        _startSpawnStack.Push(_startDoor.startSpawn);
    }

    public override bool LoadTime()
    {
        // Enters load mode, and the base result is always true, so it is ignored.
        base.LoadTime();
        if (_timerStack.Count == 0)
        {
            return false;
        }

        // Newest first. A save after loads pushes onto the entries that remain.
        _startDoor.timer = _timerStack.Pop();
        _startDoor.startSpawn = _startSpawnStack.Pop();
        return true;
    }
    #endregion
}
