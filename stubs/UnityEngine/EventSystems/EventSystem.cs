// Stand-in for UnityEngine.EventSystems' EventSystem (Unity does not run here): `current` is the
// first enabled event system, made on first use if the scene has none; IsPointerOverGameObject
// tests the mouse position against the screen rects of the UI graphics that take raycasts.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                if (s_Systems.Count > 0) return s_Systems[0];
                var found = FindObjectOfType<EventSystem>();
                if (found != null) return found;
                return new GameObject("EventSystem").AddComponent<EventSystem>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Systems.Contains(this)) s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }

        public bool IsPointerOverGameObject()
        {
            var point = (Vector2)Input.mousePosition;
            foreach (Graphic g in FindObjectsOfType(typeof(Graphic)))
            {
                if (g.raycastTarget && g.canvas != null && g.ScreenRectContains(point)) return true;
            }
            return false;
        }
    }
}
