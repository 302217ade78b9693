using UnityEngine;

public class CommonMove : MonoBehaviour
{
    /// <summary>
    /// 速度
    /// </summary>
    [Tooltip("速度")]
    public Vector2 speed;

    #region Unity
    // Start is called before the first frame update
    void Start()
    {
        // Velocity is set once; gravity and collisions change it afterwards.
        GetComponent<Rigidbody2D>().velocity = speed;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    #endregion
}
