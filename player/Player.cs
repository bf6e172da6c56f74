// The start: does the host's part of the engine stand-in. It builds the game scene (or the lines
// example) in code, then runs frames from commands read one a line from standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Vectrosity;

public static class Player
{
    /// <summary>
    /// A first argument of "lines" builds the lines example; anything else, including no argument,
    /// builds the game scene. Text after a '#' on an input line is dropped before the command runs,
    /// so input files can carry comments.
    /// </summary>
    public static void Main(string[] inArgs)
    {
        if (inArgs.Length > 0 && inArgs[0] == "lines")
            BuildLinesScene();
        else
            BuildGameScene();

        string line;
        // Engine.mQuit is checked before each read, so once a frame calls Application.Quit no
        // further line is consumed.
        while (!Engine.mQuit && (line = Console.ReadLine()) != null)
            Run(line.Split('#')[0].Trim());
    }

    /// <summary>
    /// The object is made inactive before any component is added, so its behaviours get no Awake
    /// and frames skip it. Instantiate wakes only the active clones.
    /// </summary>
    static Transform Prefab(string inName)
    {
        GameObject prefab = new GameObject(inName);
        prefab.SetActive(false);
        return prefab.transform;
    }

    /// <summary>
    /// The game scene: the camera, the prefabs, the Game object and the WebWriteCurves object.
    /// </summary>
    public static void BuildGameScene()
    {
        // Camera.main gives the first Camera found in creation order, so GlobalGameState.Start
        // moves this camera and Show projects through it.
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraClickHandler>();

        Transform junction = Prefab("Junction");
        junction.gameObject.AddComponent<MeshRenderer>();
        junction.gameObject.AddComponent<SphereCollider>();
        junction.gameObject.AddComponent<JunctionState>();
        // With the SphereCollider radius of 0.5, this scale gives each junction a hit sphere of
        // radius 25 in Physics.Raycast, and Show reports its size as 50.
        junction.localScale = new Vector3(50, 50, 50);

        Transform selector = Prefab("Selector");
        selector.gameObject.AddComponent<MeshRenderer>();
        selector.gameObject.AddComponent<SphereCollider>();
        selector.gameObject.AddComponent<SelectorState>();

        Transform pulse = Prefab("Pulse");
        pulse.gameObject.AddComponent<MeshRenderer>();
        // The pulse's scale curve runs 0 at the start, 1 halfway and 0 at the end.
        pulse.gameObject.AddComponent<MovePulse>().ScaleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

        // GlobalGameState.Start runs only at the first frame, so the prefab fields set just below
        // are in place when it uses them.
        GameObject game = new GameObject("Game");
        GlobalGameState state = game.AddComponent<GlobalGameState>();
        state.Junction = junction;
        state.Pulse = pulse;
        game.AddComponent<SelectorHandler>().Selector = selector;
        UIElements ui = game.AddComponent<UIElements>();
        ui.CustomSkin = new GUISkin();
        ui.CustomSkinDisabled = new GUISkin();
        // Blank placeholders for the logo art.
        ui.JaltadorLogo = new Texture2D(150, 50) { name = "logo" };
        ui.JaltadorLogoActive = new Texture2D(150, 50) { name = "logo-hover" };

        new GameObject("WebWriteCurves").AddComponent<WebWriteCurves>().WebAddress = "http://www.levels.example/xml/";
    }

    public static void BuildLinesScene()
    {
        // Where a new scene's camera stands, back from the origin.
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 1, -10);
        GameObject lines = new GameObject("Lines");
        lines.AddComponent<MeshRenderer>();
        lines.AddComponent<RandomLines>();
    }

    static void Frame()
    {
        if (!Engine.mQuit)
            Engine.RunFrame();
    }

    static void Run(string inCommand)
    {
        string[] words = inCommand.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        switch (words[0])
        {
            case "frames":
                // "frames 3" runs three frames; a count of zero or less runs none.
                for (int i = int.Parse(words[1]); i > 0; i--)
                    Frame();
                break;
            case "mouse":
                // Coordinates are screen pixels with the origin at the bottom left, parsed with
                // the invariant culture so a '.' decimal works under any locale.
                Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                break;
            case "down":
            case "up":
                // This only sets the held state. GetMouseButtonDown and GetMouseButtonUp compare
                // it with the state at the end of the previous frame, so a frame must run before
                // either is seen.
                Input.SetMouseButton(words[0] == "down");
                break;
            case "click":
                // "click 512 384" moves the cursor, then runs one frame where the press is new
                // (button down) and one where it ends (button up).
                Run(string.Format("mouse {0} {1}", words[1], words[2]));
                Input.SetMouseButton(true);
                Frame();
                Input.SetMouseButton(false);
                Frame();
                break;
            case "keys":
                // Only key names in the stub's KeyCode parse. Keys hold for the next frame only,
                // because EndFrame clears them.
                Input.SetKeys(words.Skip(1).Select(key => Enum.Parse<KeyCode>(key)));
                break;
            case "type":
                // Everything after "type " becomes the next frame's text. A literal backslash-b
                // pair becomes a backspace character, which TextField treats as deleting one
                // character.
                Input.inputString = inCommand.Substring(5).Replace("\\b", "\b");
                break;
            case "send":
                GameObject.Find(words[1]).SendMessage(words[2]);
                break;
            case "screen":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + inCommand);
                break;
        }
    }

    /// <summary>
    /// What the last frame showed: GUI controls, objects whose renderer is on, drawn lines.
    /// </summary>
    static void Show()
    {
        // Time.time is shown to three decimals, e.g. 1.000 s after sixty frames of 1/60 s.
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "screen at {0:0.000} s", Time.time));
        foreach (string control in Engine.mShown)
            Console.WriteLine("gui " + control);
        Camera cam = Camera.main;
        // Only renderers on active objects are listed, so the inactive prefabs never appear. A
        // renderer that is switched off is skipped as well.
        foreach (Renderer shown in UnityEngine.Object.FindObjectsOfType(typeof(Renderer)))
        {
            if (!shown.enabled)
                continue;
            Vector3 at = cam.WorldToScreenPoint(shown.transform.position);
            // The size is localScale.x, and the material part lists its set colours. When no
            // colour is set, TrimEnd drops the trailing space.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "object {0} {1:0} {2:0} size {3:0.#####} {4}", shown.gameObject.name, at.x, at.y, shown.transform.localScale.x, shown.material).TrimEnd());
        }
        foreach (VectorLine drawn in VectorLine.mDrawnLines)
        {
            // Each drawn line is reported by the screen positions of its first and last points.
            Vector2 first = drawn.ScreenPoint(0), last = drawn.ScreenPoint(drawn.pointCount - 1);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "line {0} {1:0} {2:0} {3:0} {4:0}", drawn.name, first.x, first.y, last.x, last.y));
        }
    }
}
