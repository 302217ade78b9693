using UnityEngine;

/// <summary>
/// Marks a water volume; a prisoner's trigger with it enters or leaves the water.
/// </summary>
public class FakeLiquid : MonoBehaviour
{
}
