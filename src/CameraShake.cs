/*
 * Shakes the ProCamera2D camera, either on demand or every _interval seconds when _loop is set.
 * All instances share one static ProCamera2DShake, which is found or added on the first Awake.
 * Both Shake overloads look it up again if it has since been destroyed, for example by a scene
 * change.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    #region Monster

    /// <summary>
    /// Shared by every CameraShake and its subclasses; Unity's overloaded null check also treats a
    /// destroyed component as missing.
    /// </summary>
    private static ProCamera2DShake _PRO_CAMERA_2D_SHAKE;

    [Header("循环配置")]

    [SerializeField] private bool _loop;

    [SerializeField] private float _interval = 2;

    private float _timer;

    [Header("震动配置")]

    [Tooltip("振动幅度")]
    [SerializeField] private Vector2 _skStrength = new Vector2(2, 2);

    [Tooltip("振动时间")]
    [SerializeField] private float _skDuration = .5f;

    #endregion

    #region MonoBehaviour回调方法
    private void Awake() {
        Init();
    }
    #endregion

    /// <summary>
    /// 初始化方法
    /// </summary>
    private void Init() {
        InitComponent();
    }

    /// <summary>
    /// 获得组件方法
    /// </summary>
    private void InitComponent() {
        if (!_PRO_CAMERA_2D_SHAKE) {
            if (FindObjectOfType<ProCamera2DShake>()) {
                _PRO_CAMERA_2D_SHAKE = FindObjectOfType<ProCamera2DShake>();
            }
            else {
                _PRO_CAMERA_2D_SHAKE = ProCamera2D.Instance.gameObject.AddComponent<ProCamera2DShake>();
            }
        } 
    }

    #region MOnsterBehaviour回调方法

    private void FixedUpdate() {
        if (_loop) {
            // The step that shakes does not advance the timer, so one cycle lasts the interval
            // plus one fixed step. Inside FixedUpdate, Time.deltaTime returns the fixed step
            // length.
            if (_timer >= _interval) {
                Shake();
                _timer = 0;
            }
            else {
                _timer += Time.deltaTime;
            }
        }
    }

    #endregion

    /// <summary>
    /// 震动函数
    /// </summary>
    public virtual void Shake() {
        if (!_PRO_CAMERA_2D_SHAKE) {
            InitComponent();
        }
        _PRO_CAMERA_2D_SHAKE.Shake(_skDuration, _skStrength);
    }

    public virtual void Shake(float skDuration, Vector2 skStrength) {
        if (!_PRO_CAMERA_2D_SHAKE) {
            InitComponent();
        }
        _PRO_CAMERA_2D_SHAKE.Shake(skDuration, skStrength);
    }
}
