// Stand-ins for Unity's UI (UnityEngine.Events, UnityEngine.UI), scene loading (UnityEngine.SceneManagement)
// and TextMesh Pro (TMPro): only the members that the project calls. Nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        event Action calls;
        public void AddListener(Action call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T>
    {
        event Action<T> calls;
        public void AddListener(Action<T> call) => calls += call;
        public void Invoke(T arg) => calls?.Invoke(arg);
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
        public Image image => GetComponent<Image>();
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color32 color = new Color32(255, 255, 255, 255);
        public float fillAmount = 1;
    }

    public class Text : Component
    {
        public string text = "";
        public int fontSize;
    }

    public class Toggle : Component
    {
        bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // The example or a test registers how a scene is built.
        public static void Register(string name, Action build) => builders[name] = build;

        // Loads at the end of the frame: the scene's objects are destroyed, then the new one is built.
        public static void LoadScene(string name) => pending = name;

        internal static void LoadPending()
        {
            if (pending == null) return;
            var name = pending;
            pending = null;
            foreach (var g in GameObject.live.ToList()) g.Kill();
            sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
            builders[name]();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
    }
}
