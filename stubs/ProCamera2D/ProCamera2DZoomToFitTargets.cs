// Stand-in for the zoom-to-fit extension of the ProCamera2D camera asset (Unity asset store),
// which cannot be had here: a behaviour the game only switches on and off.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DZoomToFitTargets : MonoBehaviour
    {
    }
}
