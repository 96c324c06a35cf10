// Stand-in for UnityEngine.SceneManagement (Unity does not run here). Engine scenes are not
// written: a test or the host registers a builder per scene name (stand-in-only RegisterScene);
// LoadScene takes effect at the end of the frame: the objects of the old scene are destroyed,
// then the builder makes the new one.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static Scene s_Active = new Scene { name = "" };
        private static string s_Pending;
        private static AsyncOperation s_PendingOp;

        public static void RegisterScene(string name, Action build) { s_Builders[name] = build; }

        public static Scene GetActiveScene() { return s_Active; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            s_Pending = sceneName;
            s_PendingOp = new AsyncOperation();
            return s_PendingOp;
        }

        internal static void LoadPending()
        {
            if (s_Pending == null) return;
            var name = s_Pending;
            var op = s_PendingOp;
            s_Pending = null;
            s_PendingOp = null;
            foreach (var go in new List<GameObject>(EngineLoop.RootObjects()))
            {
                if (!go.m_DontDestroyOnLoad) EngineLoop.DestroyNow(go);
            }
            s_Active = new Scene { name = name };
            if (s_Builders.TryGetValue(name, out var build)) build();
            op.Complete();
        }

        internal static void ResetScenes()
        {
            s_Builders.Clear();
            s_Pending = null;
            s_PendingOp = null;
            s_Active = new Scene { name = "" };
        }
    }
}
