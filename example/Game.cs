// The start: a console program that plays the engine's part. It builds the scenes in code, as the editor's scenes
// would hold them, runs 50 frames a second and reads commands from standard input (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The constructor boots the engine and registers the prefabs, and then each call to Run turns one
/// command into input followed by a single frame. BuildScene is handed to the engine so that every
/// scene load rebuilds the objects that an editor scene would hold.
/// </summary>
public class Game
{
    /// <summary>
    /// Seconds of game time per frame, so "wait 1" runs Math.Round(1 / 0.02) = 50 frames.
    /// </summary>
    const float FrameTime = 0.02f;
    /// <summary>
    /// These are built once by MakeAssets and reused by BuildScene for every scene, so each level
    /// spawns copies of the same two objects.
    /// </summary>
    GameObject enemyPrefab, granadePrefab;

    public static void Main(string[] args)
    {
        // The prefs file comes from the first argument, or else shooter.prefs in the system's temp
        // folder.
        var game = new Game(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "shooter.prefs"));
        string line;
        // The quit flag is tested first, so once a frame sets it no further line is read.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
            game.Run(line);
    }

    public Game(string prefsPath)
    {
        Engine.Boot(typeof(GameManager).Assembly, prefsPath, 1280, 720, BuildScene);
        // MakeAssets fills enemyPrefab and granadePrefab, which BuildScene reads, so it must run
        // before any scene is built.
        MakeAssets();
        Engine.Start();
    }

    public void Run(string line)
    {
        // Runs of spaces give no empty words, so "  wait   1" becomes wait and 1, and a blank line
        // does nothing.
        string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return;
        try
        {
            switch (w[0])
            {
            case "wait":
                // "wait 0.5" runs 0.5 / 0.02 = 25 frames, and a duration below 0.01 s rounds to no
                // frame at all. A dot is the decimal sign in any locale, the loop stops early if a
                // frame sets quit, and the return skips the trailing Frame.
                for (int i = (int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) / FrameTime); i > 0 && !Engine.quit; i--)
                    Frame();
                return;
            case "touch":
                // The arguments are finger, phase, x and y, and tapCount is always 1. A missing
                // word throws IndexOutOfRangeException and a bad number throws FormatException,
                // and the catch below reports both.
                var touch = new Touch { fingerId = int.Parse(w[1]), tapCount = 1, position = new Vector2(float.Parse(w[3], CultureInfo.InvariantCulture), float.Parse(w[4], CultureInfo.InvariantCulture)) };
                // The phase name is matched without regard to case, and an unknown name throws
                // ArgumentException.
                touch.phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), w[2], true);
                // Each finger has one entry: a new touch with the same id replaces the old one
                // instead of adding a second.
                Engine.touches.RemoveAll(t => t.fingerId == touch.fingerId);
                Engine.touches.Add(touch);
                break;
            case "press":
            case "release":
                // The named object receives OnPress(true) for press and OnPress(false) for
                // release, as a UI button does when it is touched.
                Find(w[1]).SendMessage("OnPress", w[0] == "press");
                break;
            case "select":
                UICamera.selectedObject = Find(w[1]);
                break;
            case "send":
                // The message is sent with no argument.
                Find(w[1]).SendMessage(w[2]);
                break;
            case "show":
                // show and the help text only print, so they return before the trailing Frame and
                // leave game time where it was.
                Show();
                return;
            default:
                Console.WriteLine("commands: wait S, touch F began|moved|stationary|ended|canceled X Y, press NAME, release NAME, select NAME, send NAME MESSAGE, show");
                return;
            }
            // What a command does lands in the frame that follows it, as input does in Unity.
            Frame();
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            // Only these input errors are reported. Any other exception from the scripts
            // propagates out of Main.
            Console.WriteLine("cannot do '" + line + "': " + e.Message);
        }
    }

    static GameObject Find(string name)
    {
        GameObject found = GameObject.Find(name);
        // A missing or inactive name becomes an ArgumentException, which Run reports instead of
        // going on with a null object.
        if (found == null)
            throw new ArgumentException("no active object " + name);
        return found;
    }

    /// <summary>One frame; then a touch that began or moved stays down, stationary, and one that ended is lifted.</summary>
    static void Frame()
    {
        Engine.Frame(FrameTime);
        // Ended and canceled touches have now been seen for exactly the one frame just run.
        Engine.touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
        for (int i = 0; i < Engine.touches.Count; i++)
        {
            // The touch is copied out, changed and written back, because Touch is a struct in
            // Unity and changing only the copy would leave the list as it was.
            Touch t = Engine.touches[i];
            t.phase = TouchPhase.Stationary;
            Engine.touches[i] = t;
        }
    }

    static void Show()
    {
        Console.WriteLine("level " + Application.loadedLevel + ", timeScale " + Time.timeScale);
        // Levels build a GUI object and the menu builds a Menu object, so one of the two names the
        // current screen.
        GameObject screen = GameObject.Find("GUI") ?? GameObject.Find("Menu");
        // A Transform enumerates its direct children, so this lists the active panels, such as
        // Game or Win in a level and StartScreen or LevelSelect in the menu.
        Console.WriteLine("panels: " + string.Join(", ", screen.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
        foreach (UILabel label in Object.FindObjectsOfType(typeof(UILabel)))
            if (label.enabled)
                Console.WriteLine("label " + PathOf(label) + ": " + label.text);
        Console.WriteLine("sprites: " + string.Join(", ", Object.FindObjectsOfType(typeof(UISprite)).Cast<UISprite>()
            .Where(s => s.enabled).Select(s => PathOf(s) + (s.fillAmount < 1 ? string.Format(" {0:0%}", s.fillAmount) : ""))));
        foreach (LineRenderer line in Object.FindObjectsOfType(typeof(LineRenderer)))
            if (line.enabled)
                Console.WriteLine("grenade arc from " + line.positions.First() + " to " + line.positions.Last());
        Console.WriteLine("field of view " + Camera.main.fieldOfView);
        foreach (EnemyController enemy in Object.FindObjectsOfType(typeof(EnemyController)))
            if (!enemy.dead)
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "enemy {0} at {1:0.0}: {2:0.0} deg from the crosshair", enemy.name,
                    Vector3.Distance(enemy.transform.position + Vector3.up, Camera.main.transform.position), Angle(enemy)));
    }

    /// <summary>The enemy's angle from the crosshair, positive to the right.</summary>
    public static float Angle(EnemyController enemy)
    {
        Transform view = Camera.main.transform;
        // The offset is turned into the camera's own frame, where z points ahead and x to the
        // right. Atan2(x, z) is then the horizontal angle, with height ignored: seen = (1, 0, 1)
        // gives 45 degrees.
        Vector3 seen = Quaternion.Inverse(view.rotation) * (enemy.transform.position + Vector3.up - view.position);
        return Mathf.Atan2(seen.x, seen.z) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Only the direct parent is included, so the HUD's points label prints as Game/Points.
    /// </summary>
    static string PathOf(Component c) { return (c.transform.parent != null ? c.transform.parent.name + "/" : "") + c.name; }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        // The position is set after parenting, so it is relative to the parent, or in world space
        // when parent is null.
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component { return Make(name, parent).AddComponent<T>(); }

    static GameObject Hidden(GameObject g)
    {
        // It returns the same object so that a new object can be made and deactivated in one
        // expression.
        g.SetActive(false);
        return g;
    }

    /// <summary>The prefabs and the Resources that the scripts load; the textures are blank placeholders.</summary>
    void MakeAssets()
    {
        foreach (string name in new[] { "Glock18", "M16", "AK47", "MG4", "RPG", "Shotgun" })
        {
            var weapon = Add<WeaponManager>(name);
            // Each weapon prefab gets a LeftHandIK child 0.3 units ahead of it.
            weapon.LeftHandIK = Make("LeftHandIK", weapon.transform, 0, 0, 0.3f).transform;
            Engine.Asset("Prefabs/Weapons2/" + name, weapon.gameObject);
        }
        foreach (string name in new[] { "fist", "w01", "w02", "w03", "w04", "Shotgun", "RPG" })
            Engine.Asset("GUITextures/WeaponIcons2/" + name, new Texture2D(1, 1) { name = name });

        enemyPrefab = Make("Enemy");
        enemyPrefab.tag = "Enemy";
        // Layer 8 is the only one in the player's hitLayer mask (1 << 8), so only objects like
        // this can be struck by the player's shots.
        enemyPrefab.layer = 8;
        var body = enemyPrefab.AddComponent<BoxCollider>();
        // A 1 x 2 x 1 box whose centre is 1 unit up spans the ground to 2 units.
        body.center = new Vector3(0, 1, 0);
        body.size = new Vector3(1, 2, 1);
        // With stoppingDistance 1, an enemy halts 1 unit short of its destination.
        enemyPrefab.AddComponent<NavMeshAgent>().stoppingDistance = 1;
        enemyPrefab.AddComponent<Animator>();
        var ik = enemyPrefab.AddComponent<IKManager>();
        var enemy = enemyPrefab.AddComponent<EnemyController>();
        ik.owner = enemy;
        enemy.maxHp = 30;
        enemy.character = Make("Character", enemyPrefab.transform);
        enemy.ragdoll = Hidden(Make("Ragdoll", enemyPrefab.transform));
        enemy.weapons.weaponBone = Make("Hand", enemy.character.transform, 0.3f, 1.2f, 0.3f).transform;
        // Both arrays hold six parts, one set under the live character and a matching set of
        // rigidbodies under the hidden ragdoll, with the same name at each index.
        enemy.bodyPartsAtached = new Transform[6];
        enemy.bodyPartsDetached = new Transform[6];
        for (int i = 0; i < 6; i++)
        {
            enemy.bodyPartsAtached[i] = Make("Part" + i, enemy.character.transform).transform;
            enemy.bodyPartsDetached[i] = Hidden(Add<Rigidbody>("Part" + i, enemy.ragdoll.transform).gameObject).transform;
        }
        enemy.headshotParticle = Add<ParticleSystem>("Headshot", enemyPrefab.transform);
        enemy.bloodParticle = Add<ParticleSystem>("Blood", enemyPrefab.transform);
        enemy.bloodPool = Add<ParticleSystem>("BloodPool", enemyPrefab.transform);
        enemy.deathSound = enemyPrefab.AddComponent<AudioSource>();
        Engine.Asset(null, enemyPrefab);

        var granade = Add<GranadeBehaviour>("Granade");
        granadePrefab = granade.gameObject;
        granade.explosion = granadePrefab.AddComponent<ParticleSystem>();
        granade.explosionSound = granadePrefab.AddComponent<AudioSource>();
        granadePrefab.AddComponent<Renderer>();
        // Because it has a box and a rigidbody, the physics step moves the grenade under gravity
        // and sends OnTriggerEnter when it first overlaps another collider.
        granadePrefab.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        granadePrefab.AddComponent<Rigidbody>();
        Engine.Asset(null, granadePrefab);
    }

    /// <summary>Scene 0 is the main menu, scenes 1 to 9 the levels.</summary>
    void BuildScene(int level)
    {
        // Scene 0 sets inMenu, which OverMind.Start reads so that it spawns no wave there.
        Add<GameManager>("GameManager").inMenu = level == 0;
        Add<GameSettings>("GameSettings");
        foreach (string name in new[] { "PHMainMenu", "PHLevelAds", "PHGameOver", "PHGameLaunch", "PHFreeGames" })
            Add<PlayHavenContentRequester>(name);
        var floor = Add<BoxCollider>("Floor");
        // The centre at -0.5 with a height of 1 puts the top face at y = 0, which is where
        // OverMind's random map points lie.
        floor.center = new Vector3(0, -0.5f, 0);
        floor.size = new Vector3(100, 1, 100);
        var overMind = Add<OverMind>("OverMind");
        overMind.map = floor;
        overMind.enemyPrefab = enemyPrefab;
        if (level == 0)
            BuildMenu();
        else
            BuildLevel(overMind, level);
    }

    void BuildMenu()
    {
        Make("Main Camera", null, 0, 10, -40).AddComponent<Camera>().tag = "MainCamera";
        var menu = Add<MenuController>("Menu");
        menu.startScreen = Make("StartScreen", menu.transform);
        menu.levelSelect = Hidden(Make("LevelSelect", menu.transform));
        Transform levels = Make("level select", menu.levelSelect.transform).transform;
        for (int i = 1; i <= 9; i++)
        {
            // The buttons are named 01level to 09level, and each has a lock sprite and a label
            // with its number.
            Transform button = Make("0" + i + "level", levels).transform;
            Add<UISprite>("lock", button);
            Add<UILabel>("Label", button).text = i.ToString();
        }
        for (int i = 0; i < 3; i++)
            Object.Instantiate(enemyPrefab, new Vector3(i * 10 - 10, 0, 0), Quaternion.identity);
    }

    void BuildLevel(OverMind overMind, int level)
    {
        var player = Add<PlayerController>("Player");
        player.tag = "Player";
        player.maxHp = 200;
        var body = player.gameObject.AddComponent<BoxCollider>();
        body.center = new Vector3(0, 1, 0);
        body.size = new Vector3(1, 2, 1);
        player.gameObject.AddComponent<PlayerInput>();
        player.gameObject.AddComponent<GlobalPlayerController>();
        player.gameObject.AddComponent<GranadePath>().sightLine = player.gameObject.AddComponent<LineRenderer>();
        player.granadePrefab = granadePrefab;
        // Only the enemies' layer 8 is tested, so the player's own box, left on its default layer,
        // is never hit.
        player.weapons.hitLayer = 1 << 8;
        // The camera sits at eye height as the player's child, so turning the player turns the
        // view, and PlayerController pitches it through localRotation.
        Make("Main Camera", player.transform, 0, 1.6f, 0).AddComponent<Camera>().tag = "MainCamera";
        // Camera.main already finds this camera because its tag was just set, and the weapon hangs
        // ahead of it, below and to the right.
        player.weapon = player.weapons.weaponBone = Make("Weapon", Camera.main.transform, 0.3f, -0.3f, 0.5f).transform;

        overMind.playerController = player;
        overMind.playerPosition = player.transform;
        // There are two waves: 2 enemies, then 2 + level / 3 by integer division. Levels 1 and 2
        // get 2, levels 3 to 5 get 3, levels 6 to 8 get 4, and level 9 gets 5.
        overMind.waveAmounts = new[] { 2, 2 + level / 3 };
        // The spawn points are 30 units ahead at x = -8, 0 and 8, and OverMind puts the wave's
        // enemy i at point i % 3.
        overMind.spawnPoints = new[] { -8, 0, 8 }.Select(x => Make("SpawnPoint", null, x, 0, 30).transform).ToArray();

        Add<Joystick>("Joystick");
        var joy = Add<Joy2>("Joy2", Add<GUITexture>("Joy2Area").transform);
        // The stick's area is the screen square from (100, 100) to (200, 200), so a touch at 150
        // 150 falls inside it.
        joy.gameObject.AddComponent<GUITexture>().pixelInset = new Rect(100, 100, 100, 100);
        Make("HealthPack", null, 3, 0.5f, 6).AddComponent<HealthPack>();

        var gui = Add<GUIController>("GUI");
        gui.gameObject.AddComponent<Timer>();
        gui.gamePanel = Make("Game", gui.transform);
        Transform hud = gui.gamePanel.transform;
        gui.pointsLabel = Add<UILabel>("Points", hud);
        gui.hpValue = Add<UILabel>("HP", hud);
        // The HP label starts at the maximum, 200.
        gui.hpValue.text = player.maxHp.ToString();
        gui.hpBar = Add<UISprite>("HPBar", hud);
        gui.granadesLabel = Add<UILabel>("Granades", hud);
        gui.scopeSprite = Add<UISprite>("Scope", hud);
        gui.zoomSprites = new[] { "Zoom0", "Zoom1", "Zoom2" }.Select(name => Add<UISprite>(name, hud)).ToArray();
        gui.headShotSprite = Add<UISprite>("HeadShot", hud);
        gui.screenBlood = Add<UISprite>("Blood", hud);
        foreach (UISprite sprite in gui.zoomSprites.Concat(new[] { gui.headShotSprite, gui.screenBlood }))
            sprite.enabled = false;
        gui.waveLabel = Add<UILabel>("WaveLabel", Hidden(Make("Wave", hud)).transform);
        gui.reloadingSlider = Add<UISlider>("Reloading", hud);
        gui.reloadingSlider.foreground = Add<UISprite>("Foreground", gui.reloadingSlider.transform).transform;
        Hidden(gui.reloadingSlider.gameObject);
        gui.weaponGroup = Make("Weapons", hud).transform;
        for (int i = 0; i < 3; i++)
        {
            // The weapon buttons are 0Button to 2Button, each with Ammo and Clip labels and on and
            // off sprites.
            Transform button = Make(i + "Button", gui.weaponGroup).transform;
            Add<UILabel>("Ammo", button);
            Add<UILabel>("Clip", button);
            Add<UISprite>("on", button);
            Add<UISprite>("off", button);
        }
        foreach (GUIButton.Actions action in Enum.GetValues(typeof(GUIButton.Actions)))
            Add<GUIButton>(action.ToString(), hud).action = action;
        gui.pausePanel = Hidden(Make("Pause", gui.transform));
        gui.gameOverPanel = Hidden(Make("GameOver", gui.transform));
        gui.winPanel = Hidden(Make("Win", gui.transform));
        gui.winPointsLabel = Add<UILabel>("Points", gui.winPanel.transform);
        gui.winTimeLabel = Add<UILabel>("Time", gui.winPanel.transform);
        gui.winKillsLabel = Add<UILabel>("Kills", gui.winPanel.transform);
        gui.winHeadshotsLabel = Add<UILabel>("Headshots", gui.winPanel.transform);
    }
}
