// Stand-in for Unity (UnityEngine): objects, components, transforms and behaviours, with Unity's life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        string _name;
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }
        /// <summary>
        /// Only this bool conversion treats a destroyed object as null; == is not overloaded, so
        /// unlike Unity a destroyed object does not equal null.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static void Destroy(Object o) => Host.Destroy(o);
        public static void DestroyImmediate(Object o) => Host.Destroy(o);
        public static void DontDestroyOnLoad(Object o) {
            Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.kept = true;
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true;
        public Transform transform { get; internal set; }

        public GameObject(string name) {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Host.Activate(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is Transform t) {
                transform.ReplaceWith(t);
                components.Remove(transform);
                transform = t;
            }
            components.Add(c);
            if (c is MonoBehaviour mb) {
                Host.behaviours.Add(mb);
                if (activeInHierarchy) Host.Wake(mb);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);

        // A path such as "Cameras/GameCamera" names the object and its parents; only active objects are found.
        public static GameObject Find(string name) {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Host.objects.ToArray()) {
                if (!go.activeInHierarchy) continue;
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.gameObject.name == parts[i]) { t = t.parent; i--; }
                if (i < 0) return go;
            }
            return null;
        }

        // Calls the method on every behaviour of the object; a method that returns IEnumerator runs as a coroutine.
        public void SendMessage(string methodName, object value = null) {
            bool received = false;
            foreach (Component c in components.ToArray()) {
                if (!(c is MonoBehaviour mb)) continue;
                MethodInfo m = Host.Method(mb.GetType(), methodName, value == null ? -1 : 1);
                if (m == null) continue;
                received = true;
                // IConvertible values are converted to the parameter type with the invariant
                // culture, so the string 2.5 reaches a float parameter; Unity's SendMessage does
                // no such conversion.
                object[] args = m.GetParameters().Length == 0 ? null
                    : new[] { value is IConvertible && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)
                        ? Convert.ChangeType(value, m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture)
                        : value };
                Host.Invoke(mb, m, args);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component {
        Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 localEulerAngles {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        // World position as the sum of the local positions up the hierarchy (rotation and scale left out).
        public Vector3 position => _parent == null ? localPosition : _parent.position + localPosition;

        public Transform parent {
            get => _parent;
            set => SetParent(value);
        }

        public void SetParent(Transform p) {
            bool was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (was != gameObject.activeInHierarchy) Host.Activate(gameObject, !was);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Adds the vector to localPosition unrotated; Unity's Translate moves along the object's
        /// own axes by default.
        /// </summary>
        public void Translate(Vector3 translation) => localPosition += translation;

        internal void ReplaceWith(Transform t) {
            t.localPosition = localPosition; t.localScale = localScale; t.localRotation = localRotation;
            t._parent = _parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(this)] = t;
            t.children = children;
            foreach (Transform c in children) c._parent = t;
            destroyed = true;
        }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta;
        public Vector2 anchorMax;
        public Vector2 anchoredPosition;
    }

    public class Behaviour : Component {
        bool _enabled = true;
        public bool enabled {
            get => _enabled;
            set {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy) Host.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        // Runs the routine at once up to its first yield, as Unity does.
        public Coroutine StartCoroutine(IEnumerator routine) {
            // No active check here, unlike Unity, which refuses to start a coroutine on an
            // inactive object.
            var c = new Coroutine { routine = routine, owner = this };
            Host.coroutines.Add(c);
            Host.Step(c);
            return c;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
