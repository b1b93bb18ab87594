// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement), and Engine.Frame, which runs a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public static class Engine
    {
        internal static readonly List<Component> all = new();
        internal static readonly List<(float due, GameObject obj)> timed = new();
        static readonly HashSet<Component> started = new();

        public static void Frame(float step)
        {
            Time.deltaTime = step;
            Time.time += step;
            Time.frameCount++;
            timed.Where(d => d.due <= Time.time).ToList().ForEach(d => d.obj.Remove());
            timed.RemoveAll(d => d.due <= Time.time);
            foreach (Component c in all.ToArray().Where(c => c.gameObject.activeInHierarchy))
            {
                if (started.Add(c))
                {
                    Call(c, "Start");
                }
                Call(c, "Update");
            }
        }

        internal static void Call(Component c, string message) => c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Only whole GameObjects can be destroyed here; a component makes the cast throw, where
        /// Unity would remove just that component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.timed.Add((Time.time + t, (GameObject)obj));

        // References inside the copy point at its own parts.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // The copy keeps the original's name here, while Unity appends "(Clone)".
            Dictionary<Object, Object> map = new();
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            source.Copy(map);
            foreach (Object o in map.Values)
            {
                for (Type t = o.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(o) is Object v && map.TryGetValue(v, out Object mine))
                        {
                            f.SetValue(o, mine);
                        }
                    }
                }
            }
            ((GameObject)map[source]).transform.parent = parent;
            return (T)map[original];
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => Engine.all.OfType<T>().Where(c => includeInactive || (c as Component).gameObject.activeInHierarchy).ToArray();
        internal Object Clone() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        bool active = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is called here, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() => Engine.all.Where(c => c.gameObject == this).OfType<T>().FirstOrDefault();
        List<GameObject> Children() => Engine.all.OfType<Transform>().Where(t => t.parent == transform).Select(t => t.gameObject).ToList();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            Engine.all.Add(c);
            // Awake runs even on an inactive object here; Unity waits until the object is first
            // activated.
            Engine.Call(c, "Awake");
            return c;
        }

        internal void Copy(Dictionary<Object, Object> map)
        {
            map[this] = Clone();
            foreach (Component c in Engine.all.Where(c => c.gameObject == this).ToList())
            {
                map[c] = c.Clone();
                Engine.all.Add((Component)map[c]);
            }
            Children().ForEach(g => g.Copy(map));
        }

        internal void Remove()
        {
            Children().ForEach(g => g.Remove());
            active = false;
            Engine.all.RemoveAll(c => c.gameObject == this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 position, localScale = Vector3.one;
        public Quaternion rotation, localRotation;
    }

    public class AudioSource : Component { }

    public class Material : Object { }

    public class SkinnedMeshRenderer : Component { public Material material; }

    public struct Vector2 { public float x, y; }

    public struct Vector2Int
    {
        public int x, y;
        public Vector2Int(int x, int y) => (this.x, this.y) = (x, y);
        public static implicit operator Vector2(Vector2Int v) => new Vector2 { x = v.x, y = v.y };
        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static readonly Vector3 zero = new Vector3(), one = new Vector3(1f, 1f, 1f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a * (1f - Math.Clamp(t, 0f, 1f)) + b * Math.Clamp(t, 0f, 1f);
        /// <summary>
        /// Slerp is plain linear interpolation here, unlike Unity's spherical one.
        /// </summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t) => Lerp(a, b, t);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
        /// <summary>
        /// The angles are stored as given, so negative ones stay negative; Unity reports
        /// eulerAngles in the 0 to 360 range.
        /// </summary>
        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// The max is never returned here, while Unity's float Range includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time, deltaTime;
        public static int frameCount;
    }

    public static class Debug { public static void Log(object message) => Console.WriteLine(message); }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        public static Resolution currentResolution;
        public static bool fullScreen;
        public static void SetResolution(int width, int height, bool fullscreen) => (currentResolution, fullScreen) = (new Resolution { width = width, height = height }, fullscreen);
    }

    // Kept in a file; UNITY_PLAYERPREFS names another.
    public static class PlayerPrefs
    {
        static string file => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".playerprefs");

        static Dictionary<string, string> Load() => File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1]) : new();
        public static bool HasKey(string key) => Load().ContainsKey(key);
        public static string GetString(string key) => Load().GetValueOrDefault(key, "");

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Application
    {
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    public enum CursorLockMode { None }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public int buildIndex; }

    public static class SceneManager
    {
        static Scene active;
        public static Scene GetActiveScene() => active;

        public static void LoadScene(int sceneBuildIndex)
        {
            Debug.Log("loading scene " + sceneBuildIndex);
            // Only the build index changes here; objects of the old scene stay, where Unity
            // unloads them.
            active.buildIndex = sceneBuildIndex;
        }
    }
}
