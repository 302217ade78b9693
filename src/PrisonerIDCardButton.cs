/*
 * Flips the scene's PrisonerIDCard view, finding it on first use and caching it.
 */
using UnityEngine;

public class PrisonerIDCardButton : MonoBehaviour
{
    private PrisonerIDCard _prisonerIdCard;

    public void ChangeCardType() {
        if (!_prisonerIdCard) {
            _prisonerIdCard = FindObjectOfType<PrisonerIDCard>();
        }
        _prisonerIdCard.ChangeCardType();
    }
}
