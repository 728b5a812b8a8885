// Stand-in for the Unity engine: objects, components and the hierarchy, plainly.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>Base of what a scene holds; equal to null once destroyed.</summary>
    public class Object {
        internal bool _destroyed;

        public string name { get; set; }

        static bool Alive(Object o) => (object)o != null && !o._destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => (object)a == b || !Alive(a) && !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Destroys the object, with its children, at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);

        /// <summary>Copies a GameObject with its components and children.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            GameObject copy = ((GameObject)original).Copy();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>Active objects only.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.ActiveComponents().OfType<T>().ToArray();
    }

    /// <summary>A scene object: name, tag, active flag and components, the Transform first.</summary>
    public class GameObject : Object {
        internal List<Component> _components = new List<Component>();
        bool _active = true;

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        /// <summary>Deactivating stops the coroutines of the object and its children.</summary>
        public void SetActive(bool value) {
            _active = value;
            Engine.StopInactive();
        }

        /// <summary>A RectTransform takes the Transform's place, as in Unity: add it before parenting.</summary>
        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            if (component is Transform t && transform != null) {
                _components[0] = transform = t;
            } else {
                _components.Add(component);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component => _components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName);

        internal GameObject Copy() {
            var copy = new GameObject(name) { tag = tag, _active = _active };
            copy._components = _components.Select(c => c.Copy(copy)).ToList();
            copy.transform = (Transform)copy._components[0];
            foreach (Transform child in transform._children) {
                Transform childCopy = child.gameObject.Copy().transform;
                childCopy._parent = copy.transform;
                copy.transform._children.Add(childCopy);
            }
            return copy;
        }
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component : Object {
        internal bool _awoken;
        internal bool _started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Rigidbody2D rigidbody2D => gameObject.rigidbody2D;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>This object first, then its children, depth first.</summary>
        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform._children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);

        public bool CompareTag(string tag) => gameObject.tag == tag;

        /// <summary>Called once, the first frame the object is active.</summary>
        internal virtual void Wake() { }

        /// <summary>A copy for Instantiate, not yet awoken or started.</summary>
        internal virtual Component Copy(GameObject owner) {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy._awoken = copy._started = false;
            return copy;
        }
    }

    /// <summary>A script: the engine calls its messages and runs its coroutines.</summary>
    public class MonoBehaviour : Component {
        /// <summary>Runs the routine to its first yield, then on each time its wait ends.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        /// <summary>Stops the coroutines started under this method name.</summary>
        public void StopCoroutine(string methodName) => Engine.StopCoroutine(this, methodName);

        internal override void Wake() => Engine.Call(this, "Awake");
    }

    /// <summary>Position, scale and turn. The world position is the parent's plus the local one; scale and turn are not inherited.</summary>
    public class Transform : Component {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Transform parent => _parent;
        public int childCount => _children.Count;

        public Vector3 position {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Vector3 right {
            get {
                float angle = rotation.eulerAngles.z * Mathf.PI / 180f;
                return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));
            }
        }

        /// <summary>Keeps the world position.</summary>
        public void SetParent(Transform parent) {
            Vector3 world = position;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            position = world;
        }

        /// <summary>Among the direct children.</summary>
        public Transform FindChild(string name) => _children.FirstOrDefault(c => c.gameObject.name == name);

        internal override Component Copy(GameObject owner) {
            var copy = (Transform)base.Copy(owner);
            copy._parent = null;
            copy._children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition { get; set; }
    }
}
