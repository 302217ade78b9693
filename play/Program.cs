using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part and no more. It builds each scene when it is loaded, runs
/// the player loop, sends the animation events that a clip sends when its state reaches its end,
/// and feeds input read from standard input as lines of "&lt;frames&gt; [keys…]": each key
/// (a KeyCode name, a virtual button Jump / Pause / Cancel / Submit, or Left / Right / Up / Down
/// for the axes) is held for that many frames. After each line one status line is printed.
/// </summary>
public static class Program
{
    const int Seed = 6;

    /// <summary>Animation events: on this component's animator, the end of this state sends this message.</summary>
    static readonly (Type owner, string state, string message)[] AnimationEvents =
    {
        (typeof(LoadingUI), "ShowIntro", "OnShowIntroAnimEnd"),
        (typeof(LoadingUI), "Enter", "EnterNextScene"),
    };

    /// <summary>The state play (animator, state, start time) whose end event was already sent.</summary>
    static readonly Dictionary<Animator, (string state, float start)> _sent = new Dictionary<Animator, (string, float)>();

    public static int Main(string[] args)
    {
        // The game's Debug.Log goes to the log (standard error), as a player's does; the status
        // lines alone go to standard output.
        TextWriter status = Console.Out;
        Console.SetOut(Console.Error);

        UnityEngine.Random.InitState(Seed);
        SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
        SceneManager.LoadScene("MainMenu");

        string line;
        int number = 0;
        while ((line = Console.In.ReadLine()) != null)
        {
            number++;
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            int frames;
            if (!int.TryParse(words[0], out frames) || frames < 0)
            {
                Console.Error.WriteLine("line " + number + ": expected a frame count, got '" + words[0] + "'");
                return 2;
            }
            var held = new List<Action>();
            for (int i = 1; i < words.Length; i++)
            {
                Action release = Press(words[i]);
                if (release == null)
                {
                    Console.Error.WriteLine("line " + number + ": unknown key '" + words[i] + "'");
                    return 2;
                }
                held.Add(release);
            }
            for (int i = 0; i < frames; i++)
            {
                EngineHost.Step();
                SendAnimationEvents();
            }
            foreach (Action release in held) release();
            status.WriteLine(Status());
        }
        status.Flush();
        return 0;
    }

    /// <summary>The scenes the start knows; any other name loads with the managers only.</summary>
    static void Build(string scene)
    {
        switch (scene)
        {
            case "MainMenu":
                Scenes.MainMenu();
                break;
            case "S1-1":
                Scenes.Level();
                break;
            default:
                Scenes.Managers();
                break;
        }
    }

    /// <summary>Presses one key, button or axis; returns what releases it, or null for an unknown name.</summary>
    static Action Press(string key)
    {
        switch (key)
        {
            case "Jump":
            case "Pause":
            case "Cancel":
            case "Submit":
                EngineHost.PressButton(key);
                return () => EngineHost.ReleaseButton(key);
            case "Left":
            case "Right":
                EngineHost.SetAxis("Horizontal", key == "Left" ? -1 : 1);
                return () => EngineHost.SetAxis("Horizontal", 0);
            case "Up":
            case "Down":
                EngineHost.SetAxis("Vertical", key == "Down" ? -1 : 1);
                return () => EngineHost.SetAxis("Vertical", 0);
        }
        KeyCode code;
        if (!Enum.TryParse(key, out code)) return null;
        EngineHost.PressKey(code);
        return () => EngineHost.ReleaseKey(code);
    }

    /// <summary>Sends each listed event once per play of its state, when that state reaches its end.</summary>
    static void SendAnimationEvents()
    {
        foreach (var e in AnimationEvents)
        {
            foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(e.owner))
            {
                Component owner = (Component)found;
                Animator animator = owner.GetComponent<Animator>();
                if (!animator || !animator.enabled) continue;
                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                if (!info.IsName(e.state) || info.normalizedTime < 1) continue;
                var play = (e.state, (float)Math.Round(Time.time - info.normalizedTime, 3));
                (string, float) sent;
                if (_sent.TryGetValue(animator, out sent) && sent == play) continue;
                _sent[animator] = play;
                owner.gameObject.SendMessage(e.message);
            }
        }
    }

    /// <summary>Scene, transition, prisoner, deaths (the HUD's digits), pause menu, time mode, narration.</summary>
    static string Status()
    {
        CultureInfo c = CultureInfo.InvariantCulture;
        string scene = SceneManager.GetActiveScene().name;
        TransitionScene transition = TransitionScene.GetInstance();
        Prisoner prisoner = UnityEngine.Object.FindObjectOfType<Prisoner>();
        string who = prisoner
            ? string.Format(c, "({0:0.00},{1:0.00}) {2}", prisoner.transform.position.x, prisoner.transform.position.y, prisoner.GetCurrentState())
            : "none";
        TimeManager time = TimeManager.GetInstance();
        TypewriterText typewriter = TypewriterText.GetInstance();
        string narration = typewriter ? typewriter.text.text : "";
        return string.Format(c, "t={0:0.00} scene={1} transition={2} prisoner={3} deaths={4} paused={5} time={6} narration=\"{7}\"",
            Time.time, scene, transition ? transition.GetTransitionState().ToString() : "none", who, Deaths(),
            Paused(), time ? time.GetLoadState().ToString() : "none",
            narration);
    }

    /// <summary>"no", or while the pause menu is open its selected control and value (slider value, toggle on/off).</summary>
    static string Paused()
    {
        if (!UnityEngine.Object.FindObjectOfType<PauseMenu>()) return "no";
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (!selected) return "yes";
        Slider slider = selected.GetComponent<Slider>();
        Toggle toggle = selected.GetComponent<Toggle>();
        if (slider) return string.Format(CultureInfo.InvariantCulture, "{0}:{1:0.00}", selected.name, slider.value);
        return toggle ? selected.name + (toggle.isOn ? ":on" : ":off") : selected.name;
    }

    /// <summary>The death count as the HUD shows it: the tens digit when shown, then the units.</summary>
    static string Deaths()
    {
        GameSceneUI hud = GameSceneUI.GetInstance();
        if (!hud) return "-";
        Transform digits = hud.transform.Find("EscapeInfo/Death_Count");
        Image units = digits.Find("Death_A").GetComponent<Image>();
        Image tens = digits.Find("Death_B").GetComponent<Image>();
        string text = units.sprite ? units.sprite.name.Replace("Number_", "") : "0";
        return tens.enabled && tens.sprite ? tens.sprite.name.Replace("Number_", "") + text : text;
    }
}
