/*
 * Hides one piece of a broken box after a delay. FixedUpdate counts up to _destroyDelay, which the
 * parent BoxPiece sets through Init, then disables the sprite and makes the body Static. Once the
 * sprite is disabled, counting stops.
 */
using UnityEngine;

public class SmallBoxPiece : MonoBehaviour
{
    /// <summary>
    /// 物理组件
    /// </summary>
    [Header("组件配置")]
    public Rigidbody2D rigidbody2D;

    public SpriteRenderer spriteRenderer;

    /// <summary>
    /// 计时对象
    /// </summary>
    [SerializeField] private BoxPieceTimeLog _timeLog;

    /// <summary>
    /// 销毁延迟时间
    /// </summary>
    private float _destroyDelay = 0f;

    /// <summary>
    /// 销毁计时器
    /// </summary>
    [HideInInspector]
    public float destroyTimer = 0f;
    

    #region MonoBehaviour回调方法

    
    public float Get_destroyDelay() { return _destroyDelay; }

    public void Init(float destroyDelay) {
        _destroyDelay = destroyDelay;
    }

    void FixedUpdate()
    {
        // Counting pauses while _timeLog reports loading. With a delay of 10 and a 0.02 s step,
        // the piece hides after about 500 steps. If Init is never called, the delay stays 0 and
        // the piece hides on the first step.
        if (_timeLog && _timeLog.IsLoad()) {
            return;
        }

        if (!spriteRenderer.enabled) {
            return;
        }

        if (destroyTimer >= _destroyDelay) {
            DestroySelf();
            destroyTimer = 0;
        }
        else {
            destroyTimer += Time.deltaTime;
        }
    }
    #endregion


    /// <summary>
    /// 销毁自身方法
    /// </summary>
    private void DestroySelf() {
        spriteRenderer.enabled = false;
        rigidbody2D.bodyType = RigidbodyType2D.Static;
    }
}
