using UnityEngine;

/// <summary>
/// Scene singleton of the time rewind. Each fixed step it saves every time log in SAVE mode and
/// steps every one back in LOAD mode.
/// </summary>
public class TimeManager : MonoBehaviour
{
    private static TimeManager _instance;

    public enum TimeMode
    {
        SAVE,
        LOAD
    }

    private TimeMode _timeMode = TimeMode.SAVE;

    /// <summary>
    /// Null when the scene has no TimeManager.
    /// </summary>
    public static TimeManager GetInstance()
    {
        if (!_instance)
        {
            _instance = FindObjectOfType<TimeManager>();
        }
        return _instance;
    }

    public TimeMode GetLoadState()
    {
        return _timeMode;
    }

    #region Init
    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        InitInstance();
    }

    private void InitInstance()
    {
        _instance = this;
    }
    #endregion

    #region FixedUpdate
    private void FixedUpdate()
    {
        // Logs made or destroyed during play are picked up here each step
        BaseTimeLog[] timeLogs = FindObjectsOfType<BaseTimeLog>();
        switch (_timeMode)
        {
            case TimeMode.SAVE:
                for (int i = 0; i < timeLogs.Length; i++)
                {
                    timeLogs[i].SaveTime();
                }
                break;
            case TimeMode.LOAD:
                for (int i = 0; i < timeLogs.Length; i++)
                {
                    timeLogs[i].LoadTime();
                }
                break;
        }
    }
    #endregion

    /// <summary>
    /// Starts the rewind: the music plays backwards. Nothing starts while a scene is loading.
    /// </summary>
    public void StartLoad()
    {
        if (TransitionScene.GetInstance() &&
            TransitionScene.GetInstance().GetTransitionState() == TransitionScene.TransitionState.LOADING)
        {
            return;
        }
        _timeMode = TimeMode.LOAD;
        AudioSystem.GetInstance().Play(gameObject, EventBase.EventType.TIME_LEAP);
        AudioSystem.GetInstance().PlaybackBGM();
    }

    /// <summary>
    /// Ends the rewind: play resumes from the loaded step.
    /// </summary>
    public void EndLoad()
    {
        _timeMode = TimeMode.SAVE;
        AudioSystem.GetInstance().RecoverPlay();
    }
}
