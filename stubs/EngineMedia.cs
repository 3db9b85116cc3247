// Stand-in for the game engine's rendering, animation and sound (UnityEngine, UnityEngine.Audio,
// UnityEngine.Rendering). Nothing is drawn or heard: cameras project points, shader globals and
// material values are kept to be read back, the animator keeps its parameters and sends the event
// functions the host gives it, and audio sources record what they played.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>
        /// The aspect ratio is fixed at 16:9 in this stub, while Unity takes the camera's aspect
        /// from the screen or target texture, so viewport x differs whenever the real aspect is not
        /// 16:9.
        /// </summary>
        const float aspect = 16f / 9f;
        public DepthTextureMode depthTextureMode;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), z = Math.Abs(p.z) < 1e-5f ? 1e-5f : p.z;
            return new Vector3(0.5f + p.x / (z * tan * aspect) / 2, 0.5f + p.y / (z * tan) / 2, p.z);
        }
    }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Texture : Object { }
    public sealed class Texture2D : Texture { }
    public sealed class Sprite : Object { }

    public sealed class Shader : Object
    {
        internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// An unknown name creates and caches a new shader here, so this never returns null, unlike
        /// Unity, which returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) =>
            shaders.TryGetValue(name, out var s) ? s : shaders[name] = new Shader { name = name };

        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
        public static void SetGlobalColor(string name, Color value) => globals[name] = value;
        public static void SetGlobalTexture(string name, Texture value) => globals[name] = value;
        public static float GetGlobalFloat(string name) => globals.TryGetValue(name, out var v) && v is float f ? f : 0;
        public static Color GetGlobalColor(string name) => globals.TryGetValue(name, out var v) && v is Color c ? c : default;
        public static Texture GetGlobalTexture(string name) => globals.TryGetValue(name, out var v) ? v as Texture : null;
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetColor(string name, Color value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out var v) && v is float f ? f : 0;
        public Color GetColor(string name) => values.TryGetValue(name, out var v) && v is Color c ? c : default;
    }

    public sealed class Material : Object
    {
        [NonSerialized] readonly MaterialPropertyBlock values = new MaterialPropertyBlock();
        public void SetFloat(string name, float value) => values.SetFloat(name, value);
        public float GetFloat(string name) => values.GetFloat(name);
    }

    public class Renderer : Component
    {
        [NonSerialized] Material instance;
        public Material material => instance ?? (instance = new Material { name = name + " (Instance)" });
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public sealed class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public sealed class ParticleSystem : Component
    {
        public float rateOverDistance;
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public float rateOverDistance { get => system.rateOverDistance; set => system.rateOverDistance = value; }
        }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Evaluated piecewise linearly between its keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));

        /// <summary>
        /// Unity interpolates between keys along each key's tangents, so its values between keys
        /// generally differ from these straight lines; at the first and last keys and beyond them,
        /// both give the end key's value.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }

    public sealed class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>Event function names by state or bool parameter, as the clips would call them (host data).</summary>
        public List<string> eventKeys = new List<string>(), eventFunctions = new List<string>();

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            parameters[name] = value;
            if (value && !was) SendEvents(name);
        }

        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = "trigger";

        public void Play(string stateName) => SendEvents(stateName);

        public void AddEvent(string stateOrBool, string function)
        {
            eventKeys.Add(stateOrBool);
            eventFunctions.Add(function);
        }

        void SendEvents(string key)
        {
            for (int i = 0; i < eventKeys.Count; i++)
                if (eventKeys[i] == key) EngineHost.Send(gameObject, eventFunctions[i]);
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>What the sound device has played, in order (host data).</summary>
        public static readonly List<AudioClip> History = new List<AudioClip>();
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] bool playing;
        /// <summary>
        /// This stays true until Stop is called, unlike Unity, where isPlaying turns false by
        /// itself once a non-looping clip has finished.
        /// </summary>
        public bool isPlaying => playing;

        public void Play()
        {
            playing = true;
            History.Add(clip);
        }

        public void PlayOneShot(AudioClip oneShot) => History.Add(oneShot);
        public void Stop() => playing = false;
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        /// <summary>The snapshot last transitioned to (the sound device's state).</summary>
        public AudioMixerSnapshot currentSnapshot;
    }

    public sealed class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;
        /// <summary>
        /// The switch is instant and timeToReach is ignored, unlike Unity, which blends the mixer
        /// toward the snapshot over that many seconds.
        /// </summary>
        public void TransitionTo(float timeToReach) => audioMixer.currentSnapshot = this;
    }

    public sealed class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}

namespace UnityEngine.Rendering
{
    public struct RenderTargetIdentifier
    {
        public string name;
    }

    public class CommandBuffer
    {
        /// <summary>Every blit recorded, with the property sheet's shader and the pass.</summary>
        public readonly List<(RenderTargetIdentifier source, RenderTargetIdentifier destination, Shader shader, int pass)> blits =
            new List<(RenderTargetIdentifier, RenderTargetIdentifier, Shader, int)>();
    }
}
