using UnityEngine;

/// <summary>
/// Base of the items in the hub room.
/// </summary>
public class ItemInHome : MonoBehaviour
{
}
