/*
 * Loads prefabs from Resources by path, or takes a prefab directly, and instantiates them under a
 * parent with local values kept. The Local option then resets the instance to a zero, identity,
 * unit local transform. The path overloads load the prefab and hand off to the prefab overloads.
 * The generic overloads fetch a component from the result. InstantiateOrCreate falls back to an
 * empty GameObject when no prefab loads.
 */
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Instantiates prefabs by their Resources path and places them under a parent.
    /// </summary>
    public static class TallenorLoad
    {
        /// <summary>
        /// Non keeps the prefab's local position, rotation and scale under the new parent; Local
        /// resets them.
        /// </summary>
        public enum TransStayOption
        {
            Non,
            Local,
        }

        public static GameObject Instantiate(string path, Transform parent = null, TransStayOption option = TransStayOption.Non)
        {
            // A missing prefab is logged and yields null rather than throwing, so callers must
            // check the result.
            var prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debug.LogError("TallenorLoad: no prefab at " + path);
                return null;
            }
            return Instantiate(prefab, parent, option);
        }

        public static GameObject Instantiate(GameObject prefab, Transform parent, TransStayOption option = TransStayOption.Non)
        {
            // Passing false for instantiateInWorldSpace keeps the prefab's local values relative
            // to the parent.
            var instance = Object.Instantiate(prefab, parent, false);
            // Replaces Unity's default clone name so the instance carries the prefab's own name.
            instance.name = prefab.name;
            if (option == TransStayOption.Local)
            {
                ResetLocal(instance.transform);
            }
            return instance;
        }

        public static T Instantiate<T>(string path, Transform parent, TransStayOption option = TransStayOption.Non) where T : Component
        {
            var instance = Instantiate(path, parent, option);
            // Null flows through when the load failed; otherwise GetComponent may still return
            // null if T is absent.
            return instance == null ? null : instance.GetComponent<T>();
        }

        public static T Instantiate<T>(GameObject prefab, Transform parent, TransStayOption option = TransStayOption.Non) where T : Component
        {
            return Instantiate(prefab, parent, option).GetComponent<T>();
        }

        /// <summary>
        /// Instantiates the prefab, or creates an empty object named after the path when there is none.
        /// </summary>
        public static GameObject InstantiateOrCreate(string path, Transform parent = null, TransStayOption option = TransStayOption.Non)
        {
            // Null or empty paths skip Resources.Load entirely and go straight to creating an
            // empty object.
            var prefab = string.IsNullOrEmpty(path) ? null : Resources.Load<GameObject>(path);
            if (prefab != null)
            {
                return Instantiate(prefab, parent, option);
            }
            // An empty or null path names the object "GameObject"; otherwise the path itself, e.g.
            // "UI/Panel", becomes the name.
            var created = new GameObject(string.IsNullOrEmpty(path) ? "GameObject" : path);
            // A created object always gets its local transform reset here, whatever option was
            // passed; option only affects loaded prefabs.
            SetParent(created, parent, TransStayOption.Local);
            return created;
        }

        public static T InstantiateOrCreate<T>(string path, Transform parent = null, TransStayOption option = TransStayOption.Non) where T : Component
        {
            // The object comes from InstantiateOrCreate, so T is looked up on it and added when
            // missing.
            return InstantiateOrCreate(path, parent, option).GetOrAddComponent<T>();
        }

        public static T GetOrAddComponent<T>(GameObject go) where T : Component
        {
            return go.GetOrAddComponent<T>();
        }

        public static T GetOrAddComponent<T>(Component component) where T : Component
        {
            return component.gameObject.GetOrAddComponent<T>();
        }

        public static void SetParent(GameObject child, Transform parent, TransStayOption option = TransStayOption.Non)
        {
            SetParent(child.transform, parent, option);
        }

        public static void SetParent(Transform child, Transform parent, TransStayOption option = TransStayOption.Non)
        {
            // worldPositionStays is false, so local values are kept and world placement follows
            // the parent.
            child.SetParent(parent, false);
            if (option == TransStayOption.Local)
            {
                ResetLocal(child);
            }
        }

        private static void ResetLocal(Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
    }
}
