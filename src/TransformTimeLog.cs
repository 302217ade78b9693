using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Logs position, euler angles and velocity each save and applies them back, newest first, on
/// load. While loading the body is held still so physics does not move it.
/// </summary>
public class TransformTimeLog : BaseTimeLog
{
    public Rigidbody2D rigidbody2D;
    public Collider2D collider2D;

    private Stack<Vector3> _positionStack = new Stack<Vector3>();
    private Stack<Vector3> _eulerAnglesStack = new Stack<Vector3>();
    private Stack<Vector2> _velocityStack = new Stack<Vector2>();

    // Body type before load mode, given back when play resumes
    private RigidbodyType2D _saveBodyType;
    // Velocity of the last loaded entry, given back when play resumes
    private Vector2 _loadVelocity;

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
        rigidbody2D = GetComponent<Rigidbody2D>();
        collider2D = GetComponent<Collider2D>();
    }
    #endregion

    #region TimeLog
    public override void SaveTime()
    {
        base.SaveTime();
        _positionStack.Push(transform.position);
        _eulerAnglesStack.Push(transform.eulerAngles);
        _velocityStack.Push(rigidbody2D.velocity);
    }

    public override bool LoadTime()
    {
        base.LoadTime();
        // Nothing left: the object stays held where it is
        if (_positionStack.Count == 0)
        {
            return false;
        }

        transform.position = _positionStack.Pop();
        transform.eulerAngles = _eulerAnglesStack.Pop();
        _loadVelocity = _velocityStack.Pop();
        return true;
    }

    protected override void SaveToLoadEvent()
    {
        base.SaveToLoadEvent();
        _saveBodyType = rigidbody2D.bodyType;
        // Kept when no entry is loaded before play resumes
        _loadVelocity = rigidbody2D.velocity;
        rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
        rigidbody2D.velocity = Vector2.zero;
    }

    protected override void LoadToSaveEvent()
    {
        base.LoadToSaveEvent();
        rigidbody2D.bodyType = _saveBodyType;
        rigidbody2D.velocity = _loadVelocity;
    }
    #endregion
}
