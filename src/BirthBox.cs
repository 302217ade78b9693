/*
 * Makes a block appear again once the player has left its trigger. Leaving starts a coroutine that
 * waits delayTime seconds, then enables collider2D and sets the animator's "startBirth" trigger.
 * Entering again first stops every coroutine on this component, which cancels the pending
 * appearance.
 */
using System.Collections;
using UnityEngine;

public class BirthBox : MonoBehaviour {
    [Header("配置")]
    [SerializeField] private float delayTime; // 出现延迟时间
    [Header("组件")]
    [Space(15)]
    [SerializeField] private new Collider2D collider2D; // 碰撞器组件
    [SerializeField] private new Animator animator = null; // 动画器

    /// <summary>
    /// 人物碰撞器外出时，方块显示
    /// </summary>
    /// <param name="collision"></param>
    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.CompareTag("Player")) {
            // Each exit starts another coroutine, so if several are pending the trigger can be set
            // more than once.
            StartCoroutine(DelayShow());
        }
    }

    /// <summary>
    /// 若等待过程中人物再次进入了，则不继续延迟了
    /// </summary>
    /// <param name="collision"></param>
    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Player")) {
            StopAllCoroutines();
        }
    }

    // 延迟显示进程
    private IEnumerator DelayShow() {
        yield return new WaitForSeconds(delayTime);
        collider2D.enabled = true;
        animator.SetTrigger("startBirth");
    }
}
