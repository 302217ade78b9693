/*
 * One-shot shake zone: a Player-tagged collider entering it shakes the camera once, unless it is
 * one of the two excluded prisoner types. The Shake override then deactivates the object, and a
 * looping base FixedUpdate also calls this override.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

[DisallowMultipleComponent]
public class CameraShakeTrigger : CameraShake
{
    #region MonoBehaviour回调方法
    private void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player")) {
            //囚犯引导员不触发震动
            if (other.GetComponent<Prisoner_Guider>() || other.GetComponent<Prisoner_Prologue_In_Water>()) {
                return;
            }
            Shake();
        }
    }

    #endregion

    public override void Shake() {
        base.Shake();
        gameObject.SetActive(false);
    }   
}
