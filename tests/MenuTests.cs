/*
 * Checks the menu side of the game through the host's text commands: start-up handling of the
 * save, the loading scene, quitting with back, the level list's pages, locks and stars, and how a
 * level or a quick game starts. Each test may write stat.json into the temporary folder first,
 * then starts the host and drives it with click, back and wait commands at screen coordinates. It
 * then checks the active scene, the log of scene loads and java calls, the saved stat file or the
 * text lines of the rendered screen.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartUpTests : GameTest
{
	[Fact]
	public void FirstStartCreatesTheSaveWithAHundredUnpassedLevels()
	{
		Start();
		Assert.Equal(100, Stat.gameData.Count);
		Assert.All(Stat.gameData, level => Assert.False(level.passed));
	}

	[Fact]
	public void AShorterSaveIsPaddedToAHundredKeepingProgress()
	{
		// Writes three entries, the first two passed with records 5000 and 1200 and the third
		// default, so start-up must pad to 100 and keep these values.
		WriteStat(3, (true, 5000), (true, 1200));
		Start();
		Assert.Equal(100, Stat.gameData.Count);
		Assert.Equal(new[] { true, true, false }, Stat.gameData.Take(3).Select(l => l.passed));
		Assert.Equal(5000, Stat.gameData[0].record);
		Assert.False(Stat.gameData[99].passed);
	}

	[Fact]
	public void TheLoadingSceneOpensTheSceneNamedInNextScene()
	{
		Start();
		// The log gets one "scene" line per scene load, so the quick-game click at (1, 1.2) adds
		// its loading and play scenes after these three.
		Assert.Equal(new[] { "scene _preload", "scene _loading", "scene _start" }, log);
		Run("click 1 1.2");
		Assert.Equal(new[] { "scene _loading", "scene _play" }, log.Skip(3));
	}
}

public class MenuTests : GameTest
{
	[Fact]
	public void MenuButtonsOpenTheQuickGameAndTheLevelList()
	{
		Start();
		Run("click 1 0.9");
		Assert.Equal("_levels", Scene);
		Run("back", "click 1 1.2");
		Assert.Equal("_play", Scene);
		Assert.Equal(3, Ctrl.Inst.gameState);
	}

	[Fact]
	public void BackTwiceWithinTwoSecondsQuits()
	{
		Start();
		// 100 frames is still inside the window, so the second back quits; the next test shows 130
		// frames is past it.
		Run("back", "wait 100");
		Assert.False(host.Quit);
		Run("back");
		Assert.True(host.Quit);
	}

	[Fact]
	public void ABackAfterTwoSecondsRestartsTheWindowInsteadOfQuitting()
	{
		Start();
		// A back after the window opens a new window instead of quitting, so a further back 60
		// frames later quits.
		Run("back", "wait 130", "back");
		Assert.False(host.Quit);
		Run("wait 60", "back");
		Assert.True(host.Quit);
	}

	[Fact]
	public void OnAndroidTheBackToastGoesThroughTheJavaBridge()
	{
		Start(android: true);
		Run("back");
		// On Android the host logs each java bridge call with a "java: " prefix; the test looks
		// for the message string and the Toast.makeText call.
		Assert.Contains("java: new java.lang.String(\"Press #back again, to exit.\")", log);
		Assert.Contains(log, l => l.Contains("android.widget.Toast.makeText"));
	}

	[Fact]
	public void OffAndroidNoToastIsMade()
	{
		Start();
		Run("back");
		Assert.DoesNotContain(log, l => l.StartsWith("java:"));
	}
}

public class LevelListTests : GameTest
{
	/// <summary>
	/// Takes the text between the first pair of double quotes on each label line; a locked button's
	/// label is empty, as the next test shows.
	/// </summary>
	string[] Labels() => Screen.Split('\n').Where(l => l.StartsWith("text label")).Select(l => l.Split('"')[1]).ToArray();

	string Button(int slot) => Screen.Split('\n').Where(l => l.StartsWith("sprite level_btn")).ElementAt(slot);

	[Theory]
	[InlineData(20)]
	[InlineData(25)]
	public void FromTheMenuItOpensThePageHoldingTheFirstUnpassedLevel(int passed)
	{
		// With 20 or 25 levels passed, the first unpassed level is 21 or 26, both on the page for
		// 21 to 40, twenty labels per page.
		WriteStat(100, Enumerable.Repeat((true, 100), passed).ToArray());
		Start();
		Run("click 1 0.9");
		Assert.Equal("21", Labels()[0]);
		Assert.Equal(20, Labels().Length);
	}

	[Fact]
	public void ALevelAfterAnUnpassedOneIsLockedAndCannotBeClicked()
	{
		WriteStat(100, (true, 100));
		Start();
		Run("click 1 0.9");
		// Only level 1 is passed, so level 2 is open and level 3, in slot 2, is locked.
		Assert.Contains(" lock ", Button(2));
		Assert.Equal(new[] { "1", "2", "" }, Labels().Take(3));
		// The click at x 1.141 hits the locked third button and nothing happens; the one at 0.859
		// hits level 2 and starts it.
		Run("click 1.141 1.5");
		Assert.Equal("_levels", Scene);
		Run("click 0.859 1.5");
		Assert.Equal("_play", Scene);
		Assert.Equal(2, Ctrl.Inst.nextLevel);
	}

	[Fact]
	public void PassedLevelsShowStarsByRecordAgainstHiScore()
	{
		// Records 7000, 4667 and 10 give three, two and one stars, each level listing star_1
		// upward, so six lines in all.
		WriteStat(100, (true, 7000), (true, 4667), (true, 10));
		Start();
		Run("click 1 0.9");
		var lines = Screen.Split('\n').Where(l => l.StartsWith("sprite star_")).ToList();
		Assert.Equal(6, lines.Count);
		Assert.Equal(new[] { "star_1", "star_2", "star_3", "star_1", "star_2", "star_1" }, lines.Select(l => l.Split(' ')[1]));
	}

	[Fact]
	public void PagingHidesPrevOnTheFirstPageAndNextOnTheLastAndBackReturnsToTheMenu()
	{
		// With 60 passed, the list opens at 61; prev at (0.7, 0.2) goes back a page per click and
		// is hidden on page 1. From there, four clicks on next at (1.3, 0.2) reach 81 to 100, the
		// last page, where the first button is locked and coming soon is shown.
		WriteStat(100, Enumerable.Repeat((true, 100), 60).ToArray());
		Start();
		Run("click 1 0.9");
		Assert.Equal("61", Labels()[0]);
		Run("click 0.7 0.2", "click 0.7 0.2");
		Assert.Equal("21", Labels()[0]);
		Assert.Contains("_from_levels_prev", Screen);
		Run("click 0.7 0.2");
		Assert.Equal("1", Labels()[0]);
		Assert.DoesNotContain("_from_levels_prev", Screen);
		Run("click 1.3 0.2", "click 1.3 0.2", "click 1.3 0.2", "click 1.3 0.2");
		Assert.Contains(" lock (0.578, 1.500)", Screen);
		Assert.DoesNotContain("_from_levels_next", Screen);
		Assert.Contains("sprite coming_soon", Screen);
		Run("back");
		Assert.Equal("_start", Scene);
	}
}

public class StartGameTests : GameTest
{
	[Fact]
	public void ClickingAnOpenLevelStartsItThroughTheLoadingScene()
	{
		Start();
		// The first four log entries are the three start-up scenes and the level list.
		Run("click 1 0.9", "click 0.578 1.5");
		Assert.Equal(new[] { "scene _loading", "scene _play" }, log.Skip(4));
		// A level runs in game state 5, a quick game in state 3.
		Assert.Equal(5, Ctrl.Inst.gameState);
		Assert.Equal("Level 1", Text("_play_level"));
		var save = JsonUtility.FromJson<SaveLevel>(File.ReadAllText(Path.Combine(data, "asave.json")));
		Assert.Equal(save.STEPS_COL.ToString(), Text("_play_stepsCol"));
		Assert.Contains(save.STEPS_COL, new[] { 35, 55 });
		Assert.Equal(13, save.LINES_COL);
		Assert.Equal(13 * 11, save.PREF_TYPE.Count);
		Assert.Equal(7000, save.HI_SCORE);
		Assert.Equal(2333, save.LOW_SCORE);
	}

	[Fact]
	public void AQuickGameHasARandomBoardAndNoStepLimit()
	{
		Start();
		Run("click 1 1.2");
		Assert.Equal("Quick", Text("_play_level"));
		// A quick game shows 9999999 steps and writes no autosave.
		Assert.Equal("9999999", Text("_play_stepsCol"));
		Assert.True(Screen.Split('\n').Count(l => l.StartsWith("sprite bubble_")) > 100);
		Assert.False(File.Exists(Path.Combine(data, "asave.json")));
	}
}
