// Stand-in for the Unity engine's player loop (Unity does not run here). EngineLoop is a
// stand-in-only API that the host and the tests call: Step(dt) runs one frame, Run(seconds) many,
// Reset() clears the world. Messages are sent by name to the most-derived method, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private enum Phase { Outside, Update, Coroutines, LateUpdate, EndOfFrame }

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        private static Phase s_Phase = Phase.Outside;
        private static string s_DataFolder;

        // Messages of errors and exceptions logged while the loop ran (a test may check it is empty).
        public static readonly List<string> ErrorLog = new List<string>();

        // Raised by Reset so that the other stand-ins clear their static state.
        public static event Action OnReset;

        // Folder under which persistentDataPath, temporaryCachePath and the PlayerPrefs file live.
        public static string DataFolder
        {
            get { return s_DataFolder ?? (s_DataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data")); }
            set { s_DataFolder = value; PlayerPrefs.Reload(); }
        }

        public static void Step(float deltaTime = 1f / 30f)
        {
            if (deltaTime <= 0f) deltaTime = 1f / 30f;
            Time.Advance(deltaTime);
            Input.BeginFrame();
            s_Phase = Phase.Update;
            foreach (var b in s_Behaviours.ToArray())
            {
                if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    Send(b, "Start", null);
                }
            }
            // No FixedUpdate message is sent in this stub, unlike Unity's player loop, which calls
            // FixedUpdate on enabled behaviours before Update. Triggers are simulated here once
            // per Step, whatever the step length.
            Physics.SimulateTriggers();
            foreach (var b in s_Behaviours.ToArray())
            {
                if (b.m_Started && b.isActiveAndEnabled) Send(b, "Update", null);
            }
            s_Phase = Phase.Coroutines;
            RunCoroutines(false);
            s_Phase = Phase.LateUpdate;
            foreach (var b in s_Behaviours.ToArray())
            {
                if (b.m_Started && b.isActiveAndEnabled) Send(b, "LateUpdate", null);
            }
            s_Phase = Phase.EndOfFrame;
            RunCoroutines(true);
            foreach (var entry in s_DestroyQueue.ToArray())
            {
                if (entry.Value <= Time.time)
                {
                    s_DestroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
            SceneManagement.SceneManager.LoadPending();
            s_Coroutines.RemoveAll(c => c.m_Done);
            Input.EndFrame();
            s_Phase = Phase.Outside;
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            for (float t = 0f; t < seconds - 1e-6f; t += deltaTime) Step(deltaTime);
        }

        // Runs frames until the condition holds or the time runs out; returns whether it held.
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float deltaTime = 1f / 30f)
        {
            for (float t = 0f; t < maxSeconds; t += deltaTime)
            {
                if (condition()) return true;
                Step(deltaTime);
            }
            return condition();
        }

        public static void Reset()
        {
            foreach (var go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            ErrorLog.Clear();
            s_Phase = Phase.Outside;
            Time.ResetTime();
            Input.ResetInput();
            Resources.ResetAssets();
            SceneManagement.SceneManager.ResetScenes();
            PlayerPrefs.Reload();
            strange.extensions.context.impl.Context.ResetFirstContext();
            OnReset?.Invoke();
        }

        // A GameObject that is an asset (a prefab): it and its children get no messages.
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            MarkAsset(go);
            return go;
        }

        internal static void MarkAsset(GameObject go)
        {
            go.m_IsAsset = true;
            foreach (var c in go.m_Components) if (c is MonoBehaviour b) s_Behaviours.Remove(b);
            foreach (var child in go.transform.m_Children) MarkAsset(child.gameObject);
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && !go.m_IsAsset) yield return go;
            }
        }

        internal static IEnumerable<GameObject> RootObjects()
        {
            foreach (var go in LiveObjects()) if (go.transform.parent == null) yield return go;
        }

        internal static void OnComponentAdded(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null || c.gameObject.m_IsAsset) return;
            s_Behaviours.Add(b);
            if (c.gameObject.activeInHierarchy) Wake(b);
        }

        // Adds behaviours built outside AddComponent (Instantiate) and wakes the active ones.
        internal static void AddAndWake(List<GameObject> objects)
        {
            foreach (var go in objects)
            {
                foreach (var c in go.m_Components) if (c is MonoBehaviour b) s_Behaviours.Add(b);
            }
            foreach (var go in objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour b) Wake(b);
            }
        }

        private static void Wake(MonoBehaviour b)
        {
            if (b.m_Destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake", null);
            }
            if (!b.m_Destroyed && b.m_Enabled && !b.m_EnableSent && b.gameObject.activeInHierarchy)
            {
                b.m_EnableSent = true;
                Send(b, "OnEnable", null);
            }
        }

        private static void Sleep(MonoBehaviour b)
        {
            if (b.m_EnableSent)
            {
                b.m_EnableSent = false;
                Send(b, "OnDisable", null);
            }
        }

        internal static void OnActiveChanged(GameObject go, bool before)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            bool after = go.activeInHierarchy;
            if (before == after) return;
            var tree = new List<GameObject>();
            CollectActiveTree(go, tree);
            foreach (var g in tree)
            {
                foreach (var c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b.m_Destroyed) continue;
                    if (after) Wake(b);
                    else
                    {
                        Sleep(b);
                        StopCoroutines(b, co => true);
                    }
                }
            }
        }

        private static void CollectActiveTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (var child in go.transform.m_Children)
            {
                if (child.gameObject.m_ActiveSelf) CollectActiveTree(child.gameObject, tree);
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            var b = behaviour as MonoBehaviour;
            if (b == null || b.gameObject.m_IsAsset || !b.gameObject.activeInHierarchy) return;
            if (b.m_Enabled) Wake(b);
            else Sleep(b);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                CollectTree(go, tree);
                if (go.activeInHierarchy)
                {
                    foreach (var g in tree)
                    {
                        if (!g.activeInHierarchy) continue;
                        foreach (var c in g.m_Components.ToArray()) if (c is MonoBehaviour b) Sleep(b);
                    }
                }
                foreach (var g in tree)
                {
                    foreach (var c in g.m_Components.ToArray()) DestroyComponent(c, false);
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
                var parent = go.transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.transform);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
                    return;
                }
                if (comp is MonoBehaviour b) Sleep(b);
                DestroyComponent(comp, true);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (var child in go.transform.m_Children.ToArray()) CollectTree(child.gameObject, tree);
        }

        private static void DestroyComponent(Component c, bool remove)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour b)
            {
                StopCoroutines(b, co => true);
                if (b.m_Awoken) Send(b, "OnDestroy", null);
                s_Behaviours.Remove(b);
            }
            c.m_Destroyed = true;
            if (remove) c.gameObject.m_Components.Remove(c);
        }

        // Sends a message by name to the most-derived method of the component's runtime type.
        public static object Send(Component target, string methodName, object[] args)
        {
            var method = FindMethod(target.GetType(), methodName, args == null ? 0 : args.Length);
            if (method == null) return null;
            try
            {
                var result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                {
                    StartCoroutine(mb, routine);
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = new KeyValuePair<Type, string>(type, name + "/" + argCount);
            if (s_Methods.TryGetValue(key, out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount || n == 0)
                    {
                        found = m;
                        if (n == argCount) break;
                    }
                }
            }
            s_Methods[key] = found;
            return found;
        }

        internal static void LogException(Exception e)
        {
            ErrorLog.Add(e.ToString());
            Console.Error.WriteLine(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Root = routine };
            co.m_Stack.Push(routine);
            Advance(co);
            if (co.m_Done) return null;
            s_Coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in s_Coroutines)
            {
                if (co.m_Owner == (object)owner && !co.m_Done && match(co)) co.m_Done = true;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
                if (IsReady(co, endOfFrame)) Advance(co);
            }
        }

        private static bool IsReady(Coroutine co, bool endOfFrame)
        {
            var wait = co.m_Wait;
            if (endOfFrame != (wait is WaitForEndOfFrame)) return false;
            if (Time.frameCount < co.m_ResumeFrame) return false;
            switch (wait)
            {
                case WaitForSeconds w: return Time.time >= co.m_ResumeTime;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        private static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.m_Done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = y;
                co.m_ResumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds ws) co.m_ResumeTime = Time.time + ws.m_Seconds;
                else if (y is WaitForEndOfFrame && s_Phase != Phase.Outside && s_Phase < Phase.EndOfFrame) co.m_ResumeFrame = Time.frameCount;
                else if (y is Coroutine || y is AsyncOperation) co.m_ResumeFrame = Time.frameCount;
                return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_ResumeFrame;
        internal float m_ResumeTime;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal void Complete() { isDone = true; }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; } = 1f / 30f;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; } = 1f / 30f;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // deltaTime is not capped here, unlike Unity, which limits it to Time.maximumDeltaTime
            // (a third of a second by default). Step(1f) at timeScale 1 gives a deltaTime of 1 in
            // this stub.
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // realtimeSinceStartup moves only by the simulated step here, unlike Unity, where it
            // follows the real clock and keeps changing within a frame.
            realtimeSinceStartup += dt;
        }

        internal static void ResetTime()
        {
            time = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = 1f / 30f;
        }
    }
}
