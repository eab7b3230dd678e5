// Stand-in for the Unity engine (4.x API), not the engine: its static services and plain values, and
// Engine, the small entry through which the host (example/) plays the engine's part: it registers the
// build's scenes, loads one, runs frames, presses a key, clicks a screen point and sets the screen size.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly List<(GameObject target, double due)> destroys = new List<(GameObject, double)>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static double clock;
        internal static string levelToLoad;
        internal static KeyCode? key;
        internal static Vector3? click;

        // Set by Application.Quit: the host's loop ends.
        public static bool quit;

        // The loaded scene's objects, inactive ones too.
        public static IReadOnlyList<GameObject> Objects { get { return objects; } }

        // Starts a run: the build's scenes in order (index = build index), nothing kept from an earlier run.
        public static void Register(params (string name, Action build)[] buildScenes)
        {
            scenes.Clear();
            scenes.AddRange(buildScenes);
            PlayerPrefs.values.Clear();
            Time.timeScale = 1f;
            quit = false;
        }

        public static void Load(string name)
        {
            foreach (var obj in objects.ToList())
            {
                if (obj)
                {
                    Destroy(obj);
                }
            }
            invokes.Clear();
            destroys.Clear();
            levelToLoad = null;
            Application.loadedLevel = scenes.FindIndex(scene => scene.name == name);
            Application.loadedLevelName = name;
            scenes[Application.loadedLevel].build();
        }

        // Start, Update, due Invokes, OnGUI, then due destroys and the level load.
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            clock += Time.deltaTime;
            foreach (var behaviour in Live())
            {
                if (started.Add(behaviour))
                {
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in Live())
            {
                Call(behaviour, "Update");
            }
            foreach (var invoke in invokes.Where(i => i.due <= clock).ToList())
            {
                invokes.Remove(invoke);
                if (invoke.target)
                {
                    Call(invoke.target, invoke.method);
                }
            }
            foreach (var behaviour in Live())
            {
                Call(behaviour, "OnGUI");
            }
            foreach (var destroy in destroys.Where(d => d.due <= clock).ToList())
            {
                destroys.Remove(destroy);
                if (destroy.target)
                {
                    Destroy(destroy.target);
                }
            }
            key = null;
            click = null;
            if (levelToLoad != null)
            {
                Load(levelToLoad);
            }
        }

        public static void Press(KeyCode pressed)
        {
            key = pressed;
        }

        // A touch for the next frame, in screen pixels from the top left, as GUI coordinates run.
        public static void Click(float x, float y)
        {
            click = new Vector3(x, y, 0f);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        }

        static void Destroy(GameObject target)
        {
            foreach (Transform child in target.transform.Cast<Transform>().ToList())
            {
                Destroy(child.gameObject);
            }
            target.transform.parent = null;
            objects.Remove(target);
            target.destroyed = true;
            foreach (var component in target.components)
            {
                component.destroyed = true;
                Call(component, "OnDisable");
            }
        }

        // A message by name, with its one argument when the method takes one; what it throws is not caught.
        internal static void Call(Component target, string methodName, object value = null)
        {
            // A method that is missing is skipped silently.
            var method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
        }
    }

    public enum RuntimePlatform { WindowsEditor, Android }

    public enum KeyCode { P }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112
    }

    public static class Application
    {
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform that is actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string loadedLevelName { get; internal set; }
        public static int loadedLevel { get; internal set; }

        public static void LoadLevel(string name)
        {
            Engine.levelToLoad = name;
        }

        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 2208 by 1242 screen that only Engine.SetScreen changes, unlike Unity, which
        /// reports the real display size.
        /// </summary>
        public static int width { get; internal set; } = 2208;
        public static int height { get; internal set; } = 1242;
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode pressed)
        {
            return Engine.key == pressed;
        }
    }

    public static class GUI
    {
        public static Matrix4x4 matrix;

        // True when this frame's click falls in the rectangle scaled by matrix.
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            if (Engine.click == null)
            {
                return false;
            }
            Vector3 c = Engine.click.Value, s = matrix.scale;
            return c.x >= position.x * s.x && c.x <= (position.x + position.width) * s.x
                && c.y >= position.y * s.y && c.y <= (position.y + position.height) * s.y;
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory, and Register clears them, unlike Unity's PlayerPrefs, which
        /// persist between runs.
        /// </summary>
        internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string GetString(string key)
        {
            return values.TryGetValue(key, out var value) ? value : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static float Range(float min, float max)
        {
            // NextDouble is below 1, so max is never returned, where Unity's float Range can
            // return max.
            return min + (float)generator.NextDouble() * (max - min);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
    }

    public struct Quaternion
    {
        public float w;

        public static Quaternion identity { get { return new Quaternion { w = 1f }; } }

        // No rotation math here: every transform's up is the world's, so this is the identity.
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            return identity;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color black { get { return new Color { a = 1f }; } }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    // Keeps only the scale that GUI.Button applies.
    public struct Matrix4x4
    {
        internal Vector3 scale;

        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            return new Matrix4x4 { scale = scale };
        }
    }
}
