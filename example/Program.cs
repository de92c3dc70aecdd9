// The start. It stands in for the Unity engine's part, which cannot run here: it builds the two scenes of the build
// (0 "FirstScene", the menu; 1 "Game") from the game's scripts and the stand-ins in stubs/, steps frames, passes on
// the player's input and the physics contacts, and prints what the screen would show. Art and sound are blank
// placeholders. Commands, one a line: tap, esc, click Script.Method [number], wait seconds.
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps what lasts between commands: the ring the next landing rests on and the panels Screen
/// reports.
/// </summary>
public static class Host
{
    /// <summary>
    /// Every command moves Time on by whole multiples of this, so "wait 1" runs 50 frames.
    /// </summary>
    public const float FrameTime = 0.02f;
    /// <summary>
    /// BuildGame starts it at the top base ring, and each landing in Tap makes the new ring take
    /// its place; loading the menu leaves it as it was.
    /// </summary>
    static GameObject below;
    /// <summary>
    /// Set by each scene build; Screen skips entries that are null or destroyed, since a destroyed
    /// object compares equal to null.
    /// </summary>
    static GameObject[] panels = { };

    public static void Main()
    {
        Load(0);
        Console.WriteLine(Screen());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string message;
            try
            {
                message = Run(line);
            }
            catch (FormatException)
            {
                message = "Not a number in: " + line;
            }
            if (message != null)
            {
                Console.WriteLine(message);
            }
            Console.WriteLine(Screen());
        }
    }

    public static void Load(int level)
    {
        // LoadScene wakes the scene's scripts, but their Start runs only in the first frame
        // stepped after it.
        Engine.SetScenes(("FirstScene", BuildMenu), ("Game", BuildGame));
        Engine.LoadScene(level);
    }

    public static string Run(string command)
    {
        // Extra spaces do no harm; a blank line has no words, so FirstOrDefault gives null and the
        // unknown-command answer follows.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "tap":
                return Tap();
            case "esc":
                Engine.Step(FrameTime, escapeUp: true);
                return null;
            case "click" when words.Length > 1:
                // "click A.B 2" passes 2; a non-number throws the FormatException that Main
                // catches.
                return Click(words[1], words.Length > 2 ? int.Parse(words[2]) : null);
            case "wait" when words.Length > 1:
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                return null;
        }
        return "Unknown command: " + command + " (tap, esc, click Script.Method [number], wait seconds)";
    }

    public static void Wait(float seconds)
    {
        // Rounds to the nearest whole frame, halves to even: 1 gives 50 frames, and 0.01 gives 0.5
        // and so none; zero or negative seconds step nothing.
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
        {
            Engine.Step(FrameTime);
        }
    }

    // A UI button's click, in the next frame: a public method of the active script of that name.
    static string Click(string target, int? number)
    {
        var parts = target.Split('.');
        // Looks the type up by full name in the assembly holding GameManager, so only a class
        // outside any namespace matches a bare name.
        var type = typeof(GameManager).Assembly.GetType(parts[0]);
        // A type that is not a Behaviour never matches; the first enabled instance on an active
        // object is used.
        var script = type == null ? null : Object.FindObjectsOfType(type).OfType<Behaviour>().FirstOrDefault(b => b.enabled);
        if (script == null)
        {
            return "No active " + parts[0] + " in this scene";
        }
        // Public methods only; a target with no dot or with two dots finds none.
        var method = parts.Length == 2 ? type.GetMethod(parts[1]) : null;
        if (method == null || method.GetParameters().Length != (number == null ? 0 : 1))
        {
            // The rest keeps its dot: "click Play.Go" with no public Go answers "Play has no
            // button .Go".
            return parts[0] + " has no button " + target.Substring(parts[0].Length) + (number == null ? "" : " that takes a number");
        }
        // Runs in the next frame, after Start and before Update, with the number passed as an int.
        Engine.Step(FrameTime, click: () => method.Invoke(script, number == null ? null : new object[] { number.Value }));
        return null;
    }

    // The mouse button for one frame, then the physics of the ring that began to fall in it: within 0.5 of the stick's
    // axis it goes around the stick and rests on what lies below; farther out it falls onto the collision plane.
    // A frame goes on after it.
    public static string Tap()
    {
        // The ring whose Rigidbody still has gravity on after this frame is taken as the one
        // released; turning gravity off below keeps a later Tap from taking it again.
        Engine.Step(FrameTime, mouseDown: true);
        var body = Object.FindObjectsOfType<MovePingPong>().Select(m => m.GetComponent<Rigidbody>()).FirstOrDefault(b => b != null && b.useGravity);
        if (body == null)
        {
            return null;
        }
        body.useGravity = false;
        var ring = body.gameObject;
        var p = ring.transform.position;
        string message = "The ring lands on the stick.";
        // 0.25 is 0.5 squared: at x = z = 0.4 the sum is 0.32 and the ring misses; at 0.3 it is
        // 0.18 and it lands.
        if (p.x * p.x + p.z * p.z > 0.25f)
        {
            GameObject.Find("CollisionPlane").SendMessage("OnTriggerEnter", Part(ring, "BottomCollider"));
            message = "The ring misses the stick and falls onto the plane.";
        }
        else
        {
            // The inside contact goes first because BottonCollider acts only if insideColision is
            // already true when the bottom contact arrives.
            Part(ring, "InsideCollider").gameObject.SendMessage("OnTriggerEnter", GameObject.Find("Stick").GetComponent<Collider>());
            // GameOverObject is built as a child of Stick, so this height follows that object's
            // position and y scale.
            ring.transform.position = new Vector3(0, GameObject.Find("GameOverObject").transform.position.y, 0);
            var under = below;
            below = ring;
            // On the first landing, the ring below is the top base ring.
            Part(ring, "BottomCollider").gameObject.SendMessage("OnTriggerEnter", Part(under, "TopCollider"));
        }
        // Lets objects woken by the contacts run Start and Update before the screen is printed.
        Engine.Step(FrameTime);
        return message;
    }

    /// <summary>
    /// Searches inactive children too; First throws if no collider has the tag.
    /// </summary>
    static Collider Part(GameObject ring, string tag) => ring.GetComponentsInChildren<Collider>().First(c => c.tag == tag);

    public static Transform SlidingRing() => Object.FindObjectsOfType<MovePingPong>().FirstOrDefault(m => m.enabled)?.transform;

    public static float PendulumAngle()
    {
        float z = GameObject.Find("Pendulum").transform.eulerAngles.z;
        // For example, 350 becomes -10.
        return z > 180 ? z - 360 : z;
    }

    public static string Screen()
    {
        var texts = string.Join(", ", Object.FindObjectsOfType<Text>().Select(t => '"' + t.text + '"'));
        var shown = string.Join(", ", panels.Where(p => p != null && p.activeInHierarchy).Select(p => p.name));
        if (Application.loadedLevel == 0)
        {
            return $"[FirstScene] texts: {texts} | panels: {shown} | pendulum angle: {PendulumAngle():0.0}";
        }
        var ring = SlidingRing();
        return $"[Game] texts: {texts} | panels: {shown} | ring: {(ring == null ? "-" : ring.position)}"
            + $" | stick height: {GameObject.Find("Stick").transform.localScale.y:0.00} | camera y: {Camera.main.transform.position.y:0.00}";
    }

    /// <summary>
    /// Made while Engine.loading is set, so SetActive(false) sends nothing; LoadScene wakes the
    /// active objects afterwards.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, string tag = "Untagged", bool active = true)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = parent?.transform;
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, GameObject parent, string text)
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static void BuildMenu()
    {
        Make("Main Camera", null, "MainCamera").AddComponent<Camera>();
        Make("Pendulum").AddComponent<MovePendulum>();
        var more = Make("More_Games").AddComponent<More_Games>();
        more.BlackTransferentPanel = Make("BlackTransferentPanel", active: false);
        more.MoreGamesPanel = Make("MoreGamesPanel", active: false);
        more.infoPanel = Make("infoPanel", active: false);
        more.infoPanel.AddComponent<Animator>();
        more.rateUsPanel = Make("rateUsPanel", active: false);
        more.rateUsPanel.AddComponent<Animator>();
        Make("Play").AddComponent<Play>();
        panels = new[] { more.BlackTransferentPanel, more.MoreGamesPanel, more.infoPanel, more.rateUsPanel };
    }

    public static void BuildGame()
    {
        var camera = Make("Main Camera", null, "MainCamera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 4, -10);
        var manager = Make("GameManager");
        var game = manager.AddComponent<GameManager>();
        game.lastStick = Make("Stick", null, "stick");
        game.lastStick.AddComponent<Collider>();
        game.lastStick.transform.localScale = new Vector3(2, 1, 2);
        game.gameOverObject = Make("GameOverObject", game.lastStick);
        game.gameOverObject.transform.position = new Vector3(0, 1, 0);
        var bases = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            bases[i] = Make("staticRing" + (i + 1));
            bases[i].AddComponent<Renderer>();
            // Base rings sit at y 0, 0.25 and 0.5, each with a Top collider for a landing ring.
            bases[i].transform.position = new Vector3(0, 0.25f * i, 0);
            Make("Top", bases[i], "TopCollider").AddComponent<Collider>();
        }
        (game.staticRing1, game.staticRing2, game.staticRing3, below) = (bases[0], bases[1], bases[2], bases[2]);
        game.planePrefab = Make("planePrefab", active: false);
        game.planePrefab.AddComponent<Rigidbody>();
        game.planePrefab2 = Make("planePrefab2", active: false);
        game.planePrefab2.AddComponent<Rigidbody>();
        game.collisionPlane = Make("CollisionPlane");
        game.collisionPlane.transform.position = new Vector3(0, -1, 0);
        game.collisionPlane.AddComponent<PlaneCollision>().Fall_FailSound = new AudioClip { name = "fail" };

        // Under an inactive parent, the template is skipped by Find and FindObjectsOfType, while
        // Instantiate's copies, made with no parent, are active.
        var ring = Make("Ring", Make("Prefabs", active: false));
        ring.AddComponent<Renderer>();
        ring.AddComponent<MovePingPong>();
        var inside = Make("Inside", ring, "InsideCollider");
        inside.AddComponent<Collider>();
        inside.AddComponent<InsideCollider>();
        var bottom = Make("Bottom", ring, "BottomCollider");
        bottom.AddComponent<Collider>();
        bottom.AddComponent<BottonCollider>();
        Make("Top", ring, "TopCollider").AddComponent<Collider>();
        // One template serves as RingPrefab, as GameManager's pooledObject and as
        // ObjectPoolScript's pooledObject.
        game.RingPrefab = game.pooledObject = ring;
        manager.AddComponent<ObjectPoolScript>().pooledObject = ring;
        game.GameAudioSource = manager.AddComponent<AudioSource>();
        game.textureArray = Enumerable.Range(0, 6).Select(i => new Texture { name = "ring texture " + i }).ToArray();

        game.scoreText = Label("scoreText", null, "0");
        game.BlackTransferentPanel = Make("BlackTransferentPanel", active: false);
        game.GameOverPanel = Make("GameOverPanel", active: false);
        game.GameOverPanel.AddComponent<Animator>();
        game.BestScoreText = Label("BestScoreText", game.GameOverPanel, "");
        game.CurrentScoreText = Label("CurrentScoreText", game.GameOverPanel, "");
        game.GameOverScrollview = Make("GameOverScrollview", active: false);
        game.rateUs = Make("rateUs", active: false);
        Make("RateUsPanel", game.rateUs).AddComponent<Animator>();
        game.NoAdsButton = Make("NoAdsButton");
        game.NoAdsButton.AddComponent<InApp_NoAds>();
        Make("MoreGamesButton").AddComponent<More_Games>();
        panels = new[] { game.GameOverPanel, game.BlackTransferentPanel, game.GameOverScrollview, game.rateUs, game.NoAdsButton };
    }
}
