// Stand-in for the Unity engine: renderers, sound, particles, animation and UI text as state only; nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine {
    public class Renderer : Component {
        Material _material;

        /// <summary>This renderer's own material.</summary>
        public Material material => _material ??= new Material();

        internal override Component Copy(GameObject owner) {
            var copy = (Renderer)base.Copy(owner);
            copy._material = _material?.Copy();
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Material : Object {
        Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Color color { get; set; } = Color.white;

        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.GetValueOrDefault(name);

        internal Material Copy() => new Material { color = color, _floats = new Dictionary<string, float>(_floats) };
    }

    public class Sprite : Object { }

    /// <summary>The stand-in's own base for what plays: playing or not, until stopped.</summary>
    public class Playable : Component {
        internal double _playedAt;

        public bool isPlaying { get; private set; }

        /// <summary>Starts from the beginning, also when already playing.</summary>
        public void Play() {
            isPlaying = true;
            _playedAt = Time._time;
        }

        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Playable {
        public bool playOnAwake;

        /// <summary>Seconds since Play last started the sound; 0 when it is not playing.</summary>
        public float time => isPlaying ? (float)(Time._time - _playedAt) : 0f;

        public void Pause() => Stop();

        internal override void Wake() {
            if (playOnAwake) {
                Play();
            }
        }
    }

    public class ParticleSystem : Playable { }

    public class Animation : Playable { }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text { get; set; }
    }
}
