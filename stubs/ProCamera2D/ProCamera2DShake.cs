// Stand-in for the shake extension of the ProCamera2D camera asset (Unity asset store), which
// cannot be had here: Shake offsets the camera by a random amount up to the strength on each
// axis, every frame, until the duration (scaled time) has passed.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DShake : MonoBehaviour
    {
        private float _timer;
        private Vector2 _strength;
        private Vector2 _offset;

        public void Shake(float duration, Vector2 strength)
        {
            _timer = duration;
            _strength = strength;
        }

        /// <summary>
        /// Read by ProCamera2D when it places the camera.
        /// </summary>
        internal Vector2 GetOffset()
        {
            return _offset;
        }

        private void Update()
        {
            if (_timer > 0f)
            {
                _offset = new Vector2(Random.Range(-_strength.x, _strength.x), Random.Range(-_strength.y, _strength.y));
                _timer -= Time.deltaTime;
            }
            else
            {
                _offset = Vector2.zero;
            }
        }
    }
}
