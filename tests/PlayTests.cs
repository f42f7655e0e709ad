/*
 * Plays crafted boards through the host to check aiming, shooting, popping, bombs and the end of a
 * level. Each test builds a board with PlayBoard, which writes it as the autosave that the game
 * replays when level 1 is opened. It then aims with Shoot at a Cell position or a fixed point and
 * waits a given number of frames. Finally it reads screen lines, named objects, UI texts or the
 * saved stat file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class AimAndShootTests : GameTest
{
	[Fact]
	public void HoldingDrawsTheGuideAndTheShotLandsBesideTheBubbleAimedAt()
	{
		// The gun is loaded blue, so no three of a colour can form and the shot only lands.
		PlayBoard(1, new Dictionary<(int, int), int> { [(1, 0)] = Green, [(1, 5)] = Red, [(1, 10)] = Green }, Blue);
		var target = Cell(1, 5);
		// While held, the guide is drawn as more than five sprites in the gun's colour, and
		// releasing removes them.
		Run("press 0.99 0.5");
		Assert.True(Screen.Split('\n').Count(l => l.StartsWith("sprite aim(Clone) aim_blue")) > 5);
		Shoot(target.x, target.y, 60);
		Assert.DoesNotContain("aim(Clone)", Screen);
		// The landed blue bubble is expected at y 1.000 and the red at 1.083, one Pitch (0.083215)
		// above.
		Assert.Contains("sprite bubble_11 blue (1.023, 1.000)", Screen);
		Assert.Contains("sprite bubble_5 red (0.974, 1.083)", Screen);
	}

	[Fact]
	public void AShotOffTheSideWallBouncesAndLands()
	{
		PlayBoard(1, Enumerable.Range(0, 11).ToDictionary(c => (1, c), c => Green), Red);
		// From the gun at x 0.99 (see the gun line below), this aim runs low and to the left, so
		// the shot must bounce off the side wall before landing under the full green row; 150
		// frames leave time for that.
		Shoot(0.5f, 0.3f, 150);
		Assert.Contains("sprite bubble_11 red", Screen);
	}

	[Fact]
	public void AShotThatLeavesTheFieldIsSpentAndTheGunRechargesFromTheSecondGun()
	{
		// One green per line at column 0 leaves column 10 open, so a shot straight up at x 0.99
		// leaves the field. The board holds 15 × 11 = 165 cells, and no bubble_165 is found
		// afterwards. The gun then takes blue from the second gun, and steps drop from 30 to 29.
		PlayBoard(15, Enumerable.Range(1, 15).ToDictionary(l => (l, 0), l => Green), Red, Blue);
		Shoot(0.99f, 1.5f);
		Assert.Null(UnityEngine.Engine.Find("bubble_165"));
		Assert.Contains("sprite gun blue (0.990, 0.185)", Screen);
		Assert.Equal("29", Text("_play_stepsCol"));
	}
}

public class PopTests : GameTest
{
	[Fact]
	public void ThreeOfAColourPopTheBubblesCutOffFallAndTheGridMovesDown()
	{
		// The red shot beside (2, 5) makes three reds, which pop, and the blue at (1, 4) then
		// falls as it is cut off.
		PlayBoard(2, new Dictionary<(int, int), int> { [(2, 0)] = Green, [(2, 4)] = Red, [(2, 5)] = Red, [(1, 4)] = Blue }, Red);
		Shoot(Cell(2, 5).x, Cell(2, 5).y, 90);
		Assert.Equal("150", Text("_play_score"));
		Assert.Equal(0, Count("red"));
		Assert.Equal(0, Count("blue"));
		// Expected at y 1, one Pitch below the line-2 height of 1.083, since the grid has moved
		// down.
		Assert.Equal(1f, At("bubble_11").y, 3);
		Assert.True(Get<UnityEngine.UI.Image>("progress_bar").fillAmount > 0);
	}

	[Fact]
	public void TheScorePerBubbleGrowsWithTheClusterSize()
	{
		// Four reds plus the shot make five, scoring 300, against 150 for three above.
		PlayBoard(2, new Dictionary<(int, int), int> { [(2, 0)] = Green, [(2, 4)] = Red, [(2, 5)] = Red, [(2, 6)] = Red, [(2, 7)] = Red }, Red);
		Shoot(Cell(2, 5).x, Cell(2, 5).y, 60);
		Assert.Equal("300", Text("_play_score"));
	}

	[Fact]
	public void AClusterOfTwoDoesNotPop()
	{
		// The green at (2, 4) keeps the shot's group to two reds, so nothing pops.
		PlayBoard(2, new Dictionary<(int, int), int> { [(2, 0)] = Green, [(2, 4)] = Green, [(2, 5)] = Red }, Red);
		Shoot(Cell(2, 5).x, Cell(2, 5).y, 60);
		Assert.Equal("0", Text("_play_score"));
		Assert.Equal(2, Count("red"));
	}

	[Fact]
	public void ClickingTheSecondGunSwapsItsColourWithTheLoadedOne()
	{
		PlayBoard(1, new Dictionary<(int, int), int> { [(1, 0)] = Green }, Red, Blue);
		// The click at (0, 0) hits the second gun; afterwards the gun holds blue, type 1.
		Run("click 0 0");
		Assert.Contains("sprite gun blue", Screen);
		Assert.Contains("sprite gun_2 red", Screen);
		Assert.Equal(1, Get<BubbleGun>("gun").prefType);
	}
}

public class BombTests : GameTest
{
	[Fact]
	public void AShotClearingSeventeenGrantsABombThatExplodesTwoRingsAround()
	{
		var board = Enumerable.Range(0, 11).ToDictionary(c => (3, c), c => Green);
		foreach (var c in Enumerable.Range(0, 11)) { board[(2, c)] = Red; if (c != 5) board[(1, c)] = Red; }
		PlayBoard(3, board, Red);
		Shoot(Cell(1, 5).x, Cell(1, 5).y, 60);
		Assert.Equal(0, Count("red"));
		Assert.Equal("1980", Text("_play_score"));
		Assert.Contains("sprite bombInClip bomb (0.588, 0.095)", Screen);
		// Clicking the bomb in its clip moves it to the gun position (0.990, 0.185).
		Run("click 0.5875 0.095");
		Assert.Contains("sprite bombInClip bomb (0.990, 0.185)", Screen);
		Shoot(0.99f, 1f, 30);
		Assert.Contains("sprite explosion(Clone) explosion", Screen);
		// The explosion removes 3 of the 11 greens, and its sprite is gone 60 frames later.
		Assert.Equal(8, Count("green"));
		Run("wait 60");
		Assert.DoesNotContain("explosion", Screen);
	}

	[Fact]
	public void SevenPoppingShotsInARowGrantASuperBombThatRemovesEveryBubbleItTouches()
	{
		var board = Enumerable.Range(0, 11).ToDictionary(c => (3, c), c => Green);
		board[(2, 4)] = board[(2, 5)] = Red;
		// With 6 popping shots already counted and SUPER_BOMB_SHOOTS_KILL_FOR at 7, this pop is
		// the seventh. Its progress bar therefore resets to 0 and a super bomb appears in its
		// clip.
		PlayBoard(3, board, Red, superShots: 6);
		Shoot(Cell(2, 5).x, Cell(2, 5).y, 60);
		Assert.Equal(0f, Get<UnityEngine.UI.Image>("super_bomb_progress").fillAmount);
		Assert.Contains("sprite bombInClip super_bomb (1.413, 0.095)", Screen);
		Run("click 1.4125 0.095");
		Shoot(0.99f, 1.5f, 90);
		// The super bomb, shot straight up, removes 2 greens. The score is then 250, which is 100
		// more than the 150 for the three reds.
		Assert.Equal(9, Count("green"));
		Assert.Equal("250", Text("_play_score"));
		Assert.Contains("sprite gun ", Screen);
	}
}

public class EndOfGameTests : GameTest
{
	void Win()
	{
		// The shot clears the only two bubbles, with 10 steps allowed; the end panel appears only
		// after the further 60 frames.
		PlayBoard(1, new Dictionary<(int, int), int> { [(1, 4)] = Red, [(1, 5)] = Red }, Red, steps: 10);
		Shoot(Cell(1, 5).x, Cell(1, 5).y, 40);
		Assert.DoesNotContain("_endGame", Screen);
		Run("wait 60");
	}

	[Fact]
	public void AnEmptyBoardWinsWithStarsAndAStepBonusAndSavesPassedAndRecord()
	{
		Win();
		// 2400 is above LOW_SCORE 2333 but below MED_SCORE 4667, hence one star; the 150 for the
		// three reds alone would be below it, and the rest is the step bonus.
		Assert.Equal("2400", Text("_endGame_highScore_txt"));
		Assert.Contains("image _endGame_winImg", Screen);
		Assert.Contains("image _endGame_star_1", Screen);
		Assert.DoesNotContain("image _endGame_star_2", Screen);
		Assert.Contains("image _endGame_next", Screen);
		Assert.True(Stat.gameData[0].passed);
		Assert.Equal(2400, Stat.gameData[0].record);
	}

	[Fact]
	public void RunningOutOfStepsLoses()
	{
		// With one step, the green shot makes no group of three, and the steps run out.
		PlayBoard(1, new Dictionary<(int, int), int> { [(1, 0)] = Green, [(1, 5)] = Red }, Green, steps: 1);
		Shoot(Cell(1, 5).x, Cell(1, 5).y, 100);
		Assert.Contains("image _endGame_loseImg", Screen);
		Assert.DoesNotContain("image _endGame_next", Screen);
		Assert.False(Stat.gameData[0].passed);
	}

	[Fact]
	public void TheEndPanelReplaysTheStartingBoardThenPlaysTheNextLevel()
	{
		Win();
		// Replay at (1, 0.7) restores the two reds; after winning again, next at (1.3, 0.7) opens
		// level 2.
		Run("click 1 0.7");
		Assert.Equal("Level 1", Text("_play_level"));
		Assert.Equal(2, Count("red"));
		Shoot(Cell(1, 5).x, Cell(1, 5).y, 100);
		Run("click 1.3 0.7");
		Assert.Equal("Level 2", Text("_play_level"));
	}

	[Fact]
	public void AClearedBoardIsSavedAsPassedOnlyWhenTheEndPanelShowsAWin()
	{
		// With only 2 steps, the same clearing shot ends on the lose panel and is not saved as
		// passed.
		PlayBoard(1, new Dictionary<(int, int), int> { [(1, 4)] = Red, [(1, 5)] = Red }, Red, steps: 2);
		Shoot(Cell(1, 5).x, Cell(1, 5).y, 100);
		Assert.Contains("image _endGame_loseImg", Screen);
		Assert.False(Stat.gameData[0].passed);
		// The stored record of 3000 stays above the 2400 won, so only passed changes.
		WriteStat(100, (false, 3000));
		Win();
		Assert.True(Stat.gameData[0].passed);
		Assert.Equal(3000, Stat.gameData[0].record);
	}

	[Fact]
	public void ReplayAfterAPauseRemovedTheAutosaveStartsTheLevelAfresh()
	{
		Win();
		// Pausing deletes the autosave, so replay generates level 1 anew with its 35 steps instead
		// of the crafted board.
		Run("pause", "resume", "click 1 0.7");
		Assert.Equal("Level 1", Text("_play_level"));
		Assert.Equal("35", Text("_play_stepsCol"));
		Assert.True(Screen.Contains("sprite bubble_") && Screen.Contains("sprite gun "));
	}

	[Fact]
	public void TheEndPanelExitReturnsToTheLevelList()
	{
		Win();
		Run("click 0.7 0.7");
		Assert.Equal("_levels", Scene);
	}

	[Fact]
	public void BackTwiceDuringPlayReturnsToTheSceneTheGameWasStartedFrom()
	{
		Start(android: true);
		// On Android, the first back in play shows the end-level toast; the second, 60 frames
		// later, returns to the level list it was started from.
		Run("click 1 0.9", "click 0.578 1.5", "back");
		Assert.Contains("java: new java.lang.String(\"Press #back again, to end level.\")", log);
		Assert.Equal("_play", Scene);
		Run("wait 60", "back");
		Assert.Equal("_levels", Scene);
	}

	[Fact]
	public void PausingDeletesTheAutosave()
	{
		Start();
		Run("click 1 0.9", "click 0.578 1.5");
		Assert.True(File.Exists(Path.Combine(data, "asave.json")));
		Run("pause");
		Assert.False(File.Exists(Path.Combine(data, "asave.json")));
	}
}
