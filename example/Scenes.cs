/*
 * Builds the objects of each scene by name, as the engine's scene builder, and makes the prefabs
 * those scenes hand to their scripts. The constructor creates the prefabs once and passes them to
 * Engine.Prefab, so later scene loads, which destroy every scene object, leave them alive for
 * Instantiate. It also puts the aim prefab in Engine.Resources, which Engine.Reset clears, so a
 * Scenes must be made after that reset. Build then makes a camera, puts the scene's controller
 * script on it, and adds the objects, sizes and fields that script reads; a name it does not know
 * yields a scene with only the camera.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the engine: builds each scene the scripts load by name, with the objects, names and
/// fields the scripts read, and the prefabs they clone. Art is blank: named placeholder sprites with a size.
/// </summary>
public class Scenes
{
	/// <summary>
	/// The first eight names become the bubble's sprites and all ten the aim's, so both sprite
	/// arrays share this order.
	/// </summary>
	static readonly string[] colours = { "red", "blue", "yellow", "green", "purple", "orange", "black", "stone", "bomb", "super_bomb" };
	/// <summary>
	/// Bubble width and height in world units; the colliders use half of it as their radius.
	/// </summary>
	const float BubbleSize = 0.13f;

	/// <summary>
	/// Made once per Scenes, so every load of a scene hands its scripts the same prefab objects.
	/// </summary>
	readonly GameObject bubble, bomb, superBomb, borderTop, explosion, levelButton;

	public Scenes()
	{
		bubble = Prefab("bubble", "blue", BubbleSize, BubbleSize);
		bubble.AddComponent<CircleCollider2D>().radius = BubbleSize / 2;
		bubble.AddComponent<Rigidbody2D>().gravityScale = 0;
		// colours[..8] stops before "bomb" and "super_bomb".
		bubble.AddComponent<Bubble_color>().sprites = Array.ConvertAll(colours[..8], c => new Sprite(c, BubbleSize, BubbleSize));
		bubble.AddComponent<Animation>();
		bomb = Bomb("bomb");
		// Only the plain bomb gets the fire child with a particle system.
		Child(bomb, "bomb_fire", 0, 0).AddComponent<ParticleSystem>();
		superBomb = Bomb("super_bomb");
		borderTop = Prefab("border_top", "border_top", 2, 0.1f);
		var box = borderTop.AddComponent<BoxCollider2D>();
		box.size = new Vector2(2, 0.1f);
		box.isTrigger = true;
		borderTop.AddComponent<BorderTop>();
		explosion = Prefab("explosion", "explosion", 0.3f, 0.3f);
		explosion.AddComponent<ParticleSystem>();
		levelButton = Prefab("level_btn", "level", 0.2f, 0.2f);
		levelButton.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
		levelButton.AddComponent<LevelsBtn>();
		// For i = 1, 2, 3 the stars sit at x offsets -0.06, 0 and 0.06, 0.08 below the button,
		// with their renderers off so Host.Screen leaves them out until a script turns them on.
		for (int i = 1; i <= 3; i++) Sprite(Child(levelButton, "star_" + i, (i - 2) * 0.06f, -0.08f), "star", 0.05f, 0.05f).enabled = false;
		Child(levelButton, "label", 0, 0).AddComponent<Text>();
		var aim = Prefab("aim", "aim", 0.02f, 0.02f);
		aim.AddComponent<GunAim>().sprites = Array.ConvertAll(colours, c => new Sprite("aim_" + c, 0.02f, 0.02f));
		// No field points at the aim; scripts get it through Resources.Load, which looks in this
		// dictionary first.
		UnityEngine.Engine.Resources["Prefabs/GunAim"] = aim;
		// Without this the prefabs would stay in the scene list, and the first scene load would
		// mark them destroyed, making them compare equal to null.
		foreach (var prefab in new[] { bubble, bomb, superBomb, borderTop, explosion, levelButton, aim }) UnityEngine.Engine.Prefab(prefab);
	}

	/// <summary>
	/// The object starts in the scene at the origin; only Engine.Prefab takes it out.
	/// </summary>
	static GameObject Prefab(string name, string sprite, float width, float height)
	{
		var prefab = new GameObject(name);
		Sprite(prefab, sprite, width, height);
		return prefab;
	}

	/// <summary>
	/// Same collider and body as the bubble, but without Bubble_color or Animation.
	/// </summary>
	GameObject Bomb(string name)
	{
		var prefab = Prefab(name, name, BubbleSize, BubbleSize);
		prefab.AddComponent<CircleCollider2D>().radius = BubbleSize / 2;
		prefab.AddComponent<Rigidbody2D>().gravityScale = 0;
		return prefab;
	}

	/// <summary>
	/// x and y are offsets from the parent's world position: SetParent keeps the new child at the
	/// origin, then the position setter turns the offset into a local position through the parent's
	/// scale.
	/// </summary>
	static GameObject Child(GameObject parent, string name, float x, float y)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		child.transform.position = parent.transform.position + new Vector3(x, y);
		return child;
	}

	static SpriteRenderer Sprite(GameObject go, string sprite, float width, float height)
	{
		var renderer = go.AddComponent<SpriteRenderer>();
		renderer.sprite = new Sprite(sprite, width, height);
		return renderer;
	}

	/// <summary>
	/// A top-level object at a world position.
	/// </summary>
	static GameObject Put(string name, float x, float y)
	{
		var go = new GameObject(name);
		go.transform.position = new Vector3(x, y);
		return go;
	}

	static GameObject Sprite(string name, string sprite, float width, float height, float x, float y)
	{
		var go = Put(name, x, y);
		Sprite(go, sprite, width, height);
		return go;
	}

	/// <summary>A sprite with a box collider and MenuItems, which acts by the object's name.</summary>
	static GameObject MenuItem(string name, float x, float y)
	{
		// The sprite takes the object's name, and the box matches the sprite's size, so the
		// sprite's whole area takes a press.
		var go = Sprite(name, name, 0.4f, 0.12f, x, y);
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.12f);
		go.AddComponent<MenuItems>();
		return go;
	}

	static Text Label(string name, float x, float y, GameObject parent = null)
	{
		// With a parent, x and y are offsets from it; without one, they are a world position.
		var go = parent == null ? Put(name, x, y) : Child(parent, name, x, y);
		return go.AddComponent<Text>();
	}

	static Image Picture(string name, float x, float y, GameObject parent, bool enabled = true, float fill = 1)
	{
		// A disabled image is left out of Host.Screen's listing.
		var image = Child(parent, name, x, y).AddComponent<Image>();
		image.enabled = enabled;
		image.fillAmount = fill;
		return image;
	}

	/// <summary>
	/// With the screen at 1080 by 1920 and size 1, the view spans x 0.4375 to 1.5625 and y 0 to 2;
	/// world (1, 1) maps to screen (540, 960).
	/// </summary>
	static GameObject Camera()
	{
		var go = new GameObject("main_camera");
		go.transform.position = new Vector3(1, 1, -10);
		go.AddComponent<UnityEngine.Camera>().orthographicSize = 1;
		return go;
	}

	/// <summary>Builds the named scene; the scripts start on the next frame.</summary>
	public void Build(string scene)
	{
		// Every scene, even one with an unknown name, gets this camera, which Camera.main finds
		// and Host uses to map world positions to the screen.
		var camera = Camera();
		switch (scene)
		{
			// Each case puts the scene's controller script on the camera object.
			case "_preload":
				camera.AddComponent<Preload>();
				break;
			case "_loading":
				camera.AddComponent<Loading>();
				Label("loading", 1, 1).text = "Loading";
				break;
			case "_start":
				camera.AddComponent<MenuController>();
				MenuItem("_menu_quick_game", 1, 1.2f);
				MenuItem("_menu_levels", 1, 0.9f);
				break;
			case "_levels":
				BuildLevels(camera);
				break;
			case "_play":
				BuildPlay(camera);
				break;
		}
	}

	void BuildLevels(GameObject camera)
	{
		var levels = camera.AddComponent<LevelsController>();
		levels.BtnLevelPref = levelButton;
		levels.canvas = Put("canvas", 1, 1);
		// The canvas rect is in pixels, the screen's size, unlike the world sizes used elsewhere.
		levels.canvas.AddComponent<RectTransform>().rect = new Rect(1080, 1920);
		levels.spriteLock = new Sprite("lock", 0.2f, 0.2f);
		levels._btn_prev_screen = MenuItem("_from_levels_prev", 0.7f, 0.2f);
		levels._btn_next_screen = MenuItem("_from_levels_next", 1.3f, 0.2f);
		// Placed where the next button is and hidden, so the script can show it in that button's
		// place.
		levels.sprite_coming_soon = Sprite("coming_soon", "coming_soon", 0.4f, 0.12f, 1.3f, 0.2f);
		levels.sprite_coming_soon.SetActive(false);
	}

	void BuildPlay(GameObject camera)
	{
		camera.AddComponent<AudioSource>();
		var game = camera.AddComponent<GameController>();
		// One clip serves all six sounds.
		game.bubbleShoot = game.bubbleChange = game.bubbleKill = game.bombCharge = game.bombKill = game.superBombFly = new AudioClip();
		// The plain bubble prefab serves as the blue one too.
		game.bubble = game.b_blue = bubble;
		game.b_bomb = bomb;
		game.b_bomb_super = superBomb;
		game.borderTopPref = borderTop;
		game.bombExplosion = explosion;
		game.bubble_gun_2_anim = new AnimationClip();
		// Two thin trigger walls, 4 units tall, at x 0 and 2, set as the left and right borders.
		foreach (var (name, x) in new[] { ("border_left", 0f), ("border_right", 2f) })
		{
			var border = Put(name, x, 1);
			var box = border.AddComponent<BoxCollider2D>();
			box.size = new Vector2(0.02f, 4);
			box.isTrigger = true;
			if (x == 0) game.borderLeft = border; else game.borderRight = border;
		}
		var hud = Put("hud", 1, 1);
		// Offsets from the hud at (1, 1): the level label sits at world (0.6, 1.93) and the score
		// at (1, 1.93).
		game.txtLevel = Label("_play_level", -0.4f, 0.93f, hud);
		game.txtScore = Label("_play_score", 0, 0.93f, hud);
		// A top-level sprite, so (1.4, 1.93) is a world position, and the steps label below sits
		// right on it.
		game._play_stepsCol_bg = Sprite("_play_stepsCol_bg", "steps", 0.2f, 0.1f, 1.4f, 1.93f);
		Label("_play_stepsCol", 0, 0, game._play_stepsCol_bg);
		game.gun2_bg = Sprite("gun2_bg", "gun2_bg", BubbleSize, BubbleSize, 0, 0);
		// Both progress fills start empty.
		game.superBombProgressImg = Picture("super_bomb_progress", 0.4f, -0.9f, hud, fill: 0);
		game.progressBar = Put("progress_bar", 1, 0.02f);
		game.progressBar.AddComponent<Image>().fillAmount = 0;

		// The panel carries MenuItems so each end-game button can call fromPlay with its own name.
		var panel = game.endGamePanel = Put("_endGame_panel", 1, 1);
		var menu = panel.AddComponent<MenuItems>();
		game._endGame_levelTxt = Label("_endGame_levelTxt", 0, 0.4f, panel);
		game._endGame_highScore_txt = Label("_endGame_highScore_txt", 0, 0.3f, panel);
		game._endGame_winImg = Picture("_endGame_winImg", 0, 0.15f, panel, false);
		game._endGame_loseImg = Picture("_endGame_loseImg", 0, 0.15f, panel, false);
		game._endGame_star_1 = Picture("_endGame_star_1", -0.15f, 0, panel, false);
		game._endGame_star_2 = Picture("_endGame_star_2", 0, 0, panel, false);
		game._endGame_star_3 = Picture("_endGame_star_3", 0.15f, 0, panel, false);
		// Next starts with its image and button disabled; replay and exit are on from the start.
		foreach (var (name, x) in new[] { ("_endGame_next", 0.3f), ("_endGame_replay", 0f), ("_endGame_exit", -0.3f) })
		{
			bool next = name == "_endGame_next";
			var image = Picture(name, x, -0.3f, panel, !next);
			// Presses are tested against the rect's half sizes: the replay button at world (1,
			// 0.7) takes presses from x 0.875 to 1.125 and y 0.64 to 0.76.
			image.gameObject.AddComponent<RectTransform>().rect = new Rect(0.25f, 0.12f);
			var button = image.gameObject.AddComponent<Button>();
			button.enabled = !next;
			button.onClick.AddListener(() => menu.fromPlay(name));
			if (next) game._endGame_next = button;
		}
		// An inactive panel keeps its objects out of Live(), so its buttons take no presses and
		// Host.Screen lists none of them until a script activates it.
		panel.SetActive(false);
	}
}
