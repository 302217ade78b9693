/*
 * Turns a physics box into one that breaks after it is touched. Contact or trigger overlap with a
 * tagged object, within _triggerDistance, starts the sequence and sets the animator trigger. Each
 * physics step then shakes the sprite and adds to destroyTimer until it reaches _destroyTime. That
 * value is taken from the "DestroyBox" animation state while it plays. When the timer runs out,
 * the box spawns pieces and leaves the prisoner's stand-on list. It also drops its rail and hides
 * itself. Finally it raises breakEvent, which the narrator and audio systems receive.
 */
using UnityEngine;

/// <summary>
/// 碎裂方块
///     1.依然作为物理方块，方块之间可以堆叠，不过下方方块消失后会失去支撑
///     2.独有的事件
///         （1）开始碎裂：靠近后，两秒后开始震动，一秒后开始死亡动画
///         （2）碎裂：死亡动画播放完毕后，生成碎片，禁用碰撞器等。
/// </summary>
public class DestroyBox : Box {
    /// <summary>
    /// 注册被动事件
    /// </summary>
    public event EventBase.EventDelegate breakEvent;
    //-------------------------------------
    // 1. 属性
    //-------------------------------------
    [Header("碎裂配置")]
    [Tooltip("碎裂所需时间")]
    [SerializeField] protected float _destroyTime = 3.0f;
    [Tooltip("触发距离")]
    [SerializeField] protected float _triggerDistance = 10F;
    [Tooltip("碎裂之后的小块")]
    [SerializeField] protected BoxPiece _smallBlockPrefab; 
    [Tooltip("栏杆")]
    [SerializeField] protected Rigidbody2D _rail; // 需要将其铰链关节的碰撞器禁用

    [Header("易碎方块组件配置")]
    public Animator animator;

    [Header("震动配置")]
    [Tooltip("震动幅度")]
    [SerializeField] protected float _shakeRange = 0.02f;
    [Tooltip("震动间隔")]
    [SerializeField] protected float _shakeInterval = 0.04f;

    // 初始Sprite位置
    protected Vector3 _originSpritePosition = Vector3.zero;

    /// <summary>
    /// Set once by StartDestroy and never cleared here, so each box breaks at most once.
    /// </summary>
    [HideInInspector] public bool isStartDestroy; // 是否满足开始碎裂的条件
    [HideInInspector] public bool isDestroyed; // 是否已经碎裂

    //-------------------------
    // 2. 方法
    //-------------------------
    protected float _shakeTimer; // 震动计时器，与震动间隔有关，满足条件后开始震动

    /// <summary>
    /// Counts physics-step time from the moment the break starts, including the time before the
    /// animator enters the "DestroyBox" state.
    /// </summary>
    [HideInInspector] public float destroyTimer; // 碎裂计时器，与碎裂时间有关，满足条件后，震动固定时间之后，方块死亡

    //-------------------------------------
    // 初始化
    //-------------------------------------
    #region 初始化
    protected override void Init() {
        base.Init();
        InitVariable();
        InitEvent();
    }

    protected override void InitComponent() {
        base.InitComponent();
    }

    protected virtual void InitVariable() {
        _originSpritePosition = spriteRenderer.transform.position;
    }

    protected virtual void InitEvent() {
        // 注册两个方法，事件触发时发送给旁白系统处理台词，并由音频系统播放音效
        breakEvent += new EventBase.EventDelegate(NarratorSystem.GetInstance().OnNotify);
        breakEvent += new EventBase.EventDelegate(AudioSystem.GetInstance().Play);
    }
    #endregion

    //-------------------------------------
    // Get和Set
    //-------------------------------------
    public float Get_destroyTime() {
        return _destroyTime;
    }

    #region 碰撞相关
    /// <summary>
    /// 与其他物体真的产生碰撞时与之触发
    /// 在碰撞检测帧更新中，碰撞时发射射线与Collider2D碰撞。
    /// 将检测碰撞到的物体处理后，存到Collider2D的List里。
    /// 
    /// 本脚本是为了检测碎裂方块与触发器Trigger、台面、橡皮泥接触的情况。
    /// </summary>
    /// <param name="coll"></param>
    protected override void OnCollisionEnter2D(Collision2D coll) {
        base.OnCollisionEnter2D(coll);
        // Solid contacts and trigger overlaps go through the same check, so either kind of
        // collider can start the break.
        CheckDestroy(coll.collider);
    }
    protected override void OnCollisionStay2D(Collision2D coll) {
        base.OnCollisionStay2D(coll);
        CheckDestroy(coll.collider);
    }
    #endregion

    #region 触发器相关
    /// <summary>
    /// 与触发器接触时出发
    /// 在碰撞检测帧中，首先让Bounds与触发器进行碰撞检测
    /// 碰撞后，若本方块勾选IsTrigger，则之存到Trigger的List里。
    /// 
    /// 本脚本是为了检测碎裂方块与触发器Trigger、台面、橡皮泥接触的情况。
    /// </summary>
    /// <param name="coll"></param>
    protected virtual void OnTriggerEnter2D(Collider2D coll) {
        CheckDestroy(coll);
    }
    protected virtual void OnTriggerStay2D(Collider2D coll) {
        CheckDestroy(coll);
    }
    #endregion

    protected override void FixedUpdate() {
        if (_timeLog && _timeLog.IsLoad()) {
            return;
        }

        // This check repeats the one above, so neither velocity recording nor the break timer runs
        // while the time log is loading.
        base.FixedUpdate();
        DestroyFixUpdate();
    }

    //-------------------------
    // FixUpdate
    //-------------------------
    #region FixUpdate
    /// <summary>
    /// 在方块已经启动碎裂循环时才被启用
    /// </summary>
    protected void DestroyFixUpdate() {
        if (!isStartDestroy) {
            return;
        }
        // 多次进入方法时触发，无需更改
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("DestroyBox")) {
            var stateLength = animator.GetCurrentAnimatorStateInfo(0).length;
            if (_destroyTime != stateLength) {
                _destroyTime = stateLength;
            }
        }

        // 震动与碎裂处理
        if (!isDestroyed) {
            ShakeBox();
            // Inside FixedUpdate, Time.deltaTime returns the fixed step length, so the timer
            // follows physics time.
            destroyTimer += Time.deltaTime;
            if (destroyTimer >= _destroyTime) {
                // Clamping stops the timer from going past the limit; isDestroyed, set in
                // DestroySelf, then blocks any further steps.
                destroyTimer = _destroyTime;
                DestroyAnimationEnd();
            }
        }
    }
    #endregion

    //-------------------------
    // 方块碎裂流程
    //-------------------------
    #region 方块碎裂流程
    /// <summary>
    /// 触发碎裂事件
    /// </summary>
    protected virtual void TriggerBoxBreakEvent() {
        if (breakEvent != null) {
            breakEvent(this.gameObject, EventBase.EventType.BOX_BREAK);
        }
    }

    /// <summary>
    /// 碎裂动画播放完毕后执行此方法
    /// 生成碎块和铁杆掉落
    /// </summary>
    public virtual void DestroyAnimationEnd() {
        // The order matters: the box leaves the prisoner's list and frees the rail before
        // DestroySelf hides it and raises breakEvent.
        CreateBoxPieces();
        DeleteBoxFromPrisoner();
        RailFall();
        DestroySelf();
    }

    /// <summary>
    /// 开始碎裂
    /// </summary>
    /// <param name="collider">碰撞器，可选参数</param>
    /// <returns></returns>
    protected virtual bool StartDestroy(Collider2D collider) {
        // A null collider skips the distance test, so the break starts unless it has already
        // started.
        if (!CanDestroy(collider)) {
            return false;
        }        
        isStartDestroy = true;
        // The trigger is set once and StartDestroy then returns true.
        animator.SetTrigger("StartDestroy");
        return true;
    }

    /// <summary>
    /// 检查碰撞情况
    /// </summary>
    /// <param name="coll"></param>
    protected virtual void CheckDestroy(Collider2D coll) {
        // Only players, corpses, snowballs and wood start a break; other contacts are ignored, and
        // nothing is checked once the break has started.
        if (isStartDestroy == false) {
            if (
                   coll.gameObject.CompareTag("Player")
                || coll.gameObject.CompareTag("Corpse")
                || coll.gameObject.CompareTag("SnowBall")
                || coll.gameObject.CompareTag("Wood")
            ) {
                StartDestroy(coll);
            }
        }
    }
    /// <summary>
    ///  盒子震动，每满足一定帧数震动一次
    /// </summary>
    protected virtual void ShakeBox() {
        if (_timeLog && _timeLog.IsLoad()) {
            return;
        }

        // 每过一点时间震动一次
        if (_shakeTimer >= _shakeInterval) {
            if (spriteRenderer.transform.position != _originSpritePosition) {
                spriteRenderer.transform.position = _originSpritePosition;
            } else {
                Vector3 offset = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), 0) * _shakeRange;
                spriteRenderer.transform.position += offset;
            }
            _shakeTimer = 0;
        } else {
            _shakeTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// 执行方块删除流程，之后该方块不可见，且无法接入方块堆叠。
    /// 
    /// 经过实验，把游戏物体搬回的过程中用的是这个方法。
    /// 但实验了将摔死的尸体和空气墙砸死的情况，发现方块还显示，看来默认的删除方法不行。
    /// </summary>
    protected virtual void DestroySelf() {
        // The GameObject stays alive, with its colliders and renderer switched off, so other code
        // can still reach it and read isDestroyed.
        isDestroyed = true;
        spriteRenderer.gameObject.SetActive(false);
        collider2D.enabled = false;
        if (trigger2D) {
            trigger2D.enabled = false;
        }
        if (sfPolygon) {
            sfPolygon.enabled = false;
        }
        // The event is raised last, after the colliders are off, so its handlers see a box that
        // has already broken.
        TriggerBoxBreakEvent();
    }

    protected void DeleteBoxFromPrisoner() {
        if(!_pri) {
            // When no prisoner is cached, the first one in the scene is used; with none, nothing
            // is removed.
            _pri = FindObjectOfType<Prisoner>();
            if (!_pri) {
                return;
            }
        }

        // 方块的碎裂在减法方向有跳跃，需要逆序遍历
        for (int i = _pri.StandOnObject.Count - 1; i >= 0; i--) {
            // 背景或本方块都会被移除
            if (_pri.StandOnObject[i].name == "Scene" || _pri.StandOnObject[i] == this.gameObject) {
                _pri.StandOnObject.RemoveAt(i);
            }
        }
        
    }
    /// <summary>
    /// 生成碎片
    /// 
    /// 上层方块碎裂后的物体方块，会向下滑动。
    /// 两层以上的方块碎裂不了，上方方块会跟着自己移动。
    /// </summary>
    protected void CreateBoxPieces() {
        if (_smallBlockPrefab != null) {
            // Pieces are spawned at the box's position as it is at that moment.
            BoxPiece.CreateBoxPiece(_smallBlockPrefab, transform.position);
        }
    }

    protected void RailFall() {
        if (_rail != null) {
            _rail.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        }
    }
    #endregion

    //-------------------------
    // 其他方法
    //-------------------------
    #region 其他方法
    protected virtual bool CanDestroy(Collider2D collider) {
        // 已经开始碎裂
        if (isStartDestroy) {
            // Repeated contacts after the start are rejected here, so the animator trigger is set
            // only once.
            return false;
        }
        // 如果没有碰撞器方块也可以碎裂
        if (!collider) {
            // This path is used by AutoDestroyBox, which passes null.
            return true;
        }
        // 碰撞器距离太远，也不可以碎裂
        float distance = Vector2.Distance(transform.position, collider.transform.position);
        // Example: with _triggerDistance 10, a collider whose centre is 12 units away returns
        // false, while one 9.5 units away returns true.
        if (distance >= _triggerDistance) {
            return false;
        }
        return true;
    }
    #endregion
}
