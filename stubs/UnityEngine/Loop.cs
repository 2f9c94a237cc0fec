// Plain stand-in for the Unity engine's player loop: the Host drive API used by player/ and the
// tests, message dispatch by name, coroutines, Invoke, deferred Destroy, Time and Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's drive API: what player/ and the tests call. Not part of Unity's API.</summary>
    public static class Host
    {
        /// <summary>Unscaled seconds per frame (fixed so that runs repeat).</summary>
        internal const float FrameStep = 1f / 30f;
        /// <summary>Frames run so far.</summary>
        internal static int Frames { get; private set; }
        /// <summary>Raised at the end of the frame in which SceneManager.LoadScene(name) was called,
        /// after the objects not kept by DontDestroyOnLoad were destroyed.</summary>
        public static event Action<string> SceneLoadRequested;
        /// <summary>The scenes in the build (Unity's build settings), set by the host: SceneManager.LoadScene of
        /// any other name logs Unity's error and loads nothing. Null: every name is loaded.</summary>
        public static string[] BuildScenes;
        /// <summary>Raised once a frame, after Update and coroutines, with the unscaled frame step.</summary>
        internal static event Action<float> Tick;
        /// <summary>Exceptions thrown by game code inside messages, invokes and coroutines (logged too).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Every live object, active or not.</summary>
        public static IEnumerable<GameObject> AllObjects => Engine.objects.Where(o => !o.destroyed).ToArray();

        internal static string sceneRequest;
        internal static int clickFrame = -1;
        static readonly Queue<KeyValuePair<int, Vector3>> inputQueue = new Queue<KeyValuePair<int, Vector3>>();

        public static void MouseDown(Vector3 screen) { inputQueue.Enqueue(new KeyValuePair<int, Vector3>(0, screen)); }
        public static void MouseMove(Vector3 screen) { inputQueue.Enqueue(new KeyValuePair<int, Vector3>(1, screen)); }
        public static void MouseUp(Vector3 screen) { inputQueue.Enqueue(new KeyValuePair<int, Vector3>(2, screen)); }

        /// <summary>A UI click on a Button (runs onClick) or a Toggle (flips isOn). False, and nothing
        /// happens, unless the target is active in the hierarchy, enabled and interactable.
        /// EventSystem.current.IsPointerOverGameObject() is true until the end of the next frame.</summary>
        public static bool Click(UI.Selectable target)
        {
            if (target == null || !target.gameObject.activeInHierarchy || !target.enabled || !target.interactable) return false;
            clickFrame = Frames + 1;
            try
            {
                if (target is UI.Button b) b.onClick.Invoke();
                else if (target is UI.Toggle t) t.isOn = !t.isOn;
            }
            catch (Exception e) { Engine.LogException(e); }
            return true;
        }

        /// <summary>Runs until that many unscaled seconds have passed.</summary>
        public static void Run(float seconds)
        {
            for (double done = 0; done + 1e-6 < seconds; done += FrameStep) Frame();
        }

        /// <summary>Runs exactly one frame.</summary>
        public static void Frame()
        {
            Frames++;
            // Unity measures deltaTime from real frame time; here every frame advances by the
            // fixed 1/30 s step times timeScale, so at timeScale 0.5 each frame adds about 0.0167
            // s to time and timeSinceLevelLoad.
            Time.dt = FrameStep * Time.timeScale;
            Time.t += Time.dt;
            Time.levelT += Time.dt;

            Input.down = Input.up = false;
            if (inputQueue.Count > 0)
            {
                // Only one queued mouse event is taken per frame, unlike Unity, which reports the
                // device state as it is; a MouseDown and a MouseUp queued together reach the game
                // on two consecutive frames.
                KeyValuePair<int, Vector3> e = inputQueue.Dequeue();
                Input.pos = e.Value;
                if (e.Key == 0) Input.down = true;
                else if (e.Key == 2) Input.up = true;
            }

            Engine.RunStarts();
            if (Time.dt > 0f)
            {
                // FixedUpdate runs at most once a frame, with the scaled frame step, unlike Unity,
                // which calls it zero or more times a frame on its own fixed timestep.
                foreach (MonoBehaviour mb in Engine.LiveBehaviours()) if (mb.live && mb.started) Engine.Send(mb, "FixedUpdate");
                Physics2D.Step(Time.dt);
            }
            foreach (MonoBehaviour mb in Engine.LiveBehaviours()) if (mb.live && mb.started) Engine.Send(mb, "Update");
            Engine.RunInvokes();
            Engine.RunCoroutines(false);
            try { Tick?.Invoke(FrameStep); } catch (Exception e) { Engine.LogException(e); }
            Engine.CheckVisibility();
            Engine.RunCoroutines(true);
            Engine.FlushDestroy();
            if (sceneRequest != null)
            {
                string scene = sceneRequest;
                sceneRequest = null;
                foreach (GameObject go in Engine.objects.ToArray())
                    if (!go.destroyed && go.tr.parentT == null && !go.dontDestroy) Engine.DestroyObject(go);
                Time.levelT = 0;
                SceneLoadRequested?.Invoke(scene);
            }
        }

        /// <summary>Destroys every object (OnDisable/OnDestroy run) and clears invokes, coroutines,
        /// time (timeScale 1), input, the physics matrix and contacts; used between tests.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go.destroyed && go.tr.parentT == null) Engine.DestroyObject(go);
            Engine.Clear();
            Frames = 0;
            sceneRequest = null;
            clickFrame = -1;
            Time.timeScale = 1f;
            Time.t = Time.levelT = 0;
            Time.dt = FrameStep;
            inputQueue.Clear();
            Input.pos = Vector3.zero;
            Input.down = Input.up = false;
            Physics2D.ResetState();
            Exceptions.Clear();
        }
    }

    /// <summary>The engine's internals: object registry, lifecycle, messages, coroutines, invokes.</summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int suppress;
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        class InvokeEntry { public MonoBehaviour owner; public string name; public double due; }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Clear()
        {
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Host.Exceptions.Add(e);
            string where = (e.StackTrace ?? "").Split('\n').Select(s => s.Trim()).FirstOrDefault(s => s.Length > 0) ?? "";
            Console.Out.WriteLine(e.GetType().Name + ": " + e.Message + " " + where);
        }

        /// <summary>A method by name through the class and its bases (below MonoBehaviour), private
        /// ones included; the overload with the fewest parameters wins.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length <= 1
                        && (found == null || m.GetParameters().Length < found.GetParameters().Length)) found = m;
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        static readonly Dictionary<MethodInfo, bool> takesArg = new Dictionary<MethodInfo, bool>();

        internal static void Send(MonoBehaviour mb, string message, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null) return;
            if (!takesArg.TryGetValue(m, out bool hasArg)) takesArg[m] = hasArg = m.GetParameters().Length == 1;
            try { m.Invoke(mb, hasArg ? new[] { arg } : null); }
            catch (Exception e) { LogException(e); }
        }

        /// <summary>Sends to every MonoBehaviour of an active object (disabled ones too, as Unity
        /// does for physics messages).</summary>
        internal static void SendToObject(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, message, arg);
        }

        internal static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb && mb.live) list.Add(mb);
            return list;
        }

        internal static List<Object> FindAll(Type type)
        {
            var list = new List<Object>();
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        // ---- lifecycle ----

        internal static void Refresh(GameObject go)
        {
            if (suppress > 0 || go == null || go.destroyed) return;
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) RefreshBehaviour(mb);
            foreach (Transform ch in go.tr.children.ToArray()) Refresh(ch.go);
        }

        /// <summary>Awake once the object is active in the hierarchy; OnEnable/OnDisable as the
        /// behaviour becomes active and enabled or stops being so.</summary>
        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (suppress > 0 || mb.destroyed || mb.go == null || mb.go.destroyed) return;
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.go.activeInHierarchy;
            }
            bool want = active && mb.enabledFlag;
            if (want && !mb.live) { mb.live = true; Send(mb, "OnEnable"); }
            else if (!want && mb.live) { mb.live = false; Send(mb, "OnDisable"); }
            if (!mb.go.activeInHierarchy) StopAll(mb);
        }

        internal static void RunStarts()
        {
            for (int round = 0; round < 20; round++)
            {
                List<MonoBehaviour> todo = LiveBehaviours().FindAll(mb => !mb.started);
                if (todo.Count == 0) return;
                foreach (MonoBehaviour mb in todo)
                {
                    if (!mb.live || mb.started || mb.destroyed) continue;
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        internal static void CheckVisibility()
        {
            Camera cam = Camera.main;
            Vector3 c = cam != null ? cam.transform.position : Vector3.zero;
            float h = cam != null ? cam.orthographicSize : 5.4f, w = h * Screen.width / Screen.height;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                Renderer r = go.GetComponent<Renderer>();
                if (r == null || !r.enabled) continue;
                Vector3 p = go.tr.position;
                // Only the object's position is tested against the main camera's rectangle, not
                // the renderer's bounds, and only the first Renderer is looked at;
                // OnBecameInvisible is not sent here, unlike Unity.
                bool inside = Math.Abs(p.x - c.x) <= w && Math.Abs(p.y - c.y) <= h;
                if (inside && !r.visible) { r.visible = true; SendToObject(go, "OnBecameVisible", null); }
                else if (!inside) r.visible = false;
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list)
                {
                    if (o == null) continue;
                    if (o is GameObject go) DestroyObject(go);
                    else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
                    else if (o is Component c) DestroyComponent(c);
                    else o.destroyed = true;
                }
            }
        }

        internal static void DestroyObject(GameObject go)
        {
            if (go.destroyed) return;
            go.destroying = true;
            DestroyTree(go);
            go.tr.parentT?.children.Remove(go.tr);
            go.tr.parentT = null;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.live) { mb.live = false; Send(mb, "OnDisable"); }
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
            foreach (Transform ch in go.tr.children.ToArray()) DestroyTree(ch.go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) StopAll(mb);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.live) { mb.live = false; Send(mb, "OnDisable"); }
                if (mb.awoken) Send(mb, "OnDestroy");
                StopAll(mb);
            }
            c.destroyed = true;
            c.go?.components.Remove(c);
        }

        static void StopAll(MonoBehaviour mb)
        {
            StopCoroutines(mb, co => true);
            CancelInvokes(mb, null);
        }

        // ---- invokes ----

        internal static void Invoke(MonoBehaviour mb, string name, float time)
        {
            invokes.Add(new InvokeEntry { owner = mb, name = name, due = Time.t + time });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string name)
        {
            invokes.RemoveAll(i => i.owner == (object)mb && (name == null || i.name == name));
        }

        internal static void RunInvokes()
        {
            List<InvokeEntry> due = invokes.Where(i => Time.t + 1e-5 >= i.due).OrderBy(i => i.due).ToList();
            invokes.RemoveAll(due.Contains);
            foreach (InvokeEntry i in due)
            {
                if (i.owner.destroyed || !i.owner.go.activeInHierarchy) continue;
                MethodInfo m = FindMethod(i.owner.GetType(), i.name);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called."); continue; }
                // A method with one parameter is called with null here, whereas Unity's Invoke
                // only calls parameterless methods.
                try { m.Invoke(i.owner, m.GetParameters().Length == 0 ? null : new object[] { null }); }
                catch (Exception e) { LogException(e); }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (mb.go == null || mb.destroyed || !mb.go.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, root = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)mb && which(c)) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; break; }
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { LogException(ex); c.done = true; break; }
                if (c.done) break;
                if (!more) { c.stack.Pop(); continue; }
                object y = e.Current;
                c.endOfFrame = false;
                c.waitUntil = 0;
                c.resumeFrame = Host.Frames + 1;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) c.waitUntil = Time.t + w.seconds;
                else if (y is WaitForEndOfFrame) { c.endOfFrame = true; c.resumeFrame = Host.Frames; }
                break;
            }
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.endOfFrame != endOfFrame || Host.Frames < c.resumeFrame) continue;
                if (Time.t + 1e-5 < c.waitUntil) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    /// <summary>Returned by StartCoroutine.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double waitUntil;
        internal int resumeFrame;
        internal bool endOfFrame, done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public static class Time
    {
        internal static double t, levelT;
        internal static float dt = Host.FrameStep;
        static float scale = 1f;
        public static float deltaTime => dt;
        public static float time => (float)t;
        public static float timeSinceLevelLoad => (float)levelT;
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
    }

    /// <summary>Set by the host from Host.MouseDown/MouseMove/MouseUp, one event a frame.</summary>
    public static class Input
    {
        internal static Vector3 pos;
        internal static bool down, up;
        public static Vector3 mousePosition => pos;
        /// <summary>
        /// Only button 0 is tracked: GetMouseButtonDown and GetMouseButtonUp always give false for
        /// any other button here, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }
}
