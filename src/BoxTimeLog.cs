using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Time log of a box: its transform, and the break state of a DestroyBox or DestroyIceBox.
/// Loading back past a break shows the box again.
/// </summary>
public class BoxTimeLog : TransformTimeLog
{
    private DestroyBox _destroyBox;
    private DestroyIceBox _destroyIceBox;

    private Stack<bool> _isStartDestroyStack = new Stack<bool>();
    private Stack<bool> _isDestroyedStack = new Stack<bool>();
    private Stack<float> _destroyTimerStack = new Stack<float>();
    private Stack<bool> _isCheckedStack = new Stack<bool>();
    private Stack<float> _destroyDelayTimerStack = new Stack<float>();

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
        // Both are null on a plain Box, so only the transform is logged
        _destroyBox = GetComponent<DestroyBox>();
        _destroyIceBox = GetComponent<DestroyIceBox>();
    }
    #endregion

    #region TimeLog
    public override void SaveTime()
    {
        base.SaveTime();
        if (_destroyBox)
        {
            _isStartDestroyStack.Push(_destroyBox.isStartDestroy);
            _isDestroyedStack.Push(_destroyBox.isDestroyed);
            _destroyTimerStack.Push(_destroyBox.destroyTimer);
        }
        if (_destroyIceBox)
        {
            _isCheckedStack.Push(_destroyIceBox.isChecked);
            _destroyDelayTimerStack.Push(_destroyIceBox.destroyDelayTimer);
        }
    }

    public override bool LoadTime()
    {
        if (!base.LoadTime())
        {
            return false;
        }

        if (_destroyBox)
        {
            _destroyBox.isStartDestroy = _isStartDestroyStack.Pop();
            bool isDestroyed = _isDestroyedStack.Pop();
            // Loaded back to before the break
            if (_destroyBox.isDestroyed && !isDestroyed)
            {
                ResetBox();
            }
            _destroyBox.isDestroyed = isDestroyed;
            _destroyBox.destroyTimer = _destroyTimerStack.Pop();
        }
        if (_destroyIceBox)
        {
            _destroyIceBox.isChecked = _isCheckedStack.Pop();
            _destroyIceBox.destroyDelayTimer = _destroyDelayTimerStack.Pop();
        }
        return true;
    }
    #endregion

    /// <summary>
    /// Undoes DestroySelf: sprite and colliders back on, with the reset sound.
    /// </summary>
    void ResetBox()
    {
        _destroyBox.spriteRenderer.gameObject.SetActive(true);
        _destroyBox.collider2D.enabled = true;
        if (_destroyBox.trigger2D)
        {
            _destroyBox.trigger2D.enabled = true;
        }
        if (_destroyBox.sfPolygon)
        {
            _destroyBox.sfPolygon.enabled = true;
        }
        AudioSystem.GetInstance().Play(gameObject, EventBase.EventType.BOX_RESET);
    }
}
