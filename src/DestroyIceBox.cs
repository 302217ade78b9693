/*
 * Ice boxes that break in a chain. Every ice box registers in a static list. When one starts to
 * break, it marks nearby unbroken boxes as checked. Each checked box counts _destroyDelay seconds
 * in FixedUpdate before starting its own break, which marks its neighbours in turn. The countdown
 * is paused while _timeLog reports loading, and a break raises ICE_BREAK to the audio system.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestroyIceBox : DestroyBox {
    //冰箱能否传播摧毁
    [HideInInspector] public bool isChecked;
    //冰箱被摧毁延迟计时器
    public float destroyDelayTimer;

    [Header("冰块属性")]
    //冰块被其他冰块触发的延迟
    [SerializeField] [Tooltip("冰块被其他冰块触发的延迟")] protected float _destroyDelay = 0.8f;
    //冰块销毁检测距离
    [SerializeField] protected float _chainDestroyDistance = 0.65f;
    //冰块销毁检测距离偏移量
    [SerializeField] protected float _chainDestroyDistanceOffset = 0.2f;

    //冰块被破坏时触发事件
    public event EventBase.EventDelegate breakEvent;

    #region 静态方法

    /// <summary>
    /// Entries are not removed when a box breaks; the chain loop skips boxes that are already
    /// checked, starting or destroyed. ClearAutoDestroyIceBox empties the list.
    /// </summary>
    private static List<DestroyIceBox> AIceBoxes = new List<DestroyIceBox>();

    /// <summary>
    /// 在重载场景时调用，清理未被销毁的对象
    /// </summary>
    public static void ClearAutoDestroyIceBox() {
        AIceBoxes.Clear();
    }

    #endregion

    #region MonoBehaviour回调方法

    protected override void Awake() {
        base.Awake();
    }

    protected override void Init() {
        base.Init();
    }

    protected override void InitVariable() {
        base.InitVariable();
        AIceBoxes.Add(this);
    }

    protected override void InitEvent() {
        base.InitEvent();
        breakEvent += AudioSystem.GetInstance().Play;
    }

    protected override void FixedUpdate() {
        if (_timeLog && _timeLog.IsLoad()) {
            return;
        }

        base.FixedUpdate();
        HasCheckedFixUpdate();
    }

    #endregion
    
    /// <summary>
    /// checked布尔值是否为真
    /// </summary>
    protected void HasCheckedFixUpdate() {
        if (isChecked) {
            destroyDelayTimer += Time.deltaTime;
            if (destroyDelayTimer >= _destroyDelay) {
                // Null means no colliding object. If the base refuses the break, isChecked and the
                // timer stay as they are, so the call repeats on every step.
                StartDestroy(null);
            }
        }
    }

    protected override void TriggerBoxBreakEvent() {
        if (breakEvent != null) {
            breakEvent(gameObject, EventBase.EventType.ICE_BREAK);
        }
    }

    /// <summary>
    /// 开始执行摧毁其他冰块
    /// </summary>
    protected virtual void StartDestroyOtherIce() {
        for (int i = 0; i < AIceBoxes.Count; i++) {
            Vector2 nextPos = AIceBoxes[i].gameObject.transform.position;
            float distance = Vector2.Distance(nextPos , transform.position);
            // A box counts as a neighbour when its centre lies in a cross-shaped area: with the
            // defaults, up to 0.65 along one axis and 0.45 along the other. An offset of (0.6,
            // 0.4) chains, while (0.6, 0.6) does not.
            float hor = Mathf.Abs(nextPos.x - transform.position.x);
            float ver = Mathf.Abs(nextPos.y - transform.position.y);

            // 符合摧毁条件
            if (AIceBoxes[i].gameObject != gameObject 
                && (hor <= _chainDestroyDistance && ver <= _chainDestroyDistance - _chainDestroyDistanceOffset)
            || (hor <= _chainDestroyDistance - _chainDestroyDistanceOffset && ver <= _chainDestroyDistance)) {
                if (AIceBoxes[i].isChecked == false
                    && AIceBoxes[i].isStartDestroy == false && AIceBoxes[i].isDestroyed == false) {
                    AIceBoxes[i].isChecked = true; //摧毁盒子
                }
            }
        }
    }

    protected override bool StartDestroy(Collider2D collider) {
        if (base.StartDestroy(collider) == false) {
            return false;
        }

        isChecked = false;
        destroyDelayTimer = 0;
        StartDestroyOtherIce();

        return true;
    }
}
