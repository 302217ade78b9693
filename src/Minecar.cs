/*
 * Moves a minecar along x at a speed taken from how fast the hinge joint of its rope swings. Each
 * physics step first updates the speed, then moves by it.
 */
using UnityEngine;

public class Minecar : MonoBehaviour
{
    /// <summary>
    /// 吊绳的hingeJoint
    /// </summary>
    [SerializeField] private HingeJoint2D _hingeJoint2D;

    /// <summary>
    /// 系数
    /// </summary>
    [SerializeField] private float _angleCoefficient = 0.1f;

    /// <summary>
    /// 上一角
    /// </summary>
    private float _preAngle;

    /// <summary>
    /// 当前速度
    /// </summary>
    private float _speed;

    #region Monobehaviour回调函数
    void Awake()
    {
        Init();
    }
    #endregion

    /// <summary>
    /// 初始化函数
    /// </summary>
    private void Init() {

    }

    void FixedUpdate()
    {
        SpeedFixUpdate();
        MoveFixUpdate();
    }

    /// <summary>
    /// 每帧更新速度
    /// </summary>
    private void SpeedFixUpdate() {
        // Speed is the angle change since the previous step times _angleCoefficient and is never
        // negative, so the car only moves toward +x whichever way the rope swings. Going from 10
        // to 13 degrees with a coefficient of 0.1 gives a speed of 0.3, and x grows by 0.3 times
        // the fixed step.
        float currAngle = _hingeJoint2D.jointAngle;
        if (!currAngle.Equals(_preAngle)) {
            float angleDistance = Mathf.Abs(currAngle - _preAngle);
            _speed = angleDistance * _angleCoefficient;
        }
        else {
            _speed = 0f;
        }
        _preAngle = currAngle;
    }

    /// <summary>
    /// 每帧更新矿车移动
    /// </summary>
    private void MoveFixUpdate() {
        Vector2 pos = transform.position;
        pos.x += _speed * Time.deltaTime;
        transform.position = pos;
    }
}
