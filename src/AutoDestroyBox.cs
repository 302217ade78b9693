/*
 * Lets other code start a breakable box's break sequence with no collider, which skips the
 * distance check.
 */
using UnityEngine;

public class AutoDestroyBox : DestroyBox {
    [Header("自动碎裂延迟")]
    [SerializeField] protected float _delay; // 碎裂时间

    public void TriggerAutoDestroyBox() {
        StartDestroy(null);
    }
}
