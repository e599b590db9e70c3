// Stand-in for Unity (UnityEngine): what the Unity player does around the scripts. The host (example/, tests)
// runs frames, loads scenes through its builders, builds scene objects and sets the input of the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Host {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static bool quit;

        // Runs n frames of 1/targetFrameRate seconds (1/30 while unset); stops after a frame that called Application.Quit.
        public static void Frames(int n) {
            for (int i = 0; i < n && !quit; i++) {
                // Each frame lasts exactly this long, whereas Unity's deltaTime is the measured
                // length of the previous frame.
                float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
                Time.frameCount++;
                Time.deltaTime = Time.smoothDeltaTime = dt;
                Time.time += dt;
                Input.BeginFrame();
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (Live(mb) && mb.awoken && !mb.started) { mb.started = true; Call(mb, "Start"); }
                // FixedUpdate runs exactly once per frame here, just before Update, whereas Unity
                // runs it zero or more times a frame on its own fixed timestep.
                Each("FixedUpdate");
                Each("Update");
                Resume(false);
                Each("LateUpdate");
                Resume(true);
                Input.EndFrame();
            }
        }

        public static void Key(KeyCode key) => Input.pendingKeys.Add(key);

        public static void Touch(TouchPhase phase, Vector2 position) {
            Input.pendingTouch = new Touch { phase = phase, position = position };
            Input.mousePosition = position;
        }

        // Sends a message such as OnApplicationFocus to every running behaviour.
        public static void Broadcast(string message, object value) {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && Method(mb.GetType(), message, 1) is MethodInfo m) Invoke(mb, m, new[] { value });
        }

        // A component on a new inactive object, its unset public fields given what a loaded scene would hold.
        public static T Build<T>(string name, Action<T> preset = null) where T : Component {
            var go = new GameObject(name);
            go.SetActive(false);
            T c = go.AddComponent<T>();
            preset?.Invoke(c);
            Fill(c, go.transform, new HashSet<Type> { typeof(T) });
            return c;
        }

        static void Fill(object o, Transform parent, HashSet<Type> path) {
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                Type t = f.FieldType;
                if (f.IsInitOnly || t.IsValueType || f.GetValue(o) != null || path.Contains(t)) continue;
                object v = null;
                if (t == typeof(GameObject)) v = Child(f.Name, parent);
                else if (typeof(Component).IsAssignableFrom(t)) {
                    GameObject go = Child(f.Name, parent);
                    v = t == typeof(Transform) ? go.transform : go.AddComponent(t);
                }
                else if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (t.IsSerializable && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                    && !typeof(Object).IsAssignableFrom(t)) v = Activator.CreateInstance(t, true);
                if (v == null) continue;
                f.SetValue(o, v);
                if (!(v is GameObject) && !(v is Transform) && (v is Component || !(v is IEnumerable))) {
                    path.Add(t);
                    Fill(v, (v as Component)?.transform ?? parent, path);
                    path.Remove(t);
                }
            }
        }

        static GameObject Child(string name, Transform parent) {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go;
        }

        // Destroys every object, for a test that starts the program anew.
        public static void Reset() {
            foreach (GameObject go in objects.ToArray()) Destroy(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); scenes.Clear();
            SceneManager.Reset();
            Input.pendingKeys.Clear(); Input.pendingTouch = null; Input.EndFrame();
            Time.time = Time.frameCount = 0;
            Application.targetFrameRate = -1;
            Screen.SetResolution(1920, 1080, true);
            quit = false;
        }

        internal static bool Live(MonoBehaviour mb) => mb && mb.enabled && mb.gameObject.activeInHierarchy;

        static void Each(string message) {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && mb.started) Call(mb, message);
        }

        static void Resume(bool endOfFrame) {
            foreach (Coroutine c in coroutines.ToArray()) {
                if (c.done || c.frame >= Time.frameCount && !(c.wait is WaitForEndOfFrame)) continue;
                bool ready = c.wait is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && (c.wait is WaitForSeconds ? Time.time >= c.until - 1e-5f : c.wait is Coroutine w ? w.done : true);
                if (ready) Step(c);
            }
        }

        internal static void Step(Coroutine c) {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more) { c.done = true; coroutines.Remove(c); return; }
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds s) c.until = Time.time + s.seconds;
        }

        internal static void Activate(GameObject root, bool active) {
            var list = new List<GameObject>();
            Collect(root.transform, list);
            foreach (GameObject go in list) {
                foreach (Component c in go.components.ToArray()) {
                    if (!(c is MonoBehaviour mb) || !mb || go.activeInHierarchy != active) continue;
                    if (active) Wake(mb);
                    else {
                        if (mb.enabled && mb.awoken) Call(mb, "OnDisable");
                        coroutines.RemoveAll(r => r.owner == mb);
                    }
                }
            }
        }

        static void Collect(Transform t, List<GameObject> list) {
            list.Add(t.gameObject);
            foreach (Transform c in t.children.ToArray())
                if (c.gameObject.activeSelf) Collect(c, list);
        }

        internal static void Wake(MonoBehaviour mb) {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        /// <summary>
        /// Destruction takes effect at once and no OnDestroy is sent, whereas Unity's
        /// Object.Destroy waits until after the current Update loop and calls OnDestroy on
        /// behaviours that were awake.
        /// </summary>
        internal static void Destroy(Object o) {
            if (!o) return;
            if (o is GameObject go) {
                if (go.activeSelf) go.SetActive(false);
                go.transform.SetParent(null);
                var list = new List<Transform>();
                void All(Transform t) { list.Add(t); foreach (Transform c in t.children) All(c); }
                All(go.transform);
                foreach (Transform t in list) {
                    t.gameObject.destroyed = true;
                    foreach (Component c in t.gameObject.components) c.destroyed = true;
                    objects.Remove(t.gameObject);
                }
            } else if (o is Component c) {
                if (c is MonoBehaviour mb && Live(mb) && mb.awoken) Call(mb, "OnDisable");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            } else o.destroyed = true;
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(r => r.owner.destroyed);
        }

        internal static void Call(MonoBehaviour mb, string message) {
            MethodInfo m = Method(mb.GetType(), message, 0);
            if (m != null) Invoke(mb, m, null);
        }

        internal static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args) {
            try {
                if (m.Invoke(mb, args) is IEnumerator routine && mb) mb.StartCoroutine(routine);
            } catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException);
            }
        }

        // The method of that name (any access, base classes too) with that many parameters (-1: none or one).
        internal static MethodInfo Method(Type type, string name, int parameters) {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && (parameters < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == parameters));
            return methods[key] = found;
        }
    }
}
