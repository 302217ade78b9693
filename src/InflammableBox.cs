using UnityEngine;

/// <summary>
/// Only a corpse in FIRE_RUN state can break this box; any other collider, including one without a
/// Corpse, and a break set off by a neighbouring box (no collider) are refused before the base
/// checks run.
/// </summary>
public class InflammableBox : DestroyIceBox {
    /// <summary>
    /// 可否击碎方法,自身特殊配置
    /// </summary>
    /// <param name="collider">碰撞体</param>
    /// <returns>能否摧毁碰撞体</returns>
    protected override bool CanDestroy(Collider2D collider) {
        Corpse corpse = collider ? collider.GetComponent<Corpse>() : null;
        if (corpse && corpse.Get_corpsesState() == Corpse.CorpseState.FIRE_RUN) {
            return base.CanDestroy(collider);
        }

        return false;
    }
}
