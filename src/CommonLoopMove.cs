/*
 * Swings the object back and forth along x or y around the position it had at Start, following a
 * sine wave of scaled game time.
 */
using UnityEngine;

public class CommonLoopMove : MonoBehaviour
{
    private enum Direction {
        HOR,
        VER
    }

    /// <summary>
    /// 运动方向
    /// </summary>
    [Tooltip("运动方向")]
    [SerializeField] private Direction _direction;
    /// <summary>
    /// 移动范围
    /// </summary>
    [Tooltip("移动范围")]
    [SerializeField] private float _distance = 8f;

    /// <summary>
    /// 移动速度
    /// </summary>
    [Tooltip("移动速度")]
    [SerializeField] private float _speed = 1f;

    private Vector3 pos;

    #region MonoBehaviour回调方法
    void Start()
    {
        pos = transform.position;
    }

    void Update()
    {
        Vector3 v = Vector3.zero;
        switch (_direction) {
            case Direction.HOR: {
                    v = Vector3.right;
                    break;
                }
            case Direction.VER: {
                    v = Vector3.up;
                    break;
                }
        }
        // The offset runs from -_distance to +_distance. With _speed 1 and _distance 8, the object
        // travels between start-8 and start+8 with a period of about 6.28 seconds. Any other
        // change to the position is overwritten every frame.
        transform.position = pos + v * Mathf.Sin(Time.time * _speed) * _distance;
    }
    #endregion
}
