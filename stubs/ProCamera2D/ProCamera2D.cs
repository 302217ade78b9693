// Stand-in for the ProCamera2D camera asset (Unity asset store), which cannot be had here: it
// keeps the camera's targets and each LateUpdate moves the camera (z kept) to the
// influence-weighted mean of their positions, plus the offset of a shake on the same object.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>
    /// One followed transform with its horizontal and vertical influence and offset.
    /// </summary>
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1f;
        public float TargetInfluenceV = 1f;
        public Vector2 TargetOffset;
    }

    public class ProCamera2D : MonoBehaviour
    {
        private static ProCamera2D _instance;

        private List<CameraTarget> _cameraTargets = new List<CameraTarget>();

        // Camera position before any shake offset
        private Vector3 _centre;

        public static ProCamera2D Instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = FindObjectOfType<ProCamera2D>();
                }
                return _instance;
            }
        }

        private void Awake()
        {
            _instance = this;
            _centre = transform.position;
        }

        /// <summary>
        /// The duration of the blend in is not kept: the target counts from the next LateUpdate.
        /// </summary>
        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default(Vector2))
        {
            CameraTarget cameraTarget = new CameraTarget();
            cameraTarget.TargetTransform = targetTransform;
            cameraTarget.TargetInfluenceH = targetInfluenceH;
            cameraTarget.TargetInfluenceV = targetInfluenceV;
            cameraTarget.TargetOffset = targetOffset;
            _cameraTargets.Add(cameraTarget);
            return cameraTarget;
        }

        /// <summary>
        /// Null when the transform is not a target.
        /// </summary>
        public CameraTarget GetCameraTarget(Transform targetTransform)
        {
            for (int i = 0; i < _cameraTargets.Count; i++)
            {
                if (_cameraTargets[i].TargetTransform == targetTransform)
                {
                    return _cameraTargets[i];
                }
            }
            return null;
        }

        public void RemoveAllCameraTargets(float duration = 0f)
        {
            _cameraTargets.Clear();
        }

        private void LateUpdate()
        {
            float sumX = 0f, sumY = 0f, weightH = 0f, weightV = 0f;
            for (int i = 0; i < _cameraTargets.Count; i++)
            {
                CameraTarget cameraTarget = _cameraTargets[i];
                // Destroyed targets no longer count
                if (!cameraTarget.TargetTransform)
                {
                    continue;
                }
                Vector3 pos = cameraTarget.TargetTransform.position;
                sumX += (pos.x + cameraTarget.TargetOffset.x) * cameraTarget.TargetInfluenceH;
                sumY += (pos.y + cameraTarget.TargetOffset.y) * cameraTarget.TargetInfluenceV;
                weightH += cameraTarget.TargetInfluenceH;
                weightV += cameraTarget.TargetInfluenceV;
            }
            if (weightH > 0f)
            {
                _centre.x = sumX / weightH;
            }
            if (weightV > 0f)
            {
                _centre.y = sumY / weightV;
            }

            Vector3 position = _centre;
            ProCamera2DShake shake = GetComponent<ProCamera2DShake>();
            if (shake)
            {
                Vector2 offset = shake.GetOffset();
                position.x += offset.x;
                position.y += offset.y;
            }
            position.z = transform.position.z;
            transform.position = position;
        }
    }
}
