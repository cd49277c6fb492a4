// One short test a job of the game, each through the scene that the example builds.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Most tests drive the game through its own handlers, such as Ui.btn_Play and Ui.btn_Go, then call
/// Frame, Run, RunUntil or Steer before asserting on state, text, sounds and log output.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void Job01_GameComesUpInTheMenuWithTheBoardRisen()
    {
        // Skin index and diamonds are set before Restart, so the checks read what the game loads
        // at start: the ball is skins[2], skin 0 is hidden and the currency label reads 25.
        Data.SetPlayerSkin(2);
        GiveDiamonds(25);
        Restart();

        Assert.Equal(State.Menu, Game.GetState());
        // Nine tiles counted as faded in, with every active ground at y 0, is the risen menu
        // board.
        Assert.Equal(9, Grid.SharedInstance.nFadedInGrounds);
        Assert.All(ObjectPooler.SharedInstance.GetAllActiveGrounds().Cast<GameObject>(), g => Assert.Equal(0f, g.transform.position.y));
        Assert.Same(scene.skins[2], Ball);
        Assert.False(scene.skins[0].gameObject.activeSelf);
        Assert.Equal("25", Ui.currencyText.text);
        Assert.True(SoundManager.instance._MenuMusicSource.isPlaying);
        // The banner is checked twice, through the captured log text and through the side banner
        // panel.
        Assert.Contains("[ads] banner shown at bottom", log.ToString());
        Assert.True(Ui.UniversalSideBannerPanel.activeSelf);
    }

    [Fact]
    public void Job02_PlayPreparesARun()
    {
        Ui.btn_Play();
        Frame();

        Assert.Equal(State.PrepareToPlay, Game.GetState());
        Assert.True(Ui.ChooseBoosterPanel.activeSelf);
        Assert.False(Ui.menuPanel.activeSelf);
        Assert.True(Ui.UniversalCurrencyPanel.activeSelf);
        Assert.Equal(BackButtonStates.BOOSTER, BackButton.instance.state);
        // Preparing a run puts the ball back at startPos and makes its Rigidbody kinematic, which
        // keeps the stub's gravity off it until Go.
        Assert.Equal(Ball.startPos, Ball.transform.position);
        Assert.True(Ball.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void Job04_GoStartsTheRunWithThePickedBoosters()
    {
        // 100 diamonds covers boosters 0 and 2, which cost 30 and 50 (see BoosterRules), leaving
        // 20; each half-second run gives one queued purchase time to finish.
        GiveDiamonds(100);
        Ui.btn_Play();
        Frame();
        Ui.boostItems.AddBoost(scene.boosters[0]);
        Run(0.5f);
        Ui.boostItems.AddBoost(scene.boosters[2]);
        Run(0.5f);
        Ui.btn_Go();
        Frame();

        // 11 and 2.75 are the values with these two boosters; the speed without boosters is 2, as
        // Job11 shows after a loss.
        Assert.Equal(11, Game.explosionTime);
        Assert.Equal(2.75f, Ball.movementSpeed);
        Assert.True(Ball.psSpeed.isPlaying);
        // Go passes through PrepareToPlay2 before Play; once in Play the ball stands at about y
        // 0.8 on the lane at x 1.
        Assert.Equal(State.PrepareToPlay2, Game.GetState());
        Assert.True(RunUntil(() => Game.GetState() == State.Play));
        Assert.Equal(0.8f, Ball.transform.position.y, 2);
        Assert.Equal(1f, Ball.transform.position.x, 1);
    }

    [Fact]
    public void Job05_ATapTurnsTheBallClockwiseAfterItSnapsToItsLane()
    {
        StartRun();
        Vector3 camera = Game.mainCam.transform.position;
        Run(0.1f);
        // The new direction is set at once, while the move onto the lane at x 2 finishes only when
        // undergoingSwitchRoutine clears, within two seconds.
        Tap();
        Assert.Equal(Dir.Right, Ball.currDir.getDirection());
        Assert.True(RunUntil(() => !Ball.undergoingSwitchRoutine, 2));
        Assert.Equal(2f, Ball.transform.position.x, 0);
        Assert.Equal(Vector3.back, Ball.lastDir);
        float z = Ball.transform.position.z;
        Run(0.4f);
        // Heading Vector3.back means z falls over the next 0.4 s, and by then the camera has moved
        // from where it started.
        Assert.True(Ball.transform.position.z < z);
        Assert.NotEqual(camera, Game.mainCam.transform.position);

        // The score label is read only after a Frame has followed IncreaseScore(3).
        Game.IncreaseScore(3);
        Frame();
        Assert.Equal("3", Game.score.text);
    }

    [Fact]
    public void Job07_APushedBlockOffTheBoardBecomesATileAndScores()
    {
        PlayAndGo();
        // A block dropped at (2,1) leaves the board; the point is scored, the block is deactivated
        // and a ground appears at (3,0,1), one step beyond.
        Block block = DropBlock(2, 1);
        Assert.True(RunUntil(() => Game.getScore() == 1));

        Assert.False(block.gameObject.activeSelf);
        Assert.Contains(ObjectPooler.SharedInstance.GetAllActiveGrounds().Cast<GameObject>(),
            g => g.transform.position.Equals(new Vector3(3, 0, 1)));
    }

    [Fact]
    public void Job11_TheBallFallingOffEndsTheRun()
    {
        StartRun();
        // One diamond is added during the run; reading 1 back from disc after the loss shows that
        // game over saves the currency.
        Data.IncreaseCurrencyByOne();
        LoseRun();

        Assert.True(Ui.GameOverPanel.activeSelf);
        // With score 0 the game over goes straight to scene2, unlike the scores 3 to 5 used in
        // GameOverRules and Job12, which show scene1 first.
        Assert.Equal("0", Game.GO_score.text);
        Assert.Equal("Best: 0", Game.bestScore.text);
        Assert.True(Ui.GameOverPanel.GetComponent<GameOverUI>().scene2.activeSelf);
        Assert.Equal(BackButtonStates.GameOVER2, BackButton.instance.state);
        // Losing also puts the ball back at startPos, its speed back to 2 and _Prob_RubicType back
        // to 0.
        Assert.Equal(Ball.startPos, Ball.transform.position);
        Assert.Equal(2f, Ball.movementSpeed);
        Assert.Equal(0f, Game._Prob_RubicType);
        Assert.Equal(1, Data.GetDiamondCurrencyFromDisc());
    }

    [Fact]
    public void Job14_HomeGoesBackToTheMenuWithTheBoardRebuilt()
    {
        StartRun();
        LoseRun();
        Ui.btn_Home();
        // After 1.5 s the menu board is rebuilt: no blocks, nine tiles, all nine faded in.
        Run(1.5f);

        Assert.Equal(State.Menu, Game.GetState());
        Assert.True(Ui.menuPanel.activeSelf);
        Assert.Equal(0, ActiveBlocks);
        Assert.Equal(9, ActiveTiles);
        Assert.Equal(9, Grid.SharedInstance.nFadedInGrounds);
    }

    [Fact]
    public void Job03_BoostersArePaidQueuedAndRefunded()
    {
        GiveDiamonds(100);
        Ui.btn_Play();
        Frame();
        SelectBoost select = Ui.boostItems;
        // Counting active Untagged objects before and after shows that paying for boosters leaves
        // no extra objects behind.
        int objects = GameObject.FindGameObjectsWithTag("Untagged").Length;

        select.AddBoost(scene.boosters[0]);
        select.AddBoost(scene.boosters[1]);
        // Right after the two AddBoost calls only one entry sits in inqueue; a second later both
        // boosters are used and paid for: 100 − 30 − 40 = 30.
        Assert.Single(select.inqueue);
        Run(1);
        Assert.Equal(30, Data.GetDiamondCurrency());
        Assert.True(scene.boosters[0].isUsed && scene.boosters[1].isUsed);
        Assert.Equal("30", Ui.currencyText.text);
        Assert.Equal(objects, GameObject.FindGameObjectsWithTag("Untagged").Length);

        // Taking back slot 0 refunds booster 0's 30, giving 60, and frees that slot.
        select.RemoveBoost(0);
        Run(1);
        Assert.Equal(60, Data.GetDiamondCurrency());
        Assert.False(scene.boosters[0].isUsed);
        Assert.False(((_SelectedBoost)select.items[0]).isOccupied);
    }

    [Fact]
    public void Job06_CountdownBlocksDropLandCountDownAndExplode()
    {
        StartRun();
        Block block = null;
        // The first active block no longer in the air sits at about y 1 and shows 8, then counts
        // down to 6.
        Assert.True(Steer(() => (block = Landed()) != null));
        Assert.Equal(1f, block.transform.position.y, 1);
        Assert.Equal("8", block.digits[0].text);
        Assert.True(Steer(() => block.digits[0].text == "6"));

        Vector3 at = block.transform.position;
        // The position is recorded on every check until the explosion, because exploding moves the
        // block to y −100; the last recorded spot is where tiles within one unit on x and z must
        // be destroyed.
        Assert.True(Steer(() =>
        {
            if (!block.hasExploded) at = block.transform.position;
            return block.hasExploded;
        }, 10));
        Assert.Equal(-100f, block.transform.position.y);
        Assert.True(SoundManager.instance._ExplosionEffect.isPlaying);
        Run(0.3f);
        Assert.Contains(ObjectPooler.SharedInstance.GetAllActiveGrounds().Cast<GameObject>(), g =>
            g.GetComponent<Ground>().destroyed && Mathf.Abs(g.transform.position.x - at.x) <= 1 && Mathf.Abs(g.transform.position.z - at.z) <= 1);
        // The block itself is deactivated within the following second.
        Run(1);
        Assert.False(block.gameObject.activeSelf);
    }

    /// <summary>
    /// Returns the first active block that has landed, or null when none has.
    /// </summary>
    static Block Landed() => ObjectPooler.SharedInstance.GetAllActiveBlocks().Cast<GameObject>()
        .Select(g => g.GetComponent<Block>()).FirstOrDefault(b => !b.inAir);

    [Fact]
    public void Job08_TheBallMeetingBlocksInARowMakesTheFirstRubic()
    {
        PlayAndGo();
        // Grounds at x 3 and 4 extend row z 1 so that all three placed blocks stand on tiles.
        Grid.SharedInstance.spawnGroundBlock(new Vector3(3, 0, 1));
        Grid.SharedInstance.spawnGroundBlock(new Vector3(4, 0, 1));
        Block first = PlaceBlock(2, 1), second = PlaceBlock(3, 1), third = PlaceBlock(4, 1);
        Assert.True(RunUntil(() => Game.GetState() == State.Play));
        Frame();

        // When the ball meets the row, only the middle block is left, turned Rubic; the outer two
        // are deactivated.
        Assert.False(first.gameObject.activeSelf);
        Assert.True(second.gameObject.activeSelf);
        Assert.Equal(BlockType.Rubic, second.type);
        Assert.False(third.gameObject.activeSelf);
        Assert.True(SoundManager.instance._TransformRubicEffect.isPlaying);
    }

    [Fact]
    public void Job09_ATileTheBallStaysOnDarkensAndSinks()
    {
        StartRun();
        Run(0.1f);
        Ground tile = ObjectPooler.SharedInstance.GetAllActiveGrounds().Cast<GameObject>()
            .First(g => g.transform.position.Equals(new Vector3(2, 0, 1))).GetComponent<Ground>();
        // Four tap-and-wait rounds of 0.3 s darken the tile at (2,0,1): the red of its second
        // material falls below 1, yet the tile is not destroyed.
        for (int i = 0; i < 4; i++)
        {
            Tap();
            Run(0.3f);
        }
        Assert.True(tile.GetComponent<MeshRenderer>().materials[1].GetColor("_Color").r < 1);
        Assert.False(tile.destroyed);
        // A fifth round destroys it, and half a second later it has sunk below y −0.5.
        Tap();
        Run(0.3f);
        Assert.True(tile.destroyed);
        Run(0.5f);
        Assert.True(tile.transform.position.y < -0.5f);
    }

    [Fact]
    public void Job10_DiamondsAppearNearTheBallSpinAndAreCollected()
    {
        // With _Prob_SpawnCoin at 1 before the run, the test waits for a Coin-tagged object and
        // expects it within 4.5 units of the ball.
        Game._Prob_SpawnCoin = 1;
        StartRun();
        GameObject diamond = null;
        Assert.True(Steer(() => (diamond = GameObject.FindGameObjectsWithTag("Coin").FirstOrDefault()) != null, 9));
        Assert.True(Vector3.Distance(diamond.transform.position, Ball.transform.position) < 4.5f);
        Vector3 angles = diamond.transform.eulerAngles;
        // One frame changes its Euler angles, which is the spin.
        Frame();
        Assert.NotEqual(angles, diamond.transform.eulerAngles);

        // Half a unit ahead along lastDir puts the diamond in the ball's path; collecting it
        // deactivates it, adds one diamond and plays the diamond sound.
        diamond.transform.position = Ball.transform.position + Ball.lastDir * 0.5f;
        Assert.True(RunUntil(() => !diamond.activeSelf, 1));
        Assert.Equal(1, Data.GetDiamondCurrency());
        Assert.True(SoundManager.instance._DiamondEffect.isPlaying);
    }

    [Fact]
    public void Job12_AWatchedContinueAdResumesTheRound()
    {
        // A score of 5 gives the continue screen scene1; the last ground the ball stood on is
        // where the continue must put it back, on x and z.
        LoseRunWithScore(5);
        Assert.True(Ui.GameOverPanel.GetComponent<GameOverUI>().scene1.activeSelf);
        Vector3 last = Ball._state._ground.transform.position;

        // Reward 4 is the continue: play resumes with score 5 kept and more than the nine starting
        // tiles.
        Ui.btn_WatchRewardAd(4);
        Assert.True(RunUntil(() => Game.GetState() == State.Play, 5));
        Assert.Equal(5, Game.getScore());
        Assert.Equal(last.x, Ball.transform.position.x, 1);
        Assert.Equal(last.z, Ball.transform.position.z, 1);
        Assert.True(ActiveTiles > 9);
        Frame();
        Assert.Equal("5", Game.score.text);

        // A second loss shows the offer again: after 6 s the Back state is still GAMEOVER1 and by
        // 10.1 s it is GameOVER2, matching the ten-second window in GameOverRules.
        LoseRun();
        Run(6);
        Assert.Equal(BackButtonStates.GAMEOVER1, BackButton.instance.state);
        Run(4.1f);
        Assert.Equal(BackButtonStates.GameOVER2, BackButton.instance.state);
    }

    [Fact]
    public void Job13_ARewardedAdPaysDiamondsAndSavesThem()
    {
        // Reward 2 pays 150, and the value read from disc matches within the one-second run.
        Ui.btn_WatchRewardAd(2);
        Run(1);
        Assert.Equal(150, Data.GetDiamondCurrency());
        Assert.Equal(150, Data.GetDiamondCurrencyFromDisc());
    }

    [Fact]
    public void Job15_CharacterSelectShowsAndTakesTheNextSkin()
    {
        Ui.btn_FromMenuToCharacterSelect();
        Frame();
        Assert.Equal(State.CharacterSelect, Game.GetState());
        Assert.True(Ui.CharPreviews[0].activeSelf);
        Assert.Equal("Red", scene.store.charName.text);

        // Next shows preview 1, swaps the ball to skins[1] named Blue and saves index 1, all
        // checked before any frame passes.
        Ui.btn_NextCharacter();
        Assert.False(Ui.CharPreviews[0].activeSelf);
        Assert.True(Ui.CharPreviews[1].activeSelf);
        Assert.Same(scene.skins[1], Ball);
        Assert.Equal("Blue", scene.store.charName.text);
        Assert.False(scene.skins[0].gameObject.activeSelf);
        Assert.Equal(1, Data.GetPlayerSkinIndex());

        scene.store.onBtn_Back();
        Assert.Equal(State.Menu, Game.GetState());
        Assert.False(Ui._CharacterSelectPanel.activeSelf);
    }

    [Fact]
    public void Job16_TheBackKeyStepsBackFromCharacterSelect()
    {
        Ui.btn_FromMenuToCharacterSelect();
        // Back from character select leaves BackButton in PRESTORE; a second press reaches HOME
        // and shows menuContainerPanel.
        Back();
        Assert.Equal(State.Menu, Game.GetState());
        Assert.Equal(BackButtonStates.PRESTORE, BackButton.instance.state);
        Back();
        Assert.Equal(BackButtonStates.HOME, BackButton.instance.state);
        Assert.True(Ui.menuContainerPanel.activeSelf);
    }

    [Fact]
    public void Job17_ASavedNoAdsPurchaseTurnsOffBannersAndInterstitials()
    {
        Data.setBoughtNoAds(true);
        // The log is cleared so that only messages from this Restart on are checked.
        log.GetStringBuilder().Clear();
        Restart();
        Assert.DoesNotContain("banner shown", log.ToString());
        Assert.False(Ui.UniversalSideBannerPanel.activeSelf);

        // Three rounds and then Play is the point where AdRules sees an interstitial or video;
        // with no-ads neither is logged.
        for (int i = 0; i < 3; i++)
        {
            LoseRunAndGoHome();
        }
        Ui.btn_Play();
        Assert.False(Ui.UniversalSideBannerPanel.activeSelf);
        Assert.DoesNotContain("interstitial shown", log.ToString());
        Assert.DoesNotContain("video shown", log.ToString());

        // Rewarded ads still pay: reward 1 gives 20 diamonds.
        Ui.btn_WatchRewardAd(1);
        Run(1);
        Assert.Equal(20, Data.GetDiamondCurrency());
    }

    [Fact]
    public void Job18_SavedDataSurvivesARestart()
    {
        Data.CompareBestScore(7);
        Data.SetPlayerSkin(1);
        Data.setBoughtDingo(true);
        Data.setBoughtNoAds(true);
        Data.SetMusicOn(false);
        GiveDiamonds(20);
        // Best score, skin, both purchases and diamonds come back after Restart, but music is
        // expected to be on again even though it was switched off.
        Restart();

        Assert.Equal(7, Data.LoadNewBestScore());
        Assert.Equal(20, Data.GetDiamondCurrency());
        Assert.Equal(1, Data.GetPlayerSkinIndex());
        Assert.True(Data.hasBoughtDingo());
        Assert.True(Data.hasBoughtNoAds());
        Assert.True(Data.GetMusicOn());
    }

    [Fact]
    public void Job19_MusicFollowsTheState()
    {
        SoundManager sound = SoundManager.instance;
        Assert.True(sound._MenuMusicSource.isPlaying);
        // Starting the run swaps menu music for in-game music after a frame; losing swaps it back.
        StartRun();
        Frame();
        Assert.True(sound._IngameMusicSource.isPlaying);
        Assert.False(sound._MenuMusicSource.isPlaying);
        LoseRun();
        Frame();
        Assert.True(sound._MenuMusicSource.isPlaying);
        Assert.False(sound._IngameMusicSource.isPlaying);
    }

    [Fact]
    public void Job20_F2OrTheRightButtonSavesAPicture()
    {
        // The expected name embeds the current Time.deltaTime, so the test relies on that value
        // being the same when the picture is taken during the next Frame.
        string file = "Privira_img_" + Time.deltaTime + ".png";
        File.Delete(file);
        Host.Press(KeyCode.F2);
        Frame();
        Assert.True(File.Exists(file));
        File.Delete(file);
        // Click(1) presses mouse button 1, the right button.
        Host.Click(1);
        Frame();
        Assert.True(File.Exists(file));
        File.Delete(file);
    }

    [Fact]
    public void Job21_ABlockBetweenCameraAndBallTurnsSeeThrough()
    {
        PlayAndGo();
        // A block at (0,1) comes between camera and ball once play begins; while transparent its
        // _Alpha reads 1, and once it is clear again within two seconds _Alpha reads 0.
        Block block = DropBlock(0, 1);
        Assert.True(RunUntil(() => Game.GetState() == State.Play));
        Assert.True(RunUntil(() => block.isTransparent, 0.5f));
        Frame();
        Assert.Equal(1f, block.GetComponent<MeshRenderer>().material.GetFloat("_Alpha"));
        Assert.Contains("Camera obstructed by object to look on player.", log.ToString());
        Assert.True(RunUntil(() => !block.isTransparent, 2));
        Frame();
        Assert.Equal(0f, block.GetComponent<MeshRenderer>().material.GetFloat("_Alpha"));
    }

    [Fact]
    public void Job22_SwipesOnTheCharacterScreenAreLogged()
    {
        Ui.btn_FromMenuToCharacterSelect();
        Frame();
        // A touch that begins at the origin and ends 120 units to the left must log "SWIPE LEFT"
        // and never "SWIPE!!!".
        Host.Touch(new Touch { position = new Vector2(0, 0), phase = TouchPhase.Began });
        Frame();
        Host.Touch(new Touch { position = new Vector2(-120, 0), phase = TouchPhase.Ended });
        Frame();
        Assert.Contains("SWIPE LEFT", log.ToString());
        Assert.DoesNotContain("SWIPE!!!", log.ToString());
    }
}
