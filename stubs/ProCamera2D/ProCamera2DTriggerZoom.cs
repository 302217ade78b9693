// Stand-in for the trigger-zoom extension of the ProCamera2D camera asset (Unity asset store),
// which cannot be had here: it only holds the zoom values the game sets.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DTriggerZoom : MonoBehaviour
    {
        public float TargetZoom;
        public float ZoomSmoothness;
        public float ResetSizeSmoothness;
    }
}
