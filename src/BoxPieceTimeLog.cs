using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Time log of one debris piece: its transform, destroy timer, whether its sprite shows and its
/// body type. Loaded back past its spawn it is spent: hidden and static.
/// </summary>
public class BoxPieceTimeLog : TransformTimeLog
{
    private SmallBoxPiece _smallBoxPiece;

    private Stack<float> _destroyTimerStack = new Stack<float>();
    private Stack<bool> _spriteEnabledStack = new Stack<bool>();
    private Stack<RigidbodyType2D> _bodyTypeStack = new Stack<RigidbodyType2D>();

    // Body type of the last loaded entry, applied when play resumes
    private RigidbodyType2D _tempBodyType;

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
        _smallBoxPiece = GetComponent<SmallBoxPiece>();
    }
    #endregion

    #region TimeLog
    public override void SaveTime()
    {
        base.SaveTime();
        _destroyTimerStack.Push(_smallBoxPiece.destroyTimer);
        _spriteEnabledStack.Push(_smallBoxPiece.spriteRenderer.enabled);
        _bodyTypeStack.Push(rigidbody2D.bodyType);
    }

    public override bool LoadTime()
    {
        if (!base.LoadTime())
        {
            // Loaded back past its spawn, when the box was still whole: hidden and held static like
            // a spent piece, so it neither shows over the box nor falls again when play resumes
            _smallBoxPiece.spriteRenderer.enabled = false;
            _tempBodyType = RigidbodyType2D.Static;
            return false;
        }

        _smallBoxPiece.destroyTimer = _destroyTimerStack.Pop();
        _smallBoxPiece.spriteRenderer.enabled = _spriteEnabledStack.Pop();
        _tempBodyType = _bodyTypeStack.Pop();
        return true;
    }

    protected override void SaveToLoadEvent()
    {
        // Taken before the base holds the body as Kinematic
        _tempBodyType = rigidbody2D.bodyType;
        base.SaveToLoadEvent();
    }

    protected override void LoadToSaveEvent()
    {
        base.LoadToSaveEvent();
        rigidbody2D.bodyType = _tempBodyType;
    }
    #endregion
}
