using UnityEngine;

/// <summary>
/// Base of every time log. TimeManager calls SaveTime once per fixed step while saving and
/// LoadTime once per fixed step while loading; the first call of the other kind switches mode.
/// </summary>
public class BaseTimeLog : MonoBehaviour
{
    /// <summary>
    /// True while the log is stepping back through its entries.
    /// </summary>
    protected bool _isLoad;

    public bool IsLoad()
    {
        return _isLoad;
    }

    #region Init
    protected virtual void Awake()
    {
    }
    #endregion

    #region TimeLog
    /// <summary>
    /// Leaves load mode first when still in it.
    /// </summary>
    public virtual void SaveTime()
    {
        if (_isLoad)
        {
            _isLoad = false;
            LoadToSaveEvent();
        }
    }

    /// <summary>
    /// Enters load mode first when not in it. Returns false when nothing is left to load.
    /// </summary>
    public virtual bool LoadTime()
    {
        if (!_isLoad)
        {
            _isLoad = true;
            SaveToLoadEvent();
        }
        return true;
    }

    protected virtual void SaveToLoadEvent()
    {
    }

    protected virtual void LoadToSaveEvent()
    {
    }
    #endregion
}
