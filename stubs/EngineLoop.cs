// Stand-in for the Unity engine's player loop, for the example and the tests only: runs frames (Start,
// Update, coroutines, delayed destroys, scene loads) and plays the player's part (keys, clicks, mouse).
namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float frame = 0.05f;
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(float at, Action action)> later = new List<(float, Action)>();

        internal static void Later(float seconds, Action action) => later.Add((Time.time + seconds, action));

        public static IEnumerable<GameObject> roots => GameObject.live.Where(g => g.transform.parent == null);

        public static void Run(float seconds)
        {
            for (float s = 0; s < seconds; s += frame) Frame();
        }

        static void Frame()
        {
            Time.deltaTime = frame * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var b in GameObject.live.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
            {
                if (b != null && !b.started && (b.started = true)) b.Call("Start");
                if (b != null) b.Call("Update");
            }
            foreach (var c in coroutines.ToList()) if (!c.Step()) coroutines.Remove(c);
            foreach (var l in later.Where(l => l.at <= Time.time).ToList())
            {
                later.Remove(l);
                l.action();
            }
            Input.down.Clear();
            SceneManagement.SceneManager.LoadPending();
        }

        public static void Press(KeyCode key)
        {
            Input.down.Add(key);
            Frame();
        }

        // A click: a toggle flips, an interactable button on an active object is pressed.
        public static bool Click(GameObject g)
        {
            var toggle = g.GetComponents<UI.Toggle>().FirstOrDefault();
            var button = g.GetComponents<UI.Button>().FirstOrDefault();
            if (!g.activeInHierarchy || toggle == null && (button == null || !button.interactable)) return false;
            if (toggle != null) toggle.isOn = !toggle.isOn;
            else button.onClick.Invoke();
            return true;
        }

        public static void Tap(GameObject g) => Drag(g, g.transform.position);

        // The mouse pressed on the object, moved to a world point and released.
        public static void Drag(GameObject g, Vector3 to)
        {
            Input.mousePosition = g.transform.position;
            g.SendMessage("OnMouseDown");
            Input.mousePosition = to;
            g.SendMessage("OnMouseDrag");
            g.SendMessage("OnMouseUp");
        }

        // A root object's name, then child names or indices, joined by '/'.
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            var t = roots.LastOrDefault(g => g.name == parts[0])?.transform;
            foreach (var p in parts.Skip(1))
            {
                t = t?.children.FirstOrDefault(c => c.name == p) ?? (int.TryParse(p, out var i) && i < t?.childCount ? t.children[i] : null);
            }
            return t?.gameObject;
        }
    }
}
