/*
 * Holds data for one level-select button: intro text, intro sprite and its grid row and column. It
 * shows or hides the button image together with an optional separate level-name object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    [Tooltip("关卡介绍文字")]
    [SerializeField]
    private string _introText;
    [Tooltip("关卡介绍图片")]
    public Sprite introSprite;

    [HideInInspector]
    public int row;
    [HideInInspector]
    public int column;
    
    private Image _image;
    private GameObject _levelName;
    private Vector2 _size;

    public string Get_introText()
    {
        return _introText;
    }

    public Vector2 Get_size()
    {
        return _size;
    }

    /// <summary>
    /// Must be called before Hide or Show, because it caches the Image they use; the size is taken
    /// from sizeDelta at this moment.
    /// </summary>
    public void Init(int r, int c)
    {
        row = r;
        column = c;
        _image = GetComponent<Image>();
        _size = _image.rectTransform.sizeDelta;
    }

    /// <summary>
    /// Checking the image's enabled state makes repeated calls do nothing; the level-name object is
    /// only toggled when one has been set.
    /// </summary>
    public void Hide()
    {
        if (_image.enabled)
        {
            _image.enabled = false;
            if (_levelName)
            {
                _levelName.SetActive(false);
            }
        }
    }

    public void Show()
    {
        if (!_image.enabled)
        {
            _image.enabled = true;
            if (_levelName)
            {
                _levelName.SetActive(true);
            }
        }
    }

    public void SetLevelName(GameObject levelName)
    {
        _levelName = levelName;
    }
}
