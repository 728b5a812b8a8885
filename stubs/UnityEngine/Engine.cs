// Stand-in for the Unity engine: the frame, messages, coroutines, levels, time, input, camera and log, plainly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>The host's side of the stand-in: it registers level builders, loads levels and plays frames.</summary>
    public static class Engine {
        class Routine {
            public MonoBehaviour Owner;
            public string Name;
            public IEnumerator Body;
            public object Wait;
            public double Until;
            public int Frame;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Routine> _routines = new List<Routine>();
        static readonly List<Object> _doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static int _frame;
        internal static int _pendingLevel = -1;

        /// <summary>The builder of each level's scene.</summary>
        public static readonly Dictionary<int, Action> Levels = new Dictionary<int, Action>();

        /// <summary>Destroys the scene at once and builds the level with its builder.</summary>
        public static void Load(int level) {
            foreach (GameObject o in Objects.ToList()) {
                Kill(o);
            }
            StopInactive();
            _doomed.Clear();
            _pendingLevel = -1;
            Application.loadedLevel = level;
            Levels[level]();
        }

        /// <summary>One frame of 1/50 s: Awake and Start, then unless paused FixedUpdate, physics and
        /// WaitForFixedUpdate, then Update, other coroutines, destroys and a level load.</summary>
        public static void Frame() {
            _frame++;
            List<Component> live = ActiveComponents();
            foreach (Component c in live.Where(c => !c._awoken)) {
                c._awoken = true;
                c.Wake();
            }
            foreach (MonoBehaviour b in live.OfType<MonoBehaviour>().Where(b => !b._started && b.gameObject.activeInHierarchy)) {
                b._started = true;
                Call(b, "Start");
            }
            if (Time.timeScale != 0) {
                Broadcast("FixedUpdate");
                Physics2D.Step(ActiveComponents());
                Resume(true);
            }
            Broadcast("Update");
            Input.EndFrame();
            Resume(false);
            foreach (Object o in _doomed.ToList()) {
                Kill(o);
            }
            StopInactive();
            _doomed.Clear();
            if (_pendingLevel >= 0) {
                Load(_pendingLevel);
            }
            Time._time += Time.deltaTime;
        }

        internal static List<Component> ActiveComponents() =>
            Objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components).ToList();

        static void Broadcast(string message) {
            foreach (MonoBehaviour b in ActiveComponents().OfType<MonoBehaviour>().Where(b => b._started)) {
                if (b.gameObject.activeInHierarchy) {
                    Call(b, message);
                }
            }
        }

        /// <summary>Calls the named method, public or private; one that returns IEnumerator starts as a
        /// coroutine under its name. False when the behaviour has no such method.</summary>
        internal static bool Call(MonoBehaviour b, string name, params object[] args) {
            var key = (b.GetType(), name);
            if (!_methods.TryGetValue(key, out MethodInfo method)) {
                _methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if (method == null) {
                return false;
            }
            if (method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator routine) {
                StartCoroutine(b, routine, name);
            }
            return true;
        }

        internal static void SendMessage(GameObject target, string name) {
            if (!Notify(target, name)) {
                Console.WriteLine($"SendMessage {name} has no receiver!");
            }
        }

        /// <summary>Calls the method on each MonoBehaviour of the object; true when one had it.</summary>
        internal static bool Notify(GameObject target, string name, params object[] args) {
            bool received = false;
            foreach (MonoBehaviour b in target._components.OfType<MonoBehaviour>().ToList()) {
                received |= Call(b, name, args);
            }
            return received;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body, string name) {
            var routine = new Routine { Owner = owner, Name = name, Body = body };
            _routines.Add(routine);
            Step(routine);
        }

        internal static void StopCoroutine(MonoBehaviour owner, string name) =>
            _routines.RemoveAll(r => r.Owner == owner && r.Name == name);

        internal static void StopInactive() =>
            _routines.RemoveAll(r => r.Owner._destroyed || !r.Owner.gameObject.activeInHierarchy);

        static void Step(Routine routine) {
            if (!routine.Body.MoveNext()) {
                _routines.Remove(routine);
                return;
            }
            routine.Wait = routine.Body.Current;
            routine.Frame = _frame;
            if (routine.Wait is WaitForSeconds wait) {
                routine.Until = Time._time + wait._seconds;
            }
        }

        /// <summary>Runs on the routines that yielded in an earlier frame and whose wait has ended.</summary>
        static void Resume(bool fixedStep) {
            foreach (Routine r in _routines.ToList()) {
                if (_routines.Contains(r) && r.Frame < _frame && (r.Wait is WaitForFixedUpdate) == fixedStep
                    && !(r.Wait is WaitForSeconds && Time._time < r.Until - 1e-6)) {
                    Step(r);
                }
            }
        }

        internal static void Destroy(Object obj) => _doomed.Add(obj);

        static void Kill(Object obj) {
            if (obj._destroyed) {
                return;
            }
            obj._destroyed = true;
            if (obj is GameObject o) {
                foreach (Transform child in o.transform._children.ToList()) {
                    Kill(child.gameObject);
                }
                o.transform._parent?._children.Remove(o.transform);
                o._components.ForEach(c => c._destroyed = true);
                Objects.Remove(o);
            }
        }
    }

    public class WaitForSeconds {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) {
            _seconds = seconds;
        }
    }

    public class WaitForFixedUpdate { }

    /// <summary>Scaled game time; a frame lasts 1/50 s times timeScale.</summary>
    public static class Time {
        internal static double _time;

        public static float time => (float)_time;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => 0.02f * timeScale;
    }

    public enum KeyCode { Space = 32 }

    /// <summary>Mouse and keyboard as the host sets them; a press or a key is down for one frame.</summary>
    public static class Input {
        static bool _held;
        static bool _down;
        static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) => _held;
        public static bool GetMouseButtonDown(int button) => _down;
        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);

        /// <summary>Host: holds or releases the left button.</summary>
        public static void SetMouseButton(bool held) {
            _down |= held && !_held;
            _held = held;
        }

        /// <summary>Host: presses a key once.</summary>
        public static void PressKey(KeyCode key) => _keys.Add(key);

        internal static void EndFrame() {
            _down = false;
            _keys.Clear();
        }
    }

    /// <summary>At the centre of a 1024 x 768 screen whose origin is the bottom left; a world unit is a pixel.</summary>
    public class Camera : Component {
        static readonly Vector3 _centre = new Vector3(512, 384);

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public Vector3 WorldToScreenPoint(Vector3 position) => position - transform.position + _centre;
        public Vector3 ScreenToWorldPoint(Vector3 position) => position + transform.position - _centre;
    }

    public static class Application {
        public static int loadedLevel { get; internal set; }

        /// <summary>The scene is built again at the end of the frame.</summary>
        public static void LoadLevel(int index) => Engine._pendingLevel = index;
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
