// Part of the stand-in for the Unity engine: Animation, Animator, curves and particles advancing over virtual time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        public AnimationClip() { objectName = ""; }

        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public bool empty { get { return length <= 0f; } }
        public Bounds localBounds { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

        public void AddEvent(AnimationEvent evt) { events = events.Concat(new[] { evt }).ToArray(); }
        /// <summary>
        /// Curves are not kept: SetCurve only stretches length to the last key's time, and
        /// SampleAnimation moves nothing, unlike Unity, which stores each curve and applies it when
        /// sampled.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { if (curve != null && curve.length > 0) length = Math.Max(length, curve[curve.length - 1].time); }
        public void ClearCurves() { }
        public void EnsureQuaternionContinuity() { }
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class AnimationState
    {
        float baseTime;
        float startedAt;
        bool enabledValue;

        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        internal bool Looping { get { WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clip != null ? clip.wrapMode : WrapMode.Default; return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever; } }

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                if (value) startedAt = Time.time;
                else baseTime = time;
                enabledValue = value;
            }
        }

        public float time
        {
            get { return enabledValue ? baseTime + (Time.time - startedAt) * speed : baseTime; }
            set { baseTime = value; startedAt = Time.time; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal bool Playing { get { return enabledValue && (Looping || time < length); } }
        internal void Rewind() { time = 0f; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip = new AnimationClip { name = "default", length = 1f };
        public List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized] Dictionary<string, AnimationState> states;

        public bool playAutomatically { get; set; } = true;

        internal override void OnEngineEnable() { if (playAutomatically && clip != null) Play(); }
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public Bounds localBounds { get; set; }

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new Dictionary<string, AnimationState>();
                    foreach (AnimationClip c in clips.Where(c => c != null)) if (!states.ContainsKey(c.name)) states[c.name] = new AnimationState(c, c.name) { wrapMode = wrapMode };
                }
                if (clip != null && !states.ContainsKey(clip.name)) states[clip.name] = new AnimationState(clip, clip.name) { wrapMode = wrapMode };
                return states;
            }
        }

        public AnimationState this[string name] { get { return States.TryGetValue(name ?? "", out AnimationState s) ? s : null; } }

        public bool isPlaying { get { return States.Values.Any(s => s.Playing); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Playing; }

        public bool Play() { return clip != null && Play(clip.name, PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        /// <summary>
        /// mode is ignored, and every other state is stopped and rewound whatever its layer,
        /// whereas Unity's StopSameLayer stops only the states on the same layer.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            foreach (AnimationState other in States.Values) if (other != s) { other.enabled = false; other.Rewind(); }
            if (!s.Looping && s.time >= s.length) s.Rewind();
            s.enabled = true;
            return true;
        }

        /// <summary>
        /// CrossFade, Blend and the queued calls start the clip at once with no fade or queue,
        /// whereas Unity fades weights over fadeLength and PlayQueued waits for the other states to
        /// finish.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) { Play(animation); }
        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) { Play(animation); return this[animation]; }
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) { Play(animation); return this[animation]; }

        public void Stop() { foreach (AnimationState s in States.Values) { s.enabled = false; s.Rewind(); } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.Rewind(); } }
        public void Rewind() { foreach (AnimationState s in States.Values) s.Rewind(); }
        public void Rewind(string name) { this[name]?.Rewind(); }
        public void Sample() { }

        public void AddClip(AnimationClip clip, string newName)
        {
            clips.Add(clip);
            States[newName] = new AnimationState(clip, newName) { wrapMode = wrapMode };
        }

        /// <summary>
        /// firstFrame, lastFrame and addLoopFrame are ignored and the whole clip is added, unlike
        /// Unity, which cuts out that frame range.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame = false) { AddClip(clip, newName); }
        public void RemoveClip(AnimationClip clip) { clips.Remove(clip); foreach (var kv in States.Where(kv => kv.Value.clip == clip).ToList()) States.Remove(kv.Key); }
        public void RemoveClip(string clipName) { States.Remove(clipName); }
        public int GetClipCount() { return States.Count; }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }
        public IEnumerator GetEnumerator() { return States.Values.ToList().GetEnumerator(); }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float lengthValue;
        internal float normalized;

        public bool IsName(string name) { return stateName == name || (stateName != null && stateName.EndsWith("." + name)); }
        public int fullPathHash { get { return Animator.StringToHash(stateName ?? ""); } }
        public int shortNameHash { get { return fullPathHash; } }
        public int nameHash { get { return fullPathHash; } }
        public float normalizedTime { get { return normalized; } }
        public float length { get { return lengthValue; } }
        public float speed { get { return 1f; } }
        public bool loop { get { return false; } }
        public bool IsTag(string tag) { return false; }
    }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, object> parameters;
        [NonSerialized] string currentState;
        [NonSerialized] float stateStart;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized { get { return true; } }
        public int layerCount { get { return 1; } }
        public bool hasBoundPlayables { get { return false; } }
        public string CurrentState { get { return currentState; } }

        Dictionary<string, object> Parameters { get { return parameters ?? (parameters = new Dictionary<string, object>()); } }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = 0;
                foreach (char c in name ?? "") h = h * 31 + c;
                return h;
            }
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        /// <summary>
        /// The name is stored without checking the controller, and layer and normalizedTime are
        /// ignored; Play(int) stores the hash as decimal text, so IsName matches only that text,
        /// whereas Unity resolves the hash to a state.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; stateStart = Time.time; }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { currentState = stateNameHash.ToString(); stateStart = Time.time; }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName); }
        public void CrossFadeInFixedTime(string stateName, float transitionDuration) { Play(stateName); }
        /// <summary>
        /// A trigger stays true until ResetTrigger is called, because nothing consumes it the way a
        /// transition in Unity's Animator does.
        /// </summary>
        public void SetTrigger(string name) { Parameters[name] = true; }
        public void SetTrigger(int id) { Parameters[id.ToString()] = true; }
        public void ResetTrigger(string name) { Parameters.Remove(name); }
        public void ResetTrigger(int id) { Parameters.Remove(id.ToString()); }
        public void SetBool(string name, bool value) { Parameters[name] = value; }
        public void SetBool(int id, bool value) { Parameters[id.ToString()] = value; }
        public bool GetBool(string name) { return Parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public bool GetBool(int id) { return GetBool(id.ToString()); }
        public void SetInteger(string name, int value) { Parameters[name] = value; }
        public void SetInteger(int id, int value) { Parameters[id.ToString()] = value; }
        public int GetInteger(string name) { return Parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public int GetInteger(int id) { return GetInteger(id.ToString()); }
        public void SetFloat(string name, float value) { Parameters[name] = value; }
        public void SetFloat(int id, float value) { Parameters[id.ToString()] = value; }
        public float GetFloat(string name) { return Parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public float GetFloat(int id) { return GetFloat(id.ToString()); }
        public void Rebind() { }
        public void Update(float deltaTime) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Length is always 1, so normalizedTime is the seconds since Play times speed and
            // never wraps; before any Play it is 1 with a null state name, whereas Unity reports
            // the length of the real clip.
            return new AnimatorStateInfo { stateName = currentState, lengthValue = 1f, normalized = currentState == null ? 1f : (Time.time - stateStart) * speed };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        /// <summary>
        /// Nothing transitions here, so this is always false and GetNextAnimatorStateInfo is empty,
        /// whereas Unity reports true during a transition.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] m_Keys;

        public AnimationCurve() { m_Keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys ?? new Keyframe[0]; }

        public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } set { m_Keys = value ?? new Keyframe[0]; } }
        public int length { get { return m_Keys.Length; } }
        public Keyframe this[int index] { get { return m_Keys[index]; } }
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }

        /// <summary>
        /// preWrapMode and postWrapMode are ignored: a time before the first key gives that key's
        /// value and a time after the last key gives the last value, whereas Unity applies the wrap
        /// modes, such as Loop or PingPong.
        /// </summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt;
                if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
                float t2 = t * t, t3 = t2 * t;
                float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * m0 + (t3 - t2) * m1 + (-2f * t3 + 3f * t2) * b.value;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        /// <summary>
        /// Unity returns -1 and adds nothing when a key already sits at that time, but this adds a
        /// duplicate; the index returned is that of the first equal keyframe after the keys are
        /// sorted by time.
        /// </summary>
        public int AddKey(Keyframe key)
        {
            var list = m_Keys.ToList();
            list.Add(key);
            m_Keys = list.OrderBy(k => k.time).ToArray();
            return Array.IndexOf(m_Keys, key);
        }

        public void RemoveKey(int index) { var list = m_Keys.ToList(); list.RemoveAt(index); m_Keys = list.ToArray(); }
        public int MoveKey(int index, Keyframe key) { RemoveKey(index); return AddKey(key); }
        /// <summary>
        /// SmoothTangents leaves the tangents unchanged, whereas Unity recomputes them from the
        /// neighbouring keys.
        /// </summary>
        public void SmoothTangents(int index, float weight) { }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        public Color Evaluate(float time)
        {
            Color c = EvaluateKeys(colorKeys.Select(k => (k.time, (Vector4)k.color)).ToArray(), time);
            float a = EvaluateKeys(alphaKeys.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), time).x;
            return new Color(c.r, c.g, c.b, a);
        }

        Vector4 EvaluateKeys((float time, Vector4 value)[] keys, float t)
        {
            if (keys.Length == 0) return Vector4.one;
            keys = keys.OrderBy(k => k.time).ToArray();
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (t > keys[i].time) continue;
                if (mode == GradientMode.Fixed) return keys[i].value;
                float span = keys[i].time - keys[i - 1].time;
                return Vector4.Lerp(keys[i - 1].value, keys[i].value, span > 0f ? (t - keys[i - 1].time) / span : 1f);
            }
            return keys[keys.Length - 1].value;
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    public struct ParticleSystemMinMaxCurve
    {
        public float constant;
        public float constantMin;
        public float constantMax;
        public ParticleSystemMinMaxCurve(float constant) { this.constant = constant; constantMin = constant; constantMax = constant; }
        public float Evaluate(float time) { return constant; }
        public static implicit operator ParticleSystemMinMaxCurve(float constant) { return new ParticleSystemMinMaxCurve(constant); }
    }

    public struct ParticleSystemMinMaxGradient
    {
        public Color color;
        public ParticleSystemMinMaxGradient(Color color) { this.color = color; }
        public static implicit operator ParticleSystemMinMaxGradient(Color color) { return new ParticleSystemMinMaxGradient(color); }
    }

    public sealed class ParticleSystem : Component
    {
        public ParticleSystem() { }

        [NonSerialized] float playStart = -1f;
        [NonSerialized] bool paused;
        internal float durationValue = 5f;
        internal bool loopValue = true;
        internal bool playOnAwake = true;
        internal ParticleSystemMinMaxGradient startColorValue = Color.white;
        internal ParticleSystemMinMaxCurve startSizeValue = 1f;
        internal ParticleSystemMinMaxCurve startLifetimeValue = 5f;
        internal ParticleSystemMinMaxCurve startSpeedValue = 5f;
        internal float simulationSpeedValue = 1f;
        internal bool emissionEnabled = true;
        internal ParticleSystemMinMaxCurve rateOverTimeValue = 10f;

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.durationValue; } set { ps.durationValue = value; } }
            public bool loop { get { return ps.loopValue; } set { ps.loopValue = value; } }
            public bool playOnAwake { get { return ps.playOnAwake; } set { ps.playOnAwake = value; } }
            public ParticleSystemMinMaxGradient startColor { get { return ps.startColorValue; } set { ps.startColorValue = value; } }
            public ParticleSystemMinMaxCurve startSize { get { return ps.startSizeValue; } set { ps.startSizeValue = value; } }
            public ParticleSystemMinMaxCurve startLifetime { get { return ps.startLifetimeValue; } set { ps.startLifetimeValue = value; } }
            public ParticleSystemMinMaxCurve startSpeed { get { return ps.startSpeedValue; } set { ps.startSpeedValue = value; } }
            public float simulationSpeed { get { return ps.simulationSpeedValue; } set { ps.simulationSpeedValue = value; } }
            /// <summary>
            /// These three are stored on the struct copy, not on the ParticleSystem, and main
            /// returns a new copy on each read, so values set here are lost; in Unity every
            /// MainModule property writes through to the system.
            /// </summary>
            public ParticleSystemSimulationSpace simulationSpace { get; set; }
            public ParticleSystemScalingMode scalingMode { get; set; }
            public int maxParticles { get; set; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public ParticleSystemMinMaxCurve rateOverTime { get { return ps.rateOverTimeValue; } set { ps.rateOverTimeValue = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public bool isPlaying { get { return playStart >= 0f && !paused && (loopValue || Time.time - playStart < durationValue + startLifetimeValue.constant); } }
        public bool isEmitting { get { return isPlaying && (loopValue || Time.time - playStart < durationValue); } }
        public bool isStopped { get { return playStart < 0f; } }
        public bool isPaused { get { return paused; } }
        /// <summary>
        /// No particles are simulated: the count is 1 while emitting and 0 otherwise, unlike
        /// Unity's live particle count.
        /// </summary>
        public int particleCount { get { return isEmitting ? 1 : 0; } }
        public float time { get { return playStart < 0f ? 0f : Time.time - playStart; } set { playStart = Time.time - value; } }
        public float duration { get { return durationValue; } }
        public bool loop { get { return loopValue; } set { loopValue = value; } }
        public Color startColor { get { return startColorValue.color; } set { startColorValue = value; } }
        public float startSize { get { return startSizeValue.constant; } set { startSizeValue = value; } }
        public float playbackSpeed { get { return simulationSpeedValue; } set { simulationSpeedValue = value; } }
        public bool useAutoRandomSeed { get; set; } = true;
        public uint randomSeed { get; set; }

        IEnumerable<ParticleSystem> Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { if (!p.paused) p.playStart = Time.time; p.paused = false; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { p.playStart = -1f; p.paused = false; } }
        /// <summary>
        /// stopBehavior is ignored and every call acts as a full stop, whereas Unity's StopEmitting
        /// only halts emission and lets live particles run out.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { Stop(withChildren); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) if (p.playStart >= 0f) p.paused = true; }
        /// <summary>
        /// Clear and Emit do nothing here, whereas Unity removes or spawns particles.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart) { foreach (ParticleSystem p in Family(withChildren)) { p.playStart = Time.time - t; p.paused = true; } }
        public void Emit(int count) { }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { return Family(withChildren).Any(p => p.isPlaying); }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public float minParticleSize { get; set; }
    }
}
