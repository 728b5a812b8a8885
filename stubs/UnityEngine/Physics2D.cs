// Stand-in for the Unity engine: 2D bodies and circle triggers, plainly.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>Its velocity and angular velocity are what it moved and turned in the last physics step over that
    /// step's time, also when it moved with its parent.</summary>
    public class Rigidbody2D : Component {
        Vector2? _target;
        Vector3 _lastPosition;
        float _lastAngle;
        bool _measured;

        public Vector2 velocity { get; private set; }
        /// <summary>Degrees per second.</summary>
        public float angularVelocity { get; private set; }

        public Vector2 position {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>Takes effect at the next physics step.</summary>
        public void MovePosition(Vector2 position) => _target = position;

        internal void Move() {
            if (_target is Vector2 target) {
                position = target;
            }
            _target = null;
        }

        internal void Measure(float stepTime) {
            Vector3 now = transform.position;
            float angle = transform.rotation.eulerAngles.z;
            if (_measured) {
                velocity = (now - _lastPosition) * (1f / stepTime);
                angularVelocity = ((angle - _lastAngle) % 360f + 540f) % 360f - 180f;
                angularVelocity /= stepTime;
            }
            _lastPosition = now;
            _lastAngle = angle;
            _measured = true;
        }
    }

    public class Collider2D : Component { }

    public class CircleCollider2D : Collider2D {
        public float radius = 0.5f;
    }

    static class Physics2D {
        static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Moves and measures the bodies, then tests each collider on a body against every other active
        /// one: a new overlap sends OnTriggerEnter2D to both objects, a lasting one OnTriggerStay2D.</summary>
        internal static void Step(List<Component> live) {
            List<Rigidbody2D> bodies = live.OfType<Rigidbody2D>().ToList();
            bodies.ForEach(b => b.Move());
            bodies.ForEach(b => b.Measure(Time.deltaTime));
            List<CircleCollider2D> circles = live.OfType<CircleCollider2D>().ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            foreach (CircleCollider2D a in circles.Where(c => c.GetComponent<Rigidbody2D>() != null)) {
                foreach (CircleCollider2D b in circles) {
                    float distance = ((Vector2)(a.transform.position - b.transform.position)).magnitude;
                    if (a.gameObject == b.gameObject || touching.Contains((b, a)) || distance >= a.radius + b.radius) {
                        continue;
                    }
                    touching.Add((a, b));
                    bool lasting = _touching.Contains((a, b)) || _touching.Contains((b, a));
                    string message = lasting ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                    Engine.Notify(a.gameObject, message, b);
                    Engine.Notify(b.gameObject, message, a);
                }
            }
            _touching = touching;
        }
    }
}
