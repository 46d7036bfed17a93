// Stand-in of the Unity engine (UnityEngine and UnityEngine.SceneManagement), so that the game's scripts run
// outside Unity: only the members that the scripts, the example and the tests call, each behaving as in Unity.
// MonoBehaviour.RunFrame is the stand-in's own: whoever plays the engine's part calls it once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
    public class Object
    {
        // A scene is only its number here and loading one destroys nothing, so every object stays.
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// Removal happens at once in this stub, so the object's behaviours get no further Start,
        /// Update or coroutine steps; Unity instead destroys the object at the end of the current
        /// frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                GameObject.live.Remove(gameObject);
                foreach (Component component in gameObject.components.ToArray()) Destroy(component);
                return;
            }
            Component destroyed = obj as Component;
            if (destroyed != null)
            {
                destroyed.gameObject.components.Remove(destroyed);
                MonoBehaviour.Forget(destroyed);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component { }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static int frameCount;
        bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            if (Step(coroutine)) coroutines.Add(coroutine);
            return coroutine;
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }

        // One frame of Unity's loop: Start once on each behaviour not yet started, Update on each live one, then
        // one step of each coroutine that was not stepped this frame and whose WWW, if it yielded one, is done.
        public static void RunFrame()
        {
            frameCount++;
            foreach (MonoBehaviour behaviour in live.ToArray())
            {
                if (!behaviour.started && live.Contains(behaviour))
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in live.ToArray())
            {
                if (live.Contains(behaviour)) behaviour.Call("Update");
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                WWW waitingFor = coroutine.routine.Current as WWW;
                // A yielded value that is not a WWW, such as another coroutine or an IEnumerator,
                // resumes the routine on the next frame in this stub, whereas Unity waits until
                // that nested coroutine has finished.
                if (coroutines.Contains(coroutine) && coroutine.frame < frameCount && (waitingFor == null || waitingFor.isDone) && !Step(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        internal void Awaken()
        {
            live.Add(this);
            Call("Awake");
        }

        internal static void Forget(Component component)
        {
            live.Remove(component as MonoBehaviour);
            coroutines.RemoveAll(coroutine => coroutine.owner == component);
        }

        static bool Step(Coroutine coroutine)
        {
            coroutine.frame = frameCount;
            return coroutine.routine.MoveNext();
        }

        void Call(string method)
        {
            MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (info != null) info.Invoke(this, null);
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        readonly string name;

        public GameObject(string name)
        {
            this.name = name;
            live.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null) behaviour.Awaken();
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T) return (T)component;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            return live.Find(gameObject => gameObject.name == name);
        }
    }

    // Values keep their type, live in memory and are read back, on first use, from the file that Save writes.
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FileName))
                    {
                        foreach (string line in File.ReadAllLines(FileName))
                        {
                            string[] parts = line.Split('\t', 3);
                            values[parts[1]] = parts[0] == "i" ? int.Parse(parts[2]) : parts[2];
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static string GetString(string key)
        {
            object value;
            Values.TryGetValue(key, out value);
            return value as string ?? "";
        }

        public static int GetInt(string key)
        {
            object value;
            Values.TryGetValue(key, out value);
            return value is int ? (int)value : 0;
        }

        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                lines.Add((pair.Value is int ? "i" : "s") + "\t" + pair.Key + "\t" + pair.Value);
            }
            File.WriteAllLines(FileName, lines);
        }
    }

    // A real HTTP GET, started at once; error is null on a 2xx answer.
    public sealed class WWW
    {
        readonly Task<byte[]> download;
        string failure;

        public WWW(string url)
        {
            download = Download(url);
        }

        public bool isDone { get { return download.IsCompleted; } }

        public string error { get { return isDone ? failure : null; } }

        public string text { get { return Encoding.UTF8.GetString(download.Result); } }

        public Texture2D texture
        {
            get
            {
                // Only the width and height survive the decode and the pixels are dropped, unlike
                // Unity, whose texture holds the downloaded image.
                ImageResult image = ImageResult.FromMemory(download.Result, ColorComponents.RedGreenBlueAlpha);
                return new Texture2D(image.Width, image.Height);
            }
        }

        async Task<byte[]> Download(string url)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    return await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
                return new byte[0];
            }
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is ignored in this stub, while Unity stores it on the sprite it
        /// creates.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; }
        public float y { get; }
        public float width { get; }
        public float height { get; }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static float value { get { return (float)generator.NextDouble(); } }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Counting starts at the first use of this class, not at the start of the program as in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int index;

        public int buildIndex { get { return index; } }
    }

    public static class SceneManager
    {
        static int active;

        /// <summary>
        /// The active scene changes at once in this stub, while Unity only finishes LoadScene on
        /// the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { active = sceneBuildIndex; }

        public static Scene GetActiveScene() { return new Scene { index = active }; }
    }
}
