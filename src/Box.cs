/*
 * Base for physics boxes. Awake sorts the object's own colliders into one solid collider and one
 * trigger, then passes the Rigidbody2D and solid collider to _pMSetting. Each physics step records
 * the body's velocity so other code can read the value from the start of the step, except while
 * _timeLog.IsLoad() reports true. The collision handlers are empty hooks for subclasses.
 */
using UnityEngine;
/// <summary>
/// 物理方块
/// </summary>
public class Box : MonoBehaviour {
    #region 需要的变量
    //-------------------------
    // 1. Inspector
    //-------------------------
    [Header("组件配置")]
    [SerializeField] public SpriteRenderer spriteRenderer = null;
    /// <summary>
    /// Assigned in the Inspector; InitComponent passes it to _pMSetting, but RecordVelocity reads
    /// the body through GetComponent instead.
    /// </summary>
    [SerializeField] public Rigidbody2D rigidbody2D = null;
    public SFPolygon sfPolygon = null;
    [SerializeField] protected PMSetting _pMSetting = null;
    [SerializeField] protected BoxTimeLog _timeLog = null;

    //-------------------------
    // 2.常量
    //-------------------------
    // 方块物体的边长：0.64 x 0.64
    protected const float BOX_SIZE = 0.65f;// 在0.64的情况下，由于浮点数误差，发生碰撞位移时会相互穿透
    protected const float NEW_COLLIDER_SIZE = 0.64f;// 碎裂时创建的小方块碰撞器的大小

    //-------------------------
    // 3. 变量
    //-------------------------
    // 碰撞器，包含触发器
    [HideInInspector] public Collider2D collider2D = null;
    /// <summary>
    /// Filled by InitComponent; they stay null if the object has no collider of that kind.
    /// </summary>
    [HideInInspector] public Collider2D trigger2D = null;

    // 每一帧开始时物体的速度
    protected Vector2 _preVelocity = Vector2.zero;

    // 方块若有上面的人，值不空，否则为空
    protected Prisoner _pri = null;
    #endregion
    //-------------------------------------
    // 初始化
    //-------------------------------------
    #region 初始化
    protected virtual void Awake() {
        Init();
    }

    protected virtual void Init() {
        InitComponent();
    }

    protected virtual void InitComponent() {
        // 碰撞器
        Collider2D[] colls = GetComponents<Collider2D>();
        // If there are several colliders of one kind, the last one returned wins, so each box is
        // expected to carry at most one solid collider and one trigger.
        for (int i = 0; i < colls.Length; i++) {
            if (colls[i].isTrigger) {
                trigger2D = colls[i];
            } else {
                collider2D = colls[i];
            }
        }

        // Must run after the loop, because collider2D is known only once the colliders have been
        // sorted; _pMSetting must be set or this throws.
        _pMSetting.Init(rigidbody2D, collider2D);
    }
    #endregion
    //-------------------------------------
    // Get和Set
    //-------------------------------------
    public Vector2 Get_preVelocity() {
        return _preVelocity;
    }
    //-------------------------------------
    // 碰撞事件
    //-------------------------------------
    #region 碰撞事件
    protected virtual void OnCollisionEnter2D(Collision2D coll) {
    }
    protected virtual void OnCollisionStay2D(Collision2D coll) {
    }
    protected virtual void OnCollisionExit2D(Collision2D col) {
    }
    #endregion

    protected virtual void FixedUpdate() {
        if (_timeLog && _timeLog.IsLoad()) {
            // While the time log reports loading, the velocity keeps its old value, so
            // Get_preVelocity returns what was recorded before.
            return;
        }

        RecordVelocity();
    }

    //-------------------------------------
    // 私有方法
    //-------------------------------------
    #region 私有方法
    /// <summary>
    /// 存储上一帧开始冻结前的速度
    /// </summary>
    protected void RecordVelocity() {
        // Objects without a Rigidbody2D keep _preVelocity at zero.
        if (GetComponent<Rigidbody2D>()) {
            _preVelocity = GetComponent<Rigidbody2D>().velocity;
        }
    }

    #endregion
}
