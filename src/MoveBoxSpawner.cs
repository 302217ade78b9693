/*
 * Spawns a copy of _box at this position after _delay seconds, then every _delta seconds, by
 * repeatedly invoking Init.
 */
using UnityEngine;

public class MoveBoxSpawner : MonoBehaviour {

    /// <summary>
    /// 生成物体
    /// </summary>
    [SerializeField] private GameObject _box;

    [SerializeField] [Tooltip("物体速度")] Vector2 _boxSpeed;

    /// <summary>
    /// 延迟生成时间
    /// </summary>
    [SerializeField] [Tooltip("延迟")] private float _delay;

    /// <summary>
    /// 生成物体时间
    /// </summary>
    [SerializeField] [Tooltip("生成间隔时间")] private float _delta = 2;

    #region MonoBehaviour回调方法
    void Start() {
        InvokeRepeating("Init", _delay, _delta);
    }
    #endregion

    /// <summary>
    /// 初始化延迟生成函数
    /// </summary>
    private void Init() {
        GameObject box = Instantiate(_box, gameObject.transform.position, Quaternion.identity);
        // The prefab must have a CommonMove component. Setting speed right after Instantiate
        // happens before that component's Start, which turns speed into the rigidbody velocity.
        box.GetComponent<CommonMove>().speed = _boxSpeed;
    }
}
