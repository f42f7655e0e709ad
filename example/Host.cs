using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game from its first scene: sets the save folder, screen, time step and platform, turns typed
/// commands into the pointer and back key, runs frames and prints the screen.
/// </summary>
public class Host
{
	readonly Action<string> output;

	public Host(string dataFolder, int? seed, bool android, Action<string> output)
	{
		this.output = output;
		UnityEngine.Engine.Reset();
		UnityEngine.Engine.Log = output;
		Directory.CreateDirectory(dataFolder);
		Application.persistentDataPath = dataFolder;
		Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
		UnityEngine.Screen.width = 1080;
		UnityEngine.Screen.height = 1920;
		UnityEngine.Time.deltaTime = 1f / 60f;
		if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
		var scenes = new Scenes();
		UnityEngine.Engine.SceneBuilder = scenes.Build;
		UnityEngine.Engine.LoadScene("_preload");
		Settle();
	}

	public bool Quit => UnityEngine.Engine.QuitRequested;

	/// <summary>Runs frames while each one loads another scene, so a scene's Start has run on return.</summary>
	void Settle()
	{
		for (int loads = -1, i = 0; loads != UnityEngine.Engine.SceneLoads && i < 20 && !Quit; i++)
		{
			loads = UnityEngine.Engine.SceneLoads;
			UnityEngine.Engine.Frame();
		}
	}

	void Frame(bool down, bool up, bool back, float x, float y)
	{
		var camera = UnityEngine.Camera.main;
		var screen = camera == null ? Input.mousePosition : camera.WorldToScreenPoint(new Vector3(x, y));
		Input.Set(down, up, back, screen);
		Settle();
	}

	/// <summary>Runs one command; positions are in world units.</summary>
	public void Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		float At(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
		switch (words[0])
		{
			case "press": Frame(true, false, false, At(1), At(2)); break;
			case "move": Frame(false, false, false, At(1), At(2)); break;
			case "release": Frame(false, true, false, At(1), At(2)); break;
			case "click": Run("press " + words[1] + " " + words[2]); if (!Quit) Run("release " + words[1] + " " + words[2]); break;
			case "back": Frame(false, false, true, 0, 0); break;
			case "wait": for (int i = int.Parse(words[1]); i > 0 && !Quit; i--) Settle(); break;
			case "pause": UnityEngine.Engine.SendAll("OnApplicationPause", true); break;
			case "resume": UnityEngine.Engine.SendAll("OnApplicationPause", false); break;
			case "show": output(Screen()); break;
			default: output("unknown command: " + line); break;
		}
	}

	static string Number(float value) => value.ToString("0.000", CultureInfo.InvariantCulture);

	/// <summary>The scene's name, then every visible sprite, image and text with its object's name and position.</summary>
	public string Screen()
	{
		var text = new StringBuilder("screen " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		foreach (var go in UnityEngine.Engine.Live())
		{
			string at = " (" + Number(go.transform.position.x) + ", " + Number(go.transform.position.y) + ")";
			var sprite = go.GetComponent<SpriteRenderer>();
			if (sprite != null && sprite.enabled && sprite.sprite != null) text.Append("\nsprite " + go.name + " " + sprite.sprite.name + at);
			var image = go.GetComponent<Image>();
			if (image != null && image.enabled) text.Append("\nimage " + go.name + at + " fill " + Number(image.fillAmount));
			var label = go.GetComponent<Text>();
			if (label != null && label.enabled) text.Append("\ntext " + go.name + at + " \"" + label.text + "\"");
		}
		return text.ToString();
	}
}
