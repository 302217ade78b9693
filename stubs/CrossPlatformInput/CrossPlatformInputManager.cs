// Stand-in for CrossPlatformInputManager of Unity's Standard Assets, which cannot be had here:
// it hands button and axis reads on to the engine's Input.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static bool GetButtonDown(string name)
        {
            return Input.GetButtonDown(name);
        }

        public static float GetAxis(string name)
        {
            return Input.GetAxis(name);
        }
    }
}
