/*
 * Plays the opening animation through PlayOp and lets the player hold Space to skip it. Once a
 * skip starts, _hasEnterGame stops any further skip input. The prologue scene is loaded only
 * through LoadPrologueScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OpenningAnim : MonoBehaviour
{
    [Header("组件配置")]
    [SerializeField] private Animator _opAnimator;
    [SerializeField] private Animator _skipAnimator;
    [SerializeField] private Image _skipProgress;
    /// <summary>
    /// Set once a skip begins; SkipUpdate, SkipOp and EnterGame all return early after that.
    /// </summary>
    private bool _hasEnterGame;
    private float _timer;

    [Header("序章配置")]
    [SerializeField] private string _prologueSceneName = "Prologue";
    [SerializeField] private float _skipTime = 1f;
    [SerializeField] private string _opAnimName = "FirstTransition";
    [SerializeField] private string _skipTipAnimName = "ShowSkipTip";
    [SerializeField] private string _skipAnimName = "Skip";
    

    void Update() {
        SkipUpdate();
    }

    private void SkipUpdate() {
        if (_hasEnterGame) return;
        if (Input.GetKey(KeyCode.Space)) {
            // The check runs before the timer grows, so with _skipTime 1 the skip fires on the
            // first frame after a full second of holding.
            if(_timer >= _skipTime) {
                SkipOp();
            }
            _timer += Time.deltaTime;
            _skipProgress.fillAmount = _timer / _skipTime;
        }
        else {
            // Releasing Space at any point restarts the hold from zero.
            _timer = 0;
            _skipProgress.fillAmount = 0;
        }
    }

    public void PlayOp() {
        _opAnimator.gameObject.SetActive(true);
        _opAnimator.Play(_opAnimName, 0, 0);
        _skipAnimator.Play(_skipTipAnimName, 0, 0);
    }

    private void SkipOp() {
        if (_hasEnterGame) return;
        _skipAnimator.Play(_skipAnimName, 0, 0);
        _hasEnterGame = true;
    }

    private void EnterGame() {
        if (_hasEnterGame) return;
        LoadPrologueScene();
        _hasEnterGame = true;
    }

    public void LoadPrologueScene() {
        SceneManager.LoadScene(_prologueSceneName);
    }
}
