// Stand-in for the Unity engine: vectors, turns, colours, Mathf and Random, plainly.
using System;

namespace UnityEngine {
    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y);

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t));

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0f) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => MathF.Sqrt(Dot(this, this));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float k) => new Vector3(v.x * k, v.y * k, v.z * k);
        public static Vector3 operator *(float k, Vector3 v) => v * k;

        static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        /// <summary>Zero stays zero.</summary>
        public static Vector3 Normalize(Vector3 v) {
            float length = v.magnitude;
            return length > 1e-5f ? v * (1f / length) : new Vector3();
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
            Vector3 way = target - current;
            float length = way.magnitude;
            return length <= maxDistanceDelta || length == 0f ? target : current + way * (maxDistanceDelta / length);
        }

        public static Vector3 Project(Vector3 vector, Vector3 onNormal) {
            float square = Dot(onNormal, onNormal);
            return square < 1e-12f ? new Vector3() : onNormal * (Dot(vector, onNormal) / square);
        }
    }

    /// <summary>A turn kept as Euler angles in degrees, each in [0, 360).</summary>
    public struct Quaternion {
        public static readonly Quaternion identity = new Quaternion();

        /// <summary>
        /// Read-only here; Unity's eulerAngles can also be set.
        /// </summary>
        public Vector3 eulerAngles { get; private set; }

        /// <summary>
        /// Keeps the angles exactly, only wrapped into [0, 360); Unity turns them into a
        /// four-component rotation, so its eulerAngles may come back as a different but equal turn.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion { eulerAngles = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };

        static float Wrap(float degrees) => (degrees % 360f + 360f) % 360f;
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);
    }

    public static class Mathf {
        public const float PI = MathF.PI;

        public static float Cos(float f) => MathF.Cos(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static int FloorToInt(float f) => (int)MathF.Floor(f);

        /// <summary>t is clamped to [0, 1].</summary>
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
    }

    /// <summary>Seeded once, so that a script plays the same each run.</summary>
    public static class Random {
        /// <summary>
        /// Fixed seed 1; Unity instead seeds its generator anew at each start unless
        /// Random.InitState is called.
        /// </summary>
        static readonly System.Random _random = new System.Random(1);

        /// <summary>In [0, 1].</summary>
        public static float value => (float)_random.NextDouble();

        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>max is excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
    }
}
