// The host: does Unity's part for the game's scripts on the stand-in engine. It registers the two
// scenes, loads scene 0 and passes typed input on, one command a line (see README).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public static void Main(string[] args)
    {
        // The first argument names the prefs file; with no arguments the file is playerprefs.txt.
        Start(args.Length > 0 ? args[0] : "playerprefs.txt");
        string line;
        while ((line = Console.ReadLine()) != null)
            Do(line);
        // Once input ends (for example, when a piped file runs out), a final show prints the
        // state, even if the commands never asked for it.
        Do("show");
    }

    public static void Start(string prefsFile)
    {
        PlayerPrefs.Open(prefsFile);
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Engine.Frame();
    }

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same in any locale. Bad text throws
    /// FormatException, and a missing argument throws IndexOutOfRangeException when w[1] or w[2] is
    /// read.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Frames(float seconds)
    {
        // Rounds the time to a whole count of frames. If FrameTime were 0.02, "wait 0.5" would run
        // 25 frames. A wait shorter than half a frame runs none.
        for (int i = 0; i < Mathf.Round(seconds / Engine.FrameTime); i++)
            Engine.Frame();
    }

    public static void Do(string line)
    {
        // Null separators split on any whitespace, and empty entries are dropped, so extra spaces
        // are harmless. Blank lines and lines starting with # do nothing.
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#"))
            return;
        switch (w[0])
        {
            case "wait":
                Frames(Number(w[1]));
                break;
            case "stick":
                UnityEngine.Object.FindObjectOfType<Joystick>().stick = new Vector2(Number(w[1]), Number(w[2]));
                break;
            case "tap":
                // Matches by object name and skips buttons that are disabled or not interactable.
                // An ability button whose count is 0 is not interactable, so tapping it reports
                // "no button". Tapping runs no frame.
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == w[1] && b.enabled && b.interactable);
                if (button == null)
                    Console.WriteLine("no button " + w[1] + " to tap");
                else
                    button.onClick.Invoke();
                break;
            case "key":
                // Runs one frame after the press, so scripts can read the key.
                Input.Press(Enum.Parse<KeyCode>(w[1]));
                Engine.Frame();
                break;
            case "swipe":
                GarageController garage = UnityEngine.Object.FindObjectOfType<GarageController>();
                if (garage == null)
                {
                    Console.WriteLine("no garage to swipe");
                    break;
                }
                // Starts the drag at (500, 500), then moves x by the given amount in ten equal
                // steps, one frame each. For "swipe 200", that is 20 per frame, ending at x 700.
                // Half a second of frames follows the release.
                Input.mousePosition = new Vector3(500f, 500f, 0f);
                garage.onPressed();
                for (int i = 0; i < 10; i++)
                {
                    Input.mousePosition.x += Number(w[1]) / 10f;
                    Engine.Frame();
                }
                garage.onReleased();
                Frames(0.5f);
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    static void Show()
    {
        // Prints the scene, the time and every Text found, then the player's state and
        // GameManager's counters. Health is rounded to whole numbers.
        GameManager gm = GameManager.main;
        Console.WriteLine($"-- scene {Engine.loadedScene}, time {Time.time:F1} s, time scale {Time.timeScale:F2}");
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            Console.WriteLine($"{text.name}: {text.text}");
        CarController p = gm.player;
        Console.WriteLine($"player {p.transform.position} speed {p.rb.velocity.magnitude:F1} health {p.health.currHealth:F0}/{p.health.maxHealth:F0}{(p.isDed ? " knocked out" : "")}");
        Console.WriteLine($"score {gm.currScore} coins {gm.currCoins} total coins {gm.totalCoins} boost {gm.boostCount} fire {gm.fireCount} shock {gm.shockCount} cops {gm.copsList.Count}");
    }
}
