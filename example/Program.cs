// The start: does the engine's part and no more. It builds scene "Main", registers "Game", runs frames
// and reads typed commands from standard input (see README.md).
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

Scenes.Register(Environment.GetEnvironmentVariable("TIME_SERVER"));
var quit = false;
// Application.Quit raises this, so the command loop ends after the current command.
Application.quitting += () => quit = true;
SceneManager.LoadScene("Main");
// A first 0.1 s of frames lets the scene set itself up before any command is read.
EngineLoop.Run(0.1f);

string line;
while (!quit && (line = Console.ReadLine()) != null)
{
    // At most two parts, so a path containing spaces stays whole in argument.
    var command = line.Trim().Split(' ', 2);
    var argument = command.Length > 1 ? command[1].Trim() : "";
    try
    {
        switch (command[0])
        {
            case "show":
                foreach (var root in argument == "" ? EngineLoop.roots.ToList() : new List<GameObject> { Find(argument) })
                    Show(root.transform, 0);
                break;
            case "click":
                if (!EngineLoop.Click(Find(argument)))
                    Console.WriteLine("nothing to click on " + argument);
                break;
            case "back":
                EngineLoop.Press(KeyCode.Escape);
                break;
            case "wait":
                // InvariantCulture reads "0.5" as half a second whatever the machine's locale.
                EngineLoop.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "tap":
                EngineLoop.Tap(Find(argument));
                break;
            case "drag":
                var ends = argument.Split("->");
                // The drop point is the second object's world position, as in "A -> B".
                EngineLoop.Drag(Find(ends[0].Trim()), Find(ends[1].Trim()).transform.position);
                break;
            case "quit":
                quit = true;
                break;
            case "":
                break;
            default:
                Console.WriteLine("commands: show [PATH], click PATH, back, wait SECONDS, tap PATH, drag PATH -> PATH, quit");
                break;
        }
    }
    catch (ArgumentException e)
    {
        // A bad path only prints its message; the loop goes on.
        Console.WriteLine(e.Message);
    }
    // Every command, even an unknown one, gets 0.1 s of frames before the next is read.
    EngineLoop.Run(0.1f);
}

GameObject Find(string path) => EngineLoop.Find(path) ?? throw new ArgumentException("no object " + path);

// One line an object, indented by depth: its name, then what it shows.
void Show(Transform t, int depth)
{
    var g = t.gameObject;
    var parts = new List<string> { new string(' ', depth * 2) + g.name };
    if (!g.activeSelf)
        parts.Add("(inactive)");
    foreach (var c in g.GetComponents<Component>())
    {
        switch (c)
        {
            case Text text when text.text != "":
                parts.Add($"\"{text.text}\"");
                break;
            case TextMeshProUGUI text when text.text != "":
                parts.Add($"\"{text.text}\"");
                break;
            case Image image:
                parts.Add(image.sprite == null ? "image" : "sprite " + image.sprite.name);
                if (image.color.a != 255)
                    parts.Add("alpha " + image.color.a);
                if (image.fillAmount != 1)
                    parts.Add("fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
                break;
            case Toggle toggle:
                parts.Add(toggle.isOn ? "[on]" : "[off]");
                break;
            case Button button when !button.interactable:
                parts.Add("(disabled)");
                break;
            case CanvasGroup group:
                parts.Add("alpha " + group.alpha.ToString(CultureInfo.InvariantCulture));
                break;
        }
    }
    Console.WriteLine(string.Join(" ", parts));
    // Children follow their parent in child order, two spaces deeper each level.
    for (int i = 0; i < t.childCount; i++)
        Show(t.GetChild(i), depth + 1);
}
