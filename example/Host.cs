/*
 * Drives the game scene headlessly from a text script. The constructor fixes the culture, time
 * scale and mouse state, registers Scene.Build as level 0 and loads it. Run strips a line to its
 * words, plays whole frames up to the line's time through Until, then acts on the command. Show
 * gathers the scene's state into one text line. The frame counter _frames is the only clock the
 * script follows, and every frame goes through Until, so Now stays in step with the frames played.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>Does the host's part: loads level 0, plays frames of 1/50 s and acts on input script lines.</summary>
public class Host {
    /// <summary>
    /// Frames played so far; Now is derived from it alone, so 100 frames always give 2.00 s, even
    /// while timeScale slows or stops game time.
    /// </summary>
    int _frames;

    /// <summary>Real (unscaled) seconds since the game started.</summary>
    public double Now => _frames / 50.0;

    public Host() {
        // Makes the parsing below, including the culture-less float.Parse calls, and the formatted
        // numbers in Show use a dot as decimal separator on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Time.timeScale = 1f;
        Input.SetMouseButton(false);
        // The builder must be registered before Load, which calls Levels[level]; Awake and Start
        // then run in the first Frame.
        Engine.Levels[0] = Scene.Build;
        Engine.Load(0);
    }

    /// <summary>Plays frames up to the line's time, then acts on it; a show line returns what the screen shows.</summary>
    public string Run(string line) {
        // Drops everything after '#', then splits on whitespace: "1.5 mouse 100 200 # aim" gives
        // 1.5, mouse, 100, 200; a blank or comment-only line returns null without playing frames.
        string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return null;
        }
        // A time already reached plays no frames, so lines sharing a time act in the same frame
        // gap.
        Until(double.Parse(words[0], CultureInfo.InvariantCulture));
        // The command is one word for mouse, whose two numbers follow, and up to two otherwise: "3
        // key space" gives "key space", and "3 show" gives just "show".
        switch (string.Join(" ", words.Skip(1).Take(words[1] == "mouse" ? 1 : 2))) {
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[2]), float.Parse(words[3]));
                return null;
            case "press":
                // Held until a release line; the press counts as down only in the next frame
                // played.
                Input.SetMouseButton(true);
                return null;
            case "release":
                Input.SetMouseButton(false);
                return null;
            case "key space":
                // Down only in the next frame played.
                Input.PressKey(KeyCode.Space);
                return null;
            case "click restart":
                // The Restart button is on the game-over and win panels.
                GameController controller = Object.FindObjectOfType<GameController>();
                // Ignored while neither panel shows.
                if (controller.GameOverPanel.activeSelf || controller.WinPanel.activeSelf) {
                    controller.Restart();
                }
                return null;
            case "show":
                return Show();
        }
        throw new FormatException("not a script line: " + line);
    }

    /// <summary>Plays frames until Now reaches the given time.</summary>
    public void Until(double seconds) {
        // The 1e-9 slack stops rounding from adding a frame; a time between frames rounds up, so
        // 0.31 plays to frame 16, where Now is 0.32.
        while (Now < seconds - 1e-9) {
            Engine.Frame();
            _frames++;
        }
    }

    public string Show() {
        GameController c = Object.FindObjectOfType<GameController>();
        Intro intro = Object.FindObjectOfType<Intro>();
        SwordController point = Object.FindObjectOfType<SwordController>();
        // Now is real time, while Time.time adds 0.02 s times timeScale a frame, so it falls
        // behind whenever timeScale is below 1.
        var s = new StringBuilder($"{Now:0.00}s game {Time.time:0.00}s hp {Object.FindObjectOfType<Hero>().HitPoints}");
        s.Append($" progress {c.GameProgress:0.000} scale {Time.timeScale} sprite {c.HeroImage.sprite.name}");
        if (c.HeroBallon.activeSelf) {
            s.Append($" hero \"{c.HeroText.text}\"");
        }
        if (c.SwordBallon.activeSelf) {
            s.Append($" sword \"{c.SwordText.text}\"");
        }
        s.Append($" dark {Value(c, "Dark"):0.00}");
        // FindObjectOfType only finds active objects, so dark1 and dark2 appear only while an
        // Intro is active.
        if (intro) {
            s.Append($" dark1 {Value(intro, "Dark1"):0.00} dark2 {Value(intro, "Dark2"):0.00}");
        }
        // Several panels join in order, as "pause gameover"; no active panel prints "none".
        string panels = (c.PausePanel.activeSelf ? " pause" : "") + (c.GameOverPanel.activeSelf ? " gameover" : "")
            + (c.WinPanel.activeSelf ? " win" : "");
        s.Append($" light {c.GodLight.color.a:0.00} panels{(panels == "" ? " none" : panels)}");
        s.Append($" monsters {Object.FindObjectsOfType<Monster>().Length}");
        s.Append($" stains {Object.FindObjectOfType<MonsterManager>().bloodStainsParent.childCount}");
        s.Append($" effects {Object.FindObjectsOfType<AutoKill>().Length}");
        s.Append(point ? $" point ({point.transform.position.x:0}, {point.transform.position.y:0})" : " point gone");
        return s.Append($" music {(c.Music.isPlaying ? "on" : "off")}").ToString();
    }

    /// <summary>The _Value of the named child's material.</summary>
    public static float Value(Component owner, string child) => owner.transform.FindChild(child).GetComponent<MeshRenderer>().material.GetFloat("_Value");
}
