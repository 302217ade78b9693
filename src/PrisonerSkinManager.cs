using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives each new prisoner a random skin from its list and takes it off when the prisoner dies.
/// </summary>
public class PrisonerSkinManager : MonoBehaviour
{
    #region 需要的变量
    [Header("皮肤配置")]
    [SerializeField]
    private List<Sprite> _skinList = new List<Sprite>();

    private SpriteRenderer _spriteRenderer;
    #endregion

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        InitComponent();
    }

    private void InitComponent()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void SetNewSkin()
    {
        _spriteRenderer.sprite = _skinList[Random.Range(0, _skinList.Count)];
        _spriteRenderer.enabled = true;
    }

    public void LoseSkin()
    {
        _spriteRenderer.enabled = false;
    }
}
