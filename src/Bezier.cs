/*
 * Draws a Bezier curve through a list of control-point transforms and redraws it every frame so it
 * follows the points as they move. For each of _segmentNum + 1 evenly spaced values of t,
 * DrawCurve picks a formula by point count. Three points use the quadratic form, four use the
 * cubic form, and any other count uses the general Bernstein sum. Each resulting point is written
 * into the LineRenderer. Only x and y are used, because every position is converted to Vector2.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  【贝塞尔曲线】脚本
///     1.挂载在Softbody下的一个空对象上，用于负责曲线位置.
///     2.使用线性渲染器，负责显示曲线.
///     3.先在Inspector中配置好【Control Points】，再配置控制点列表.
///     4.配置完后，点2的控制点虽然能动，但点1和点3无法联动，需要再配置点1和点3.
///     
///  *目前只有从缺陷点（绿）出发的曲线为3阶，其他均为4阶。
///     
/// </summary>
public class Bezier : MonoBehaviour {
    [Tooltip("划线的Line Renderer")]
    [SerializeField] private LineRenderer _lineRenderer = null; // 组件

    [Tooltip("四个节点")]
    [SerializeField] private List<Transform> _controlPoints = new List<Transform>(); // 有效节点

    [Tooltip("绘制段数")]
    [SerializeField] private int _segmentNum = 100;

    [Tooltip("绘制宽度")]
    [SerializeField] private float _lineWidth = 0.05f;

    [Tooltip("绘制层级")]
    [SerializeField] private string _sortLayer = "Characters";

    /// <summary>
    ///  【Awake】方法
    ///     在加载对象时调用
    /// </summary>
    private void Awake() {
        Init();
    }

    /// <summary>
    /// 【Init】
    ///     组件初始化，用于【Awake】
    /// </summary>
    private void Init() {
        // 获取组件
        if (_lineRenderer == null) {
            // A renderer set in the Inspector takes priority; otherwise the one on this object is
            // used, and it must exist for the next two lines.
            _lineRenderer = GetComponent<LineRenderer>();
        }

        // 设置图层
        _lineRenderer.sortingLayerName = _sortLayer;
        _lineRenderer.widthMultiplier = _lineWidth;
    }

    /// <summary>
    ///  【Update】方法
    ///     帧数修改
    /// </summary>
    private void Update() {
        DrawCurve();
    }

    /// <summary>
    ///  【DrawCurve】方法
    ///     处理曲线渲染
    /// </summary>
    void DrawCurve() {
        // 最终位置
        for (int i = 0; i <= _segmentNum; i++) {
            // 每次绘制循环，获取当前的插值数（插值：两个数之间等距的n个数）
            float t = (float)i / _segmentNum;
            Vector2 pixel = new Vector2();
            // 三个点的情况
            if (_controlPoints.Count == 3) {
                pixel = CalculateBezierPoint(t, _controlPoints[0].position, _controlPoints[1].position, _controlPoints[2].position);
            }
            // 原版的四个点
            else if (_controlPoints.Count == 4) {
                pixel = CalculateBezierPoint(t, _controlPoints[0].position, _controlPoints[1].position, _controlPoints[2].position, _controlPoints[3].position);
            }
            else {
                pixel = CalculateBezierPoint(t, _controlPoints);
            }

            // The point count grows one step at a time until it reaches _segmentNum + 1, so it
            // matches the loop even if _segmentNum changes at runtime.
            _lineRenderer.numPositions = i + 1;
            _lineRenderer.SetPosition(i, pixel);
        }
    }



    /// <summary>
    ///  【计算贝塞尔曲线公式】
    ///     计算三个控制点和单个插值的情况下，应该得到的坐标
    /// </summary>
    /// <param name="t">插值</param>
    /// <param name="p0">达到的控制点1</param>
    /// <param name="p1">控制线上的控制点2</param>
    /// <param name="p2">达到的控制点3</param>
    /// <returns>最终计算出来的某一个点的坐标</returns>
    Vector2 CalculateBezierPoint(float t, Vector2 p0, Vector2 p1, Vector2 p2) {
        // Example: at t = 0.5 the weights are 0.25, 0.5 and 0.25, so the middle point pulls the
        // curve but is not reached.
        return Mathf.Pow(1 - t, 2) * p0 + 2 * (1 - t) * t * p1 + Mathf.Pow(t, 2) * p2;
    }

    /// <summary>
    ///  【计算贝塞尔曲线公式】
    ///     计算四个控制点和单个插值的情况下，应该得到的坐标
    /// </summary>
    /// <param name="t">插值</param>
    /// <param name="p0">达到的控制点1</param>
    /// <param name="p1">控制线上的控制点2</param>
    /// <param name="p2">控制线上的控制点3</param>
    /// <param name="p3">达到的控制点4</param>
    /// <returns>最终计算出来的某一个点的坐标</returns>
    Vector2 CalculateBezierPoint(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3) {
        // At t = 0 and t = 1 every weight but one is zero, so the curve passes through p0 and p3
        // and only bends toward p1 and p2.
        return Mathf.Pow(1 - t, 3) * p0 + 3 * Mathf.Pow(1 - t, 2) * t * p1 + 3 * (1 - t) * Mathf.Pow(t, 2) * p2 + Mathf.Pow(t, 3) * p3;
    }

    /// <summary>
    ///  【计算贝塞尔曲线公式】
    ///     多个控制点的情况下，应该得到的坐标（学习用）
    /// </summary>
    /// <param name="t">插值</param>
    /// <param name="pointList">控制点集合</param>
    /// <returns>最终计算出来的某一个点的坐标</returns>
    Vector2 CalculateBezierPoint(float t, List<Transform> pointList) {
        Vector2 finPos = new Vector2();

        // n is the curve's degree: with five points n = 4, and each term uses C(4, i) ·
        // (1−t)^(4−i) · t^i.
        int n = pointList.Count - 1;
        for (int i = 0; i <= n; i++) {
            // The explicit (Vector2) cast drops z before scaling, which matches the other
            // overloads.
            finPos += Combination(n, i) * (Vector2)pointList[i].position * Mathf.Pow(1 - t, n - i) * Mathf.Pow(t, i);
        }
        return finPos;
    }

    /// <summary>
    ///  【组合C】
    ///     将C(m,n)的计算公式简化为此处
    /// </summary>
    /// <param name="m"></param>
    /// <param name="n"></param>
    /// <returns>C(m,n)的计算结果</returns>
    int Combination(int m, int n) {
        // Returns m! / (n! · (m−n)!) using ints. Example: C(3,1) = 6 / (1 · 2) = 3. For 0 or 1 the
        // loops do not run and the factorial stays 1.
        int mFactorial = 1;
        int nFactorial = 1;
        int mMinusNFactorial = 1;

        for (int i = m; i > 1; i--) {
            mFactorial = mFactorial * i;
        }
        for (int i = n; i > 1; i--) {
            nFactorial = nFactorial * i;
        }
        for (int i = m - n; i > 1; i--) {
            mMinusNFactorial = mMinusNFactorial * i;
        }
        return (mFactorial / (nFactorial * mMinusNFactorial));
    }
}
