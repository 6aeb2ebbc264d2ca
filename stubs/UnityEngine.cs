// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI): one static world of objects that runs the scripts' messages frame by frame and keeps PlayerPrefs in a file. It draws nothing and simulates no physics: the host (example/) delivers taps and contacts through Host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> destroyed = new List<GameObject>();

        public static void Reset(string prefsFile)
        {
            objects.Clear();
            destroyed.Clear();
            PlayerPrefs.Open(prefsFile);
        }

        public static void Tap(Vector3 at)
        {
            Input.down = true;
            Input.mousePosition = at;
        }

        public static void Frame(float step)
        {
            Time.deltaTime = step;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                b.SendMessage("Start");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
            {
                if (b.gameObject.activeInHierarchy)
                    b.SendMessage("Update");
            }
            Input.down = false;
            foreach (GameObject g in destroyed)
            {
                g.transform.parent = null;
                g.Remove();
            }
            destroyed.Clear();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }
    }

    public class Object
    {
        public string name;

        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be cloned here, and the copy keeps the plain name; Unity's
            // Instantiate accepts any Object and appends (Clone) to the name.
            return ((GameObject)original).Clone(null);
        }

        public static void Destroy(Object obj)
        {
            Host.destroyed.Add((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string can be set as a tag here, while Unity throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Host.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy)
                Notify(value);
        }

        void Notify(bool enabled)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                b.Enable(enabled);
            foreach (Transform child in transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                    child.gameObject.Notify(enabled);
            }
        }

        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour b)
            {
                b.awoken = b.started = false;
                if (activeInHierarchy)
                    b.Enable(true);
            }
            return component;
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copy.transform.parent = parent;
            copy.transform.position = transform.position;
            foreach (Component c in components.Where(c => !(c is Transform)))
                copy.Attach(c.Copy());
            foreach (Transform child in transform.children)
                child.gameObject.Clone(copy.transform);
            return copy;
        }

        internal void Remove()
        {
            Host.objects.Remove(this);
            foreach (Transform child in transform.children)
                child.gameObject.Remove();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        internal void Enable(bool enabled)
        {
            if (enabled && !awoken)
            {
                awoken = true;
                SendMessage("Awake");
            }
            SendMessage(enabled ? "OnEnable" : "OnDisable");
        }

        public void SendMessage(string methodName, object value = null)
        {
            // Only this component's own method is called, and a missing method is skipped
            // silently; Unity's SendMessage calls every script on the object and by default logs
            // an error when none receives it.
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    public class Transform : Component
    {
        Vector3 localPosition;
        Transform parentTr;
        internal List<Transform> children = new List<Transform>();
        public Vector3 eulerAngles;

        public Vector3 position
        {
            get { return parentTr == null ? localPosition : parentTr.position + localPosition; }
            set { localPosition = parentTr == null ? value : value - parentTr.position; }
        }

        public Transform parent
        {
            get { return parentTr; }
            set
            {
                Vector3 world = position;
                parentTr?.children.Remove(this);
                parentTr = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero => new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero => new Vector2(0, 0);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Input
    {
        internal static bool down;
        public static Vector3 mousePosition;

        public static bool GetMouseButtonDown(int button) => button == 0 && down;
    }

    public static class Screen
    {
        /// <summary>
        /// The height is fixed here; Unity reports the actual screen height.
        /// </summary>
        public static int height = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here, whatever machine runs it.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    public static class PlayerPrefs
    {
        static string path = "playerprefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        internal static void Open(string file)
        {
            path = file;
            values = null;
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => HasKey(key) ? int.Parse(Values[key]) : 0;
        public static string GetString(string key) => HasKey(key) ? Values[key] : "";
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Each set rewrites the whole file at once, while Unity keeps changes in memory until
            // PlayerPrefs.Save or quit.
            File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class Camera : Component
    {
        /// <summary>
        /// Takes the first object with a Camera, while Unity requires the MainCamera tag.
        /// </summary>
        public static Camera main => Host.objects.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool freezeRotation;
        public float gravityScale = 1;

        public void AddForce(Vector2 force)
        {
            // The force is added straight to the velocity, and nothing moves the body, unlike
            // Unity's physics.
            velocity = new Vector2(velocity.x + force.x, velocity.y + force.y);
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioSource : Component
    {
        public bool isPlaying;

        /// <summary>
        /// The flag only ever turns on here; in Unity, isPlaying goes false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Animation : Component
    {
        public bool isPlaying;

        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Outline : Component
    {
        public Color effectColor = new Color(0, 0, 0, 1);
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}
