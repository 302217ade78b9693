using UnityEngine;

/// <summary>
/// Marks the ground checker object of the S2 ice box.
/// </summary>
public class GroundChecker : MonoBehaviour
{
}
