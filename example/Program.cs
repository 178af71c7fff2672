// The start: loads the level and turns typed commands (a file named as the first argument, or
// standard input) into the player's mouse and keyboard, runs frames and prints what the game shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The last printed values. Report prints a line only when its value has changed, unless it is
    /// asked for everything.
    /// </summary>
    static string lastScene, lastScore, lastTitle, lastWarning;
    /// <summary>
    /// How many Host.Logs entries have already been scanned, so each error prints once.
    /// </summary>
    static int logsShown;

    /// <summary>
    /// Used only for an empty input. It clicks at BeaconSpot, selects SmallBomb and clicks at
    /// BombSpot, presses B, waits three seconds and prints the full state.
    /// </summary>
    static readonly string[] DefaultRun =
    {
        Click("click", Level.BeaconSpot), "select SmallBomb", Click("click", Level.BombSpot), "key B", "wait 3", "show",
    };

    /// <summary>
    /// Invariant formatting keeps "." as the decimal point, so Numbers parses it back. BombSpot
    /// gives "click -1.5 0 0".
    /// </summary>
    static string Click(string word, Vector3 p) => FormattableString.Invariant($"{word} {p.x} {p.y} {p.z}");

    static int Main(string[] args)
    {
        // Exit code 2 marks a missing command file.
        if (args.Length > 0 && !File.Exists(args[0]))
        {
            Console.WriteLine("no such file: " + args[0]);
            return 2;
        }
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        Level.Register();
        Host.LoadFirstScene(2);
        // Puts the mouse over the beacon spot before the first 0.1 seconds of play.
        Input.mousePosition = Camera.main.WorldToScreenPoint(Level.BeaconSpot);
        Host.Run(0.1f);
        Show();
        string line = input.ReadLine();
        // Only an input with no lines at all plays the default run. A first line that is blank or
        // a comment does not trigger it.
        if (line == null)
        {
            Console.WriteLine("(no input: playing the default run)");
            foreach (string command in DefaultRun) Run(command);
        }
        // The first line, already read above, runs here, followed by the rest.
        for (; line != null; line = input.ReadLine()) Run(line);
        return 0;
    }

    public static void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        Console.WriteLine("> " + line);
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // rest keeps everything after the command word, inner spaces included, so button can take
        // a name with spaces.
        string rest = line.Substring(w[0].Length).Trim();
        w[0] = w[0].ToLowerInvariant();
        switch (w[0])
        {
            case "select":
                if (!Enum.TryParse(rest, true, out Tool.ToolTypes type)) { Console.WriteLine("unknown tool: " + rest); return; }
                // Picks the toolbar button whose Tool has the chosen type. When none is found, a
                // message is printed instead of a press.
                ToolsButton tb = UnityEngine.Object.FindObjectsOfType<ToolsButton>().FirstOrDefault(b => b.toolAsset.type == type);
                if (tb == null) Console.WriteLine("no toolbar button for " + type);
                else if (!Press(tb.GetComponent<Button>())) Console.WriteLine("the " + type + " button is disabled");
                Host.Frame();
                break;
            case "click":
            case "rclick":
                if (!Numbers(w, 3, out float[] p)) return;
                // The world point is mapped through the main camera. With no camera, the mouse
                // goes to the screen origin.
                Input.mousePosition = Camera.main != null ? Camera.main.WorldToScreenPoint(new Vector3(p[0], p[1], p[2])) : Vector3.zero;
                int button = w[0] == "click" ? 0 : 1;
                // One frame each before, during and after the press, so scripts see the button go
                // down and come up on separate frames.
                Host.Frame();
                Input.SetMouseButton(button, true);
                Host.Frame();
                Input.SetMouseButton(button, false);
                Host.Frame();
                break;
            case "key":
            case "hold":
                if (w.Length < 2 || !Enum.TryParse(w[1], true, out KeyCode key)) { Console.WriteLine("unknown key: " + rest); return; }
                // key leaves seconds at 0, so only the press and release frames pass between down
                // and up.
                float seconds = 0;
                if (w[0] == "hold" && (w.Length < 3 || !float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)))
                {
                    Console.WriteLine("hold needs a key and a number of seconds: " + line);
                    return;
                }
                Input.SetKey(key, true);
                Host.Frame();
                Host.Run(seconds);
                Input.SetKey(key, false);
                Host.Frame();
                break;
            case "button":
                // GameObject.Find returns only active objects. A button on an inactive canvas,
                // such as Next Level before it is shown, is reported as missing.
                Button b = GameObject.Find(rest)?.GetComponent<Button>();
                if (b == null) Console.WriteLine("no button named " + rest);
                else if (!Press(b)) Console.WriteLine("the button " + rest + " is not clickable");
                Host.Frame();
                break;
            case "wait":
                if (!Numbers(w, 1, out float[] t)) return;
                Host.Run(t[0]);
                break;
            case "show":
                Show();
                return;
            default:
                Console.WriteLine("unknown command: " + w[0] + " (select, click, rclick, key, hold, button, wait, show)");
                return;
        }
        // Every command that gets here prints what changed. show, unknown commands and bad
        // arguments return before this.
        Report(false);
    }

    // As Unity's event system does, a script error in a button's handler is logged and play goes on.
    static bool Press(Button b)
    {
        // A frame first, then the press. A false result is reported by the callers, while a thrown
        // exception still counts as pressed.
        Host.Frame();
        try { return b.Press(); }
        catch (Exception e) { Debug.LogException(e); return true; }
    }

    static bool Numbers(string[] w, int count, out float[] values)
    {
        values = new float[count];
        // Reads count numbers after the command word. "wait 3" gives values[0] = 3, while "click 1
        // 2" fails at the third number and prints the usage line.
        for (int i = 0; i < count; i++)
            if (w.Length <= i + 1 || !float.TryParse(w[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
            {
                Console.WriteLine(w[0] + " needs " + count + " number" + (count > 1 ? "s" : "") + ": " + string.Join(" ", w));
                return false;
            }
        return true;
    }

    // Prints what changed on screen: the scene, the score line, the winning canvas, a new warning;
    // and, as a console would, each new error and exception (with the line it came from).
    static void Report(bool all)
    {
        // Only new entries starting "Error: " or "Exception: " are printed, each cut to its first
        // two lines joined by a space.
        foreach (string entry in Host.Logs.Skip(logsShown).Where(l => l.StartsWith("Error: ") || l.StartsWith("Exception: ")))
            Console.WriteLine(string.Join(" ", entry.Split('\n').Take(2).Select(l => l.Trim())));
        logsShown = Host.Logs.Count;
        string scene = SceneManager.GetActiveScene().name;
        if (all || scene != lastScene) Console.WriteLine("scene: " + scene);
        lastScene = scene;

        PointSystem ps = PointSystem.instance;
        if (ps != null)
        {
            // A score text whose green channel is below 0.1 is printed with FAILED.
            string score = ps.scoreText.text + (ps.scoreText.color.g < 0.1f ? " FAILED" : "");
            if (score != "" && (all || score != lastScore)) Console.WriteLine(score);
            lastScore = score;
            // The title counts only while the winning canvas group is visible (alpha above 0). The
            // first Text below that canvas is Title, as laid out in Common.
            string title = ps.winningCanvasPrefab.GetComponent<CanvasGroup>().alpha > 0
                ? ps.winningCanvasPrefab.GetComponentInChildren<Text>().text : "";
            if (title != "" && (all || title != lastTitle)) Console.WriteLine(title);
            lastTitle = title;
        }

        Transform warning = FeedbackManager.instance != null ? FeedbackManager.instance.transform.Find("Feedback Canvas/Warning") : null;
        string shown = warning != null && warning.gameObject.activeSelf ? warning.GetComponent<TextMeshProUGUI>().text : "";
        if (shown != "" && (all || shown != lastWarning)) Console.WriteLine("warning: " + shown);
        lastWarning = shown;
    }

    static void Show()
    {
        // Prints the full state, then the tool counts, the unlocked tools and three PlayerPrefs
        // ints, which read 0 when a key is unset.
        Report(true);
        PointSystem ps = PointSystem.instance;
        if (ps != null)
            Console.WriteLine($"tools left: beacon {ps.beaconAmount}, bombs {ps.bombsAmount}, balloons {ps.habAmount}, grapples {ps.grappleAmount}, support poles {ps.supportAmount}, warp zones {ps.warpAmount}, scalers {ps.scalerAmount}");
        if (ToolManager.instance != null)
            Console.WriteLine("unlocked tools: " + string.Join(", ", ToolManager.instance.unlockedTools.Select(t => t.name)));
        Console.WriteLine($"MetaData {PlayerPrefs.GetInt("MetaData")}, FarthestLevel {PlayerPrefs.GetInt("FarthestLevel")}, mediumBomb {PlayerPrefs.GetInt("mediumBomb")}");
    }
}
