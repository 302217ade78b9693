/*
 * Controls which objects the ProCamera2D camera follows and plays an occasional slow-motion death
 * zoom. Targets arrive through AddCameraTarget according to the follow mode, and the latest single
 * target or the list of multiple targets is kept so it can be restored. StartDeathEffect moves the
 * camera onto the dead target and places a zoom trigger there. Update then steps EndDeathEffect,
 * which slows time for half of _deathEffectTime and speeds it back up for the other half while
 * restoring the kept targets. Finally it resets the time scale to 1.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections;
using UnityEngine;

public class ProCameraScript : MonoBehaviour {

    /// <summary>
    /// 相机跟踪模式
    /// </summary>
    public enum followFunctionType {
            NONE,
            SINGLE,
            MULTI
    }

    /// <summary>
    /// 初始化配置
    /// </summary>
    [Header("初始化配置")]
    /// <summary>
    /// 是否需要初始化镜头大小
    /// </summary>
    [Tooltip("是否需要初始化镜头大小")]
    [SerializeField] private bool _needInitialSize = true;

    /// <summary>
    /// 镜头跟踪模式
    /// </summary>
    [Tooltip("相机跟踪模式")]
    [SerializeField] private followFunctionType _followFunctionType;

    /// <summary>
    /// 是否开启死亡效果
    /// </summary>
    [Tooltip("是否开启死亡效果")]
    [SerializeField] private bool _deathEffect;

    /// <summary>
    /// 死亡镜头拉近的目标size
    /// </summary>
    [Tooltip("死亡镜头拉近的目标size")]
    [SerializeField] private float _deathTargetSize;

    /// <summary>
    /// 死亡特效持续时间
    /// </summary>
    [Tooltip("死亡特效持续时间")]
    [SerializeField] private float _deathEffectTime;

    /// <summary>
    /// 死亡镜头特效触发概率
    /// </summary>
    [Tooltip("死亡镜头特效触发概率")]
    [SerializeField] [Range(0, 1)] private float _deathProbability = 0.2f;

    /// <summary>
    /// 死亡镜头变焦缓冲值，越大变化越平缓
    /// </summary>
    [Tooltip("死亡镜头变焦缓冲值（越大变化越平缓）")]
    [SerializeField] private float _deathZoomSmoothness;

    /// <summary>
    /// 死亡镜头还原缓冲值，越大变化越平缓
    /// </summary>
    [Tooltip("死亡镜头还原缓冲值（越大变化越平缓）")]
    [SerializeField] private float _deathResetSmoothness;

    /// <summary>
    /// 时间倍率目标值
    /// </summary>
    [Tooltip("时间倍率目标值（越小时间越慢）")]
    [SerializeField] [Range(0, 1)] private float _deathTimeScale = 0.2f;

    /// <summary>
    /// 变焦的工具
    /// </summary>
    [Tooltip("变焦的工具，用于拉近镜头")]
    [SerializeField]
    private GameObject _proCamera2DTriggerZoomPrefab;

    /// <summary>
    /// Disabled at start and in SINGLE mode, and enabled once a MULTI target is added.
    /// </summary>
    private ProCamera2DZoomToFitTargets _proCamera2DZoomToFitTargets;

    private static ProCameraScript instance;

    /// <summary>
    /// 变焦
    /// </summary>
    private GameObject _proCamera2DTriggerZoom;

    /// <summary>
    /// 跑出相机目标物体后代替的目标物体
    /// </summary>
    private GameObject _tempTarget;

    /// <summary>
    /// 跑出相机目标物体后代替的多个目标物体
    /// </summary>
    private ArrayList _tempTargets;

    /// <summary>
    /// 是否开始死亡效果
    /// </summary>
    private bool _startDeathEffect;

    /// <summary>
    /// 死亡效果计时器
    /// </summary>
    private float _deathEffectTimer;

    #region 静态方法
    /// <summary>
    /// Finds a scene instance if none is set yet. Awake also sets instance, so the last object to
    /// wake is the one returned.
    /// </summary>
    public static ProCameraScript GetInstance() {
        if (!instance) {
            instance = GameObject.FindObjectOfType<ProCameraScript>();
        }
        return instance;
    }
    #endregion

    #region GET
    public bool Get_needInitialSize() { return _needInitialSize; }

    public followFunctionType GetFollowFunctionType() { return _followFunctionType; }
    #endregion

    #region Monobehaviour回调方法

    private void Awake() {
        Init();
    }
    #endregion

    #region 初始化方法
    private void Init() {
        InitInstance();
        InitComponent();
        InitVariable();
    }

    private void InitInstance() {
        instance = this;
    }

    private void InitComponent() {
        _proCamera2DZoomToFitTargets = FindObjectOfType<ProCamera2DZoomToFitTargets>();
    }

    private void InitVariable() {
        if (_proCamera2DZoomToFitTargets) {
            _proCamera2DZoomToFitTargets.enabled = false;
        }
        // Holds GameObjects for MULTI mode; EndDeathEffect casts each one back when restoring
        // them.
        _tempTargets = new ArrayList();
    }
    #endregion

    #region MonoBehaviour回调方法
    private void Update() {
        CommonUpdate();
    }
    #endregion

    /// <summary>
    /// 每帧调用方法
    /// </summary>
    private void CommonUpdate() {
        if (_startDeathEffect) {
            EndDeathEffect();
        }
    }

    /// <summary>
    /// 添加相机跟踪目标
    /// </summary>
    public void AddCameraTarget(GameObject target) {
        // Targets already on the camera are skipped. SINGLE puts the target on the camera at once
        // and keeps only the latest one; MULTI adds it beside the others and stores it, and the
        // stored list goes back on the camera when a death effect ends.
        switch (_followFunctionType) {
            // NONE ignores the target and keeps nothing for the death effect to restore.
            case followFunctionType.NONE: {
                    break;
                }
            case followFunctionType.SINGLE: {
                    if (ProCamera2D.Instance.GetCameraTarget(target.transform) != null) {
                        return;
                    }
                    ProCamera2D.Instance.RemoveAllCameraTargets(0f);
                    ProCamera2D.Instance.AddCameraTarget(target.transform);
                    _tempTarget = target;
                    if (_proCamera2DZoomToFitTargets) {
                        _proCamera2DZoomToFitTargets.enabled = false;
                    }
                    break;
                }
            case followFunctionType.MULTI: {
                    if (ProCamera2D.Instance.GetCameraTarget(target.transform) != null) {
                        return;
                    }
                    ProCamera2D.Instance.AddCameraTarget(target.transform);
                    _tempTargets.Add(target);
                    if (_proCamera2DZoomToFitTargets) {
                        _proCamera2DZoomToFitTargets.enabled = true;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// 老登死亡时产生的限制镜头移动的特效函数
    /// </summary>
    /// <param name="tempTarget">死亡时镜头对准的目标</param>
    public void StartDeathEffect(GameObject tempTarget) {
        if (_deathEffect) {
            // The effect runs only when the draw is below _deathProbability; with 0.2, that is
            // roughly one death in five.
            float random = Random.Range(0f, 1f);
            if (random >= _deathProbability) {
                return;
            }
            //删除当前所有目标
            ProCamera2D.Instance.RemoveAllCameraTargets(0f);
            ProCamera2D.Instance.AddCameraTarget(tempTarget.transform);
            // The zoom trigger is created once from the prefab with the configured target size and
            // smoothness. Later deaths only move it to the new target.
            if (_proCamera2DTriggerZoom == null) {
                _proCamera2DTriggerZoom = Instantiate(_proCamera2DTriggerZoomPrefab, tempTarget.transform.position, Quaternion.identity);
                ProCamera2DTriggerZoom triggerZoom = _proCamera2DTriggerZoom.GetComponent<ProCamera2DTriggerZoom>();
                triggerZoom.TargetZoom = _deathTargetSize;
                triggerZoom.ZoomSmoothness = _deathZoomSmoothness;
                triggerZoom.ResetSizeSmoothness = _deathResetSmoothness;
            }
            else {
                _proCamera2DTriggerZoom.transform.position = tempTarget.transform.position;
            }
            // Setting the flag makes Update call EndDeathEffect every frame. Resetting the timer
            // restarts the curve if an effect was already running.
            _startDeathEffect = true;
            _deathEffectTimer = 0;
        }
    }

    /// <summary>
    /// 结束死亡限制镜头移动时的特效函数
    /// </summary>
    private void EndDeathEffect() {
        // The timer and the rate both use scaled Time.deltaTime, so the time scale changes
        // linearly in scaled time. With _deathEffectTime 2 and _deathTimeScale 0.2, the rate is
        // 0.8 per second: the time scale falls from 1 to 0.2 over the first second and climbs back
        // over the second.
        _deathEffectTimer += Time.deltaTime;
        //当前时间小于减慢死亡特效的结束时间
        if (_deathEffectTimer < _deathEffectTime / 2) {
            //慢镜头时间减少
            Time.timeScale -= (1 - _deathTimeScale) * 2 / _deathEffectTime * Time.deltaTime;
        }else if(_deathEffectTimer >= _deathEffectTime / 2 && _deathEffectTimer < _deathEffectTime) {
            //慢镜头时间增加
            Time.timeScale += (1 - _deathTimeScale) * 2 / _deathEffectTime * Time.deltaTime;
            //添加摄像头目标
            Vector3 tempPos = new Vector3(999, 999, _proCamera2DTriggerZoom.transform.position.z);
            // The position check makes this block run once per effect: the zoom trigger is moved
            // off the target so it stops zooming, and the camera gets back the kept targets.
            if (_proCamera2DTriggerZoom.transform.position != tempPos) {
                //将特效跑丢，让摄像机对焦当前目标
                _proCamera2DTriggerZoom.transform.position = new Vector3(999, 999, _proCamera2DTriggerZoom.transform.position.z);
                ProCamera2D.Instance.RemoveAllCameraTargets(0f);

                // In NONE mode nothing is put back, which leaves the camera with no target after
                // the zoom ends.
                switch (_followFunctionType) {
                    case followFunctionType.SINGLE: {
                            ProCamera2D.Instance.AddCameraTarget(_tempTarget.transform);
                            break;
                        }
                    case followFunctionType.MULTI: {
                            for (int i = 0; i < _tempTargets.Count; i++) {
                                ProCamera2D.Instance.AddCameraTarget(((GameObject)_tempTargets[i]).transform);
                            }
                            break;
                        }
                }
            }
        }else if(_deathEffectTimer >= _deathEffectTime) {
            //结束死亡特效
            _startDeathEffect = false;
            _deathEffectTimer = 0;
            // Setting exactly 1 removes any drift left by the step-wise ramp.
            Time.timeScale = 1;
        }
    }
}
