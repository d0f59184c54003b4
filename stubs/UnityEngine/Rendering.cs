// Stand-in for the Unity engine (UnityEngine): camera, renderers, materials, lights, particles and audio
// (values are kept; nothing is drawn or heard).
using System;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Font : Object { }

    public class Material : Object { }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        public Material[] materials { get { return (Material[])mats.Clone(); } set { mats = value == null ? new Material[0] : (Material[])value.Clone(); } }
    }
    public class SkinnedMeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }
    public class LensFlare : Behaviour
    {
        public float brightness = 1f;
    }

    public class ParticleSystem : Component
    {
        bool playing = true;
        public bool enableEmission = true;
        public bool isPlaying { get { return playing; } }
        public void Play(bool withChildren = true) { playing = true; }
        public void Stop(bool withChildren = true) { playing = false; }
    }

    public class Camera : Behaviour
    {
        float fieldOfView = 60f;

        // the enabled Camera on an active object tagged MainCamera
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        // a plain perspective projection onto the 1280x720 screen; z = distance along the view direction
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = transform.InverseTransformDirection(p - transform.position);
            float f = 1f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = Math.Abs(v.z) < 1e-5f ? 1e-5f : v.z;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3((v.x * f / (aspect * z) + 1f) * 0.5f * Screen.width, (v.y * f / z + 1f) * 0.5f * Screen.height, v.z);
        }
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object { public float length = 1f; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, minDistance = 1f, maxDistance = 500f;
        public bool loop, playOnAwake = true;
        bool playing;
        float startedAt;
        // a clip "plays" for its length (1 s for placeholders) in real time
        public bool isPlaying { get { return playing && (loop || (clip != null && Time.realtimeSinceStartup - startedAt < clip.length)); } }
        public void Play() { playing = true; startedAt = Time.realtimeSinceStartup; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void UnPause() { playing = true; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value) { return true; }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    // Stand-in for Unity's standard assets image effect: a Behaviour with nothing to draw.
    public class ScreenSpaceAmbientOcclusion : UnityEngine.MonoBehaviour { }
}
