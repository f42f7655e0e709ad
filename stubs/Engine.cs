// Stand-in for the game engine (not the engine itself): the frame loop that runs the scripts, scene loading,
// input, time, camera, application, resources, JSON and the log, driven by a host program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>What the host drives: frames, the scene builder, prefabs, resources and the log.</summary>
	public static class Engine
	{
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static string pendingScene;
		internal static AsyncOperation pendingAsync;
		internal static string activeScene = "";
		internal static int frameCount;

		/// <summary>Builds the named scene's objects; called when a scene load takes effect.</summary>
		public static Action<string> SceneBuilder;
		public static Action<string> Log = Console.WriteLine;
		public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
		public static bool QuitRequested { get; internal set; }
		public static int SceneLoads { get; private set; }

		public static void Reset()
		{
			sceneObjects.Clear();
			toDestroy.Clear();
			coroutines.Clear();
			Resources.Clear();
			Physics2D.Reset();
			pendingScene = null;
			pendingAsync = null;
			activeScene = "";
			frameCount = 0;
			QuitRequested = false;
			Input.Set(false, false, false, Input.mousePosition);
		}

		/// <summary>Takes the object and its children out of the scene, to be cloned by Instantiate.</summary>
		public static T Prefab<T>(T prefab) where T : GameObject
		{
			foreach (var g in prefab.Hierarchy()) { g.isPrefab = true; sceneObjects.Remove(g); }
			return prefab;
		}

		/// <summary>Scene objects that are active, children included.</summary>
		public static IEnumerable<GameObject> Live() => sceneObjects.Where(g => !g.destroyed && g.activeInHierarchy).ToList();

		public static GameObject Find(string name) => Live().FirstOrDefault(g => g.name == name);

		public static void LoadScene(string name)
		{
			pendingScene = name;
			EndOfFrame();
		}

		/// <summary>Sends a message to every script of the object, disabled ones too.</summary>
		public static void Send(GameObject target, string message, params object[] args)
		{
			foreach (var script in target.components.OfType<MonoBehaviour>().ToList())
				if (!script.IsDead) Call(script, message, args);
		}

		public static void SendAll(string message, params object[] args)
		{
			foreach (var g in Live()) Send(g, message, args);
		}

		static object Call(MonoBehaviour script, string message, object[] args)
		{
			var key = (script.GetType(), message + args.Length);
			if (!methods.TryGetValue(key, out var method))
				methods[key] = method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
			try { return method?.Invoke(script, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}

		static IEnumerable<MonoBehaviour> Scripts() => Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

		/// <summary>One frame: Start of new scripts, physics, pointer, Update, coroutines, then destroys and a scene load.</summary>
		public static void Frame()
		{
			frameCount++;
			// Time.time here is frame count times deltaTime, so it advances a fixed step per
			// frame; Unity's follows real elapsed time.
			Time.time = (float)(frameCount * (double)Time.deltaTime);
			List<MonoBehaviour> fresh;
			while ((fresh = Scripts().Where(m => !m.started && m.enabled).ToList()).Count > 0)
				foreach (var script in fresh)
				{
					script.started = true;
					if (Call(script, "Start", new object[0]) is IEnumerator routine) StartCoroutine(script, routine);
				}
			Physics2D.Step(Time.deltaTime);
			if (Input.down && Camera.main != null) Point(Camera.main.ScreenToWorldPoint(Input.mousePosition));
			foreach (var script in Scripts().Where(m => m.started))
				if (script.enabled && !script.IsDead) Call(script, "Update", new object[0]);
			foreach (var c in coroutines.ToList())
			{
				if (c.owner.IsDead || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
				else if (frameCount >= c.resumeFrame && Time.time >= c.resumeAt - 1e-4f) Advance(c);
			}
			Input.Set(false, false, false, Input.mousePosition);
			EndOfFrame();
		}

		static void Point(Vector2 point)
		{
			var hit = Physics2D.Colliders().Where(c => c.Contains(point)).OrderBy(c => c.transform.position.z).FirstOrDefault();
			if (hit != null) Send(hit.gameObject, "OnMouseDown");
			foreach (var button in Live().SelectMany(g => g.components.OfType<UI.Button>()).Where(b => b.enabled).ToList())
			{
				var rect = button.GetComponent<RectTransform>();
				var scale = button.transform.lossyScale;
				var at = button.transform.position;
				if (rect != null && Math.Abs(point.x - at.x) <= rect.rect.width * scale.x / 2 && Math.Abs(point.y - at.y) <= rect.rect.height * scale.y / 2)
					button.onClick.Invoke();
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			if (!c.routine.MoveNext()) { coroutines.Remove(c); return; }
			c.resumeFrame = frameCount + 1;
			c.resumeAt = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
		}

		static void EndOfFrame()
		{
			foreach (var obj in toDestroy.ToList())
			{
				if (obj is GameObject g)
				{
					g.transform.parent?.children.Remove(g.transform);
					foreach (var part in g.Hierarchy()) { part.destroyed = true; sceneObjects.Remove(part); }
				}
				else if (obj is Component c) { c.removed = true; c.gameObject.components.Remove(c); }
				else obj.destroyed = true;
			}
			toDestroy.Clear();
			if (pendingAsync != null && pendingAsync.allowSceneActivation) { pendingScene = pendingAsync.scene; pendingAsync = null; }
			if (pendingScene == null) return;
			foreach (var g in sceneObjects) g.destroyed = true;
			sceneObjects.Clear();
			coroutines.Clear();
			Physics2D.Reset();
			activeScene = pendingScene;
			SceneLoads++;
			pendingScene = null;
			pendingAsync = null;
			Log("scene " + activeScene);
			SceneBuilder?.Invoke(activeScene);
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int resumeFrame;
		internal float resumeAt;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum KeyCode { Escape }

	/// <summary>Input for the current frame only, set by the host.</summary>
	public static class Input
	{
		internal static bool down, up, escape;

		public static Vector3 mousePosition { get; private set; }

		public static void Set(bool buttonDown, bool buttonUp, bool escapeDown, Vector3 position)
		{
			down = buttonDown;
			up = buttonUp;
			escape = escapeDown;
			mousePosition = position;
		}

		/// <summary>
		/// Only button 0 ever reads as pressed here; Unity reports buttons 1 and 2 as well.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && down;

		public static bool GetMouseButtonUp(int button) => button == 0 && up;

		public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && escape;
	}

	public static class Time
	{
		public static float deltaTime = 1f / 60f;
		public static float time { get; internal set; }
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		/// <summary>
		/// Unity's Camera.main returns the first enabled camera tagged MainCamera; this stub
		/// ignores tags and takes the first enabled camera among live objects.
		/// </summary>
		public static Camera main => Engine.Live().SelectMany(g => g.components.OfType<Camera>()).FirstOrDefault(c => c.enabled);

		float halfWidth => orthographicSize * Screen.width / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(
			transform.position.x + (p.x / Screen.width * 2 - 1) * halfWidth,
			transform.position.y + (p.y / Screen.height * 2 - 1) * orthographicSize, transform.position.z + p.z);

		public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(
			((p.x - transform.position.x) / halfWidth + 1) / 2 * Screen.width,
			((p.y - transform.position.y) / orthographicSize + 1) / 2 * Screen.height, p.z - transform.position.z);
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static string persistentDataPath { get; set; } = ".";
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

		/// <summary>
		/// Here Quit only sets QuitRequested; in a Unity player it closes the application.
		/// </summary>
		public static void Quit() => Engine.QuitRequested = true;
	}

	public static class Resources
	{
		/// <summary>A host-given asset, else a text file of the game's Resources folder beside the build.</summary>
		public static Object Load(string path, Type type)
		{
			// Unity loads assets built into the player; this stub returns a host-given object or
			// reads a text file from disk, and gives null for any other type.
			if (Engine.Resources.TryGetValue(path, out var asset)) return asset;
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = type == typeof(TextAsset) && Directory.Exists(folder)
				? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
		}
	}

	public static class JsonUtility
	{
		/// <summary>
		/// Unity's JsonUtility writes public fields only; System.Text.Json with IncludeFields also
		/// writes public properties.
		/// </summary>
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Log(message?.ToString());
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

		/// <summary>
		/// The load takes effect at the end of the current frame if allowSceneActivation is still
		/// true, with no loading over several frames as in Unity.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.pendingAsync = new AsyncOperation { scene = sceneName };

		public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
	}
}

namespace UnityEngine
{
	public class AsyncOperation
	{
		internal string scene;
		public bool allowSceneActivation = true;
	}
}
