// The start: plays the engine's part, with the build's scenes laid out in code and a player's typed
// commands (README), each followed by a frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Host for the game's scripts: Run boots the scenes, then each input line goes through Execute,
/// which applies one command, advances frames at 30 per second and prints which objects turned on
/// or off.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Run(Console.In);
    }

    /// <summary>
    /// Reads commands until the input ends or Application.Quit sets Engine.quit. Boot must come
    /// first, because Execute reads the loaded scene and its objects.
    /// </summary>
    public static void Run(TextReader input)
    {
        Boot();
        string line;
        while (!Engine.quit && (line = input.ReadLine()) != null)
        {
            Execute(line);
        }
    }

    // Registers the build's scenes by build index and loads "Main Menu".
    public static void Boot()
    {
        // Build indices follow this list's order: Main Menu is 0, Level Selection is 1, and
        // SWATLevel1 to SWATLevel6 are 2 to 7, all six built by Level.
        var scenes = new List<(string, Action)> { ("Main Menu", MainMenu), ("Level Selection", LevelSelection) };
        for (int i = 1; i <= 6; i++)
        {
            scenes.Add(("SWATLevel" + i, Level));
        }
        Engine.Register(scenes.ToArray());
        Engine.Load("Main Menu");
        Console.WriteLine("Scene: Main Menu");
        // This single frame at boot runs the menu's Start methods before the first command is
        // read.
        Engine.Frame(1f / 30f);
    }

    public static void Execute(string line)
    {
        string scene = Application.loadedLevelName;
        // Snapshot of each object's own active flag, keyed by object, so that the changes made by
        // the command and its frames can be printed afterwards.
        var before = Engine.Objects.ToDictionary(o => o, o => o.activeSelf);
        int frames = 1;
        // An unrecognised command still runs its frame below. Empty entries are dropped, so extra
        // spaces between words do not matter.
        if (!Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), ref frames))
        {
            Console.WriteLine("Unknown command or name: " + line);
        }
        // frames stays 1 unless wait changed it, and "wait 0" runs no frame at all.
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(1f / 30f);
        }
        // A load requested during a frame happens at the end of that frame, so a changed name
        // means the last frame switched scenes.
        if (Application.loadedLevelName != scene)
        {
            // The new scene's first frame runs its Starts before the player's next command.
            Console.WriteLine("Scene: " + Application.loadedLevelName);
            // The old scene's objects are gone, so the snapshot is retaken against the new scene
            // as built, and only what its first frame changes is printed.
            before = Engine.Objects.ToDictionary(o => o, o => o.activeSelf);
            Engine.Frame(1f / 30f);
        }
        // The union also takes in objects made during the frames, which count as off before, and
        // destroyed objects, which count as off after because a destroyed object tests false. For
        // example, "kill Enemy1" queues the destroy, the frame carries it out, and "-Enemy1" is
        // printed.
        foreach (var o in before.Keys.Union(Engine.Objects))
        {
            bool wasOn = before.TryGetValue(o, out var on) && on, isOn = o && o.activeSelf;
            if (wasOn != isOn)
            {
                Console.WriteLine((isOn ? "+" : "-") + o.name);
            }
        }
    }

    /// <summary>
    /// Returns false when the command word or the object it names is not recognised. Only wait
    /// changes frames.
    /// </summary>
    static bool Command(string[] words, ref int frames)
    {
        if (words.Length == 0)
        {
            return false;
        }
        // rest is everything after the command word, and name drops the last word as well, because
        // that word is read as number. For example, "hit Enemy1 25" gives rest "Enemy1 25", name
        // "Enemy1" and number 25. A last word that is not a number gives 0.
        string rest = string.Join(" ", words.Skip(1));
        string name = string.Join(" ", words.Skip(1).Take(words.Length - 2));
        float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float number);
        switch (words[0])
        {
            case "key":
                // The rest must parse as a KeyCode. Input.GetKeyDown sees the press during the
                // next frame only, because Frame clears it.
                bool known = Enum.TryParse(rest, out KeyCode key);
                if (known)
                {
                    Engine.Press(key);
                }
                return known;
            case "click":
                float x = 0f;
                // Needs exactly two coordinates after "click": x is the first word and y the last,
                // which was already read into number.
                bool valid = words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                if (valid)
                {
                    Engine.Click(x, number);
                }
                return valid;
            case "hit":
                // Find sees only active objects. The damage goes as a message to every script on
                // the target that has a MachineGunDamage method.
                var target = GameObject.Find(name);
                target?.SendMessage("MachineGunDamage", number);
                return target != null;
            case "kill":
                var killed = GameObject.Find(rest);
                if (killed)
                {
                    // Destroy is deferred, so the object stays listed until the end of the frame
                    // that follows.
                    UnityEngine.Object.Destroy(killed);
                }
                return killed;
            case "hurt":
                var player = GameObject.Find("!!!FPS Player");
                if (player)
                {
                    // Lowers the hit points directly and sends no message, so scripts notice the
                    // change only by reading hitPoints.
                    player.GetComponent<FPSPlayer>().hitPoints -= number;
                }
                return player;
            case "wait":
                // Seconds become frames at 30 per second: "wait 1.5" runs 45 frames, and "wait
                // 0.01" rounds to 0.
                frames = (int)Math.Round(number * 30f);
                return true;
        }
        // Any other word is tried as a public instance method declared on ApplicationManager
        // itself. It is sent to the object named ApplicationManager, which must be active.
        var handler = typeof(ApplicationManager).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        var manager = GameObject.Find("ApplicationManager");
        if (handler == null || manager == null)
        {
            return false;
        }
        var parameters = handler.GetParameters();
        // A string parameter gets the whole rest of the line. Any other parameter gets the first
        // object whose name equals rest, and unlike Find this includes inactive objects.
        object argument = parameters.Length == 0 ? null : parameters[0].ParameterType == typeof(string) ? rest : Engine.Objects.FirstOrDefault(o => o.name == rest);
        if (parameters.Length > 0 && argument == null)
        {
            return false;
        }
        // SendMessage reaches every script on the manager object that has a method of this name,
        // not only ApplicationManager.
        manager.SendMessage(words[0], argument);
        return true;
    }

    /// <summary>
    /// The parent is set before the active flag. An inactive parent therefore hides its children
    /// from Find and from frames, even when the children are active themselves.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true, string tag = null)
    {
        var made = new GameObject(name) { tag = tag };
        made.transform.parent = parent?.transform;
        made.SetActive(active);
        return made;
    }

    /// <summary>
    /// Every scene gets the ads object and the manager, and each builder then fills in the
    /// manager's fields for its own scene.
    /// </summary>
    static ApplicationManager Common()
    {
        Make("AdsManager").AddComponent<AdPlacementSample>();
        return Make("ApplicationManager").AddComponent<ApplicationManager>();
    }

    static void MainMenu()
    {
        var manager = Common();
        manager.isMenu = true;
        Make("MenuAds").AddComponent<MenuAds>();
        manager.menuAnimator = Make("Menu").AddComponent<Animator>();
        // Built inactive, so the panel stays hidden until a script activates it.
        manager.settingAnimator = Make("SettingsPanel", null, false).AddComponent<Animator>();
    }

    static void LevelSelection()
    {
        var manager = Common();
        manager.isMenu = true;
        manager.loadingComp = Make("LoadingObject");
        manager.loadingComp.AddComponent<LoadingComponent>();
        // Range(2, 5) yields 2 to 6, so the locks are Lock2 to Lock6, one for each level after the
        // first.
        manager.levelLock = Enumerable.Range(2, 5).Select(i => Make("Lock" + i)).ToArray();
    }

    // One layout for all six missions.
    static void Level()
    {
        var manager = Common();
        manager.loadingComp = Make("LoadingObject");
        manager.loadingComp.AddComponent<LoadingComponent>();
        var fade = Make("LevelLoadFade", null, false);
        fade.AddComponent<LevelLoadFade>();
        manager.levelLoadFadeObj = fade;

        var player = Make("!!!FPS Player");
        player.AddComponent<FPSPlayer>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<FPSRigidBodyWalker>();
        player.AddComponent<Ironsights>();
        player.AddComponent<InputControl>();
        var camera = Make("Main Camera", player);
        camera.AddComponent<SmoothMouseLook>();
        manager.camKick = camera.AddComponent<CameraKick>();
        manager.fpsPlayer = player;
        Make("RadarCamera").AddComponent<Camera>();
        Make("AmmoText(Clone)").AddComponent<GUIText>();
        Make("AmmoText2").AddComponent<GUIText>();

        var controller = Make("GameController").AddComponent<GameController>();
        manager.gameController = controller;
        controller.player = player;
        controller.playerGun = Make("Weapon", player);
        controller.cameraScript = camera;
        controller.camKick = manager.camKick;
        controller.healthBar = Make("HealthBar");
        controller.control = Make("Controls");
        controller.missionUI = Make("MissionUI");
        // The four objectives start inactive under MissionUI, kept in this order in the list.
        controller.objectiveList = new[] { "Enemy", "Sniper", "MachineGun", "TimerBomb" }.Select(n => Make(n, controller.missionUI, false)).ToList();
        Make("MissioCompletedText", Make("MIssionCompletedRect")).AddComponent<Text>().enabled = false;
        controller.reviveUI = Make("RevivePanel", null, false);
        controller.resumeUI = Make("CanvasResume", null, false);
        controller.gameOverUI = Make("GameOverMenu", null, false);
        controller.nextLevel = Make("NextLevelButton", null, false);
        controller.guiSkin = new GUISkin { customStyles = new[] { new GUIStyle() } };
        controller.touchController = controller.gameObject.AddComponent<TouchController>();
        // Seven zones, each with an axisValScale of 0.
        controller.touchController.touchZones = Enumerable.Range(0, 7).Select(i => new TouchZone()).ToArray();

        // (i - 1) / 2 is 0 for i of 1 or 2, and 1 for 3 or 4. Enemy1 and Enemy2 therefore go under
        // AIPack1, while Enemy3 and Enemy4 go under the inactive AIPack2 and cannot be found until
        // that pack is activated.
        controller.NumberOfWaypoints = new[] { Make("AIPack1"), Make("AIPack2", null, false) };
        controller.AIPackActive = new[] { true, false };
        for (int i = 1; i <= 4; i++)
        {
            Make("Enemy" + i, controller.NumberOfWaypoints[(i - 1) / 2], true, "Flesh");
        }
        Make("SoldierNPCSniper");
        Make("Old-timer bomb prefab");

        // The target of "hit MachineGun1 n". Its damage receiver is given a delay, a sound, the
        // explosion with its particle children, and a wreck.
        var gun = Make("MachineGun1", null, true, "MachineGun");
        var receiver = gun.AddComponent<DamageReceiver>();
        gun.AddComponent<AudioSource>();
        gun.AddComponent<Rigidbody>();
        Make("Smoke", gun).AddComponent<ParticleEmitter>();
        receiver.detonationDelay = 1f;
        receiver.explosionFX = new AudioClip();
        receiver.explosion = Make("Explosion").transform;
        Make("Shockwave", receiver.explosion.gameObject).AddComponent<ParticleEmitter>();
        Make("Fire", receiver.explosion.gameObject).AddComponent<ParticleEmitter>();
        // The wreck starts inactive, and the receiver holds its Rigidbody rather than the object
        // itself.
        receiver.deadReplacement = Make("MachineGunWreck", null, false).AddComponent<Rigidbody>();
    }
}
