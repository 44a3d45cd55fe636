// Stand-in for Unity's Camera (the engine can't be had here): nothing is drawn, but screen points map to
// rays and world points by the camera's real projection: it looks along its +Z from its world pose, its
// viewport rect is a part of the screen, orthographic half-height = orthographicSize, half-width = that times
// the pixel aspect of the rect. The app's cameras are all orthographic (nothing in it switches them).

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        private const float NearClipPlane = 0.3f;

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Color backgroundColor { get; set; } = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);

        public Ray ScreenPointToRay(Vector3 position)
        {
            Quaternion rot = transform.rotation;
            return new Ray(transform.position + rot * ViewLocal(position, NearClipPlane), rot * Vector3.forward);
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
            return new Vector3(vx * orthographicSize * aspect, vy * orthographicSize, z);
        }
    }
}
