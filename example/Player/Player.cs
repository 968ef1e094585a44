// The Player: plays the engine's part for the game's code. It registers a builder for each scene the game
// loads, sets the identity, data paths and screen, runs frames at a fixed step and reads commands:
//   click NAME [N] | touch X Y | drag X1 Y1 X2 Y2 | pinch X Y FROM TO | key escape | wait SECONDS | show | quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player
{
    /// <summary>
    /// Thirty frames per simulated second. The "wait" command turns seconds into frames with this
    /// value.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    public bool Ended => Host.quitRequested;

    public static void Main(string[] args)
    {
        var player = new Player(args, Console.Out);
        string line;
        while (!player.Ended && (line = Console.ReadLine()) != null) player.Command(line);
        player.Quit();
    }

    // args: [--scene NAME] [--data DIR]
    public Player(string[] args, TextWriter output)
    {
        Debug.output = output;
        string scene = "update", data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "uhog-player");
        // Arguments are read in pairs. A trailing name with no value is ignored, and an unknown
        // name skips its value along with it.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--scene") scene = args[i + 1];
            else if (args[i] == "--data") data = args[i + 1];
        }
        Application.identifier = "com.gamestudio.uhog.hidden.objects.mysticlands";
        Application.persistentDataPath = data;
        Directory.CreateDirectory(data); // the engine's data folder always exists
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Screen.SetResolution(1080, 1920, true);
        PlayerPrefs.Reload();
        Scenes.Register();
        // Runtime initializers run before the first scene loads. Two frames then run before any
        // command is read.
        Host.RunRuntimeInitializers(typeof(SceneController).Assembly);
        Host.LoadScene(scene);
        Step(2);
    }

    public void Command(string line)
    {
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with "#" are skipped without being echoed.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        Debug.output.WriteLine("> " + line.Trim());
        switch (words[0])
        {
            case "click": Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1); break;
            case "touch": Touch(new Vector2(Number(words[1]), Number(words[2]))); break;
            case "drag": Fingers((new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])))); break;
            case "pinch":
                // FROM and TO are finger spacings, and each finger sits half of that on either
                // side of X on the same row. For example, "pinch 500 900 100 300" moves the
                // fingers from 450 and 550 out to 350 and 650.
                float x = Number(words[1]), y = Number(words[2]), from = Number(words[3]) / 2, to = Number(words[4]) / 2;
                Fingers((new Vector2(x - from, y), new Vector2(x - to, y)), (new Vector2(x + from, y), new Vector2(x + to, y)));
                break;
            // Keys other than escape are ignored without a message.
            case "key": if (words[1] == "escape") { Input.SetKeyDown(KeyCode.Escape); Step(1); } break;
            // Seconds are rounded to whole frames, with at least one frame. "wait 0.5" runs 15
            // frames; "wait 0.01" rounds to 0 and is raised to 1.
            case "wait": Step(Mathf.Max(1, Mathf.RoundToInt(Number(words[1]) / FrameTime))); break;
            case "show": Debug.output.Write(Show()); break;
            case "quit": Application.Quit(); break;
            default: Debug.output.WriteLine("unknown command: " + words[0]); break;
        }
    }

    public void Quit() => Host.Shutdown();

    /// <summary>
    /// Parsed with the invariant culture, so "0.5" reads the same under any system locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, System.Globalization.CultureInfo.InvariantCulture);

    static void Step(int frames)
    {
        // Stops early once a quit is requested, so no frame runs after the game has asked to quit.
        for (int i = 0; i < frames && !Host.quitRequested; i++) Host.Step(FrameTime);
    }

    /// <summary>
    /// The path runs from the root down, for example "Canvas/Panel/Play".
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>
    /// Matches the exact name, the full path, or a path ending in "/" plus the name. The order of
    /// Host.SceneObjects decides which match is the N-th.
    /// </summary>
    static List<GameObject> Matching(string name) =>
        Host.SceneObjects().Where(g => g.activeInHierarchy && (g.name == name || PathOf(g.transform) == name || PathOf(g.transform).EndsWith("/" + name))).ToList();

    // The N-th active object of that name or path: its button is clicked through the event system; else it gets
    // the mouse down and up; else it is touched at its screen position.
    void Click(string name, int n)
    {
        var found = Matching(name);
        // N counts from 1. When there are fewer matches, only a message is printed and nothing is
        // clicked.
        if (found.Count < n) { Debug.output.WriteLine("no active object " + name + (n > 1 ? " #" + n : "")); return; }
        var go = found[n - 1];
        var button = go.GetComponent<Button>();
        var screen = ScreenPosition(go);
        if (button != null)
        {
            // A disabled button is reported and left alone; it does not fall back to a touch.
            if (!button.enabled) { Debug.output.WriteLine(name + " is not enabled"); return; }
            // When there is no current event system, the selection step is skipped.
            EventSystem.current?.SetSelectedGameObject(go);
            button.onClick.Invoke();
            Input.SetTouch(screen, TouchPhase.Ended); // the tap that clicked it, as the scripts see it in that frame
            Step(1);
        }
        else if (go.GetComponents<MonoBehaviour>().Any(m => HasMouseHandler(m)))
        {
            Input.SetTouch(screen, TouchPhase.Began); // the finger that taps it, as the scripts see it in these frames
            // Sent to every behaviour on the object, not only to the ones that have a handler.
            foreach (var m in go.GetComponents<MonoBehaviour>()) Host.Send(m, "OnMouseDown");
            Step(1);
            Input.SetTouch(screen, TouchPhase.Ended);
            foreach (var m in go.GetComponents<MonoBehaviour>()) Host.Send(m, "OnMouseUp");
            Step(1);
        }
        else Touch(screen);
    }

    static bool HasMouseHandler(MonoBehaviour m) =>
        m.GetType().GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null ||
        m.GetType().GetMethod("OnMouseUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null;

    // A world object's screen position (the middle of what its renderer draws, else its position) through the main
    // camera; a UI object's position is already in screen pixels.
    static Vector3 ScreenPosition(GameObject go) =>
        go.transform is RectTransform || Camera.main == null ? go.transform.position
        : Camera.main.WorldToScreenPoint(go.GetComponent<Renderer>()?.bounds.center ?? go.transform.position);

    void Touch(Vector2 position)
    {
        Input.SetTouch(position, TouchPhase.Began);
        Step(1);
        Input.SetTouch(position, TouchPhase.Ended);
        Step(1);
    }

    // Fingers that go down at their first points, move to their last over some frames and lift there.
    static void Fingers(params (Vector2 from, Vector2 to)[] fingers)
    {
        const int moves = 10;
        // Twelve frames: frame 0 is Began at the start points, frames 1 to 10 are Moved, each a
        // tenth of the way, and frame 11 is Ended at the end points. Only Moved frames carry a
        // delta, which is (to - from) / 10.
        for (int i = 0; i <= moves + 1; i++)
        {
            var phase = i == 0 ? TouchPhase.Began : i <= moves ? TouchPhase.Moved : TouchPhase.Ended;
            Input.SetTouches(fingers.Select(f => new UnityEngine.Touch { phase = phase,
                position = f.from + (f.to - f.from) * (Mathf.Min(i, moves) / (float)moves),
                deltaPosition = phase == TouchPhase.Moved ? (f.to - f.from) / moves : default }).ToArray());
            Step(1);
        }
    }

    // The screen as text: each visible text, each active button and the sprite of each active renderer or image
    // (not an object scaled to nothing, nor a graphic faded out).
    public static string Show()
    {
        var lines = new List<string> { "== scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name };
        // Objects whose world scale is zero on x or y are left out.
        foreach (var go in Host.SceneObjects().Where(g => g.activeInHierarchy && g.transform.lossyScale.x != 0 && g.transform.lossyScale.y != 0))
        {
            string path = PathOf(go.transform);
            foreach (var c in go.GetComponents<Component>())
            {
                // A fully transparent graphic is skipped before its type is checked.
                if (c is Graphic g && g.color.a == 0) continue;
                // Newlines become " | " so that each entry stays on one output line.
                if (c is TMPro.TMP_Text tmp && tmp.enabled && !string.IsNullOrEmpty(tmp.text)) lines.Add("text   " + path + ": " + tmp.text.Replace("\n", " | "));
                else if (c is Text text && text.enabled && !string.IsNullOrEmpty(text.text)) lines.Add("text   " + path + ": " + text.text.Replace("\n", " | "));
                else if (c is Button b && b.enabled) lines.Add("button " + path);
                else if (c is SpriteRenderer sr && sr.enabled && sr.sprite != null) lines.Add("sprite " + path + ": " + sr.sprite.name);
                else if (c is Image img && img.enabled && img.sprite != null) lines.Add("image  " + path + ": " + img.sprite.name);
            }
        }
        return string.Join("\n", lines) + "\n";
    }
}
