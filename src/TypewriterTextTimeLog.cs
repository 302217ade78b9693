/*
 * Keeps five stacks that get one entry each on every SaveTime, so entries at the same depth all
 * belong to the same step. LoadTime pops one entry from each stack together and restores the
 * typewriter's line, shown flag, typed count, timer and visible text. Once the stacks are empty it
 * returns false and leaves the text as it is. The text colour is not logged; the mode-change hooks
 * set it instead.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Time log of the narration text box: the line, typing progress, timer and shown text. The text
/// takes the load colour while loading and the normal colour after it.
/// </summary>
public class TypewriterTextTimeLog : BaseTimeLog
{
    private TypewriterText _typewriterText;

    private Stack<string> _contentStack = new Stack<string>();
    private Stack<bool> _showingStack = new Stack<bool>();
    private Stack<int> _currCountStack = new Stack<int>();
    private Stack<float> _timerStack = new Stack<float>();
    private Stack<string> _textStack = new Stack<string>();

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
        _typewriterText = GetComponent<TypewriterText>();
    }
    #endregion

    #region TimeLog
    public override void SaveTime()
    {
        base.SaveTime();
        _contentStack.Push(_typewriterText.content);
        _showingStack.Push(_typewriterText.showing);
        _currCountStack.Push(_typewriterText.currCount);
        _timerStack.Push(_typewriterText.timer);
        _textStack.Push(_typewriterText.text.text);
    }

    public override bool LoadTime()
    {
        base.LoadTime();
        // Checking one stack is enough, because all five are pushed and popped together and so
        // always hold the same count.
        if (_contentStack.Count == 0)
        {
            return false;
        }

        _typewriterText.content = _contentStack.Pop();
        _typewriterText.showing = _showingStack.Pop();
        _typewriterText.currCount = _currCountStack.Pop();
        _typewriterText.timer = _timerStack.Pop();
        _typewriterText.text.text = _textStack.Pop();
        return true;
    }

    protected override void SaveToLoadEvent()
    {
        base.SaveToLoadEvent();
        _typewriterText.text.color = _typewriterText.Get_loadColor();
    }

    protected override void LoadToSaveEvent()
    {
        base.LoadToSaveEvent();
        _typewriterText.text.color = _typewriterText.Get_normalColor();
    }
    #endregion
}
