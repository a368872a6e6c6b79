// Stand-in for the Unity engine (UnityEngine): only the members that the project calls, written from
// those calls. There is no renderer: objects live in one scene, and EngineLoop (EngineLoop.cs) runs their
// frames. Prefabs take the shape that the code asks of them (see Resources and Transform.GetChild).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // Unity's rule: a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Only a GameObject is destroyed, and at once; Unity also destroys a component passed here
        /// and waits until the end of the frame.
        /// </summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if (t > 0) EngineLoop.Later(t, () => Destroy(obj));
            else (obj as GameObject)?.Kill();
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        // Only prefab assets are instantiated: each instance is built anew from the asset's path.
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Resources.Build((GameObject)(Object)original);
    }

    public class GameObject : Object
    {
        internal static List<GameObject> live = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool shaped;
        internal string asset;
        public string tag;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform { get; }
        public GameObject gameObject => this;
        internal string path => transform.parent == null ? name : transform.parent.gameObject.path + "/" + name;

        public GameObject(string name = "New Game Object") : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives an object made this way a
            // plain Transform.
            Attach(transform = new RectTransform());
            if (inScene) live.Add(this);
        }

        /// <summary>
        /// Only the flag changes; Unity also calls OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        // On a prefab instance a missing concrete component is added, as the prefab would hold it.
        public T GetComponent<T>()
        {
            var c = components.OfType<T>().FirstOrDefault();
            if (c == null && shaped && !typeof(T).IsInterface && !typeof(T).IsAbstract) return (T)(object)AddComponent(typeof(T));
            return c;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            var c = Attach((Component)Activator.CreateInstance(type));
            (c as MonoBehaviour)?.Call("Awake");
            return c;
        }

        Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>
        /// A component without the method is passed over silently; Unity's default for SendMessage
        /// logs an error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var c in components.ToList()) c.Call(methodName);
        }

        /// <summary>
        /// Inactive objects are found too, while Unity returns only active ones.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => live.FirstOrDefault(g => g.tag == tag);

        internal void Kill()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.Kill();
            transform.SetParent(null);
            live.Remove(this);
            foreach (var c in components)
            {
                c.Call("OnDestroy");
                c.destroyed = true;
            }
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public int childCount => children.Count;

        public Vector3 position
        {
            // Local positions are only added; Unity also applies the parent's rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// The local position is kept, so the world position shifts with the new parent; Unity's
        /// SetParent keeps the world position by default.
        /// </summary>
        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        // On a prefab instance an index past the end adds children up to it.
        public Transform GetChild(int index)
        {
            while (index >= children.Count && gameObject.shaped) AddChild(children.Count.ToString());
            return children[index];
        }

        // On a prefab instance a missing child of that name is added.
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n) ?? (gameObject.shaped ? AddChild(n) : null);

        Transform AddChild(string n)
        {
            var child = new GameObject(n) { shaped = true }.transform;
            child.SetParent(this);
            return child;
        }
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Runs at once up to the first yield, then on later frames.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            if (co.Step()) EngineLoop.coroutines.Add(co);
            return co;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        float until;

        // False once the routine ends or its object is destroyed.
        internal bool Step()
        {
            if (owner == null) return false;
            if (Time.time < until) return true;
            if (!routine.MoveNext()) return false;
            // Any other yielded value, a nested Coroutine included, waits one frame here; Unity
            // waits for a yielded Coroutine to finish.
            if (routine.Current is WaitForSeconds w) until = Time.time + w.seconds;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public void Play()
        {
            if (AudioListener.volume > 0) Debug.Log("Sound: " + clip.name);
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
        // Screen and world share one plane here.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Canvas : Component
    {
        public Camera worldCamera;
    }

    // As the prefabs hold it: a group starts hidden and lets no click through.
    public class CanvasGroup : Component
    {
        /// <summary>
        /// Unity's own defaults are alpha 1 and blocksRaycasts true.
        /// </summary>
        public float alpha;
        public bool blocksRaycasts;
    }

    public class Animator : Component
    {
        public void SetTrigger(string name) => Debug.Log($"{gameObject.path}: {name}");
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time;
        public static float deltaTime;
    }

    public static class Application
    {
        static string dataPath;
        public static event Action quitting;

        public static string persistentDataPath
        {
            get => dataPath ?? Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? ".";
            set => dataPath = value;
        }

        public static void Quit()
        {
            // The process keeps running after this, unlike a built Unity player.
            Debug.Log("Application.Quit");
            quitting?.Invoke();
        }

        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    // Kept in PlayerPrefs.txt under Application.persistentDataPath, one key=value a line.
    public static class PlayerPrefs
    {
        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Read() => File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") => Read().GetValueOrDefault(key, defaultValue);

        public static void SetString(string key, string value)
        {
            var all = Read();
            all[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(file, all.Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>
        /// A stored value that is not an integer throws here, where Unity returns the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => int.Parse(GetString(key, defaultValue.ToString()));

        public static void SetInt(string key, int value) => SetString(key, value.ToString());
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // A Sprite or AudioClip is named after its path (blank placeholder art). A GameObject is a prefab asset
    // named after the path's last part; its instances get the children listed in Resources/<path>.txt
    // beside the program (one path of child indices a line), where that file exists.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // A path with no asset still gives one here; Unity's Load returns null.
            if (typeof(T) == typeof(GameObject)) return (T)(Object)new GameObject(path.Split('/').Last(), false) { asset = path };
            var asset = (T)Activator.CreateInstance(typeof(T));
            asset.name = path;
            return asset;
        }

        internal static GameObject Build(GameObject asset)
        {
            var g = new GameObject(asset.name) { shaped = true };
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", asset.asset + ".txt");
            foreach (var line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
            {
                var t = g.transform;
                foreach (var i in line.Split('/', StringSplitOptions.RemoveEmptyEntries)) t = t.GetChild(int.Parse(i));
            }
            return g;
        }
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    // The sign-in and achievements service: sign-in accepts; progress is kept here and printed.
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback) => callback(authenticated = true);
        }

        public static ILocalUser localUser = new LocalUser();
        internal static Dictionary<string, double> progress = new Dictionary<string, double>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Social.progress[achievementID] = progress;
            callback(true);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Achievements: " + string.Join(", ", progress.Select(p => $"{p.Key} {p.Value}")));
        }
    }
}
