// The host: plays the Unity player's part for the start class. It makes what the scene would hold
// (the main camera and the start object), then reads commands, one a line, from standard input.
using System;
using System.Globalization;
using System.IO;
using FairyGUI;
using Mono;
using UnityEngine;

public static class Program
{
    private const string Help = "commands: run N | seconds S | click PATH (a check button toggles) | type PATH TEXT | mouse down|move|up [X Y] | key K | screen | quit";

    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            // The optional first argument chooses the data folder, made absolute; it is created in
            // either case before the start object exists.
            Application.persistentDataPath = Path.GetFullPath(args[0]);
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>().orthographic = true;
        new GameObject("Init").AddComponent<Init>();
        Console.WriteLine(Help);
        string line;
        // End of input stops the host just as quit does.
        while ((line = Console.ReadLine()) != null)
        {
            // At most three pieces: the command, its first argument, and the rest untouched. "type
            // Form/name hello world" gives ["type", "Form/name", "hello world"], and "mouse down
            // 10 20" leaves "10 20" for mouse to split.
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without echo.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            try
            {
                if (!Run(words))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
    }

    private static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "run":
                Frames(int.Parse(words[1]));
                break;
            case "seconds":
                // Counts 60 frames per second, truncated: "seconds 0.5" runs 30 frames, and
                // "seconds 0.01" runs none.
                Frames((int)(float.Parse(words[1], CultureInfo.InvariantCulture) * 60));
                break;
            case "click":
                // Invokes the click handlers directly, with no pointer events, then runs one frame
                // so the effects take place.
                Find(words[1]).onClick.Call();
                Frames(1);
                break;
            case "type":
                GObject input = Find(words[1]);
                // The text is set before submit fires; with no TEXT the field is emptied.
                input.text = words.Length > 2 ? words[2] : "";
                input.asTextInput.onSubmit.Call();
                Frames(1);
                break;
            case "mouse":
                // Coordinates are optional; without them the mouse keeps its last position.
                if (words.Length > 2)
                {
                    string[] xy = words[2].Split(' ');
                    Input.mousePosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
                }
                // "move" only repositions; "down" presses the left button, and any other word,
                // such as "up", releases it.
                if (words[1] != "move")
                {
                    Input.SetKey(KeyCode.Mouse0, words[1] == "down");
                }
                Frames(1);
                break;
            case "key":
                // Case-insensitive name, so "key escape" means Escape. The key is held for one
                // frame and released for the next, so both the press and the release are seen.
                KeyCode key = Enum.Parse<KeyCode>(words[1], true);
                Input.SetKey(key, true);
                Frames(1);
                Input.SetKey(key, false);
                Frames(1);
                break;
            case "screen":
                PrintUI(GRoot.inst, "");
                PrintRoles();
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine(Help);
                break;
        }
        return true;
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step();
        }
    }

    /// <summary>
    /// PATH is child names joined by '/': the first is looked for anywhere on screen, the rest one
    /// level at a time below it.
    /// </summary>
    private static GObject Find(string path)
    {
        string[] names = path.Split('/');
        // The first name is searched for anywhere among on-stage objects, and each later name only
        // among the direct children of the previous match. A non-component along the way gives
        // null and then the exception. Example: "Main/btnStart" finds a visible Main, then its
        // child btnStart.
        GObject found = FindVisible(GRoot.inst, names[0]);
        for (int i = 1; i < names.Length && found != null; i++)
        {
            found = found.asCom?.GetChild(names[i]);
        }
        return found ?? throw new ArgumentException("no UI object " + path);
    }

    private static GObject FindVisible(GComponent parent, string name)
    {
        // Scans from the last child, which is drawn in front, and searches each child's subtree
        // before the earlier siblings, so the frontmost object wins when names repeat.
        for (int i = parent.numChildren - 1; i >= 0; i--)
        {
            GObject child = parent.GetChildAt(i);
            // Objects off stage are skipped along with everything below them.
            if (!child.onStage)
            {
                continue;
            }
            if (child.name == name)
            {
                return child;
            }
            GObject inner = child.asCom == null ? null : FindVisible(child.asCom, name);
            if (inner != null)
            {
                return inner;
            }
        }
        return null;
    }

    private static void PrintUI(GComponent parent, string indent)
    {
        for (int i = 0; i < parent.numChildren; i++)
        {
            GObject child = parent.GetChildAt(i);
            // Objects off stage or fully transparent are left out, together with their subtrees;
            // the rest print in child order, indented two spaces per level.
            if (!child.onStage || child.alpha <= 0)
            {
                continue;
            }
            string state = child.asButton != null && child.asButton.selected ? " [on]" : "";
            string text = string.IsNullOrEmpty(child.text) ? "" : " \"" + child.text + "\"";
            Console.WriteLine($"{indent}{child.name}{state}{text}");
            if (child.asCom != null)
            {
                PrintUI(child.asCom, indent + "  ");
            }
        }
    }

    private static void PrintRoles()
    {
        GamePlayComponent game = GamePlayComponent.Instance;
        // Prints nothing until a gameplay component with its role list exists.
        if (game?.allRoleComponents == null)
        {
            return;
        }
        Console.WriteLine($"roles ({(Core.Define.AIModel ? "backdrop" : "match")}):");
        foreach (RoleComponent role in game.allRoleComponents)
        {
            // Disposed roles and roles without info are skipped.
            if (role.IsDisposed || role.roleInfo == null)
            {
                continue;
            }
            Vector3 p = role.transform.position;
            // Invariant culture with one decimal. Non-enemy roles are tagged "(you)", a role
            // without a trail component shows trail 0, and dead roles are suffixed "dead".
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0}{1} at ({2:0.0}, {3:0.0}) kills {4} trail {5:0.0}{6}",
                role.roleInfo.name, role.isEnemy ? "" : " (you)", p.x, p.y, role.roleInfo.killCount,
                role.trailComponent?.trailRenderer.time ?? 0, role.roleInfo.isAlive ? "" : " dead"));
        }
    }
}
