// The example program plays the engine's part: it builds the scene, runs the frames and takes typed
// commands, one a line, printing a status line after each.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Heyzap;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Runs 1.5 seconds (90 frames) before the first status, then one command per line; blank lines
    /// are skipped, a failing command prints its error and no status, and the loop ends at end of
    /// input, where Quit sends OnApplicationQuit.
    /// </summary>
    public static void Main()
    {
        GameScene scene = GameScene.Build(Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.txt"));
        Host.Run(1.5f);
        Status();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            try
            {
                // Splitting with RemoveEmptyEntries lets words be separated by several spaces.
                Command(scene, line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
                Status();
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        Host.Quit();
    }

    /// <summary>
    /// Turns a 1-based word into a number, refusing 0 and below; a number past the end fails later
    /// as an index error, which Main prints like any other.
    /// </summary>
    static int Number(string[] words, int i)
    {
        int n = int.Parse(words[i], CultureInfo.InvariantCulture);
        if (n < 1) throw new FormatException("a number from 1 is needed: " + words[i]);
        return n;
    }

    /// <summary>
    /// Commands that give input or call the game end with one Host.Frame below, so the game sees
    /// the input in that frame before Input is cleared; wait and ad return early, since wait runs
    /// its own frames and ad only sets how the next ad ends.
    /// </summary>
    static void Command(GameScene scene, string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            case "tap":
                Host.Click(0);
                break;
            case "click":
                // Calls a public UI method by name on UI.instance, with one optional int argument;
                // a method name with several overloads makes GetMethod throw.
                MethodInfo method = typeof(UI).GetMethod(words[1]) ?? throw new ArgumentException("no such button: " + words[1]);
                method.Invoke(UI.instance, words.Length > 2 ? new object[] { int.Parse(words[2], CultureInfo.InvariantCulture) } : null);
                break;
            case "boost":
                UI.instance.boostItems.AddBoost(scene.boosters[Number(words, 1) - 1]);
                break;
            case "unboost":
                UI.instance.boostItems.RemoveBoost(Number(words, 1) - 1);
                break;
            case "back":
                Host.Press(KeyCode.Escape);
                break;
            case "key":
                Host.Press(Enum.Parse<KeyCode>(words[1]));
                break;
            case "swipe":
                float dx = float.Parse(words[1], CultureInfo.InvariantCulture), dy = float.Parse(words[2], CultureInfo.InvariantCulture);
                // A swipe spans two frames: the touch begins at the origin in one frame and ends
                // at (dx, dy) in the frame run below.
                Host.Touch(new Touch { position = new Vector2(0, 0), phase = TouchPhase.Began });
                Host.Frame();
                Host.Touch(new Touch { position = new Vector2(dx, dy), phase = TouchPhase.Ended });
                break;
            case "ad":
                if (words[1] != "watch" && words[1] != "skip") throw new ArgumentException("ad watch or ad skip");
                HZIncentivizedAd.WatchedToEnd = words[1] == "watch";
                return;
            default:
                throw new ArgumentException("unknown command: " + words[0]);
        }
        Host.Frame();
    }

    static void Status()
    {
        GameManager gm = GameManager.instance;
        Player ball = gm.player;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "[{0:0.00}s] state={1} score={2} best={3} diamonds={4} back={5} ball={6} heading={7} blocks={8} tiles={9}",
            Time.time, gm.GetState(), gm.getScore(), PlayerDataManager.instance.LoadNewBestScore(),
            PlayerDataManager.instance.GetDiamondCurrency(), BackButton.instance.state, ball.transform.position,
            ball.currDir.getDirection(), ObjectPooler.SharedInstance.GetAllActiveBlocks().Count,
            ObjectPooler.SharedInstance.GetAllActiveGrounds().Count));
    }
}
