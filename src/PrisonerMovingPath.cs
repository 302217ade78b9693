using UnityEngine;

/// <summary>
/// Draws the path its owner has moved along since the last spawn; shown only while the pause
/// menu's "show path" option is on.
/// </summary>
public class PrisonerMovingPath : MonoBehaviour
{
    #region 需要的变量
    private LineRenderer _lineRenderer;
    private GameObject _owner;
    private Vector3 _lastPosition;
    #endregion

    /// <summary>
    /// Called from the owner's Awake, which may run before this one's, so the line is taken here.
    /// </summary>
    public void Init(GameObject owner)
    {
        _owner = owner;
        _lineRenderer = GetComponent<LineRenderer>();
    }

    public void StartNewPath()
    {
        _lineRenderer.numPositions = 0;
    }

    private void FixedUpdate()
    {
        _lineRenderer.enabled = Prisoner.IsShowMovingPath;

        Vector3 position = _owner.transform.position;
        if (_lineRenderer.numPositions == 0 || position != _lastPosition)
        {
            AddPosition(position);
        }
    }

    private void AddPosition(Vector3 position)
    {
        _lineRenderer.numPositions++;
        _lineRenderer.SetPosition(_lineRenderer.numPositions - 1, position);
        _lastPosition = position;
    }
}
