using UnityEngine;

public class CommonShake : MonoBehaviour
{
    /// <summary>
    /// 每次移动的速度
    /// </summary>
    [Tooltip("震动速度")]
    [SerializeField] private float _speed;

    /// <summary>
    /// 震动范围
    /// </summary>
    [Tooltip("震动幅度")]
    [SerializeField] private float _shakeAmplitude;

    /// <summary>
    /// 底座位置
    /// </summary>
    private Vector3 _basePos;

    #region MonoBehaviour回调方法
    void Awake() {
        _basePos = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = _basePos;
        // Sine and cosine trace a circle of radius _shakeAmplitude around the base in local space,
        // one turn every 2π / _speed seconds.
        pos.x = _basePos.x + _shakeAmplitude * Mathf.Sin(Time.time * _speed);
        pos.y = _basePos.y + _shakeAmplitude * Mathf.Cos(Time.time * _speed);

        transform.localPosition = pos;
    }
    #endregion
}
