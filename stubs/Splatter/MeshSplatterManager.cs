// Stand-in for the mesh splatter manager of the Splatter System asset (Unity asset store), which
// cannot be had here: the game only finds it in the scene, so it is a bare behaviour.
using UnityEngine;

namespace SplatterSystem
{
    public class MeshSplatterManager : MonoBehaviour
    {
    }
}
