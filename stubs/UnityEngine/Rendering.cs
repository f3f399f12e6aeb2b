// Stand-in for the Unity engine: renderers, camera, animator, audio and particles; they hold state, nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public bool isEmpty => _values.Count == 0;
        public void Clear() => _values.Clear();
        public void SetColor(string name, Color value) => _values[name] = value;
        public void SetFloat(string name, float value) => _values[name] = value;
        public Color GetColor(string name) => _values.TryGetValue(name, out object v) && v is Color c ? c : default;
        public float GetFloat(string name) => _values.TryGetValue(name, out object v) && v is float f ? f : 0f;
    }

    public class Renderer : Component
    {
        private readonly Dictionary<string, object> _block = new Dictionary<string, object>();
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block.Clear();
            foreach (var kv in properties._values) _block[kv.Key] = kv.Value;
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties._values.Clear();
            foreach (var kv in _block) properties._values[kv.Key] = kv.Value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public bool emitting = true;
        public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public void Clear() { }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        // The first active, enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.All)
                {
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                }
                return null;
            }
        }

        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (orthographicSize * aspect) * 0.5f + 0.5f) * Screen.width, (l.y / orthographicSize * 0.5f + 0.5f) * Screen.height, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 l = new Vector3((s.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, (s.y / Screen.height - 0.5f) * 2 * orthographicSize, s.z);
            return transform.position + transform.rotation * l;
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = Array.Empty<AnimationClip>();
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController _controller;
        private AnimationClip _state;
        private float _startTime, _startNormalized;
        public float speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => _controller;
            set
            {
                _controller = value;
                _state = value?.animationClips.FirstOrDefault();
                _startTime = Time.time;
                _startNormalized = 0;
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            AnimationClip clip = _controller?.animationClips.FirstOrDefault(c => StringToHash(c.name) == stateNameHash || StringToHash("Base Layer." + c.name) == stateNameHash);
            if (clip == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            if (clip == _state && float.IsNegativeInfinity(normalizedTime)) return;
            _state = clip;
            _startTime = Time.time;
            _startNormalized = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
        }

        public bool IsInTransition(int layerIndex) => false;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (_state == null) return new AnimatorStateInfo { length = 1f };
            float length = _state.length > 0 ? _state.length : 1f;
            return new AnimatorStateInfo
            {
                length = length,
                normalizedTime = _startNormalized + (Time.time - _startTime) * speed / length
            };
        }

        // CRC-32 of the name, like Unity.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, mute, playOnAwake = true;
        private bool _playing, _paused;
        private float _startTime, _pausedAt;

        internal override void EngineMessage(string message)
        {
            if (message == "OnEnable" && playOnAwake && clip != null) Play();
            else if (message == "OnDisable") Stop();
        }

        // Playing lasts the clip's length (forever when looping); a pause holds the position.
        public bool isPlaying => _playing && !_paused && (loop || clip == null || Time.time - _startTime < clip.length);

        public void Play()
        {
            _playing = true;
            _paused = false;
            _startTime = Time.time;
        }

        public void Stop() => _playing = _paused = false;

        public void Pause()
        {
            if (!_playing || _paused) return;
            _paused = true;
            _pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _paused = false;
            _startTime += Time.time - _pausedAt;
        }

        public void PlayOneShot(AudioClip shot, float volumeScale = 1f) { }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private float duration = 1f;
        [SerializeField] private bool loop;
        [SerializeField] private bool playOnAwake = true;
        private bool _playing;
        private float _startTime;

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public float duration
            {
                get => _system.duration;
                set => _system.duration = value;
            }
            public bool loop
            {
                get => _system.loop;
                set => _system.loop = value;
            }
        }

        public MainModule main => new MainModule(this);

        internal override void EngineMessage(string message)
        {
            if (message == "Awake" && playOnAwake) Play();
        }

        private float Elapsed => Time.time - _startTime;
        public float time => !_playing ? 0 : loop ? Elapsed % Math.Max(duration, 1e-6f) : Math.Min(Elapsed, duration);
        public bool isPlaying => _playing && (loop || Elapsed < duration);

        public void Play(bool withChildren = true)
        {
            if (!isPlaying)
            {
                _playing = true;
                _startTime = Time.time;
            }
            if (withChildren) ForChildren(p => p.Play(false));
        }

        public void Stop(bool withChildren = true)
        {
            _playing = false;
            if (withChildren) ForChildren(p => p.Stop(false));
        }

        private void ForChildren(Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (p != this) action(p);
            }
        }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] _keys = Array.Empty<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])_keys.Clone();
            set => _keys = (value ?? Array.Empty<Keyframe>()).OrderBy(k => k.time).ToArray();
        }

        // Hermite between keys using their tangents; clamped outside the key range.
        public float Evaluate(float time)
        {
            if (_keys.Length == 0) return 0;
            if (time <= _keys[0].time) return _keys[0].value;
            Keyframe last = _keys[_keys.Length - 1];
            if (time >= last.time) return last.value;
            int i = 0;
            while (_keys[i + 1].time < time) i++;
            Keyframe a = _keys[i], b = _keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0) return b.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }
}
