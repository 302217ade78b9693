using UnityEngine;

/// <summary>
/// Puts the air or ground physics material on the prisoner's collider, so it slides along walls
/// in the air and holds on the ground.
/// </summary>
public class PrisonerFrictionManager : MonoBehaviour
{
    public enum FrictionState
    {
        AIR, GROUND
    }

    #region 需要的变量
    [Header("材质配置")]
    [SerializeField]
    private PhysicsMaterial2D _airMaterial;
    [SerializeField]
    private PhysicsMaterial2D _groundMaterial;

    private Prisoner _pri;
    #endregion

    public void Init(Prisoner pri)
    {
        _pri = pri;
    }

    public void SetFriction(FrictionState state)
    {
        switch (state)
        {
            case FrictionState.AIR:
                _pri.collider2D.sharedMaterial = _airMaterial;
                break;
            case FrictionState.GROUND:
                _pri.collider2D.sharedMaterial = _groundMaterial;
                break;
        }
    }

    public void SetGroundFriction()
    {
        SetFriction(FrictionState.GROUND);
    }
}
