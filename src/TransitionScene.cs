using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Kept across scenes: LoadScene shows the loading screen (LOADING), EnterNextScene loads the
/// scene (ENTER_SET), and once the narration allows it the new scene's door spawns (NORMAL).
/// </summary>
public class TransitionScene : MonoBehaviour
{
    private static TransitionScene instance;

    public enum TransitionState
    {
        NORMAL,
        ENTER_SET,
        LOADING
    }

    private TransitionState _transitionState = TransitionState.NORMAL;

    private string _nextSceneName;

    /// <summary>
    /// Lazy lookup, so a door waking before this object's Awake still finds it.
    /// </summary>
    public static TransitionScene GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<TransitionScene>();
        }

        return instance;
    }

    public TransitionState GetTransitionState()
    {
        return _transitionState;
    }

    #region 初始化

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
        // Kept across scenes; a later scene's copy destroys itself, as AudioSystem does.
        DontDestroyOnLoad(gameObject);

        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    #endregion

    private void Update()
    {
        switch (_transitionState)
        {
            case TransitionState.NORMAL:
                break;

            case TransitionState.ENTER_SET:
                EnterSetUpdate();
                break;

            case TransitionState.LOADING:
                break;
        }
    }

    private void EnterSetUpdate()
    {
        // Without a narrator the door opens at once.
        if (NarratorSystem.GetInstance() && !NarratorSystem.GetInstance().CanContinueTransition(_transitionState))
        {
            return;
        }

        SwitchState(TransitionState.NORMAL);
    }

    private void SwitchState(TransitionState state)
    {
        if (_transitionState == state)
        {
            return;
        }

        _transitionState = state;
        switch (_transitionState)
        {
            case TransitionState.NORMAL:
                InitNormal();
                break;

            case TransitionState.ENTER_SET:
                InitEnterSet();
                break;

            case TransitionState.LOADING:
                break;
        }
    }

    private void InitNormal()
    {
        // The door held back its spawn while the state was ENTER_SET.
        if (StartDoor.GetInstance())
        {
            StartDoor.GetInstance().SpawnPrisoner();
        }
    }

    private void InitEnterSet()
    {
        // Set before the load, so the new scene's StartDoor sees ENTER_SET in its Awake.
        SceneManager.LoadScene(_nextSceneName);
    }

    /*************************************Public*************************************/
    public void LoadScene(string sceneName, bool skipLoadingUI)
    {
        // A load under way is not started again: the chapter-1 basket keeps asking every few
        // seconds, and showing the journal again would restart its intro before the key enters.
        if (_transitionState == TransitionState.LOADING)
        {
            return;
        }

        _nextSceneName = sceneName;
        SwitchState(TransitionState.LOADING);

        if (!skipLoadingUI && LoadingUI.instance)
        {
            // Nothing loads in the background, so the load is ready at once; the loading screen
            // calls EnterNextScene after its intro and a key press.
            LoadingUI.instance.ShowLoadingUI();
            LoadingUI.instance.OnLoadReady();
        }
        else
        {
            EnterNextScene();
        }
    }

    public void EnterNextScene()
    {
        SwitchState(TransitionState.ENTER_SET);
    }

    public void ReturnHome()
    {
        LoadScene("MainMenu", false);
    }
}
