// Stand-in for UnityEngine's Canvas (Unity does not run here): the root of a UI tree and the camera
// that maps it to the screen. Without a camera, UI world units are screen pixels.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        // The outermost enabled canvas above this one; nested canvases draw with its camera.
        internal Canvas RootCanvas()
        {
            var root = this;
            for (var t = transform.parent; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && c.enabled) root = c;
            }
            return root;
        }

        internal Camera EventCamera()
        {
            var cam = RootCanvas().worldCamera;
            return cam != null ? cam : null;
        }

        internal Vector3 WorldToScreen(Vector3 world)
        {
            var cam = EventCamera();
            return cam == null ? new Vector3(world.x, world.y, 1f) : cam.WorldToScreenPoint(world);
        }

        // The world point under a screen point, on the plane facing the camera through planePoint.
        internal Vector3 ScreenToWorld(Vector2 screen, Vector3 planePoint)
        {
            var cam = EventCamera();
            if (cam == null) return new Vector3(screen.x, screen.y, planePoint.z);
            float depth = cam.WorldToScreenPoint(planePoint).z;
            return cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, depth));
        }

        internal static Canvas Of(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && c.enabled) return c;
            }
            return null;
        }
    }
}
