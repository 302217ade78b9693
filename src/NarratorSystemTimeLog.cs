/*
 * Rewinds the narration one physics step at a time. SaveTime pushes the timer, line number and
 * state onto three stacks together, and LoadTime pops them together. Because pushes and pops
 * always happen in step, the three counts stay equal and checking one stack is enough.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Time log of the narration timeline: its timer, current line and state.
/// </summary>
public class NarratorSystemTimeLog : BaseTimeLog
{
    private NarratorSystem _narratorSystem;

    private Stack<float> _timerStack = new Stack<float>();
    private Stack<int> _currNarratorNumStack = new Stack<int>();
    private Stack<NarratorSystem.Narrator_State> _narratorStateStack = new Stack<NarratorSystem.Narrator_State>();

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
        _narratorSystem = GetComponent<NarratorSystem>();
    }
    #endregion

    #region TimeLog
    public override void SaveTime()
    {
        base.SaveTime();
        _timerStack.Push(_narratorSystem.timer);
        _currNarratorNumStack.Push(_narratorSystem.currNarratorNum);
        _narratorStateStack.Push(_narratorSystem.narratorState);
    }

    public override bool LoadTime()
    {
        // The base only enters load mode and always returns true, so its result is not used here.
        base.LoadTime();
        // An empty stack means the rewind has reached the oldest saved step.
        if (_timerStack.Count == 0)
        {
            return false;
        }

        // Values come back newest first: after saves at steps 1, 2 and 3, loads give 3, 2 and then
        // 1.
        _narratorSystem.timer = _timerStack.Pop();
        _narratorSystem.currNarratorNum = _currNarratorNumStack.Pop();
        _narratorSystem.narratorState = _narratorStateStack.Pop();
        return true;
    }
    #endregion
}
