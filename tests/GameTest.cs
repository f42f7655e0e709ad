using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game from its start through the example host, in a temporary save folder with a fixed seed.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected const float W = 0.0975f, Pitch = 0.083215f;
	protected const int Red = 0, Blue = 1, Green = 3;
	protected readonly string data = Directory.CreateTempSubdirectory("bubbles").FullName;
	protected readonly List<string> log = new List<string>();
	protected Host host;

	protected void Start(bool android = false)
	{
		Ctrl.Inst = new Ctrl();
		host = new Host(data, 1, android, log.Add);
	}

	protected void Run(params string[] commands)
	{
		foreach (var command in commands) host.Run(command);
	}

	protected string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

	protected string Screen => host.Screen();

	protected static T Get<T>(string name) where T : class => UnityEngine.Engine.Find(name)?.GetComponent<T>();

	protected string Text(string name) => Get<UnityEngine.UI.Text>(name).text;

	protected string StatFile => Path.Combine(data, "stat.json");

	protected SaveGameData Stat => JsonUtility.FromJson<SaveGameData>(File.ReadAllText(StatFile));

	protected void WriteStat(int levels, params (bool passed, int record)[] first)
	{
		var stat = new SaveGameData { gameData = Enumerable.Range(0, levels).Select(i => new GameData()).ToList() };
		for (int i = 0; i < first.Length; i++) stat.gameData[i] = new GameData { passed = first[i].passed, record = first[i].record };
		File.WriteAllText(StatFile, JsonUtility.ToJson(stat));
	}

	/// <summary>Grid cell centre; line 1 is the bottom row at the start line, even lines are shifted.</summary>
	protected static Vector2 Cell(int line, int column) =>
		new Vector2(0.4375f + W / 2 + (line % 2 == 0 ? W / 2 : 0) + column * W, 1 + (line - 1) * Pitch);

	/// <summary>
	/// Starts level 1 from the level list on a crafted board, which comes in through the game's replay of
	/// the autosave file; cells maps (line, column) to a colour type.
	/// </summary>
	protected void PlayBoard(int lines, Dictionary<(int, int), int> cells, int gun, int gun2 = 1, int steps = 30, int superShots = 0)
	{
		Start();
		var level = new SaveLevel
		{
			STATE = 5, LEVEL_NUMBER = 1, COLORS_COL = 2, LINES_COL = lines, COLUMS_COL = 11, STEPS_COL = steps, DENSITY = 1,
			BOMB_MAX = 1, BOMB_BUBBLES_FOR = 17, SUPER_BOMB_MAX = 1, SUPER_BOMB_SHOOTS_KILL_FOR = 7, SUPER_BOMB_SHOOTS_KILL_CUR = superShots,
			LOW_SCORE = 2333, MED_SCORE = 4667, HI_SCORE = 7000, CUR_GUN_PREF_TYPE = gun, GUN2_PREF_TYPE = gun2,
			CUR_LEFT_BOMB_PREF_TYPE = -1, CUR_RIGHT_BOMB_PREF_TYPE = -1,
			PREF_TYPE = Enumerable.Range(0, lines * 11).Select(i => cells.GetValueOrDefault((i / 11 + 1, i % 11), -1)).ToList(),
		};
		File.WriteAllText(Path.Combine(data, "asave.json"), JsonUtility.ToJson(level));
		Ctrl.Inst.replay = true;
		Run("click 1 0.9", "click 0.578 1.5");
		Assert.Equal("_play", Scene);
	}

	/// <summary>Bubbles on the board by colour name, from the screen.</summary>
	protected int Count(string colour) => Screen.Split('\n').Count(l => l.StartsWith("sprite bubble_") && l.Contains(" " + colour + " "));

	protected static Vector3 At(string name) => UnityEngine.Engine.Find(name).transform.position;

	protected void Shoot(float x, float y, int frames = 90) =>
		Run(FormattableString.Invariant($"press {x} {y}"), FormattableString.Invariant($"release {x} {y}"), "wait " + frames);

	public void Dispose()
	{
		Directory.Delete(data, true);
	}
}
