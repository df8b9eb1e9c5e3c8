// The console host: it does the engine's part that Unity would do for this game, and no more. It builds the
// scenes' objects in code, as the editor's scenes would hold them, wires the scripts' public fields, runs the
// frames, and turns typed lines into button taps, the back key and the physics engine's messages.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    const string Help = "commands: tap NAME [ARG], key Escape, wait SECONDS, hole, terrain, show";
    public static MainMenu menu;
    public static GamePlayMedium course;
    static GameObject hole, terrain;

    public static void Main()
    {
        Start();
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null;) Command(line);
    }

    /// <summary>Loads scene 0, the menu, and runs its first frame.</summary>
    public static void Start()
    {
        Engine.buildScene = Build;
        Engine.quit = false;
        Application.LoadLevel(0);
        Engine.Frame();
    }

    public static void Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "tap" when words.Length > 1 && Tap(words[1], words.ElementAtOrDefault(2)):
                break;
            case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Engine.Press(key);
                break;
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                for (var frames = MathF.Round(seconds / Engine.step); frames > 0; frames--) Engine.Frame();
                return;
            case "hole" when course != null:
                course.ball.gameObject.SendMessage("OnTriggerEnter", hole.GetComponent<Collider>());
                break;
            case "terrain" when course != null:
                course.ball.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = terrain });
                break;
            case "show":
                Console.WriteLine(menu != null ? ShowMenu() : ShowCourse());
                return;
            default:
                Console.WriteLine(Help);
                return;
        }
        Engine.Frame();
    }

    /// <summary>A button's click event: the public method of the scene's script, with its int or bool argument.</summary>
    static bool Tap(string name, string arg)
    {
        MonoBehaviour script = menu != null ? menu : course;
        var method = script.GetType().GetMethod(name);
        if (method == null || !method.DeclaringType.IsSubclassOf(typeof(MonoBehaviour))) return false;
        object[] args = null;
        if (method.GetParameters() is [var parameter])
        {
            if (parameter.ParameterType == typeof(int) && int.TryParse(arg, out var number)) args = new object[] { number };
            else if (parameter.ParameterType == typeof(bool) && bool.TryParse(arg, out var on)) args = new object[] { on };
            else return false;
        }
        method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        return true;
    }

    static T Make<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static GameObject Hidden(string name)
    {
        var hidden = new GameObject(name);
        hidden.SetActive(false);
        return hidden;
    }

    static GameObject Panel(string name)
    {
        var group = Make<CanvasGroup>(name);
        group.alpha = 0;
        group.blocksRaycasts = false;
        return group.gameObject;
    }

    static void Build(int index)
    {
        menu = null;
        course = null;
        if (index == 0)
        {
            menu = Make<MainMenu>("Menu");
            menu.loginPanel = Panel("login");
            menu.recordsPanel = Panel("records");
            menu.quitPanel = Panel("quit");
            menu.selectModePanel = Panel("select mode");
            menu.selectCoursePanel = Panel("select course");
            menu.holesPanel = Panel("holes");
            menu.loginButton = Make<Button>("Login");
            menu.close = Make<Button>("Close");
            menu.removeadsbutton = Make<Button>("RemoveAds");
        }
        else
        {
            course = index == 1 ? BuildCourse<GamePlayEasy>() : BuildCourse<GamePlayMedium>();
        }
    }

    static T BuildCourse<T>() where T : GamePlayMedium, new()
    {
        var ball = Make<Rigidbody>("Ball");
        ball.mass = 10;
        ball.drag = 1.5f;
        ball.gameObject.AddComponent<AudioSource>();
        var play = ball.gameObject.AddComponent<T>();
        play.ball = ball;
        play.powerBar = Make<Image>("PowerBar");
        play.inHoleSound = new AudioClip("ball in hole");
        play.hitSound = new AudioClip("hit");
        play.gui = new GameObject("Controls");
        play.scoreCard = Hidden("ScoreCard");
        play.playAgainButton = Hidden("PlayAgain");
        play.quitPanel = Panel("QuitPanel");
        play.totalScoreText = Make<Text>("Total");
        play.scoreText = Make<Text>("Shots");
        play.parText = Make<Text>("Par");
        play.holeNumberText = Make<Text>("HoleNumber");
        play.main = Make<Camera>("MainCamera");
        play.aerial = Make<Camera>("AerialCamera");
        play.aerial.transform.position = new Vector3(0, 80, -200);
        play.aerial.gameObject.AddComponent<RotateCamera>().target = new GameObject("CourseCentre").transform;
        play.aerial.gameObject.SetActive(false);
        play.holeCameras = Enumerable.Range(1, 18).Select(i => Hidden("HoleCamera" + i).AddComponent<Camera>()).ToArray();
        play.scoreTexts = Enumerable.Range(1, 18).Select(i => Make<Text>("Slot" + i).gameObject).ToArray();
        play.removeadsbutton = Make<Button>("RemoveAds");
        for (var i = 1; i <= 3; i++)
        {
            new GameObject("AimBlock" + i) { tag = "AimBlock" }.AddComponent<MeshRenderer>();
        }
        for (var i = 1; i <= 18; i++)
        {
            var start = new GameObject($"HoleStart{i:00}") { tag = "HoleStart" }.transform;
            start.position = new Vector3(50 * (i % 6), 0, 60 * (i / 6));
            start.rotation = Quaternion.Euler(0, 20 * i, 0);
        }
        hole = new GameObject("Hole") { tag = "Hole" };
        hole.AddComponent<Collider>();
        terrain = new GameObject("Terrain") { tag = "Terrain" };
        return play;
    }

    static string Shown(bool shown) => shown ? "shown" : "hidden";

    static bool Shown(GameObject panel) => panel.GetComponent<CanvasGroup>().alpha > 0;

    static string ShowMenu()
    {
        var panels = new[] { menu.loginPanel, menu.recordsPanel, menu.quitPanel, menu.selectModePanel, menu.selectCoursePanel, menu.holesPanel };
        return $"menu: panels shown: [{string.Join(", ", panels.Where(Shown).Select(p => p.name))}], course {menu.course}\n" +
               $"remove ads button {Shown(menu.removeadsbutton.gameObject.activeSelf)}, signed in: {Social.localUser.authenticated}";
    }

    static string ShowCourse()
    {
        var play = course;
        var facing = play.ball.rotation * Vector3.forward;
        var heading = (MathF.Atan2(facing.x, facing.z) * 180 / MathF.PI + 360) % 360;
        var camera = play.main.gameObject.activeSelf ? "main" : play.aerial.gameObject.activeSelf ? "aerial"
            : play.holeCameras.Any(c => c.gameObject.activeSelf) ? "hole camera" : "none";
        var aimBlocks = GameObject.FindGameObjectsWithTag("AimBlock").Any(b => b.GetComponent<MeshRenderer>().enabled);
        var slots = play.scoreTexts.Select(s => s.GetComponent<Text>().text).Select(t => t == "" ? "-" : t);
        return $"hole {play.holeNumberText.text}, par {play.parText.text}, shots {play.scoreText.text}, total {play.totalScoreText.text}\n" +
               $"power bar {play.powerBar.fillAmount * 100:0}%, controls {Shown(play.gui.activeSelf)}, aim blocks {Shown(aimBlocks)}\n" +
               $"ball at {play.ball.position}, heading {heading:0.0}, speed {play.ball.velocity.magnitude:0.00}\n" +
               $"camera {camera}, aerial camera at {play.aerial.transform.position}\n" +
               $"scorecard {Shown(play.scoreCard.activeSelf)}: {string.Join(" ", slots)}\n" +
               $"play again {Shown(play.playAgainButton.activeSelf)}, quit panel {Shown(Shown(play.quitPanel))}, " +
               $"remove ads button {Shown(play.removeadsbutton.gameObject.activeSelf)}";
    }
}
