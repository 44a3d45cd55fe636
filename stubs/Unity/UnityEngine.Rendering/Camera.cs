// Stand-in for Unity's Camera (the engine can't be had here): nothing is drawn, but screen points map to
// rays and world points by the camera's real projection: it looks along its +Z from its world pose, its
// viewport rect is a part of the screen, orthographic half-height = orthographicSize, half-width = that times
// the pixel aspect of the rect.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The app's cameras are all orthographic (nothing in it switches them).
        public bool orthographic { get; set; } = true;

        public float orthographicSize { get; set; } = 5f;

        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Color backgroundColor { get; set; } = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 local = ViewLocal(position, 1f);
            Quaternion rot = transform.rotation;
            if (orthographic)
                return new Ray(transform.position + rot * new Vector3(local.x, local.y, nearClipPlane), rot * Vector3.forward);
            Vector3 direction = rot * local;
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }

        // position.z is the distance in front of the camera, in world units.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 local = ViewLocal(position, position.z);
            return transform.position + transform.rotation * local;
        }

        // The point in camera space (x right, y up, z forward) that the screen point shows at depth z.
        private Vector3 ViewLocal(Vector3 screen, float z)
        {
            float pxX = rect.x * Screen.width, pxY = rect.y * Screen.height;
            float pxW = rect.width * Screen.width, pxH = rect.height * Screen.height;
            float aspect = pxH != 0f ? pxW / pxH : 1f;
            float vx = pxW != 0f ? (screen.x - pxX) / pxW * 2f - 1f : 0f;
            float vy = pxH != 0f ? (screen.y - pxY) / pxH * 2f - 1f : 0f;
            if (orthographic)
                return new Vector3(vx * orthographicSize * aspect, vy * orthographicSize, z);
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            return new Vector3(vx * tanHalf * aspect * z, vy * tanHalf * z, z);
        }
    }
}
