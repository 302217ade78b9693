/*
 * Spawns a box that bursts into pieces: CreateBoxPiece instantiates the prefab at one of four
 * right-angle rotations and pushes each child rigidbody outward from the centre with a random
 * force. Instantiate already runs the new object's Awake. So every SmallBoxPiece child has
 * received _destroyDelay, and its hide countdown is set, before the forces are applied.
 */
using UnityEngine;

public class BoxPiece : MonoBehaviour
{
    /// <summary>
    /// 爆炸力的最大倍率
    /// </summary>
    [SerializeField]
    protected float _explosionMaxForce = 100;

    /// <summary>
    /// 销毁计时器
    /// </summary>
    private float _destroyTimer = 0f;

    /// <summary>
    /// 销毁延迟时间
    /// </summary>
    [SerializeField] private float _destroyDelay = 10f;

    /// <summary>
    /// 时间对象状态
    /// </summary>
    private bool _loadTime = false;

    #region 静态方法

    /// <summary>
    /// The force for each child is drawn from 0 to the prefab's _explosionMaxForce. A child sitting
    /// exactly at the parent's position gets a zero direction after normalizing, and so gets no
    /// push.
    /// </summary>
    public static void CreateBoxPiece(BoxPiece boxPiecePrefab, Vector2 pos) {
        BoxPiece parent = Instantiate(boxPiecePrefab, pos, Quaternion.identity);
        // The integer Random.Range excludes its upper bound, so the value is 0 to 3 and the
        // default branch is never taken.
        int rotationZ = Random.Range(0, 4);
        switch (rotationZ) {
            case 0: parent.transform.eulerAngles = new Vector3(0, 0, 0); break;
            case 1: parent.transform.eulerAngles = new Vector3(0, 0, 90); break;
            case 2: parent.transform.eulerAngles = new Vector3(0, 0, 180); break;
            case 3: parent.transform.eulerAngles = new Vector3(0, 0, 270); break;
            default: break;
        }
        foreach (Transform child in parent.transform) {
            float force = Random.Range(0f, boxPiecePrefab._explosionMaxForce);
            Vector2 dir = (Vector2)child.transform.position - (Vector2)parent.transform.position;
            dir = dir.normalized;

            child.GetComponent<Rigidbody2D>().AddForceAtPosition(dir * force, parent.transform.position);
            
        }
    }

    #endregion

    #region MonoBehaviour回调方法

    private void Awake() {
        Init();
    }
    #endregion

    private void Init() {
        InitComponent();
    }



    private void InitComponent() {
        for (int i = 0; i < transform.childCount; i++) {
            SmallBoxPiece smallBoxPiece = transform.GetChild(i).GetComponent<SmallBoxPiece>();
            if (smallBoxPiece) {
                smallBoxPiece.Init(_destroyDelay);
            }
        }
    }
}
