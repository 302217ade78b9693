using UnityEngine;

/// <summary>
/// Physics material switch of a box or corpse: high friction while it rests on ground, low
/// friction otherwise, so things slide off in the air but do not slip once down.
/// </summary>
public class PMSetting : MonoBehaviour
{
    public enum FrictionState
    {
        LOW, HIGH
    }

    #region 需要的变量
    [Header("材质配置")]
    [SerializeField]
    private PhysicsMaterial2D _lowFrictionMaterial;
    [SerializeField]
    private PhysicsMaterial2D _highFrictionMaterial;

    [Header("地面检测")]
    [SerializeField]
    private LayerMask _whatIsGround;

    private const float RAYCAST_DISTANCE = 0.05f;
    private const float RAYCAST_SKIN = 0.01f;

    private Rigidbody2D _rigidbody2D;
    private Collider2D _collider2D;
    private FrictionState _frictionState = FrictionState.LOW;
    #endregion

    public void Init(Rigidbody2D rigidbody2D, Collider2D collider2D)
    {
        _rigidbody2D = rigidbody2D;
        _collider2D = collider2D;
    }

    public FrictionState GetFrictionState()
    {
        return _frictionState;
    }

    private void FixedUpdate()
    {
        if (CheckGrounded())
        {
            SwitchState(FrictionState.HIGH);
        }
        else
        {
            SwitchState(FrictionState.LOW);
        }
    }

    /// <summary>
    /// Casts down from just under the bottom centre of the collider: boxes and corpses may be on a
    /// ground layer themselves, and a ray starting on their own edge would hit them.
    /// </summary>
    private bool CheckGrounded()
    {
        Bounds bounds = _collider2D.bounds;
        Vector2 origin = new Vector2(bounds.center.x, bounds.min.y - RAYCAST_SKIN);
        return Physics2D.Raycast(origin, Vector2.down, RAYCAST_DISTANCE, _whatIsGround);
    }

    private void SwitchState(FrictionState state)
    {
        _frictionState = state;
        switch (state)
        {
            case FrictionState.HIGH:
                _collider2D.sharedMaterial = _highFrictionMaterial;
                break;
            case FrictionState.LOW:
                _collider2D.sharedMaterial = _lowFrictionMaterial;
                break;
        }
    }
}
