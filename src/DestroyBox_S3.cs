/*
 * Replaces the base DestroySelf without calling it. A broken box stays in the scene with
 * shadowMaterial applied, its collider, trigger and sfPolygon disabled, and the break event
 * raised. FixedUpdate just defers to the base.
 */
using UnityEngine;

public class DestroyBox_S3 : DestroyBox {
    /// <summary>
    /// 折断后材质文件
    /// </summary>
    [Header("材质配置")]
    [SerializeField] public Material shadowMaterial;

    /// <summary>
    /// 默认材质
    /// </summary>
    [SerializeField] public Material noShadowMaterial;


    #region MonoBehaviour回调方法
    protected override void DestroySelf() {
        isDestroyed = true;

        spriteRenderer.material = shadowMaterial;
        collider2D.enabled = false;
        trigger2D.enabled = false;
        sfPolygon.enabled = false;

        TriggerBoxBreakEvent();
    }

    protected override void FixedUpdate() {
        base.FixedUpdate();
    }
    #endregion
}
