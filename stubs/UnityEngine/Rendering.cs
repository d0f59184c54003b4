// Stand-in for the Unity engine (UnityEngine): camera, renderers, materials, lights, particles and audio (values kept, nothing drawn or heard).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
    }

    public class Texture : Object { public int width = 64, height = 64; }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }
    public class Font : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;
        Dictionary<string, object> props = new Dictionary<string, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }
        public void SetColor(string n, Color c) { if (n == "_Color") color = c; props[n] = c; }
        public Color GetColor(string n) { object v; return n == "_Color" ? color : props.TryGetValue(n, out v) ? (Color)v : Color.white; }
        public void SetFloat(string n, float f) { props[n] = f; }
        public float GetFloat(string n) { object v; return props.TryGetValue(n, out v) ? (float)v : 0f; }
        public void SetTexture(string n, Texture t) { if (n == "_MainTex") mainTexture = t; props[n] = t; }
        public bool HasProperty(string n) { return true; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] mats = new Material[0];
        public Material[] materials { get { return (Material[])mats.Clone(); } set { mats = value == null ? new Material[0] : (Material[])value.Clone(); } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public Material material
        {
            get { if (mats.Length == 0) mats = new[] { new Material() }; return mats[0]; }
            set { if (mats.Length == 0) mats = new[] { value }; else mats[0] = value; }
        }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public bool isVisible { get { return enabled; } }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f;
        public LightType type = LightType.Directional;
        public LightShadows shadows;
    }
    public class LensFlare : Behaviour
    {
        public float brightness = 1f, fadeSpeed = 3f;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        bool playing = true;
        public bool enableEmission = true;
        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }
        public bool playOnAwake = true;
        public void Play() { playing = true; }
        public void Play(bool withChildren) { Play(); }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { Stop(); }
        public void Pause() { playing = false; }
        public void Clear() { }
        public void Emit(int count) { }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3, Nothing = 4 }
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool orthographic;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.Snapshot())
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>(); } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = transform.InverseTransformDirection(p - transform.position);
            float sx, sy;
            if (orthographic) { sx = v.x / (orthographicSize * aspect); sy = v.y / orthographicSize; }
            else
            {
                float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = Math.Abs(v.z) < 1e-5f ? 1e-5f : v.z;
                sx = v.x * f / (aspect * z); sy = v.y * f / z;
            }
            return new Vector3((sx + 1f) * 0.5f * Screen.width, (sy + 1f) * 0.5f * Screen.height, v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float f = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (s.x / Screen.width * 2f - 1f) * f * aspect * s.z, y = (s.y / Screen.height * 2f - 1f) * f * s.z;
            return transform.TransformPoint(new Vector3(x, y, s.z));
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 p = ScreenToWorldPoint(new Vector3(s.x, s.y, 1f));
            return new Ray(transform.position, p - transform.position);
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
        public int frequency = 44100, channels = 1, samples = 44100;
    }

    public class AudioListener : Behaviour { public static float volume = 1f; public static bool pause; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f, panStereo, time;
        public bool loop, mute, playOnAwake = true, ignoreListenerPause;
        public int priority = 128;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        bool playing;
        float startedAt;
        public bool isPlaying
        {
            get { return playing && (loop || (clip != null && Time.realtimeSinceStartup - startedAt < clip.length / Math.Max(0.01f, Math.Abs(pitch)))); }
        }
        public void Play() { playing = true; startedAt = Time.realtimeSinceStartup; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void UnPause() { playing = true; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { public AudioMixer audioMixer; }
    public class AudioMixerSnapshot : Object { public void TransitionTo(float t) { } }

    public class AudioMixer : Object
    {
        Dictionary<string, float> values = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup;
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return values.Remove(name); }
        public AudioMixerGroup[] FindMatchingGroups(string subPath) { return new[] { new AudioMixerGroup { name = subPath, audioMixer = this } }; }
        public AudioMixerSnapshot FindSnapshot(string name) { return new AudioMixerSnapshot { name = name }; }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    // Stand-in for Unity's standard assets image effect: a Behaviour that keeps its values.
    public class ScreenSpaceAmbientOcclusion : UnityEngine.MonoBehaviour
    {
        public float m_Radius = 0.4f, m_OcclusionIntensity = 1.5f;
    }
}
