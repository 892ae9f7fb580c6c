/*
 * Moves this object between two corner points in proportion to where the camera sits within its
 * own range on each axis, making a parallax layer. It runs every frame and every physics step, and
 * also in the editor, so the layer follows the camera while the scene is being edited.
 */
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec
{
    [ExecuteInEditMode]
    public class ParallaxBackground : MonoBehaviour
    {
        public float MinX;
        public float MaxX;
        public float MinY;
        public float MaxY;

        [Header("Camera")]
        public Camera MainCamera;
        public float CameraMinX;
        public float CameraMaxX;
        public float CameraMinY;
        public float CameraMaxY;

        private void Adjust()
        {
            if (MainCamera)
            {
                Vector3 position = MainCamera.transform.position;
                // InverseLerp clamps to 0..1, so a camera outside its range pins the layer at
                // MinX/MaxX. For example, with camera range 0..20 and x = 5, relativeX is 0.25,
                // and layer range -2..2 gives x = -1.
                float relativeX = Mathf.InverseLerp(CameraMinX, CameraMaxX, position.x);
                float relativeY = Mathf.InverseLerp(CameraMinY, CameraMaxY, position.y);
                // Only x and y follow the camera; z is kept so the layer's depth order stays the
                // same.
                transform.position = new Vector3(Mathf.Lerp(MinX, MaxX, relativeX), Mathf.Lerp(MinY, MaxY, relativeY), transform.position.z);
            }
        }

        private void FixedUpdate()
        {
            Adjust();
        }

        private void Update()
        {
            Adjust();
        }
    }
}
