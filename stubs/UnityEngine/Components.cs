// Stand-in for the Unity engine's components, input, saved data, attributes and UI text, written
// from what the game's scripts call: no renderer, no sound, no physics engine beyond Engine.Frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float drag;

        /// <summary>
        /// Adds the force straight to velocity whatever the mode, as if mass were 1; Unity's
        /// Impulse mode divides the force by the body's mass.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { velocity += force; }
    }

    public class Collider : Component { }

    /// <summary>Overlaps are tested on its size around the object's position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        float level = 1f;
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public float volume { get => level; set => level = Mathf.Clamp01(value); }

        public void Play()
        {
            // isPlaying stays true after Play, since nothing here ends the clip; in Unity it turns
            // false once the clip finishes.
            isPlaying = true;
            Debug.Log("[sound] " + name + (clip != null ? ": " + clip.name : ""));
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public float velocityY { get; private set; }

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal VelocityOverLifetimeModule(ParticleSystem system) { this.system = system; }
            public float y { get => system.velocityY; set => system.velocityY = value; }
        }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("[particles] " + name);
        }

        public void Stop() { isPlaying = false; }
    }

    public class Animator : Component
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        public void SetInteger(string name, int value) { integers[name] = value; }
        public int GetInteger(string name) => integers.TryGetValue(name, out int v) ? v : 0;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Vector2 size;
        public Sprite sprite;
    }

    public class AnimationCurve { }

    public static class Input
    {
        internal static bool touched;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && touched;
    }

    /// <summary>Kept in the file the host names, so it lasts between launches.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string file;

        internal static void Open(string path)
        {
            file = path;
            values.Clear();
            if (path != null && File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.LastIndexOf('=');
                    if (eq > 0) values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
                }
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            // Each SetInt rewrites the whole file at once; Unity keeps changes in memory until
            // PlayerPrefs.Save or the application quits.
            if (file != null)
                File.WriteAllLines(file, Array.ConvertAll(new List<string>(values.Keys).ToArray(), k => k + "=" + values[k]));
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}
