// Tests of the rules, branches and error paths that the jobs rest on, related cases grouped.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Booster costs can be read from these tests: booster 0 costs 30, booster 1 costs 40 and booster 2
/// costs 50 (100 − 30 = 70, 40 − 30 = 10, 100 − 50 = 50).
/// </summary>
public class BoosterRules : GameTest
{
    [Fact]
    public void TooFewDiamondsRefusesThePurchaseAndFreesTheQueueASecondLater()
    {
        // 20 diamonds is short of booster 0's 30, so nothing is paid; the lock and isWorking are
        // still set after 0.5 s and cleared by 1.1 s.
        GiveDiamonds(20);
        Ui.btn_Play();
        Frame();
        Ui.boostItems.AddBoost(scene.boosters[0]);
        Run(0.5f);
        Assert.Equal(20, Data.GetDiamondCurrency());
        Assert.False(scene.boosters[0].isUsed);
        Assert.True(Ui.notEnoughtCurrencyLock && Ui.boostItems.isWorking);
        Run(0.6f);
        Assert.False(Ui.notEnoughtCurrencyLock || Ui.boostItems.isWorking);
    }

    [Fact]
    public void GoRightAfterAPaymentOrARefusalLeavesTheQueueFree()
    {
        GiveDiamonds(40);
        Ui.btn_Play();
        Frame();
        Ui.boostItems.AddBoost(scene.boosters[0]);
        Frame();
        Ui.btn_Go();
        Run(0.5f);
        // 40 − 30 leaves 10, so the next run's booster 1 at 40 is refused; pressing Go right after
        // still leaves the lock and queue clear by 1.5 s.
        Assert.Equal(10, Data.GetDiamondCurrency());
        Assert.False(Ui.boostItems.isWorking);
        LoseRunAndPlayAgain();
        Ui.boostItems.AddBoost(scene.boosters[1]);
        Frame();
        Ui.btn_Go();
        Run(1.5f);
        Assert.False(Ui.notEnoughtCurrencyLock || Ui.boostItems.isWorking);
    }

    [Fact]
    public void TakingBackAnEmptySlotDoesNothing()
    {
        GiveDiamonds(100);
        Ui.btn_Play();
        Frame();
        Ui.boostItems.AddBoost(scene.boosters[0]);
        // Slot 2 holds nothing, so taking it back refunds nothing: 100 − 30 = 70.
        Ui.boostItems.RemoveBoost(2);
        Run(1);
        Assert.Equal(70, Data.GetDiamondCurrency());

        // A take-back queued behind a payment is dropped with the slots when the next run is prepared.
        Ui.boostItems.AddBoost(scene.boosters[1]);
        Ui.boostItems.RemoveBoost(0);
        Run(1);
        Ui.btn_Go();
        LoseRunAndPlayAgain();
        Ui.boostItems.RemoveBoost(0);
        Run(1);
        // 30 is 100 − 30 − 40, so neither take-back of slot 0 returned booster 0's 30.
        Assert.Equal(30, Data.GetDiamondCurrency());
    }

    [Fact]
    public void WhatWasPaidAndNotPlayedIsRefundedOnQuit()
    {
        GiveDiamonds(100);
        Ui.btn_Play();
        Frame();
        Ui.boostItems.AddBoost(scene.boosters[2]);
        Run(1);
        // Booster 2's 50 is paid, and a Restart before Go gives it back, leaving 100.
        Assert.Equal(50, Data.GetDiamondCurrency());
        Restart();
        Assert.Equal(100, Data.GetDiamondCurrency());
    }

    [Fact]
    public void PlayedBoostersAreClearedWithoutRefundForTheNextRun()
    {
        GiveDiamonds(100);
        Ui.btn_Play();
        Frame();
        Ui.boostItems.AddBoost(scene.boosters[0]);
        Run(1);
        Ui.btn_Go();
        LoseRunAndPlayAgain();
        // After a played run the slot is freed and the booster unused, but the balance stays at 70
        // with no refund.
        Assert.False(scene.boosters[0].isUsed);
        Assert.False(((_SelectedBoost)Ui.boostItems.items[0]).isOccupied);
        Assert.Equal(70, Data.GetDiamondCurrency());
    }
}

public class GameOverRules : GameTest
{
    [Fact]
    public void AScoreAtTheCapOffersAContinueForTenSeconds()
    {
        LoseRunWithScore(3);
        GameOverUI screen = Ui.GameOverPanel.GetComponent<GameOverUI>();
        // Score 3 gets the continue screen; No Thanks appears after 2 s, and the switch to scene2
        // comes between 9.6 s and 10.1 s.
        Assert.True(screen.scene1.activeSelf);
        Assert.False(Ui.btnNoThanks.activeSelf);
        Assert.Equal(BackButtonStates.GAMEOVER1, BackButton.instance.state);
        Assert.Equal("Best: 3", Game.bestScore.text);
        Run(2.1f);
        Assert.True(Ui.btnNoThanks.activeSelf);
        Run(7.5f);
        Assert.True(screen.scene1.activeSelf);
        Run(0.5f);
        Assert.True(screen.scene2.activeSelf);
        Assert.Equal(BackButtonStates.GameOVER2, BackButton.instance.state);
    }

    [Fact]
    public void ALowerScoreLeavesTheBestScore()
    {
        // With a best of 5, a run scoring 2 shows 2 while the label and the disc keep 5.
        Data.CompareBestScore(5);
        LoseRunWithScore(2);
        Assert.Equal("2", Game.GO_score.text);
        Assert.Equal("Best: 5", Game.bestScore.text);
        Assert.Equal(5, Data.LoadNewBestScore());
    }

    [Fact]
    public void AContinueAdClosedEarlyDeclinesTheOffer()
    {
        LoseRunWithScore(4);
        // An ad closed early returns to game over on scene2 in GameOVER2, with the score reset to
        // 0.
        Heyzap.HZIncentivizedAd.WatchedToEnd = false;
        Ui.btn_WatchRewardAd(4);
        Run(3);
        Assert.Equal(State.GameOver, Game.GetState());
        Assert.True(Ui.GameOverPanel.GetComponent<GameOverUI>().scene2.activeSelf);
        Assert.Equal(BackButtonStates.GameOVER2, BackButton.instance.state);
        Assert.Equal(0, Game.getScore());
    }

    [Fact]
    public void TheBackKeyDeclinesTheContinueThenGoesHome()
    {
        LoseRunWithScore(3);
        // With a continue on offer, the first Back declines it and shows scene2; the second Back
        // goes to the menu in HOME.
        Back();
        Assert.Equal(State.GameOver, Game.GetState());
        Assert.True(Ui.GameOverPanel.GetComponent<GameOverUI>().scene2.activeSelf);
        Back();
        Assert.Equal(State.Menu, Game.GetState());
        Assert.Equal(BackButtonStates.HOME, BackButton.instance.state);
    }
}

public class ControlRules : GameTest
{
    [Fact]
    public void TheBackKeyActsOnlyOnAndroidAndNotOnTheBoosterScreen()
    {
        Ui.btn_Play();
        // Back is ignored on the booster screen; later, with the platform set to WindowsPlayer, it
        // is ignored on character select as well.
        Back();
        Assert.Equal(State.PrepareToPlay, Game.GetState());
        Assert.Equal(BackButtonStates.BOOSTER, BackButton.instance.state);

        Ui.btn_Home();
        Ui.btn_FromMenuToCharacterSelect();
        Application.platform = RuntimePlatform.WindowsPlayer;
        Back();
        Assert.Equal(State.CharacterSelect, Game.GetState());
    }

    [Fact]
    public void SkinsWrapBothWays()
    {
        Ui.btn_FromMenuToCharacterSelect();
        // With three skins, Prev from 0 wraps to 2 and Next from 2 wraps back to 0, saving index
        // 0.
        Ui.btn_PrevCharacter();
        Assert.Same(scene.skins[2], Ball);
        Assert.True(Ui.CharPreviews[2].activeSelf && !Ui.CharPreviews[0].activeSelf);
        Ui.btn_NextCharacter();
        Assert.Same(scene.skins[0], Ball);
        Assert.Equal(0, Data.GetPlayerSkinIndex());
    }

    [Fact]
    public void DirectionsTurnClockwiseOntoTheWorldAxes()
    {
        // Up maps to world +x; each rotateDirection steps clockwise; getDirection maps forward to
        // Left and a short +x vector to Up; Left's heading has y 360 rather than 0.
        var d = new Direction(Dir.Up);
        Assert.Equal(Vector3.right, d.getVectorDirection());
        Assert.Equal(new[] { Dir.Right, Dir.Down, Dir.Left, Dir.Up }, Enumerable.Range(0, 4).Select(i => d.rotateDirection()));
        Assert.Equal(Dir.Left, d.getDirection(Vector3.forward));
        Assert.Equal(Dir.Up, d.getDirection(new Vector3(0.5f, 0, 0)));
        Assert.Equal(360f, new Direction(Dir.Left).getPlayerHeading().y);
    }
}

public class AdRules : GameTest
{
    [Fact]
    public void EveryThirdPlayShowsAnInterstitialOrVideo()
    {
        // Three lose-and-home rounds log no full-screen ad; the Play after them logs one of the
        // two kinds.
        for (int i = 0; i < 3; i++)
        {
            LoseRunAndGoHome();
        }
        Assert.DoesNotContain("interstitial shown", log.ToString());
        Assert.DoesNotContain("video shown", log.ToString());
        Ui.btn_Play();
        Assert.Matches("interstitial shown|video shown", log.ToString());
    }

    [Fact]
    public void ARewardedAdClosedEarlyPaysNothing()
    {
        // Closing the ad early pays nothing and resets currReward to None.
        Heyzap.HZIncentivizedAd.WatchedToEnd = false;
        Ui.btn_WatchRewardAd(3);
        Run(1);
        Assert.Equal(0, Data.GetDiamondCurrency());
        Assert.Equal(RewardAdReward.None, AdManager.instance.currReward);
    }
}

public class BoardRules : GameTest
{
    [Fact]
    public void AnExplosionSetsOffTheNeighbouringBlocks()
    {
        PlayAndGo();
        Block first = DropBlock(0, 2);
        Assert.True(RunUntil(() => Game.GetState() == State.Play));
        // Steer's condition is never true, so this call returns only at its limit of 2, before the
        // neighbour is placed at (1,2) beside the first block at (0,2).
        Steer(() => false, 2);
        Block second = PlaceBlock(1, 2);
        Assert.True(Steer(() => first.hasExploded, 8));
        Frame();
        // The neighbour is set off too: it moves to y −100 with elapsedExplode at 100 or more.
        Assert.Equal(-100f, second.transform.position.y);
        Assert.True(second.elapsedExplode >= 100);
    }

    [Fact]
    public void ARubicBlockOffTheBoardFillsAroundAndRaisesTheMultiplier()
    {
        PlayAndGo();
        // A Rubic block leaving the board scores 1 and shows 2x, and 1.2 s later more than 12
        // tiles are active, against nine at the start.
        DropBlock(2, 1, BlockType.Rubic);
        Assert.True(RunUntil(() => Game.getScore() == 1));
        Assert.Equal("2x", Game.multiplierText.text);
        Run(1.2f);
        Assert.True(ActiveTiles > 12);
    }

    [Fact]
    public void TwoBlocksOnOneTileMergeIntoOneRubicBlock()
    {
        Block first = DropBlock(2, 1), second = DropBlock(2, 2);
        // Moving the second block onto the first's position leaves exactly one of them active
        // within 0.1 s, turned Rubic, with the Rubic sound playing.
        second.transform.position = first.transform.position;
        Run(0.1f);
        Assert.NotEqual(first.gameObject.activeSelf, second.gameObject.activeSelf);
        Block kept = first.gameObject.activeSelf ? first : second;
        Assert.Equal(BlockType.Rubic, kept.type);
        Assert.True(SoundManager.instance._TransformRubicEffect.isPlaying);
    }

    [Fact]
    public void APushedBlockMeetingARowAbsorbsTheWholeRow()
    {
        Grid.SharedInstance.spawnGroundBlock(new Vector3(3, 0, 1));
        Grid.SharedInstance.spawnGroundBlock(new Vector3(4, 0, 1));
        Block first = PlaceBlock(2, 1), second = PlaceBlock(3, 1), third = PlaceBlock(4, 1);
        Assert.True(RunUntil(() => !first.inAir && !second.inAir && !third.inAir, 3));
        Run(0.1f);
        // No run is started: the ball is placed at x 1.4 beside the row's first block at x 2, and
        // one Frame is enough for that block to absorb the other two and turn Rubic.
        Ball.transform.position = new Vector3(1.4f, 1, 1);
        Frame();
        Assert.Equal(BlockType.Rubic, first.type);
        Assert.False(second.gameObject.activeSelf || third.gameObject.activeSelf);
    }

    [Fact]
    public void EffectsOffKeepsTheDiamondSilent()
    {
        StartRun();
        // With playEffects off, a diamond placed in the ball's path still pays 1 but plays no
        // diamond sound.
        SoundManager.instance.playEffects = false;
        GameObject diamond = Grid.SharedInstance.createDiamond(Ball.transform.position + Ball.lastDir * 0.5f);
        Assert.True(RunUntil(() => !diamond.activeSelf, 1));
        Assert.Equal(1, Data.GetDiamondCurrency());
        Assert.False(SoundManager.instance._DiamondEffect.isPlaying);
    }
}
