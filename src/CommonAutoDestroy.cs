using UnityEngine;

public class CommonAutoDestroy : MonoBehaviour
{
    /// <summary>
    /// 销毁延迟时间
    /// </summary>
    [Tooltip("销毁延迟时间")]
    public float destroyDelayTime;

    private float timer;

    #region MonoBehaviour回调方法
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Counts scaled time, so slow motion delays destruction; a delay of 0 destroys on the
        // first frame.
        if (timer >= destroyDelayTime) {
            Destroy(gameObject);
        }
        else {
            timer += Time.deltaTime;
        }
    }
    #endregion
}
