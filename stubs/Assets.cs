// Stand-in for the game engine (not the engine itself): sprites, renderers, sound, animation, particles and
// text assets. Nothing is drawn or played; each only holds the state the scripts set and read.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A named placeholder with a size; no image.</summary>
	public class Sprite : Object
	{
		public Bounds bounds;

		public Sprite(string name, float width, float height)
		{
			this.name = name;
			bounds.size = new Vector3(width, height, 0);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class RectTransform : Component
	{
		public Rect rect;
	}

	public class TextAsset : Object
	{
		public string text { get; }

		public TextAsset(string text) { this.text = text; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;

		public void Stop() => isPlaying = false;
	}

	public class AnimationClip : Object { }

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		public readonly List<string> queued = new List<string>();

		public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;

		public void PlayQueued(string animation) => queued.Add(animation);
	}

	/// <summary>Plays for its duration in game time, then stops by itself.</summary>
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		float stopAt = float.MinValue;

		public bool isPlaying => Time.time < stopAt;

		public void Play() => stopAt = Time.time + duration;

		public void Stop() => stopAt = float.MinValue;
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		readonly List<System.Action> listeners = new List<System.Action>();

		public void AddListener(System.Action call) => listeners.Add(call);

		public void Invoke() => listeners.ForEach(l => l());
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public float fillAmount = 1;
	}

	/// <summary>Clicked where its RectTransform lies under the pointer.</summary>
	public class Button : Behaviour
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}
}
