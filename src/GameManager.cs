using UnityEngine;

/// <summary>
/// Scene singleton that opens and closes the pause menu.
/// </summary>
public class GameManager : MonoBehaviour
{
    private static GameManager instance;

    [Header("菜单配置")]
    [SerializeField]
    private PauseMenu _pauseMenuPrefab;

    private PauseMenu _pauseMenu;

    public static GameManager GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<GameManager>();
        }

        return instance;
    }

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        instance = this;
    }

    /// <summary>
    /// The menu's own Awake stops time and the controls.
    /// </summary>
    public void Pause()
    {
        if (_pauseMenu)
        {
            return;
        }

        _pauseMenu = Instantiate(_pauseMenuPrefab);
    }

    public void Resume()
    {
        Destroy(_pauseMenu.gameObject);
    }
}
