/*
 * Acts as a current: Wood-tagged objects and qualifying corpses inside this trigger are pushed in
 * _driftDirection. Either their velocity is raised to _speed, or _force is added while they move
 * slower than _speed. The push runs on entry and again on each trigger-stay callback. Separately,
 * every physics step reports a FLOW event for this object to the audio system's Play method, which
 * Awake subscribes.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeadBodyPostman : MonoBehaviour {

    private enum Direction {
        UP,
        DOWN,
        LEFT,
        RIGHT
    }

    private enum PostType {
        FORCE,
        VELOCITY
    }

    /// <summary>
    /// 事件属性
    /// </summary>
    private event EventBase.EventDelegate _flowEvent;

    /// <summary>
    /// 力驱动还是速度驱动
    /// </summary>
    [SerializeField][Tooltip("力驱动还是速度驱动")]
    private PostType _postType;

    /// <summary>
    /// 漂流方向
    /// </summary>
    [SerializeField] [Tooltip("漂流方向")]
    private Direction _driftDirection = Direction.RIGHT;

    /// <summary>
    /// 漂泊速度
    /// </summary>
    [SerializeField] [Tooltip("流动速度")][Range(0, 10)]
    private float _speed = 5f;

    /// <summary>
    /// 流动的力
    /// </summary>
    [SerializeField] [Tooltip("流动力")][Range(0, 100)]
    private float _force = 5f;

    #region MonoBehaviour回调方法
    void Awake() {
        Init();
    }
    #endregion

    /// <summary>
    /// 初始化函数
    /// </summary>
    private void Init() {
        InitEvent();
    }

    /// <summary>
    /// 初始化事件函数
    /// </summary>
    private void InitEvent() {
        // FixedUpdate raises _flowEvent without a null check, so this subscription has to be in
        // place before the first physics step.
        _flowEvent += AudioSystem.GetInstance().Play;
    }

    private void OnTriggerEnter2D(Collider2D coll) {
        switch (_postType) {
            case PostType.FORCE: {
                    DriftForce(coll);
                    break;
                }
            case PostType.VELOCITY: {
                    DriftVelocity(coll);
                    break;
                }
        }
    }

    private void OnTriggerStay2D(Collider2D coll) {
        switch (_postType) {
            case PostType.FORCE: {
                    DriftForce(coll);
                    break;
                }
            case PostType.VELOCITY: {
                    DriftVelocity(coll);
                    break;
                }
        }
    }

    private void FixedUpdate() {
        _flowEvent(gameObject, EventBase.EventType.FLOW);
    }

    /// <summary>
    /// 用于速度的漂流方法
    /// </summary>
    /// <param name="coll">进入水流的碰撞体</param>
    private void DriftVelocity(Collider2D coll) {
        // The flowing axis is raised to _speed only if the body is slower than that in the flow
        // direction; the other axis keeps its velocity. With RIGHT and _speed 5, a velocity of (2,
        // -3) becomes (5, -3), while (7, 0) is left alone.
        if (!CheckCanDrift(coll)) {
            return;
        }

        Vector2 setVector = new Vector2();
        // The colliding object must carry a Rigidbody2D for either drift mode.
        Vector2 originVector = coll.GetComponent<Rigidbody2D>().velocity;
        switch (_driftDirection) {
            case Direction.UP: {
                    if (originVector.y >= _speed) {
                        return;
                    }
                    setVector = new Vector2(originVector.x, _speed);
                    break;
                }
            case Direction.DOWN: {
                    if (originVector.y <= -_speed) {
                        return;
                    }
                    setVector = new Vector2(originVector.x, -_speed);
                    break;
                }
            case Direction.LEFT: {
                    if (originVector.x <= -_speed) {
                        return;
                    }
                    setVector = new Vector2(-_speed, originVector.y);
                    break;
                }
            case Direction.RIGHT: {
                    if (originVector.x >= _speed) {
                        return;
                    }
                    setVector = new Vector2(_speed, originVector.y);
                    break;
                }
        }

        coll.GetComponent<Rigidbody2D>().velocity = setVector;
    }

    /// <summary>
    /// 用于力的漂流方法
    /// </summary>
    /// <param name="coll">进入水流的碰撞体</param>
    private void DriftForce(Collider2D coll) {
        if (!CheckCanDrift(coll)) {
            return;
        }

        Rigidbody2D rigidbody2D = coll.GetComponent<Rigidbody2D>();

        Vector2 setForce = new Vector2();
        
        // The cap compares the absolute speed on the axis, so a body already moving at _speed or
        // more in either direction gets no force. With RIGHT and _speed 5, velocity.x of 6 or -6
        // both yield a zero force, while 3 gets (_force, 0).
        switch (_driftDirection) {
            case Direction.UP: {
                    if (Mathf.Abs(rigidbody2D.velocity.y) >= _speed) {
                        setForce = Vector2.zero;
                    }
                    else {
                        setForce = new Vector2(0, _force);
                    }
                    break;
                }
            case Direction.DOWN: {
                    if (Mathf.Abs(rigidbody2D.velocity.y) >= _speed) {
                        setForce = Vector2.zero;
                    }
                    else {
                        setForce = new Vector2(0, -_force);
                    }                    
                    break;
                }
            case Direction.LEFT: {
                    if (Mathf.Abs(rigidbody2D.velocity.x) >= _speed) {
                        setForce = Vector2.zero;
                    }
                    else {
                        setForce = new Vector2(-_force, 0);
                    }
                    break;
                }
            case Direction.RIGHT: {
                    if (Mathf.Abs(rigidbody2D.velocity.x) >= _speed) {
                        setForce = Vector2.zero;
                    }
                    else {
                        setForce = new Vector2(_force, 0);
                    }
                    break;
                }
        }

        // Uses the default ForceMode2D.Force, so the push adds up over every trigger callback
        // while the body stays inside.
        rigidbody2D.AddForce(setForce);
    }

    /// <summary>
    /// 检查物体是否能够漂流
    /// </summary>
    private bool CheckCanDrift(Collider2D coll) {
        // Wood always drifts. A corpse drifts unless its friction state is HIGH or one of its
        // contact objects has a collider whose bottom lies above the corpse's top, that is,
        // something resting on it. Any other tag never drifts.
        if (coll.gameObject.CompareTag("Wood")) {
            return true;
        } else if (coll.gameObject.CompareTag("Corpse")) {
            if (coll.gameObject.GetComponent<Corpse>().GetFrictionState() == PMSetting.FrictionState.HIGH) {
                return false;
            }
            List<GameObject> list = coll.gameObject.GetComponent<Corpse>().Get_contactGameObjects();
            //检测碰撞体是否接触湖面
            for (int i = 0; i < list.Count; i++) {
                if (list[i].GetComponent<Collider2D>()) {
                    // Example: with the corpse's top at y = 1.0, a touching object whose collider
                    // bottom is at 1.05 stops the drift, while one at 0.9 does not.
                    if (list[i].GetComponent<Collider2D>().bounds.min.y > coll.bounds.max.y) {
                        return false;
                    }
                }
            }
            return true;
        }
        return false;
    }
}
