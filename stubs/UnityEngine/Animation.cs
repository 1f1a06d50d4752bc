// Stand-in for the Unity engine: Animator (host-declared placeholder states that send their events when they end), AnimationCurve.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string _name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public int shortNameHash => Animator.StringToHash(_name ?? "");
        /// <summary>
        /// Unity hashes the layer-qualified path for fullPathHash, and IsName also accepts that
        /// path; here both use the bare state name only.
        /// </summary>
        public int fullPathHash => shortNameHash;
        public bool IsName(string name) => _name == name;
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class StateDef
        {
            public string name;
            public float length;
            public string[] events;
        }

        List<StateDef> _states = new List<StateDef>();
        [NonSerialized] StateDef _state;
        [NonSerialized] string _stateName;
        [NonSerialized] float _time;
        [NonSerialized] bool _ended;
        [NonSerialized] readonly Dictionary<string, object> _params = new Dictionary<string, object>();

        public float speed { get; set; } = 1;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        // host-facing: the state last played (null before any Play)
        public string currentState => _stateName;

        // host-facing: a placeholder clip of the given length; when it ends each event is sent by method name
        // to the components of this GameObject
        public void DefineState(string name, float length, params string[] eventsAtEnd)
        {
            _states.RemoveAll(s => s.name == name);
            _states.Add(new StateDef { name = name, length = length, events = eventsAtEnd });
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        /// <summary>
        /// layerIndex is ignored; the state is found by name hash in the single list of defined
        /// states.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) => _states.Any(s => StringToHash(s.name) == stateID);

        // without a normalized time, a state already playing is not restarted (as in Unity)
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime) && stateName == _stateName && !_ended) return;
            _stateName = stateName;
            _state = _states.FirstOrDefault(s => s.name == stateName);
            _time = float.IsNegativeInfinity(normalizedTime) || _state == null ? 0 : normalizedTime * _state.length;
            _ended = false;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var s = _states.FirstOrDefault(x => StringToHash(x.name) == stateNameHash);
            if (s != null) Play(s.name, layer, normalizedTime);
        }
        /// <summary>
        /// No blending: the transition duration is ignored and the state starts at once, as with
        /// Play.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
            => Play(stateName, layer, normalizedTimeOffset);

        internal void Tick(float dt)
        {
            if (_state == null || _ended) return;
            _time += dt * speed;
            if (_time < _state.length - 1e-4f) return;
            _ended = true;
            var go = gameObject;
            foreach (var ev in _state.events)
                foreach (var c in go._components.ToArray())
                    if (!c._destroyed) EngineHost.Send(c, ev);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            _name = _stateName, length = _state?.length ?? 0, speed = speed,
            normalizedTime = _state == null || _state.length <= 0 ? 1 : _time / _state.length,
        };

        /// <summary>
        /// Parameters are only stored and drive no transitions, so a trigger stays set until
        /// ResetTrigger; in Unity a transition that uses a trigger consumes it.
        /// </summary>
        public void SetTrigger(string name) => _params[name] = true;
        public void ResetTrigger(string name) => _params.Remove(name);
        public void SetBool(string name, bool value) => _params[name] = value;
        public bool GetBool(string name) => _params.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => _params[name] = value;
        public float GetFloat(string name) => _params.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void SetInteger(string name, int value) => _params[name] = value;
        public int GetInteger(string name) => _params.TryGetValue(name, out var v) && v is int i ? i : 0;
    }

    public class RuntimeAnimatorController : Object { }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    // cubic Hermite between keys (Unity's evaluation); a default curve has no keys and evaluates to 0
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] _keys = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys { get => (Keyframe[])_keys.Clone(); set => _keys = value.OrderBy(k => k.time).ToArray(); }
        public int length => _keys.Length;
        public Keyframe this[int index] => _keys[index];
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        /// <summary>
        /// A key at a time already present is added beside it; Unity's AddKey refuses such a key
        /// and returns -1.
        /// </summary>
        public int AddKey(Keyframe key)
        {
            keys = _keys.Append(key).ToArray();
            return Array.IndexOf(_keys, key);
        }

        public float Evaluate(float t)
        {
            if (_keys.Length == 0) return 0;
            if (t <= _keys[0].time) return _keys[0].value;
            var last = _keys[_keys.Length - 1];
            if (t >= last.time) return last.value;
            int i = 1;
            while (_keys[i].time < t) i++;
            Keyframe a = _keys[i - 1], b = _keys[i];
            float dt = b.time - a.time;
            if (dt <= 0 || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt
                   + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
    }
}
