// Each test starts from a fresh scene, built as the example builds it, with its own saved data file.
// The engine stand-in is one per process, so the tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.GetTempFileName();
    protected readonly StringWriter log = new StringWriter();
    protected GameScene scene;

    protected GameTest()
    {
        Console.SetOut(log);
        Heyzap.HZIncentivizedAd.WatchedToEnd = true;
        Start();
    }

    public void Dispose() => File.Delete(prefs);

    protected void Start()
    {
        UnityEngine.Random.InitState(5);
        scene = GameScene.Build(prefs);
        Host.Run(1.5f);
    }

    protected void Restart()
    {
        Host.Quit();
        Start();
    }

    protected static GameManager Game => GameManager.instance;
    protected static Player Ball => GameManager.instance.player;
    protected static UI Ui => UI.instance;
    protected static PlayerDataManager Data => PlayerDataManager.instance;

    protected static void Frame() => Host.Frame();
    protected static void Run(float seconds) => Host.Run(seconds);

    protected static bool RunUntil(Func<bool> done, float seconds = 10)
    {
        for (float t = 0; t < seconds && !done(); t += Time.deltaTime) Host.Frame();
        return done();
    }

    /// <summary>Keeps the ball on the board by tapping it round a square of four tiles, each tap a
    /// tenth of a second after the last turn ended, until done, the time is up or play ends.</summary>
    protected static bool Steer(Func<bool> done, float seconds = 20)
    {
        float end = Time.time + seconds, ready = Time.time + 0.1f;
        while (!done() && Time.time < end && GameManager.instance.GetState() == State.Play)
        {
            Host.Frame();
            if (Ball.undergoingSwitchRoutine) ready = Time.time + 0.1f;
            else if (Time.time >= ready) Tap();
        }
        return done();
    }

    protected static void Tap()
    {
        Host.Click(0);
        Host.Frame();
    }

    protected static void Back()
    {
        Host.Press(KeyCode.Escape);
        Host.Frame();
    }

    /// <summary>Play and Go: the ball starts falling onto the board.</summary>
    protected static void PlayAndGo()
    {
        Ui.btn_Play();
        Frame();
        Ui.btn_Go();
    }

    /// <summary>Play, Go, and wait for the ball to land and play to start.</summary>
    protected static void StartRun()
    {
        PlayAndGo();
        Assert.True(RunUntil(() => Game.GetState() == State.Play));
    }

    /// <summary>Lets the ball run off the board.</summary>
    protected static void LoseRun() => Assert.True(RunUntil(() => Game.GetState() == State.GameOver));

    /// <summary>A run that ends with that score.</summary>
    protected static void LoseRunWithScore(int score)
    {
        StartRun();
        Game.IncreaseScore(score);
        LoseRun();
    }

    /// <summary>A run lost, then back to the menu with the board risen again.</summary>
    protected static void LoseRunAndGoHome()
    {
        StartRun();
        LoseRun();
        Ui.btn_Home();
        Run(1.5f);
    }

    /// <summary>After Go: the run lost, home, and the booster screen again.</summary>
    protected static void LoseRunAndPlayAgain()
    {
        Assert.True(RunUntil(() => Game.GetState() == State.Play));
        LoseRun();
        Ui.btn_Home();
        Run(1.5f);
        Ui.btn_Play();
        Frame();
    }

    protected static void GiveDiamonds(int n)
    {
        Data.addCurrency(n);
        Run(0.5f);
    }

    /// <summary>A block dropped onto the tile at (x, z) as Grid.DropObjectFromAbove drops one, landed.</summary>
    protected static Block DropBlock(int x, int z, BlockType type = BlockType.Normal)
    {
        Block block = PlaceBlock(x, z, type);
        Assert.True(RunUntil(() => !block.inAir, 3));
        return block;
    }

    /// <summary>The same, still falling.</summary>
    protected static Block PlaceBlock(int x, int z, BlockType type = BlockType.Normal)
    {
        GameObject cube = ObjectPooler.SharedInstance.getCube();
        Block block = cube.GetComponent<Block>();
        block.SetType(type);
        block.setTime(Game.explosionTime);
        cube.SetActive(true);
        block.inAir = true;
        cube.transform.position = new Vector3(x, 3, z);
        block.changeDigit(0);
        cube.GetComponent<Rigidbody>().isKinematic = false;
        return block;
    }

    protected static int ActiveBlocks => ObjectPooler.SharedInstance.GetAllActiveBlocks().Count;
    protected static int ActiveTiles => ObjectPooler.SharedInstance.GetAllActiveGrounds().Count;
}
