/*
 * Keeps two piles of UI cards: one front card for each prisoner added, plus back cards unlocked
 * one per prisoner until the text or image content runs out. AddNewCard shows the fronts and
 * spawns a new front near TargetPosition with a random offset and tilt. It hands the card's Name,
 * Charge and Photo to the prisoner, then tries to add a back. ChangeCardType flips between showing
 * all fronts and showing the unlocked backs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FenleZa.CBT.Infrastructure;

public class PrisonerIDCard : MonoBehaviour
{
    #region 引用属性
    [Header("内容属性")]
    [SerializeField]
    [Tooltip("卡牌背面的文字内容")]
    private string[] _cardBackTextContent;
    [SerializeField]
    [Tooltip("卡牌背面的图片内容")]
    private Sprite[] _cardBackImageContent;

    /// <summary>
    /// In the three range vectors, x is the lower and y the upper bound passed to Random.Range;
    /// _backPositionOff is the step between stacked back cards.
    /// </summary>
    [Header("位置属性")]
    [SerializeField]
    [Tooltip("卡牌正面的X偏移范围")]
    private Vector2 _xOff;
    [SerializeField]
    [Tooltip("卡牌正面的y偏移范围")]
    private Vector2 _yOff;
    [SerializeField]
    [Tooltip("卡牌正面的旋转偏移范围")]
    private Vector2 _rotationOff;
    [SerializeField]
    [Tooltip("卡牌背面的位置偏移")]
    private Vector3 _backPositionOff;

    [Header("Prefab部分")]
    [SerializeField]
    [Tooltip("卡牌正面的Prefab")]
    private GameObject _cardFrontPrefab;
    [SerializeField]
    [Tooltip("卡牌背面的Prefab")]
    private GameObject _cardBackPrefab;

    #endregion
    #region 游戏变量
    /// <summary>
    /// Starts as INFORMATION, the enum's first value, so the first toggle switches to the backs.
    /// </summary>
    private CardType cardType;
    private List<GameObject> _cardsFront = new List<GameObject>();
    private List<GameObject> _cardsBack = new List<GameObject>();
    /// <summary>
    /// Number of back cards unlocked. It can exceed _cardsBack.Count when UnlockCardBack is called
    /// directly, since only AddCardBack creates cards.
    /// </summary>
    private int _unlockCardsBackCount = 0;
    #endregion

    public void ChangeCardType() {
        if (cardType == CardType.INFORMATION) {
            cardType = CardType.GUIDE;
            ShowCardBack();
        }
        else if (cardType == CardType.GUIDE) {
            cardType = CardType.INFORMATION;
            ShowCardFront();
        }
    }

    public bool UnlockCardBack() {
        // Text content takes priority. When there is no text, the image count sets the limit, so
        // when both are empty nothing unlocks.
        if((_cardBackTextContent.Length != 0 && _unlockCardsBackCount == _cardBackTextContent.Length) || 
            (_cardBackTextContent.Length == 0 && _unlockCardsBackCount == _cardBackImageContent.Length)) {
            return false;
        }
        else {
            // Returns true after raising the count, so AddCardBack reads its content at count
            // minus one.
            _unlockCardsBackCount++;
            return true;
        }
    }

    private void ShowCardBack() {
        for (int i = 0; i < _unlockCardsBackCount; i++) {
            // Stops at the created cards in case the unlock count is ahead of them.
            if(i >= _cardsBack.Count) {
                break;
            }
            _cardsBack[i].SetActive(true);
        }
        HideCardFront();
    }

    public void HideCardBack() {
        for (int i = 0; i < _cardsBack.Count; i++) {
            _cardsBack[i].SetActive(false);
        }
    }

    private void ShowCardFront() {
        for (int i = 0; i < _cardsFront.Count; i++) {
            _cardsFront[i].SetActive(true);
        }
        HideCardBack();
    }

    public void HideCardFront() {
        for (int i = 0; i < _cardsFront.Count; i++) {
            _cardsFront[i].SetActive(false);
        }
    }

    /// <summary>
    /// 传入的pri不可能为空
    /// </summary>
    /// <param name="pri"></param>
    public void AddNewCard(Prisoner pri) { 
        // Adding a card always returns to the front view, even from the back view.
        ShowCardFront();
        cardType = CardType.INFORMATION;
        GameObject newCard = Instantiate(_cardFrontPrefab, transform);
        RectTransform targetPos = gameObject.transform.Find("TargetPosition").gameObject.GetComponent<RectTransform>();
        newCard.GetComponent<RectTransform>().position = targetPos.position;
        newCard.GetComponent<RectTransform>().localScale = targetPos.localScale;
        // The offsets are added after the target position is copied, so each card lands at a
        // random spot around it.
        newCard.transform.position += new Vector3(UnityEngine.Random.Range(_xOff.x, _xOff.y), UnityEngine.Random.Range(_yOff.x, _yOff.y), 0);
        newCard.transform.eulerAngles += new Vector3(0, 0, UnityEngine.Random.Range(_rotationOff.x, _rotationOff.y));

        pri.SetPrisonerIDCard(newCard.transform.Find("Name").GetComponent<Text>(),
            newCard.transform.Find("Charge").GetComponent<Text>(), newCard.transform.Find("Photo").GetComponent<Image>());

        _cardsFront.Add(newCard);

        AddCardBack();
    }

    private void AddCardBack() {
        if (!UnlockCardBack()) {
            return;
        }
        GameObject newCard = Instantiate(_cardBackPrefab, transform);
        RectTransform targetPos = gameObject.transform.Find("TargetPosition").gameObject.GetComponent<RectTransform>();
        newCard.GetComponent<RectTransform>().position = targetPos.position;
        newCard.GetComponent<RectTransform>().localScale = targetPos.localScale;

        _cardsBack.Add(newCard);

        // Older cards shift by multiples of _backPositionOff so the newest sits on the target:
        // with three cards, index 0 is at target + 2 × offset and index 2 is at the target.
        for (int i = 0; i < _cardsBack.Count; i++) {
            _cardsBack[i].GetComponent<RectTransform>().position = targetPos.position + (_cardsBack.Count - 1 - i) * _backPositionOff;
        }

        if(_cardBackTextContent.Length != 0) {
            newCard.transform.Find("Text").GetComponent<Text>().text = _cardBackTextContent[_unlockCardsBackCount - 1];
            newCard.transform.Find("Image").gameObject.SetActive(false);
        }
        else {
            newCard.transform.Find("Image").GetComponent<Image>().sprite = _cardBackImageContent[_unlockCardsBackCount - 1];
            newCard.transform.Find("Text").gameObject.SetActive(false);
        }

        // Hidden on creation; it appears only when ShowCardBack runs in the back view.
        newCard.SetActive(false);
    }

    private enum CardType {
        INFORMATION,
        GUIDE
    }
}
