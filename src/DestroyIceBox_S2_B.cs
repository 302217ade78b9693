/*
 * Breaks like any ice box and also deactivates the groundChecker object, which must be assigned.
 */
using UnityEngine;

public class DestroyIceBox_S2_B : DestroyIceBox {
    /// <summary>
    /// 地面监测
    /// </summary>
    [Header("特殊配置")]
    [SerializeField] public GroundChecker groundChecker;

    #region MonoBehaviour回调方法
    protected override void DestroySelf() {
        base.DestroySelf();
        groundChecker.gameObject.SetActive(false);
    }
    #endregion
}
