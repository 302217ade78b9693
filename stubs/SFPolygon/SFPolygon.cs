// Stand-in for SFPolygon of the soft-shadow asset (Unity asset store), which cannot be had here:
// the game only switches it off, so it is a bare behaviour.
using UnityEngine;

public class SFPolygon : MonoBehaviour
{
}
