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
        public void SetColor(string name, Color value) => _values[name] = value;
    }

    public class Renderer : Component
    {
        private readonly Dictionary<string, object> _block = new Dictionary<string, object>();
        public bool enabled = true;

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
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public bool emitting = true;
        public float startWidth = 1f, endWidth = 1f;
        /// <summary>
        /// The body is empty because this stub draws no trail and so holds no points to remove.
        /// </summary>
        public void Clear() { }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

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

        /// <summary>
        /// The orthographic flag is ignored: every camera is projected as orthographic. Unity
        /// applies a perspective projection when orthographic is false. For example, with
        /// orthographicSize 5 and a 16:9 screen, a point 5 units above the camera maps to the top
        /// edge of the screen.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (orthographicSize * aspect) * 0.5f + 0.5f) * Screen.width, (l.y / orthographicSize * 0.5f + 0.5f) * Screen.height, l.z);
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
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController _controller;
        private AnimationClip _state, _next;
        private float _startTime, _startNormalized, _nextNormalized, _playedAt;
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

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            AnimationClip clip = _controller?.animationClips.FirstOrDefault(c => StringToHash(c.name) == stateNameHash || StringToHash("Base Layer." + c.name) == stateNameHash);
            if (clip == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            if (clip == (_next ?? _state) && float.IsNegativeInfinity(normalizedTime)) return;
            // As in Unity, the state changes at the animator's next update, here the next frame.
            _next = clip;
            _playedAt = Time.time;
            _nextNormalized = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
        }

        /// <summary>
        /// Always false, since this stub has no transitions. Unity reports true while a blend
        /// between states is running.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (_next != null && Time.time > _playedAt)
            {
                _state = _next;
                _next = null;
                _startTime = Time.time;
                _startNormalized = _nextNormalized;
            }
            if (_state == null) return new AnimatorStateInfo { length = 1f };
            float length = _state.length > 0 ? _state.length : 1f;
            return new AnimatorStateInfo
            {
                fullPathHash = StringToHash("Base Layer." + _state.name),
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
        public bool loop, playOnAwake = true;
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

        private void ForChildren(Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (p != this) action(p);
            }
        }
    }

    /// <summary>
    /// Unlike Unity's AnimationCurve, this one has no keys and no Evaluate method.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
    }
}
