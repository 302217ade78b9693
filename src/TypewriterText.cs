/*
 * Narration display, held in a static instance, that either types a text line one character at a
 * time or fades in a picture loaded from Resources under "Narrator/". It raises endEvent with the
 * line number passed in, then fades out. ShowText, ShowPicture and Reset set the shared fields:
 * showPicture picks the text or picture updaters, showing separates the show phase from the
 * fade-out phase, and timer is reused by both phases and reset at each change. FixedUpdate runs
 * all four updaters, and their guards let exactly one act per step. Awake subscribes
 * NarratorSystem.OnEnd to endEvent.
 */
using UnityEngine;
using UnityEngine.UI;


public class TypewriterText : MonoBehaviour
{
    /// <summary>
    /// Set in Init; GetInstance falls back to a scene search when called before this Awake runs.
    /// </summary>
    private static TypewriterText _instance = null;

    [Header("消失时间")]
    [SerializeField] private float _disappearTime;
    [Header("UI配置")]
    [SerializeField] public Text text;
    [SerializeField] public Image picture;
    [SerializeField] private Sprite nullSprite;
    [Header("事件记录模块配置")]
    [SerializeField] private TypewriterTextTimeLog _timeLog;

    [Header("打字间隔")]
    [SerializeField] private float _typeInterval = 0.2f;
    [Header("出现时间")]
    [SerializeField] private float _appearanceTime = 2f;
    [Header("显示时间")]
    [SerializeField] private float _showTime = 2f;

    [Header("正常颜色")]
    [SerializeField] private Color _normalColor = Color.white;
    [Header("回溯颜色")]
    [SerializeField] private Color _loadColor = Color.grey;

    [HideInInspector] public string content = string.Empty;
    [HideInInspector] public bool showing = false;
    [HideInInspector] public int currCount = 0;
    [HideInInspector] public float timer = 0f;
    /// <summary>
    /// Set true when a fade-out reaches zero or on Reset; ShowText and ShowPicture clear it, and
    /// callers read it through GetCanShow.
    /// </summary>
    [HideInInspector] private bool canShow = false;
    private int _narratorNum = 0;
    private string path = "Narrator/";
    private bool showPicture = false;

    public static TypewriterText GetInstance()
    {
        if (!_instance)
        {
            _instance = FindObjectOfType<TypewriterText>();
        }
        return _instance;
    }
    
    public Color Get_normalColor()
    {
        return _normalColor;
    }

    public Color Get_loadColor()
    {
        return _loadColor;
    }

    public bool GetCanShow()
    {
        return canShow;
    }

    public delegate void OnEndDelegate(GameObject sender, int num);
    //首先先定义一个委托类型，这个类型可以写在外面
    public event OnEndDelegate endEvent;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        _instance = this;
        endEvent += NarratorSystem.GetInstance().OnEnd;
        picture.sprite = nullSprite;
        text.text = string.Empty;
    }

    void FixedUpdate()
    {
        // While the time log is loading, all updating pauses and timer stops advancing.
        if (_timeLog.IsLoad())
        {
            return;
        }
        ShowTextFixedUpdate();
        HideTextFixedUpdate();
        ShowPictureFixedUpdate();
        HidePictureFixedUpdate();
    }

    private void ShowTextFixedUpdate()
    {
        if (showPicture)
        {
            return;
        }
        if (showing)
        {
            // Character k (counting from 1) appears once timer reaches (k-1)*_typeInterval; with
            // 0.2 the third character appears at 0.4 seconds.
            if (timer >= currCount * _typeInterval)
            {
                ShowNewWord();
            }
            timer += Time.deltaTime;
        }
    }

    private void HideTextFixedUpdate()
    {
        if (showPicture)
        {
            return;
        }
        if (!showing)
        {
            if (text.color.a <= 0)
            {
                return;
            }
            float alpha = text.color.a;
            // A zero _disappearTime hides the text at once and avoids dividing by zero.
            if (_disappearTime == 0)
            {
                alpha = 0;
            }
            else
            {
                // Linear fade from the reset timer: with _disappearTime 2 the alpha is 0.5 at
                // timer 1; once it reaches 0 or below, later steps return early.
                alpha = (_disappearTime - timer) / _disappearTime;
            }
            ChangeTextAlpha(alpha);
            timer += Time.deltaTime;
        }
    }

    private void ShowPictureFixedUpdate()
    {
        if (!showPicture)
        {
            return;
        }
        if (showing)
        {
            if (timer <= _appearanceTime)
            {
                // Unlike text, a picture has no hold time: endEvent fires as soon as the fade-in
                // ends, and the same step begins the fade-out.
                ChangePictureAlpha(timer / _appearanceTime);
            }
            else
            {
                endEvent(this.gameObject, _narratorNum);
                showing = false;
                timer = 0f;
            }
            timer += Time.deltaTime;
        }
    }

    private void HidePictureFixedUpdate()
    {
        if (!showPicture)
        {
            return;
        }
        if (!showing)
        {
            if (picture.color.a <= 0)
            {
                return;
            }
            float alpha = picture.color.a;
            // Once timer passes _disappearTime, or is exactly 0, the alpha snaps to 0 and canShow
            // is set here, because ChangePictureAlpha never sets it.
            if (timer <= _disappearTime && timer != 0)
            {
                alpha = (_disappearTime - timer) / _disappearTime;
            }
            else
            {
                alpha = 0;
                canShow = true;
            }
            ChangePictureAlpha(alpha);
            timer += Time.deltaTime;
        }
    }

    private void ShowNewWord()
    {
        if (currCount >= content.Length)
        {
            // With 5 characters, an interval of 0.2 and _showTime 2, endEvent fires when timer
            // reaches 3.0, and the timer reset starts the text fade-out.
            if (timer >= currCount * _typeInterval + _showTime)
            {
                endEvent(this.gameObject, _narratorNum);
                content = string.Empty;
                showing = false;
                currCount = 0;
                timer = 0;
            }
            return;
        }
        currCount++;
        // Rebuilds the visible text from the first currCount characters each time.
        text.text = string.Empty;
        for (int i = 0; i < currCount; i++)
        {
            text.text += content[i];
        }
    }

    public void ShowPicture(string picture, int num)
    {
        showPicture = true;
        canShow = false;
        timer = 0;
        showing = true;
        content = string.Empty;
        Sprite sprite = (Sprite)Resources.Load(path + picture, typeof(Sprite));
        this.picture.sprite = sprite;
        // Sizes the Image to the sprite's pixel rect, so it shows at native size.
        this.picture.rectTransform.sizeDelta=sprite.rect.size;
        currCount = 0;
        text.text = string.Empty;
        ChangePictureAlpha(0);
        _narratorNum = num;
    }

    public void ShowText(string content, int num)
    {
        //Start Init
        showPicture = false;
        canShow = false;
        timer = 0;
        showing = true;
        this.content = content;
        picture.sprite = nullSprite;
        currCount = 0;
        text.text = string.Empty;
        // A previous fade-out may have left the text at alpha 0; it is made opaque here because
        // characters appear by typing, not by fading.
        ChangeTextAlpha(1);
        _narratorNum = num;
        //End Init
    }

    public void Reset()
    {
        canShow = true;
        timer = 0;
        showing = false;
        currCount = 0;
        text.text = string.Empty;
        ChangeTextAlpha(1);
        ChangePictureAlpha(0);
        // Clears to null rather than to nullSprite, which Init and ShowText use.
        picture.sprite = null;
    }

    public void ChangeTextAlpha(float alpha)
    {
        if(alpha <= 0)
        {
            canShow = true;
        }
        Color color = text.color;
        color.a = alpha;
        // The stored colors take the same alpha, so Get_normalColor and Get_loadColor follow the
        // current fade.
        _loadColor.a = alpha;
        _normalColor.a = alpha;
        text.color = color;
    }

    public void ChangePictureAlpha(float alpha)
    {
        Color color = picture.color;
        color.a = alpha;
        _loadColor.a = alpha;
        _normalColor.a = alpha;
        picture.color = color;
    }

    public void Disable(){
        // Only the Text component is disabled; the picture and the updaters keep running.
        text.enabled = false;
    }
}
