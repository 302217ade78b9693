/*
 * Holds a dead prisoner's body. Init stores how it died, sets its starting velocity and hands its
 * rigidbody and collider to PMSetting. The collision callbacks keep a list of the objects now
 * touching it, each object once, and the getters expose that state to other code.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The body a prisoner leaves; it keeps how it died and what touches it.
/// </summary>
public class Corpse : MonoBehaviour
{
    public enum CorpseState
    {
        WEAPON, FROZEN, SCALDE, FALLEN, DROWN, FIRE_RUN
    }

    #region 需要的变量
    [Header("组件配置")]
    public Rigidbody2D rigidbody2D;
    public SpriteRenderer spriteRenderer;
    [SerializeField]
    private PMSetting _pMSetting;

    private CorpseState _corpsesState;

    // Objects touching the corpse now
    private List<GameObject> _contactGameObjects = new List<GameObject>();
    #endregion

    #region 初始化
    public void Init(Prisoner pri, CorpseState type, Vector2 v)
    {
        _corpsesState = type;
        rigidbody2D.velocity = v;
        // PMSetting reads the collider's bounds in its own FixedUpdate, so it must get the
        // collider here before any physics step runs.
        _pMSetting.Init(rigidbody2D, GetComponent<Collider2D>());
    }
    #endregion

    #region Get
    public CorpseState Get_corpsesState()
    {
        return _corpsesState;
    }

    public PMSetting.FrictionState GetFrictionState()
    {
        return _pMSetting.GetFrictionState();
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers see later enters and exits.
    /// </summary>
    public List<GameObject> Get_contactGameObjects()
    {
        return _contactGameObjects;
    }
    #endregion

    #region 碰撞事件
    private void OnCollisionEnter2D(Collision2D coll)
    {
        // The Contains check keeps one entry per object, even when another of its colliders
        // touches the body too.
        if (!_contactGameObjects.Contains(coll.gameObject))
        {
            _contactGameObjects.Add(coll.gameObject);
        }
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        // A single exit removes the object, and nothing happens if it was never added.
        _contactGameObjects.Remove(coll.gameObject);
    }
    #endregion
}
