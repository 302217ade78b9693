/*
 * Treats two floats as equal when they differ by at most 0.01, inclusive: 1.0 and 1.009 match,
 * while 1.0 and 1.02 do not.
 */
using UnityEngine;

public class CommonFunction : MonoBehaviour
{
    /// <summary>
    /// 比较两个浮点数是否相同
    /// </summary>
    public static bool EqualTo(float a,float b) {
        float value = Mathf.Abs(a - b);
        if (value <= 0.01f) {
            return true;
        }
        else {
            return false;
        }
    }
}
