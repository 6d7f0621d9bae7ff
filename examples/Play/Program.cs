// The start: does Unity's part as host (layers, scenes, frames) and turns typed commands into what
// a player's taps, drags and waits would do, printing what each changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Keeps no state of its own; each command acts on the engine, the static XM_Data fields and the
/// built scene. Run prints differences between a snapshot taken before the command and one taken
/// after it.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed once at start and appended to the error for an unknown command.
    /// </summary>
    const string Help = "commands: select MAP LEVEL [GUN] | play MAP LEVEL [GUN] | wait S | tap BUTTON | slide look|smooth|sound VALUE | drag DX DY | aim N head|body | ads ready|none finished|skipped|failed | gizmos | show | quit";

    public static void Main()
    {
        // Start must run before the first command so that a scene exists for Tap, Snapshot and the
        // rest to act on.
        Start();
        Console.WriteLine("Home screen. " + Help);
        string line;
        // The loop ends at end of input (ReadLine returns null) or when Run returns false for
        // quit; the body is empty because Run does all the work.
        while ((line = Console.ReadLine()) != null && Run(line))
        {
        }
    }

    public static void Start()
    {
        // Invariant culture makes float.Parse accept "0.5" and makes float ToString use '.',
        // whatever the machine's locale, so snapshot values compare the same way from run to run.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Engine.RegisterLayer(Scenes.EnemyLayer, "Enemy");
        Engine.RegisterLayer(Scenes.PlayerLayer, "Player");
        // BuildScene is assigned before the first LoadScene so that Scenes.Build is already in
        // place when Home is loaded.
        Engine.BuildScene = Scenes.Build;
        SceneManager.LoadScene("Home");
        Engine.Step();
    }

    // Runs one typed command and prints what it changed; false once the player quits.
    public static bool Run(string line)
    {
        // Runs of spaces collapse, so "  wait   2 " gives ["wait", "2"]; a blank line does nothing
        // and keeps the loop going.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        if (words[0] == "quit")
            return false;
        // The state and the counts of the three logs are captured before the command, so that
        // afterwards only changes and log entries added by this command are printed.
        Dictionary<string, string> before = Snapshot();
        int played = AudioSource.Played.Count, opened = Application.OpenedURLs.Count, reported = Social.Reports.Count;
        // Only format, index and argument errors are reported and survived; any other exception
        // leaves Run and ends Main. A command that fails partway keeps what it already changed
        // (for "select M x" the map is set before int.Parse fails), and that change is not
        // printed.
        try
        {
            Do(words);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine("can't do '" + line + "': " + e.Message);
            return true;
        }
        // show has already printed the whole state, so the diff is skipped.
        if (words[0] == "show")
            return true;
        foreach (KeyValuePair<string, string> entry in Snapshot())
        {
            string old;
            // A key present before is printed only if its value changed. A new key is printed
            // unless it is "False" or empty, so a newly built panel that starts hidden stays quiet
            // and one that starts shown is listed. Keys that vanish, such as enemies from a scene
            // that was left, are never printed, because only the new snapshot is walked.
            bool shown = before.TryGetValue(entry.Key, out old) ? old != entry.Value : entry.Value != "False" && entry.Value != "";
            // Positions are left out of the per-command diff and appear only under show.
            if (shown && !entry.Key.StartsWith("where|"))
                Console.WriteLine("  " + entry.Key.Replace('|', ' ') + ": " + (old ?? "-") + " -> " + entry.Value);
        }
        // Skip(played) prints only the sounds added since the count was taken before the command.
        if (AudioSource.Played.Count > played)
            Console.WriteLine("  played: " + string.Join(", ", AudioSource.Played.Skip(played)));
        if (Application.OpenedURLs.Count > opened)
            Console.WriteLine("  opened: " + string.Join(", ", Application.OpenedURLs.Skip(opened)));
        if (Social.Reports.Count > reported)
            Console.WriteLine("  reported: " + string.Join("; ", Social.Reports.Skip(reported)));
        return true;
    }

    /// <summary>
    /// Most commands that act on the scene are followed by Engine.Step; select, ads, gizmos and
    /// show do not step.
    /// </summary>
    static void Do(string[] words)
    {
        switch (words[0])
        {
            case "select":
                XM_Data.CurrentSelectedMap = (XM_Data.MyMap)Enum.Parse(typeof(XM_Data.MyMap), words[1]);
                XM_Data.CurrentSelectLevelCount = int.Parse(words[2]);
                if (words.Length > 3)
                    SelectGun(words[3]);
                break;
            case "play":
                // Forwards up to the first four words to select, so "play FactoryD 12 AK47" runs
                // as "select FactoryD 12 AK47" before the scene loads.
                Do(words.Take(4).Select((word, i) => i == 0 ? "select" : word).ToArray());
                int level = XM_Data.CurrentSelectLevelCount;
                // FactoryD levels go in blocks of five to part scenes: level 12 gives (12+4)/5 =
                // 3, Factory_D_Part3; level 0 gives 0, clamped to 1; level 40 gives 8, clamped to
                // 6. Other maps load the scene named by the map word exactly as typed. Every name
                // except Home gets the level layout.
                SceneManager.LoadScene(XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD ? "Factory_D_Part" + Mathf.Clamp((level + 4) / 5, 1, 6) : words[1]);
                Engine.Step();
                Engine.Step();
                break;
            case "wait":
                Engine.Wait(float.Parse(words[1]));
                break;
            case "tap":
                Tap(words[1]);
                Engine.Step();
                break;
            case "slide":
                Slide(words[1], float.Parse(words[2]));
                Engine.Step();
                break;
            case "drag":
                LookControl().OnDrag(new Vector2(float.Parse(words[1]), float.Parse(words[2])));
                Engine.Step();
                break;
            case "aim":
                // Any word other than head or body throws an ArgumentException, which Run reports.
                Aim(int.Parse(words[1]), words[2] == "head" ? true : words[2] == "body" ? false : throw new ArgumentException("head or body"));
                Engine.Step();
                break;
            case "ads":
                // Sets the test flags only and does not step; they take effect when a later tap
                // shows an ad.
                Monetization.AdsReady = words[1] == "ready" ? true : words[1] == "none" ? false : throw new ArgumentException("ready or none");
                // The result name is parsed without regard to case, so "skipped" and "Skipped"
                // both work.
                Monetization.TestResult = (ShowResult)Enum.Parse(typeof(ShowResult), words[2], true);
                Console.WriteLine("  ads " + words[1] + ", viewer: " + Monetization.TestResult);
                break;
            case "gizmos":
                Engine.DrawGizmos();
                break;
            case "show":
                Show();
                break;
            default:
                // Caught in Run, which prints the message together with the command list.
                throw new ArgumentException("unknown command; " + Help);
        }
    }

    // The home menu's weapon to carry; one not owned yet comes as the shop sells it, with 120 rounds.
    static void SelectGun(string name)
    {
        // An unknown gun name makes Enum.Parse throw an ArgumentException, which Run reports.
        XM_Data.MyGun gun = (XM_Data.MyGun)Enum.Parse(typeof(XM_Data.MyGun), name);
        // The field names are built from the enum name; for AK47 they are hasAK47Count and
        // hasAK47BulletCount.
        FieldInfo count = typeof(XM_Data).GetField("has" + gun + "Count"), bullets = typeof(XM_Data).GetField("has" + gun + "BulletCount");
        if (gun == XM_Data.MyGun.BodyArmor || gun == XM_Data.MyGun.Grenade)
            throw new ArgumentException("not a gun: " + name);
        // A gun that is already owned keeps its count and ammo; only a count of 0 is filled in.
        if ((int)count.GetValue(null) == 0)
        {
            count.SetValue(null, 1);
            bullets.SetValue(null, 120);
        }
        XM_Data.CurrentSelectedGun = gun;
    }

    // A button as the scene wires it: refused while hidden or while its collider is off.
    public static void Tap(string name)
    {
        // A tap name can map to several buttons. For example, "close" is registered for both the
        // settings and pause panels, and "exit" for three panels.
        List<KeyValuePair<GameObject, Action[]>> buttons;
        if (!Scenes.Buttons.TryGetValue(name, out buttons))
            throw new ArgumentException("no button " + name + " here; buttons: " + string.Join(" ", Scenes.Buttons.Keys));
        // Picks the first registered button that is active in the hierarchy. When none is active,
        // FirstOrDefault returns the default pair, whose Key is null.
        KeyValuePair<GameObject, Action[]> button = buttons.FirstOrDefault(b => b.Key != null && b.Key.activeInHierarchy);
        if (button.Key == null)
        {
            Console.WriteLine("  refused: " + name + " is not shown");
            return;
        }
        // Only buttons given a BoxCollider, such as FireBtn and GrenadeFireBtn, are checked this
        // way; buttons without one pass.
        BoxCollider collider = button.Key.GetComponent<BoxCollider>();
        if (collider != null && !collider.enabled)
        {
            Console.WriteLine("  refused: " + name + "'s collider is off");
            return;
        }
        // The handlers run in registration order. For "next" that is OnClickHomeUINextWeaponBtn
        // and then OnShowFireBtn.
        foreach (Action handler in button.Value)
            handler();
    }

    static void Slide(string name, float value)
    {
        XM_GameUI ui = XM_GameUI.Instance;
        Slider slider = name == "look" ? ui.lookSlider : name == "smooth" ? ui.smoothSlider : name == "sound" ? ui.soundSlider : throw new ArgumentException("look, smooth or sound");
        if (!slider.gameObject.activeInHierarchy)
        {
            Console.WriteLine("  refused: the " + name + " slider is not shown");
            return;
        }
        // The value is written first and the matching XM_GameUI change handler is then called by
        // hand.
        slider.value = value;
        if (name == "look")
            ui.OnLookValueChanged();
        else if (name == "smooth")
            ui.OnSmoothValueChanged();
        else
            ui.OnSoundVolumeChanged();
    }

    // Drags the touch look until enemy n's head or body is in the crosshair.
    static void Aim(int n, bool head)
    {
        // n counts from 1, in the same FindObjectsOfType order that Snapshot uses for "enemy N".
        // An n of 0 or one past the end throws ArgumentOutOfRangeException, an ArgumentException
        // that Run reports.
        XM_AI enemy = Enemies()[n - 1];
        // The head is the first child BoxCollider tagged Head, which sits under the enemy's Body
        // model. The body is the box on the enemy root itself.
        BoxCollider target = head ? enemy.GetComponentsInChildren<BoxCollider>().First(c => c.tag == "Head") : enemy.GetComponent<BoxCollider>();
        vp_UITouchLook look = LookControl();
        // A sensitivity of 0 would make the drag below divide by zero.
        if (look.Sensitivity == 0)
            throw new ArgumentException("look sensitivity is 0");
        Transform player = GameObject.FindGameObjectWithTag("Player").transform;
        Transform camera = player.GetComponentInChildren<vp_FPCamera>().transform;
        RaycastHit hit = new RaycastHit();
        // Up to five drag-and-check rounds; the loop stops at the first ray that hits the target
        // collider.
        for (int i = 0; i < 5; i++)
        {
            // Aims at the collider's centre: its position plus the unrotated center offset. For
            // the body box, whose offset (0, 0.8, 0) points straight up, turning the enemy does
            // not move this point.
            Vector3 direction = target.transform.position + target.center - camera.position;
            // Atan2(x, z) measures the angle from +z; a target straight along +x gives 90.
            float yaw = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            // Negative when the target is above the camera: a direction of (0, 1, 1) gives a pitch
            // of -45.
            float pitch = -Mathf.Atan2(direction.y, new Vector2(direction.x, direction.z).magnitude) * Mathf.Rad2Deg;
            // DeltaAngle takes the shortest signed turn (from 350 to 10 is +20, not -340).
            // Dividing by Sensitivity turns degrees into drag units. The vertical part is negated
            // so that an upward drag lowers the camera's x angle.
            look.OnDrag(new Vector2(Mathf.DeltaAngle(player.eulerAngles.y, yaw), -Mathf.DeltaAngle(camera.localEulerAngles.x, pitch)) / look.Sensitivity);
            // The ray stops at the first collider on any layer, so a wall or another enemy in
            // front of the target makes the round fail.
            if (Physics.Raycast(camera.position, camera.forward, out hit) && hit.collider == target)
            {
                Console.WriteLine("  crosshair on enemy " + n + "'s " + (head ? "head" : "body"));
                return;
            }
        }
        // After five failed rounds, names the collider the last ray hit, or nothing if it hit
        // none.
        Console.WriteLine("  enemy " + n + "'s " + (head ? "head" : "body") + " is hidden behind " + (hit.collider != null ? hit.collider.name : "nothing"));
    }

    static vp_UITouchLook LookControl()
    {
        // There is no XM_GameUI on Home, so drag and aim report there that no level is running.
        return XM_GameUI.Instance != null ? XM_GameUI.Instance.LookSensitivityControl : throw new ArgumentException("no level is running");
    }

    public static List<XM_AI> Enemies()
    {
        return UnityEngine.Object.FindObjectsOfType<XM_AI>().ToList();
    }

    static void Show()
    {
        // Groups the entries by the text before '|'.
        foreach (IGrouping<string, KeyValuePair<string, string>> group in Snapshot().GroupBy(e => e.Key.Split('|')[0]))
        {
            // For the shown group, only the names of active objects are listed. Every other group
            // prints name=value.
            IEnumerable<string> entries = group.Key == "shown"
                ? group.Where(e => e.Value == "True").Select(e => e.Key.Split('|')[1])
                : group.Select(e => e.Key.Split('|')[1] + "=" + e.Value);
            // Enemy and position entries contain spaces, so they are separated by "; ".
            Console.WriteLine("  " + group.Key + ": " + string.Join(group.Key == "enemy" || group.Key == "where" ? "; " : " ", entries));
        }
        // Only the last ten sounds are shown: with 25 played, the first 15 are skipped.
        Console.WriteLine("  played: " + string.Join(", ", AudioSource.Played.Skip(Math.Max(0, AudioSource.Played.Count - 10))));
        Console.WriteLine("  opened: " + string.Join(" ", Application.OpenedURLs));
        Console.WriteLine("  reported: " + string.Join("; ", Social.Reports));
    }

    // What a player sees and what the game keeps, as "group|name" -> value.
    static Dictionary<string, string> Snapshot()
    {
        // Keys are "group|name". Run filters on the "where|" prefix and Show splits on '|', so
        // names must not contain '|'.
        Dictionary<string, string> state = new Dictionary<string, string>();
        state["scene|name"] = Engine.SceneName;
        state["scene|paused"] = vp_TimeUtility.Paused.ToString();
        // Covers every public static field of XM_Data. Convert.ToString turns null into "", which
        // Run does not print as a new value.
        foreach (FieldInfo field in typeof(XM_Data).GetFields(BindingFlags.Static | BindingFlags.Public))
            state["data|" + field.Name] = Convert.ToString(field.GetValue(null));
        state["data|SoundManager.SoundVolume"] = XM_SoundManager.SoundVolume.ToString();
        GameObject ggObject = GameObject.FindGameObjectWithTag("GG");
        // Reads GG's non-public bannerView through Scenes.Get; this runs only when a GG-tagged
        // object exists.
        if (ggObject != null)
            state["scene|banner"] = ((GoogleMobileAds.Api.BannerView)Scenes.Get(ggObject.GetComponent<GG>(), "bannerView")).Showing ? "shown" : "hidden";
        foreach (XM_HomeAI soldier in UnityEngine.Object.FindObjectsOfType<XM_HomeAI>())
        {
            // The keys are fixed, so if there are several home soldiers only the last one found is
            // kept.
            state["home|soldier"] = soldier.myAnimator.LastTrigger ?? "idle";
            state["where|soldier"] = soldier.transform.position.ToString();
        }
        foreach (XM_HelpNode node in UnityEngine.Object.FindObjectsOfType<XM_HelpNode>())
            if (node.transform.parent == null)
                state["node|" + node.name] = node.transform.position.ToString();
        XM_GameUI ui = XM_GameUI.Instance;
        if (ui != null)
        {
            // Public fields are sorted by the type of their value: GameObjects count as shown,
            // Text as text, and Slider as slider. Other types are ignored. enemyPrefab is excluded
            // because it is the template enemy, not a visible panel.
            foreach (FieldInfo field in typeof(XM_GameUI).GetFields())
            {
                object value = field.GetValue(ui);
                if (value is GameObject && field.Name != "enemyPrefab")
                    state["shown|" + field.Name] = ((GameObject)value).activeInHierarchy.ToString();
                else if (value is Text)
                    state["text|" + field.Name] = ((Text)value).text;
                else if (value is Slider)
                    state["slider|" + field.Name] = ((Slider)value).value.ToString();
            }
            // Reads the crouch button's sprite name, StandTex or CrouchTex as set in
            // Scenes.BuildUI.
            state["text|crouchStandBtnImage"] = ui.crouchStandBtnImage.sprite.name;
            vp_FPPlayerEventHandler player = ui.myFPPlayerEvent;
            if (player != null)
            {
                int index = player.CurrentWeaponIndex.Get();
                state["player|health"] = player.Health.Get().ToString();
                // A positive weapon index is cast directly to MyGun; 0 or less prints "none".
                state["player|weapon"] = index > 0 ? ((XM_Data.MyGun)index).ToString() : "none";
                state["player|ammo"] = player.CurrentWeaponAmmoCount.Get() + "/" + player.CurrentWeaponClipCount.Get();
                state["player|jumping"] = player.Jump.Active.ToString();
                state["player|crouching"] = player.XMCrouch.Active.ToString();
                state["player|dead"] = player.Dead.Active.ToString();
                state["where|player"] = player.transform.position + " facing " + player.transform.eulerAngles.y.ToString("0");
                state["grenade|model"] = player.GetComponentInChildren<XM_GrenadeSet>(true).grenade.activeInHierarchy ? "shown" : "hidden";
            }
            List<XM_AI> enemies = Enemies();
            for (int i = 0; i < enemies.Count; i++)
            {
                // Private AI and damage fields are read through Scenes.Get. An animator that has
                // no trigger yet shows "none".
                state["enemy|" + (i + 1)] = (enemies[i].isDie ? "dead, " : "") + Scenes.Get(enemies[i], "myCurrentState") + " health " + Scenes.Get(enemies[i].GetComponent<XM_DamageHandler>(), "currentHealth")
                    + " minimap " + (enemies[i].EnemyMiniMap.activeSelf ? "on" : "off") + " ammo " + Scenes.Get(enemies[i], "currentAmmoCount")
                    + " anim " + (enemies[i].GetComponentInChildren<Animator>().LastTrigger ?? "none");
                state["where|enemy " + (i + 1)] = enemies[i].transform.position + " facing " + enemies[i].transform.eulerAngles.y.ToString("0");
            }
            if (XM_CoverControl.Instance != null)
                state["enemy|cover"] = XM_CoverControl.Instance.validNodeCount + " free, taken " + string.Join(" ", XM_CoverControl.Instance.myXM_CoverNodes.Where(n => n.IsOccupied()).Select(n => n.name));
            foreach (UISprite sprite in UnityEngine.Object.FindObjectsOfType<UISprite>())
                state["sprite|" + sprite.name] = sprite.color.a.ToString("0.00");
            List<XM_GrenadeThrow> grenades = UnityEngine.Object.FindObjectsOfType<XM_GrenadeThrow>().ToList();
            for (int i = 0; i < grenades.Count; i++)
            {
                // A grenade counts as exploded once its explosionFX child is active.
                state["grenade|" + (i + 1)] = grenades[i].explosionFX.activeSelf ? "exploded" : "flying";
                state["where|grenade " + (i + 1)] = grenades[i].transform.position.ToString();
            }
            foreach (vp_NGUIManager manager in UnityEngine.Object.FindObjectsOfType<vp_NGUIManager>())
            {
                // The keys are fixed, so with several managers only the last one found is kept.
                state["ui|transforms"] = manager.Transforms.Count.ToString();
                state["ui|controls"] = string.Join(" ", manager.Controls.Select(c => c.name));
                state["ui|camera"] = manager.UICamera != null ? manager.UICamera.name : "none";
            }
        }
        // Saved preferences are listed as PlayerPrefs describes them.
        foreach (string key in PlayerPrefs.Keys)
            state["saved|" + key] = PlayerPrefs.Describe(key);
        return state;
    }
}
