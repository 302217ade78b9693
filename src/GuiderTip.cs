/*
 * Shows a guide tip when the prologue player enters its trigger and asks the guider control to
 * move to this tip's point. Every instance adds itself to one static list so that showing one tip
 * can idle all the others. A tip shows only until it is first hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiderTip : SpriteTip {
    [SerializeField] Control_Guider _guiderControl;

    bool _hasTriggered;

    [Header("移动点的序号，-1表示不移动")]
    [SerializeField] int _movePoint = -1;
    
    protected override void Init () {
        base.Init ();
        InitComponent ();
        InitStatic ();
    }

    void InitComponent () {
        if (!_guiderControl) {
            // Used only if no guider control was assigned in the inspector.
            _guiderControl = FindObjectOfType<Control_Guider> ();
        }
    }

    void InitStatic () {
        GUIDER_TIP_LIST.Add (this);
    }

    protected override void OnTriggerEnter2D (Collider2D other) {
        // Only a "Player"-tagged collider whose root object carries Prisoner_Prologue counts.
        if (other.CompareTag ("Player") && other.transform.root.GetComponent<Prisoner_Prologue> ()) {
            if (!_prisoner) {
                _prisoner = FindObjectOfType<Prisoner> ();
            }
            SwitchState (TipState.SHOWING);
        }
    }

    protected override void OnTriggerExit2D (Collider2D other) {
        if (other.CompareTag ("Player") && other.transform.root.GetComponent<Prisoner_Prologue> ()) {
            SwitchState (TipState.HIDING);
        }
    }

    protected override void InitShowingState () {
        // Once the player has left after a showing, later entries fall straight back to NONE.
        if (_hasTriggered) {
            SwitchState (TipState.NONE);
            return;
        }
        // Hide every other guider tip so only this one shows; destroyed tips (of an earlier scene,
        // say) leave the list first.
        GUIDER_TIP_LIST.RemoveAll (tip => !tip);
        for (int i = 0; i < GUIDER_TIP_LIST.Count; i++) {
            if (GUIDER_TIP_LIST[i] != this) {
                GUIDER_TIP_LIST[i].SwitchState (TipState.IDLE);
            }
        }
        base.InitShowingState ();
        // _movePoint is passed as is, so its -1 "no move" value is left for MoveToPoint to handle.
        _guiderControl.MoveToPoint (_movePoint);
    }

    protected override void InitHidingState () {
        // Marks the tip as used, which turns the next showing into NONE.
        _hasTriggered = true;
    }

    protected override void AdjustTipPosition () {
        base.AdjustTipPosition ();
    }

    /// <summary>
    /// Static, so it is shared by every GuiderTip and outlives a scene.
    /// </summary>
    static List<GuiderTip> GUIDER_TIP_LIST = new List<GuiderTip> ();
}
