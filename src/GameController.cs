/*
 * Builds and runs one round of a hex-grid bubble shooter. Start sizes the play field from the
 * screen aspect ratio and picks the round's settings: random values in game state 3 (shown as
 * "Quick"); in state 5 (a numbered level), a level resource plus random ranges for each band of
 * ten levels, or an autosave. It then lays the grid out into Ctrl.Inst.sprites and creates the
 * gun, the queued second gun bubble and any saved bombs. While the round runs, Update drains
 * Ctrl.Inst.events and eventsControl dispatches on each event's numeric type to pop clusters, drop
 * unanchored bubbles, award score and bombs, and shift the grid. The round ends when the board is
 * empty or the steps run out; showEndGame then scores the round and writes the statistics file.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class GameController : MonoBehaviour {

	/// <summary>
	/// File name under Application.persistentDataPath. Start reads and deletes it on replay,
	/// autosave writes it, and OnApplicationPause deletes it.
	/// </summary>
	string AUTOSAVE_FILE = Ctrl.Inst.AUTOSAVE_FILE;

	private AudioSource audioSource;
	public AudioClip bubbleShoot;
	public AudioClip bubbleChange;
	public AudioClip bubbleKill;
	public AudioClip bombCharge;
	public AudioClip bombKill;
	public AudioClip superBombFly;


	public Object bubble;
	public Object b_black;
	public Object b_blue;
	public Object b_green;
	public Object b_orange;
	public Object b_purple;
	public Object b_red;
	public Object b_yellow;
	public Object b_black_stone;
	public Object b_bomb;
	public Object b_bomb_super;

	/// <summary>
	/// Indexed by prefType: 0 to 6 are colours, 7 is the bomb and 8 the super bomb. addSprite only
	/// instantiates from this array for 7 and 8; every other type uses the generic bubble prefab
	/// and is recoloured through Bubble_color.
	/// </summary>
	Object[] b_prefs = new Object [10];

	/// <summary>
	/// Bubble diameter in world units after scaling to the screen; neighbour probes, row spacing
	/// and floating checks are all measured in it.
	/// </summary>
	float b_width;
	Vector3 sprites_scale_vec;


	/// <summary>
	/// Left bomb (type 7) and right super bomb (type 8) made by addBomb. A destroyed Unity object
	/// compares equal to null, so these tests reopen once the bomb is gone.
	/// </summary>
	GameObject bomb1;
	GameObject bomb2;


	public Image superBombProgressImg;


	/// <summary>
	/// Same list as Ctrl.Inst.events; other components append Events to it and Update consumes
	/// them.
	/// </summary>
	public ArrayList events;

	GameObject addedSprite;
	/// <summary>
	/// Working list of grid objects that deleteSprites removes; it is cleared before each new
	/// search.
	/// </summary>
	ArrayList spritesToDel;

	float worldMinX;
	float worldMaxX;
	float startLineY;
	GameObject borderTop;
	public GameObject borderLeft;
	public GameObject borderRight;
	public Object borderTopPref;

	GameObject gunBubble;
	GameObject gun2Bubble;
	public Object bombExplosion;
	public Object bubblePop;

	/// <summary>
	/// -1 means the slot holds nothing; these four values are saved and restored so a resumed game
	/// rebuilds the gun and the bombs.
	/// </summary>
	int CUR_GUN_PREF_TYPE = -1;
	int GUN2_PREF_TYPE = -1;

	int CUR_LEFT_BOMB_PREF_TYPE = -1;
	int CUR_RIGHT_BOMB_PREF_TYPE = -1;

	/// <summary>
	/// Maps a random index in [0, COLORS_COL) to a prefType. With COLORS_COL = 3, Random.Range(0,
	/// 3) yields 0, 1 or 2, so the grid uses types 0, 3 and 4.
	/// </summary>
	int[] prefsId = new int[] { 0, 3, 4, 1, 2, 5, 6, 9 };
	int[] prefsIdGun = new int[] { 0, 3, 4, 1, 2, 5, 6 };
	/// <summary>
	/// Set after each landed shot: the one colour left on the board, or -1 when several remain.
	/// gunRecharge forces both gun bubbles to it.
	/// </summary>
	int LAST_PREF_TYPE = -1;
	int lastGunPrefType;

	/// <summary>
	/// Vertical overlap between hex rows: each row sits b_width minus this value above the previous
	/// one.
	/// </summary>
	float nextLineOffset;

	public Text txtScore;
	public Text txtLevel;
	int LEVEL_NUMBER;
	int COLORS_COL;
	int SCORE;
	int LINES_COL;
	int COLUMS_COL;

	float DENSITY;
	int BOMB_MAX;
	int BOMB_BUBBLES_FOR;
	int SUPER_BOMB_MAX;
	int SUPER_BOMB_BUBBLES_FOR;
	int SUPER_BOMB_SHOOTS_KILL_CUR;
	/// <summary>
	/// Number of counted scoring shots needed to earn the super bomb; it also sets the step size of
	/// superBombProgressImg.
	/// </summary>
	int SUPER_BOMB_SHOOTS_KILL_FOR = 7;
	int BLACK_STONE_COL;
	int STEPS_COL;
	int HI_SCORE;

	SaveLevel save;
	SaveGameData stat;

	public GameObject _play_stepsCol_bg;
	public AnimationClip bubble_gun_2_anim;
	public GameObject gun2_bg;

	private GameObject explosionToDel;


	/// <summary>
	/// Two-press Escape handling: a second press within 2 seconds of the first leaves the level.
	/// </summary>
	bool back_pressed = false;
	float back_pressed_time = 0f;

	public GameObject endGamePanel;
	public Image _endGame_winImg, _endGame_loseImg;
	public Button _endGame_next;
	public Text _endGame_levelTxt, _endGame_highScore_txt;
	public Image _endGame_star_1, _endGame_star_2, _endGame_star_3;


	public GameObject progressBar;



	/// <summary>
	/// Points for each popped bubble, set per shot by the size tiers in eventsControl; the super
	/// bomb hit event (type 8) reuses whatever tier was set last.
	/// </summary>
	static int SCORE_PER_BUBBLE = 50;

	private string toastString;
	AndroidJavaObject currentActivity;

	/// <summary>
	/// color keeps only neighbours with the seed's prefType; all takes any neighbouring bubble.
	/// </summary>
	public enum ClasterType
	{
		color = 0,
		all = 1
	};

	void Start ()
	{
		// Cleared so that Update processes events and autosave writes during this round.
		Ctrl.Inst.END_GAME = false;

		audioSource = GetComponent<AudioSource> ();

		save = new SaveLevel ();

		Ctrl.Inst.sprites = new ArrayList ();
		spritesToDel = new ArrayList ();
		events = new ArrayList ();
		Ctrl.Inst.events = events;


		b_prefs [0] = b_red;
		b_prefs [1] = b_blue;
		b_prefs [2] = b_yellow;
		b_prefs [3] = b_green;
		b_prefs [4] = b_purple;
		b_prefs [5] = b_orange;
		b_prefs [6] = b_black;
		b_prefs [7] = b_bomb;
		b_prefs [8] = b_bomb_super;
		b_prefs [9] = b_bomb_super;

		// Temporary bubble, used only to measure the collider and destroyed a few lines below.
		GameObject go = Instantiate (b_blue) as GameObject;
		b_width = go.GetComponent<SpriteRenderer> ().sprite.bounds.size.x;

		// Height-to-width ratio. On a 1920x1080 portrait screen currentAR is about 1.778, so
		// needGenWidth = 2/1.778 ≈ 1.125 world units and needAR = 1.333/1.778 = 0.75; bubbles are
		// then scaled by 0.75.
		float desiredAR = 4f / 3f; 
		float currentAR = Screen.height / (float)Screen.width;

		float generalWidth = 2f;
		float needGenWidth = generalWidth / currentAR;
		float needAR = desiredAR / currentAR;

		// Replaces the sprite-bounds width with the collider diameter scaled by needAR; a radius
		// of 0.1 gives 0.2 × 0.75 = 0.15.
		b_width = go.GetComponent<CircleCollider2D> ().radius * 2f;
		b_width *= needAR;
		Ctrl.Inst.b_width = b_width;
		Destroy (go);

		Vector3 bubble_scale = new Vector3 (needAR, needAR, 1f);
		sprites_scale_vec = bubble_scale;

		// The field is centred on this object's x, and the side borders are moved onto its two
		// edges.
		float cameraX = transform.position.x;
		worldMinX = cameraX - needGenWidth / 2f;
		worldMaxX = cameraX + needGenWidth / 2f;
		Ctrl.Inst.worldMinX = worldMinX;
		Ctrl.Inst.worldMaxX = worldMaxX;
		borderLeft.transform.position = new Vector2 (worldMinX, borderLeft.transform.position.y);
		borderRight.transform.position = new Vector2 (worldMinX + needGenWidth, borderRight.transform.position.y);

		float tempMinX = worldMinX;
		float addX = tempMinX;

		float spriteX = tempMinX + b_width / 2f;
		startLineY = 1f;
		float spriteY = startLineY;

		// The distance from (minX, y) to (minX + w/2, y + w/2) is w/√2; subtracting w/2 and
		// dividing by √2 gives the row overlap. For w = 0.15: 0.10607 − 0.075 = 0.03107, then
		// 0.03107 / 1.414 ≈ 0.022, so rows are 0.128 apart.
		Vector2 hypotenuse1_p1 = new Vector2 (tempMinX, startLineY);
		Vector2 hypotenuse1_p2 = new Vector2 (tempMinX + b_width / 2f, startLineY + b_width / 2f);
		float hypotenuse1 = Mathf.Sqrt (
			(hypotenuse1_p2.x - hypotenuse1_p1.x) * (hypotenuse1_p2.x - hypotenuse1_p1.x) +
			(hypotenuse1_p2.y - hypotenuse1_p1.y) * (hypotenuse1_p2.y - hypotenuse1_p1.y)
		);

		hypotenuse1 = hypotenuse1 - b_width / 2f;
		float hypotenuse1_2 = hypotenuse1 * hypotenuse1 / 2f;
		nextLineOffset = Mathf.Sqrt (hypotenuse1_2);

		Ctrl.Inst.nextLineOffsetY = nextLineOffset;


		LEVEL_NUMBER = 0;
		COLORS_COL = 2;
		LINES_COL = 13;
		COLUMS_COL = 11;
		STEPS_COL = 25;

		DENSITY = 0.9f;
		SCORE = 0;
		BOMB_MAX = 1;
		BOMB_BUBBLES_FOR = 11;
		SUPER_BOMB_MAX = 1;
		SUPER_BOMB_BUBBLES_FOR = 22;
		HI_SCORE = 7000;


		// MAIN
		bool load = false;
		string path = Path.Combine (Application.persistentDataPath, AUTOSAVE_FILE);

		// These assignments are the ones in effect, so BOMB_BUBBLES_FOR ends as 17, not 11.
		COLUMS_COL = 11;
		SCORE = 0;
		BOMB_MAX = 1;
		BOMB_BUBBLES_FOR = 17;
		SUPER_BOMB_MAX = 1;
		SUPER_BOMB_BUBBLES_FOR = 22;
		SUPER_BOMB_SHOOTS_KILL_FOR = 7;
		SUPER_BOMB_SHOOTS_KILL_CUR = 0;


		switch (Ctrl.Inst.gameState) {
		case 3:
			// A float Random.Range includes its maximum, so the int cast gives 3 or 4, and 5 only
			// when the float lands exactly on 5.
			COLORS_COL = (int)Random.Range (3f, 5f);
			LINES_COL = (int)Random.Range (13f, 22f);
			// Steps are effectively unlimited in this mode; gunRecharge also skips the decrement
			// when gameState is 3.
			STEPS_COL = 9999999;
			BLACK_STONE_COL = (int)Random.Range (1f, 5f);
			DENSITY = Random.Range (0.9f, 1f);
			HI_SCORE = 10000;
			break;
		case 5:

			LEVEL_NUMBER = Ctrl.Inst.nextLevel;

			if (Ctrl.Inst.replay == true) {
				Ctrl.Inst.replay = false;

				// The autosave is deleted as soon as it has been read, so one replay consumes it.
				if (File.Exists (path)) {


					load = true;
					string levelFile = File.ReadAllText (path);

					File.Delete (path);

					save = JsonUtility.FromJson<SaveLevel> (levelFile);
				}
			}
			if (load == false) {
				// The level resource supplies HI_SCORE here and LOW_SCORE later through save. All
				// other settings come from the level band below, or from the defaults for levels
				// above 100, which match no band.
				string levelFile = (Resources.Load ("Levels/lvl_" + LEVEL_NUMBER, typeof(TextAsset)) as TextAsset).text;
				save = JsonUtility.FromJson<SaveLevel> (levelFile);
				HI_SCORE = save.HI_SCORE;

				if (Ctrl.Inst.nextLevel <= 10) {
					COLORS_COL = (int)Random.Range (2f, 4f);
					LINES_COL = 13;
					STEPS_COL = 35;
					BLACK_STONE_COL = (int)Random.Range (0f, 2f);
					DENSITY = Random.Range (0.99f, 1f);
				}
				if (Ctrl.Inst.nextLevel > 10 && Ctrl.Inst.nextLevel <= 20) {
					COLORS_COL = (int)Random.Range (2f, 4f);
					LINES_COL = (int)Random.Range (13f, 15f);
					STEPS_COL = 40;
					BLACK_STONE_COL = (int)Random.Range (0f, 3f);
					DENSITY = Random.Range (0.98f, 1f);
				}
				if (Ctrl.Inst.nextLevel > 20 && Ctrl.Inst.nextLevel <= 30) {
					COLORS_COL = (int)Random.Range (2f, 5f);
					LINES_COL = (int)Random.Range (13f, 16f);
					STEPS_COL = 45;
					BLACK_STONE_COL = (int)Random.Range (0f, 4f);
					DENSITY = Random.Range (0.97f, 1f);
				}
				if (Ctrl.Inst.nextLevel > 30 && Ctrl.Inst.nextLevel <= 40) {
					COLORS_COL = (int)Random.Range (2f, 5f);
					LINES_COL = (int)Random.Range (13f, 17f);
					STEPS_COL = 50;
					BLACK_STONE_COL = (int)Random.Range (0f, 5f);
					DENSITY = Random.Range (0.96f, 1f);
				}
				if (Ctrl.Inst.nextLevel > 40 && Ctrl.Inst.nextLevel <= 50) {
					COLORS_COL = (int)Random.Range (2f, 6f);
					LINES_COL = (int)Random.Range (13f, 18f);
					STEPS_COL = 50;
					BLACK_STONE_COL = (int)Random.Range (1f, 6f);
					DENSITY = Random.Range (0.95f, 1f);
				}
				if (Ctrl.Inst.nextLevel > 50 && Ctrl.Inst.nextLevel <= 60) {
					COLORS_COL = (int)Random.Range (3f, 5f);
					LINES_COL = (int)Random.Range (13f, 19f);
					STEPS_COL = 50;
					BLACK_STONE_COL = (int)Random.Range (1f, 6f);
					DENSITY = Random.Range (0.94f, 1f);
				}
				if (Ctrl.Inst.nextLevel > 60 && Ctrl.Inst.nextLevel <= 70) {
					COLORS_COL = (int)Random.Range (3f, 5f);
					LINES_COL = (int)Random.Range (13f, 20f);
					STEPS_COL = 50;
					BLACK_STONE_COL = (int)Random.Range (1f, 6f);
					DENSITY = Random.Range (0.93f, 1f);
				}
				if (Ctrl.Inst.nextLevel > 70 && Ctrl.Inst.nextLevel <= 80) {
					COLORS_COL = (int)Random.Range (3f, 5f);
					LINES_COL = (int)Random.Range (13f, 21f);
					STEPS_COL = 50;
					BLACK_STONE_COL = (int)Random.Range (1f, 6f);
					DENSITY = Random.Range (0.92f, 1f);
				}
				if (Ctrl.Inst.nextLevel > 80 && Ctrl.Inst.nextLevel <= 90) {
					COLORS_COL = (int)Random.Range (3f, 5f);
					LINES_COL = (int)Random.Range (13f, 22f);
					STEPS_COL = 50;
					BLACK_STONE_COL = (int)Random.Range (1f, 6f);
					DENSITY = Random.Range (0.91f, 1f);
				}
				if (Ctrl.Inst.nextLevel > 90 && Ctrl.Inst.nextLevel <= 100) {
					COLORS_COL = (int)Random.Range (3f, 6f);
					LINES_COL = (int)Random.Range (13f, 23f);
					STEPS_COL = 50;
					BLACK_STONE_COL = (int)Random.Range (1f, 6f);
					DENSITY = Random.Range (0.90f, 1f);
				}
				// Applied after the band, so any round with four or more colours gets 55 steps
				// whatever the band set.
				if (COLORS_COL >= 4) {
					STEPS_COL = 55;
				}
			}
			break;
		}








		// A loaded save overrides the band settings; the grid cells themselves are restored one by
		// one in the layout loop.
		if (load == true) {
			COLORS_COL = save.COLORS_COL;
			LINES_COL = save.LINES_COL;
			COLUMS_COL = save.COLUMS_COL;

			STEPS_COL = save.STEPS_COL;
			DENSITY = save.DENSITY;
			SCORE = save.SCORE;

			BOMB_MAX = save.BOMB_MAX;
			BOMB_BUBBLES_FOR = save.BOMB_BUBBLES_FOR;

			SUPER_BOMB_MAX = save.SUPER_BOMB_MAX;
			SUPER_BOMB_BUBBLES_FOR = save.SUPER_BOMB_BUBBLES_FOR;
			SUPER_BOMB_SHOOTS_KILL_FOR = save.SUPER_BOMB_SHOOTS_KILL_FOR;
			SUPER_BOMB_SHOOTS_KILL_CUR = save.SUPER_BOMB_SHOOTS_KILL_CUR;

			HI_SCORE = save.HI_SCORE;


			CUR_GUN_PREF_TYPE = save.CUR_GUN_PREF_TYPE;
			GUN2_PREF_TYPE = save.GUN2_PREF_TYPE;

			CUR_LEFT_BOMB_PREF_TYPE = save.CUR_LEFT_BOMB_PREF_TYPE;
			CUR_RIGHT_BOMB_PREF_TYPE = save.CUR_RIGHT_BOMB_PREF_TYPE;
		}

		// The statistics file is read only in level mode; checkLastBubbles and showEndGame index
		// it by LEVEL_NUMBER − 1.
		if (Ctrl.Inst.gameState == 5) {
			_play_stepsCol_bg.SetActive (true);
			_play_stepsCol_bg.GetComponentInChildren<Text> ().text = STEPS_COL.ToString ();

			path = Path.Combine (Application.persistentDataPath, Ctrl.Inst.STATISTIC_FILE);
			if (File.Exists (path)) {
				string s = File.ReadAllText (path);
				stat = JsonUtility.FromJson<SaveGameData> (s);
			}

			txtLevel.text = "Level " + LEVEL_NUMBER.ToString ();
		} else {
			txtLevel.text = "Quick";
		}





		txtScore.text = SCORE.ToString ();
		float spritesCount = LINES_COL * COLUMS_COL;

		// CREATE list of bubbles with random prefType
		int colsInLine = 0;
		int line = 1;



		// The list holds spritesCount colours followed by spritesCount − bubbleNull empty markers,
		// and only its first spritesCount entries are used. For 13 × 11 = 143 cells at density
		// 0.9, bubbleNull = 128, so 15 empties are added to a list of 158, and after the shuffle
		// each cell is empty with a chance of about 15/158.
		ArrayList bubblesPrefType = new ArrayList ();
		for (int i = 0; i < spritesCount; i++) {
			bubblesPrefType.Add (prefsId [Random.Range (0, COLORS_COL)]);
		}

		int bubbleNull = (int)(spritesCount * DENSITY);
		for (int i = bubbleNull; i < spritesCount; i++) {
			bubblesPrefType.Add (-1);
		}



		shuffleList (bubblesPrefType);


		int bubblePrefType;
		bool topLineOffset = false;

		for (int i = 0; i < spritesCount; i++) {
			bubblePrefType = (int)bubblesPrefType [i];


			if (LINES_COL - 3 > line && Random.Range (1, 50) == 5 && BLACK_STONE_COL > 0) {
				bubblePrefType = 9;
				BLACK_STONE_COL -= 1;
			}

			// Requires save.PREF_TYPE to have at least spritesCount entries; autosave writes one
			// per slot of Ctrl.Inst.sprites, which this loop fills to that length.
			if (load == true) {
				bubblePrefType = save.PREF_TYPE [i];
			}

			// Empty cells return null, and that null is still appended below, so each index in
			// Ctrl.Inst.sprites equals the bubble id i.
			addedSprite = addSprite (spriteX, spriteY, bubble_scale, bubblePrefType, i);



			if (addedSprite != null) {
				addedSprite.AddComponent<Bubble> ();
				addedSprite.GetComponent<Bubble> ().prefType = bubblePrefType;
				addedSprite.GetComponent<Bubble_color> ().changeColor (bubblePrefType);
				addedSprite.GetComponent<Bubble> ().id = i;
				addedSprite.name = "bubble_" + i;
				addedSprite.GetComponent<CircleCollider2D> ().isTrigger = true;

				// Records whether the row of the last placed bubble is an even, shifted row;
				// BorderTop receives it after the final cell.
				if (line % 2 == 0) {
					topLineOffset = true;
				} else {
					topLineOffset = false;
				}
			}
			Ctrl.Inst.sprites.Add (addedSprite);




			// After the last cell, spriteY is the top row, so the border is placed half a bubble
			// above it plus half its own height.
			if (i == spritesCount - 1) {
				borderTop = Instantiate (borderTopPref) as GameObject;
				float borderTopHeight = borderTop.GetComponent<SpriteRenderer> ().sprite.bounds.size.y;
				Vector2 borderTopPos = new Vector2 (1f, spriteY + b_width / 2f + borderTopHeight / 2f);
				borderTop.transform.position = borderTopPos;
				borderTop.name = "border_top";
				borderTop.GetComponent<BorderTop> ().topLineOffset = topLineOffset;
			}


			spriteX += b_width;
			colsInLine++;


			if (colsInLine == COLUMS_COL) {
				colsInLine = 0;
				line++;

				if (line % 2 == 0) {
					tempMinX += b_width / 2f;
				} else {
					tempMinX = addX;
				}

				spriteX = tempMinX + b_width / 2f;
				spriteY = spriteY + b_width - nextLineOffset;
			}
		}


		if (load == false) {
			CUR_GUN_PREF_TYPE = prefsIdGun [Random.Range (0, COLORS_COL)];
		}

		// The gun sits at a fixed world position; gunRecharge creates later gun bubbles at the
		// same spot.
		addedSprite = addSprite (0.99f, 0.185f, bubble_scale, CUR_GUN_PREF_TYPE, 0);
		if (addedSprite != null) {
			addedSprite.AddComponent<BubbleGun> ();
			addedSprite.GetComponent<BubbleGun> ().prefType = CUR_GUN_PREF_TYPE;
			addedSprite.GetComponent<Bubble_color> ().changeColor (CUR_GUN_PREF_TYPE);
			addedSprite.name = "gun";
			gunBubble = addedSprite;


			// A saved super bomb in the gun is rebuilt as a disabled BubbleBomb outside the clip,
			// and the right slot is cleared because the bomb now sits in the gun.
			if (CUR_GUN_PREF_TYPE == 8) {
				addedSprite.AddComponent<BubbleBomb> ();
				addedSprite.GetComponent<BubbleBomb> ().prefType = CUR_GUN_PREF_TYPE;
				addedSprite.GetComponent<BubbleBomb> ().inClip = false;
				addedSprite.GetComponent<BubbleBomb> ().enabled = false;
				addedSprite.name = "bombInClip";

				CUR_RIGHT_BOMB_PREF_TYPE = -1;
			}
		}



		if (load == false) {
			GUN2_PREF_TYPE = prefsIdGun [Random.Range (0, COLORS_COL)];
		}

		// The queued bubble is drawn at 80% size under gun2_bg, with its animation queued.
		Vector3 gun2_scale = bubble_scale * 0.8f;
		addedSprite = addSprite (0f, 0f, gun2_scale, GUN2_PREF_TYPE, 0);
		if (addedSprite != null) {
			gun2_bg.transform.localScale = bubble_scale;

			addedSprite.name = "gun_2";
			addedSprite.AddComponent<BubbleGun2> ();
			addedSprite.GetComponent<BubbleGun2> ().prefType = GUN2_PREF_TYPE;
			addedSprite.GetComponent<Bubble_color> ().changeColor (GUN2_PREF_TYPE);
			addedSprite.transform.SetParent (gun2_bg.transform);

			addedSprite.GetComponent<Animation> ().AddClip (bubble_gun_2_anim, "bubble_gun_2_anim");
			addedSprite.GetComponent<Animation> ().PlayQueued ("bubble_gun_2_anim");
			gun2Bubble = addedSprite;
		}

		// Bombs are recreated from the saved slot flags; checkStartLineAround then realigns the
		// restored grid.
		if (load == true) {
			if (save.CUR_LEFT_BOMB_PREF_TYPE != -1)
				addBomb (1);
			if (save.CUR_RIGHT_BOMB_PREF_TYPE != -1)
				addBomb (2);
			
			checkStartLineAround ();
		}

		// Removes bubbles not linked to the top border, such as islands left by random empty
		// cells, before the first shot.
		spritesToDel = findFloating ();
		deleteSprites (DestroyType.Fly);

		if(Ctrl.Inst.gameState == 5)
			autosave ();
	}


	/// <summary>
	/// Returns null for prefType -1 without creating anything. Bombs are placed at z −7 and all
	/// other bubbles at z 5; the caller adds the behaviour components and colour.
	/// </summary>
	GameObject addSprite (float x, float y, Vector3 scale, int prefType, int id)
	{
		Vector3 pos = new Vector3 (x, y, 5f);

		if (prefType == 7 || prefType == 8) {
			pos.z = -7f;
		}

		if (prefType == -1) {

		} else {
			GameObject go;
			if (prefType == 7 || prefType == 8) {
				go = Instantiate (b_prefs [prefType]) as GameObject;
			} else {
				go = Instantiate (bubble) as GameObject;
			}
			go.transform.position = pos;
			go.transform.localScale = scale;

			return go;
		}
		return null;
	}


	/// <summary>
	/// Only the most recent explosion is tracked; it is destroyed on the first Update after its
	/// particle system stops playing.
	/// </summary>
	void delExplosion ()
	{
		if (explosionToDel != null && explosionToDel.GetComponent<ParticleSystem> () != null) {
			if (!explosionToDel.GetComponent<ParticleSystem> ().isPlaying) {
				DestroyObject (explosionToDel);
			}
		}
	}

	/// <summary>
	/// Handles one queued event according to its numeric type, which selects the branch below.
	/// </summary>
	void eventsControl (Events eve)
	{
		// A landed shot: obj is the gun bubble that has just settled into the grid.
		if (eve.type == 0) {
			GameObject sprite = eve.obj;

			spritesToDel.Clear ();

			if (sprite.GetComponent<BubbleGun> ().prefType == 8) {
				audioSource.clip = superBombFly;
				audioSource.Play ();
			}

			// Bomb shot: the left slot is emptied, the bomb sprite hidden and an explosion played.
			// The depth-2 all-cluster takes the neighbours and their neighbours, whatever their
			// colour.
			if (sprite.GetComponent<BubbleGun> ().prefType == 7) {
				CUR_LEFT_BOMB_PREF_TYPE = -1;

				Vector3 pos = sprite.transform.position;
				pos.z = -7f;
				sprite.transform.position = pos;

				GameObject go = Instantiate (bombExplosion) as GameObject;
				sprite.GetComponentInChildren<ParticleSystem> ().Stop ();
				sprite.GetComponent<SpriteRenderer> ().enabled = false;
				go.transform.position = sprite.transform.position;
				go.GetComponent<ParticleSystem> ().Play ();

				explosionToDel = go;

				audioSource.clip = bombKill;
				audioSource.Play ();

				spritesToDel.AddRange (_findClaster (sprite, ClasterType.all, 2));
				spritesToDel.Add (sprite);
			} else {
				// Depth 0 floods through every connected bubble of the shot's colour; the cluster
				// excludes the seed, so the shot is added separately.
				spritesToDel.AddRange (_findClaster (sprite, ClasterType.color, 0));
				spritesToDel.Add (sprite);
			}


			// RETURN BALL
			if (spritesToDel.Count <= 2 && sprite.GetComponent<BubbleGun> ().prefType != 7) {
				SUPER_BOMB_SHOOTS_KILL_CUR = 0;

				for (int i = 0; i < Ctrl.Inst.sprites.Count; i++) {
					if (Ctrl.Inst.sprites [i] == null)
						continue;
					((GameObject)Ctrl.Inst.sprites [i]).GetComponent<Bubble> ().finded = false;
					spritesToDel.Clear ();
				}
			} else {
				if (sprite.GetComponent<BubbleGun> ().prefType != 7) {
					audioSource.clip = bubbleKill;
					audioSource.Play ();
				}

				// The streak counts only ordinary colour shots, and only while no super bomb
				// exists.
				if (bomb2 == null && 
					(sprite.GetComponent<BubbleGun> ().prefType != 7 && sprite.GetComponent<BubbleGun> ().prefType != 8)) {
					SUPER_BOMB_SHOOTS_KILL_CUR += 1;
				}

				// Starting from BOMB_MAX = 1, the first award drops it to 0 and later calls pass
				// -1, for which addBomb creates nothing. A bomb is also never awarded while one is
				// waiting.
				if ((sprite.GetComponent<BubbleGun> ().prefType != 7 && sprite.GetComponent<BubbleGun> ().prefType != 8) && spritesToDel.Count >= BOMB_BUBBLES_FOR && bomb1 == null) {
					int type = -1;

					if (BOMB_MAX > 0 || BOMB_MAX < 0) {
						type = 1;
					}
					addBomb (type);
				}

				if (SUPER_BOMB_SHOOTS_KILL_CUR >= SUPER_BOMB_SHOOTS_KILL_FOR) {
					SUPER_BOMB_SHOOTS_KILL_CUR = 0;
					superBombProgressImg.fillAmount = 0f;
					addBomb (2);
				}


				// Tiers by bubbles popped: 4 give 4 × 50 = 200 and 12 give 12 × 70 = 840. 25
				// matches both of the last two tests, and the later one wins, giving 100 each.
				SCORE_PER_BUBBLE = 50;
				if (spritesToDel.Count >= 5 && spritesToDel.Count <= 10)
					SCORE_PER_BUBBLE = 60;
				if (spritesToDel.Count >= 11 && spritesToDel.Count <= 15)
					SCORE_PER_BUBBLE = 70;
				if (spritesToDel.Count >= 16 && spritesToDel.Count <= 20)
					SCORE_PER_BUBBLE = 80;
				if (spritesToDel.Count >= 21 && spritesToDel.Count <= 25)
					SCORE_PER_BUBBLE = 90;
				if (spritesToDel.Count >= 25)
					SCORE_PER_BUBBLE = 100;
				
				SCORE = SCORE + spritesToDel.Count * SCORE_PER_BUBBLE;
				txtScore.text = SCORE.ToString ();

				
				deleteSprites (DestroyType.Shoot); //deleting and moving all checked sprites
				spritesToDel.Clear ();

				// Bubbles left without a path to the top border after the pop are dropped as well.
				ArrayList spritesToDel1 = findFloating ();
				if (spritesToDel1.Count > 0) {
					spritesToDel.AddRange (spritesToDel1);
					deleteSprites (DestroyType.Fly);
					spritesToDel.Clear ();
				}
			}
			// With 7 shots needed, 3 counted shots fill 3/7 ≈ 0.43 of the image.
			superBombProgressImg.fillAmount = (1f / SUPER_BOMB_SHOOTS_KILL_FOR) * SUPER_BOMB_SHOOTS_KILL_CUR;
			checkStartLineAround ();
			checkLastBubbles ();

			// When a single colour remains, only the gun's displayed colour changes here; its
			// prefType is updated at the next gunRecharge.
			LAST_PREF_TYPE = checkLastPrefTypes ();
			if (LAST_PREF_TYPE != -1 &&
				gunBubble.GetComponent<Bubble> () != null &&
				gunBubble.GetComponent<Bubble> ().prefType != 7 &&
				gunBubble.GetComponent<Bubble> ().prefType != 8) {
				gunBubble.GetComponent<Bubble_color> ().changeColor (LAST_PREF_TYPE);
			}

		}
		if (eve.type == 1) {
			gunRecharge ();
		}
		if (eve.type == 2) {
			audioSource.clip = bubbleChange;
			audioSource.Play ();

			// A swap with the queued bubble is allowed only for a colour bubble that is not in
			// flight.
			if (gunBubble.GetComponent<BubbleGun> ().prefType < 7 && gunBubble.GetComponent<BubbleGun> ().ballIsActive == false) {
				gunReplace ();
			}
		}
		if (eve.type == 3) {
			audioSource.clip = bombCharge;
			audioSource.Play ();

			chargeBomb (eve.obj);
		}
		if (eve.type == 7) {
			if (eve.prefType == 8) {
				audioSource.clip = superBombFly;
				audioSource.Play ();
			} else {
				audioSource.clip = bubbleShoot;
				audioSource.Play ();
			}
		}
		if (eve.type == 81) {
			audioSource.Stop ();
		}

		// Super bomb hit: the slot is nulled first, and the bubble scores once at the current tier
		// and is destroyed directly rather than through Bubble.Destr.
		if (eve.type == 8) {
			Ctrl.Inst.sprites [eve.obj.GetComponent<Bubble> ().id] = null;

			SCORE += SCORE_PER_BUBBLE;
			txtScore.text = SCORE.ToString ();

			DestroyObject (eve.obj);
			CUR_RIGHT_BOMB_PREF_TYPE = -1;
		}
		if (eve.type == 9) {
			ArrayList spritesToDel1 = findFloating ();
			if (spritesToDel1.Count > 0) {
				spritesToDel.AddRange (spritesToDel1);
				deleteSprites (DestroyType.Fly);
				spritesToDel.Clear ();
			}	
		}
		if (eve.type == 10) {
			checkStartLineAround ();
			checkLastBubbles ();
		}
	}


	void Update ()
	{
		_play_stepsCol_bg.GetComponentInChildren<Text> ().text = STEPS_COL.ToString ();
		// Back handling runs even after the round has ended. A press more than 2 seconds after the
		// last one restarts the window instead of leaving.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (back_pressed == false) {
				back_pressed = true;
				back_pressed_time = Time.time;

				showToast ("Press #back again, to end level.");
			} else {
				if (Time.time - back_pressed_time < 2f) {
					SceneManager.LoadScene (Ctrl.Inst.prevScene);
				} else {
					back_pressed_time = Time.time;
					showToast ("Press #back again, to end level.");
				}
			}
		}
		if (Ctrl.Inst.END_GAME)
			return;

		delExplosion ();

		// Events
		ArrayList al = new ArrayList ();
		al.AddRange (Ctrl.Inst.events);
		Ctrl.Inst.events.Clear ();
		if (al.Count != 0) {
			for (int i = 0; i < al.Count; i++) {
				eventsControl ((Events)al [i]);
			}
			al.Clear ();
		}



		doProgress (HI_SCORE / 1.5f, HI_SCORE);


		if (gunBubble != null) {
			// A gun bubble that falls more than one unit below this object is treated as lost and
			// replaced.
			if (gunBubble.transform.position.y < transform.position.y - 1f) {
				DestroyObject (gunBubble);
				Ctrl.Inst.needRechargeGun = true;
			}
		}


		if (Ctrl.Inst.needRechargeGun) {
			gunRecharge ();
		}





		// The coroutine sets END_GAME before its first yield, so the early return above stops this
		// from starting it again.
		if (STEPS_COL == 0) {
			StartCoroutine (Co_WaitForSeconds ());
		}

	}

	/// <summary>
	/// The bomb takes the gun's position and gets a BubbleGun. The colour bubble in the gun is
	/// destroyed rather than kept, and the slot the bomb came from is marked empty.
	/// </summary>
	void chargeBomb (GameObject obj)
	{
		Vector3 pos = gunBubble.transform.position;
		pos.z = -7f;
		obj.transform.position = pos;

		int prefT = obj.GetComponent<BubbleBomb> ().prefType;

		obj.AddComponent<BubbleGun> ().prefType = prefT;
		obj.GetComponent<BubbleBomb> ().enabled = false;


		DestroyObject (gunBubble);

		gunBubble = obj;

		CUR_GUN_PREF_TYPE = prefT;

		if (CUR_GUN_PREF_TYPE == 7) {
			CUR_LEFT_BOMB_PREF_TYPE = -1;
		} else if (CUR_GUN_PREF_TYPE == 8) {
			CUR_RIGHT_BOMB_PREF_TYPE = -1;
		}

	}

	/// <summary>
	/// Type 1 puts a bomb at the left edge and type 2 a super bomb at the right edge, each 0.15
	/// inside the field. Any other type leaves prefImgType at -1, so nothing is created, but the
	/// state is still updated.
	/// </summary>
	void addBomb (int type)
	{
		int prefImgType = -1;
		float posX = 0f;
		if (type == 1) {
			prefImgType = 7;
			posX = worldMinX + 0.15f;

			CUR_LEFT_BOMB_PREF_TYPE = prefImgType;
			BOMB_MAX -= 1;
		} else if (type == 2) {
			prefImgType = 8;
			posX = worldMaxX - 0.15f;

			CUR_RIGHT_BOMB_PREF_TYPE = prefImgType;
			SUPER_BOMB_MAX -= 1;
		}


		addedSprite = addSprite (posX, 0.095f, sprites_scale_vec, prefImgType, 0);
		if (addedSprite != null) {
			addedSprite.AddComponent<BubbleBomb> ();
			addedSprite.GetComponent<BubbleBomb> ().prefType = prefImgType;
			addedSprite.GetComponent<BubbleBomb> ().inClip = true;
			addedSprite.name = "bombInClip";

			if (prefImgType == 7) {
				bomb1 = addedSprite;
			} else if (prefImgType == 8) {
				bomb2 = addedSprite;
			}
		}
	}

	/// <summary>
	/// Each recharge uses one step in level mode; reaching zero ends the round in Update.
	/// </summary>
	void gunRecharge ()
	{
		if (Ctrl.Inst.gameState != 3)
			STEPS_COL -= 1;

		Ctrl.Inst.needRechargeGun = false;

		// The queued bubble's type must be read before the old queued bubble is destroyed below.
		CUR_GUN_PREF_TYPE = gun2Bubble.GetComponent<BubbleGun2> ().prefType;

		addedSprite = addSprite (0.99f, 0.185f, sprites_scale_vec, CUR_GUN_PREF_TYPE, 0);

		if (addedSprite != null) {
			addedSprite.AddComponent<BubbleGun> ();

			if (LAST_PREF_TYPE != -1) {
				CUR_GUN_PREF_TYPE = LAST_PREF_TYPE;
			}
			addedSprite.GetComponent<BubbleGun> ().prefType = CUR_GUN_PREF_TYPE;
			addedSprite.GetComponent<Bubble_color> ().changeColor (CUR_GUN_PREF_TYPE);
			addedSprite.name = "gun";
			gunBubble = addedSprite;
		}


		// The new queued bubble is random among the active colours unless only one colour remains.
		GUN2_PREF_TYPE = prefsIdGun [Random.Range (0, COLORS_COL)];
		Vector3 gun2_scale = sprites_scale_vec * 0.8f;
		addedSprite = addSprite (0f, 0f, gun2_scale, GUN2_PREF_TYPE, 0);
		if (addedSprite != null) {

			DestroyObject (gun2Bubble);

			addedSprite.name = "gun_2";
			addedSprite.AddComponent<BubbleGun2> ();

			if (LAST_PREF_TYPE != -1) {
				GUN2_PREF_TYPE = LAST_PREF_TYPE;
			}
			addedSprite.GetComponent<BubbleGun2> ().prefType = GUN2_PREF_TYPE;
			addedSprite.GetComponent<Bubble_color> ().changeColor (GUN2_PREF_TYPE);
			addedSprite.transform.SetParent (gun2_bg.transform);

			addedSprite.GetComponent<Animation> ().AddClip (bubble_gun_2_anim, "bubble_gun_2_anim");
			addedSprite.GetComponent<Animation> ().PlayQueued ("bubble_gun_2_anim");
			gun2Bubble = addedSprite;
		}
	}

	/// <summary>
	/// Swaps only the type and sprite between the gun and the queued bubble; neither object is
	/// recreated.
	/// </summary>
	void gunReplace ()
	{
		int gun2prefType = gun2Bubble.GetComponent<BubbleGun2> ().prefType;
		Sprite gun2sprite = gun2Bubble.GetComponent<SpriteRenderer> ().sprite;


		gun2Bubble.GetComponent<BubbleGun2> ().prefType = gunBubble.GetComponent<BubbleGun> ().prefType;
		gun2Bubble.GetComponent<SpriteRenderer> ().sprite = gunBubble.GetComponent<SpriteRenderer> ().sprite;

		GUN2_PREF_TYPE = gunBubble.GetComponent<BubbleGun> ().prefType;


		gunBubble.GetComponent<BubbleGun> ().prefType = gun2prefType;
		gunBubble.GetComponent<SpriteRenderer> ().sprite = gun2sprite;


		CUR_GUN_PREF_TYPE = gun2prefType;
	}


	/// <summary>
	/// Slots are nulled before Destr, so later board scans skip bubbles that are still playing
	/// their removal.
	/// </summary>
	void deleteSprites (DestroyType destroyType)
	{
		for (int i = 0; i < spritesToDel.Count; i++) {
			GameObject go = (GameObject)spritesToDel [i];
			if (go.GetComponent<Bubble> () != null) {
				Ctrl.Inst.sprites [go.GetComponent<Bubble> ().id] = null;
				go.GetComponent<Bubble> ().Destr (destroyType);
			}
		}
	}

	/// <summary>
	/// Collects neighbours of sprite by firing short rays from six points around it. Visited
	/// bubbles are flagged finded, and callers must clear the flags afterwards. Depth 0 recurses
	/// without limit, and depth 2 recurses once with depth 1, which does not recurse further.
	/// </summary>
	ArrayList _findClaster (GameObject sprite, ClasterType clasterType, int depth)
	{
		ArrayList spritesList = new ArrayList ();

		ArrayList pos = new ArrayList ();
		ArrayList dir = new ArrayList ();

		spritesList.Clear ();
		pos.Clear ();
		dir.Clear ();


		float scale = Ctrl.Inst.b_width;

		float posX = sprite.transform.position.x;
		float posY = sprite.transform.position.y;


		if (sprite.GetComponent<Bubble> () != null) {
			sprite.GetComponent<Bubble> ().finded = true;
		}
		// The diagonal start points lie w/√2 ≈ 0.71w from the centre, outside the bubble's own
		// radius of 0.5w. The side probes would start on its rim, so they are pushed 0.01 further
		// out.
		pos.Add (new Vector2 (posX + scale / 2f, posY + scale / 2f));
		dir.Add (new Vector2 (1, 1));
		pos.Add (new Vector2 (posX - scale / 2f, posY + scale / 2f));
		dir.Add (new Vector2 (-1, 1));

		pos.Add (new Vector2 (posX + scale / 2f + 0.01f, posY));
		dir.Add (new Vector2 (1, 0));
		pos.Add (new Vector2 (posX - scale / 2f - 0.01f, posY));
		dir.Add (new Vector2 (-1, 0));

		pos.Add (new Vector2 (posX + scale / 2f, posY - scale / 2f));
		dir.Add (new Vector2 (1, -1));
		pos.Add (new Vector2 (posX - scale / 2f, posY - scale / 2f));
		dir.Add (new Vector2 (-1, -1));


		RaycastHit2D hit;
		for (int i = 0; i < pos.Count; i++) {
			hit = Physics2D.Raycast ((Vector2)pos [i], (Vector2)dir [i], scale / 2f);

			if (hit.collider != null && hit.collider.GetComponent<Bubble> () != null) {
				if (!hit.collider.GetComponent<Bubble> ().finded) {
					if (clasterType == ClasterType.color) {

						if (hit.collider.GetComponent<Bubble> ().prefType == sprite.GetComponent<Bubble> ().prefType) {
							spritesList.Add (hit.collider.gameObject);
							hit.collider.GetComponent<Bubble> ().finded = true;


							if (depth == 0) {
								spritesList.AddRange (_findClaster (hit.collider.gameObject, clasterType, 0));
							}
						}

					} else if (clasterType == ClasterType.all) {
						spritesList.Add (hit.collider.gameObject);
						hit.collider.GetComponent<Bubble> ().finded = true;


						if (depth == 0) {
							spritesList.AddRange (_findClaster (hit.collider.gameObject, clasterType, 0));
						}
						if (depth == 2) {
							spritesList.AddRange (_findClaster (hit.collider.gameObject, clasterType, 1));
						}
					}
				}
			}
		}


		return spritesList;
	}

	/// <summary>
	/// Finds grid bubbles not connected to the top border. The first pass marks every bubble
	/// anchored to the border together with its whole cluster; the second returns the unmarked ones
	/// and resets both flags for the next call.
	/// </summary>
	ArrayList findFloating ()
	{
		ArrayList spritesList = new ArrayList ();

		for (int i = 0; i < Ctrl.Inst.sprites.Count; i++) {
			if (Ctrl.Inst.sprites [i] == null)
				continue;
			GameObject sprite = (GameObject)Ctrl.Inst.sprites [i];
			sprite.GetComponent<Bubble> ().finded = false;

			if (!sprite.GetComponent<Bubble> ().floatingChecked) {
				
				Vector2 pos = new Vector2 (sprite.transform.position.x, sprite.transform.position.y);
				Vector2 dir = new Vector2 (0f, 1f);
				RaycastHit2D[] hit = Physics2D.RaycastAll (pos, dir, b_width);

				// The ray starts at the bubble's own centre, so the first hit is the bubble
				// itself. A second and last hit on border_top means nothing lies between it and
				// the border.
				if (hit.Length == 2 && hit [1].collider.name == "border_top") {
					sprite.GetComponent<Bubble> ().floatingChecked = true;

					ArrayList claster = _findClaster (sprite, ClasterType.all, 0);
					if (claster.Count > 0) {
						for (int ii = 0; ii < claster.Count; ii++) {
							((GameObject)claster [ii]).GetComponent<Bubble> ().floatingChecked = true;
						}
					}
				}
			}
		}

		for (int i = 0; i < Ctrl.Inst.sprites.Count; i++) {
			if (Ctrl.Inst.sprites [i] == null)
				continue;
			GameObject sprite = (GameObject)Ctrl.Inst.sprites [i];
			if (!sprite.GetComponent<Bubble> ().floatingChecked) {
				spritesList.Add (sprite);
				sprite.GetComponent<Bubble> ().finded = false;
			} else {
				sprite.GetComponent<Bubble> ().floatingChecked = false;
				sprite.GetComponent<Bubble> ().finded = false;
			}
		}

		return spritesList;
	}


	/// <summary>
	/// Keeps the lowest row at startLineY. Empty rows are counted upward from there and the grid
	/// moves down by that many, so two cleared bottom rows give linesUp = 2. A landed bubble one
	/// row below the start line moves the grid up one row instead.
	/// </summary>
	bool checkStartLineAround ()
	{
		bool moveNeeded = false;

		Vector2 pos;
		Vector2 dir;
		RaycastHit2D hit;

		float tempStartLineY = startLineY;
		int linesUp = 0;
		for (int i = 0; i < 100; i++) {
			pos = new Vector2 (worldMinX + b_width / 2f, tempStartLineY);
			dir = new Vector2 (1, 0);
			// The ray starts at the first column's centre and runs 2 units, enough to cross the
			// 1.125-unit field of the example above.
			hit = Physics2D.Raycast (pos, dir, 2f);
			if (hit.collider != null && hit.collider.GetComponent<Bubble> () != null) {
				break;
			}
			linesUp += 1;
			tempStartLineY = tempStartLineY + b_width - Ctrl.Inst.nextLineOffsetY;
		}

		if (linesUp > 0) {
			moveBubblesDown (linesUp);
			moveNeeded = true;
		}

		pos = new Vector2 (worldMinX + b_width / 2f, startLineY - b_width + Ctrl.Inst.nextLineOffsetY);
		dir = new Vector2 (1, 0);
		hit = Physics2D.Raycast (pos, dir, 2f);

		if (hit.collider != null && hit.collider.GetComponent<Bubble> () != null && hit.collider.GetComponent<Bubble> ().isActive) {
			moveBubblesUp ();
			moveNeeded = true;
		}

		return moveNeeded;
	}

	/// <summary>
	/// When every slot is null the level is cleared. For numbered levels it is marked passed once the
	/// score reaches LOW_SCORE, and the record is kept in the statistics file, indexed by LEVEL_NUMBER - 1.
	/// </summary>
	bool checkLastBubbles ()
	{
		bool boardEmpty = true;

		for (int i = 0; i < Ctrl.Inst.sprites.Count; i++) {
			if (Ctrl.Inst.sprites [i] != null) {
				boardEmpty = false;
				break;
			}
		}

		if (boardEmpty) {
			if (Ctrl.Inst.gameState != 3) {
				
				// Uses the LOW_SCORE read from the level resource; autosave does not overwrite it.
				if (SCORE >= save.LOW_SCORE)
					stat.gameData [LEVEL_NUMBER - 1].passed = true;
				if (SCORE > stat.gameData [LEVEL_NUMBER - 1].record) {
					stat.gameData [LEVEL_NUMBER - 1].record = SCORE;
				}

				string json = JsonUtility.ToJson (stat);
				string path = Path.Combine (Application.persistentDataPath, Ctrl.Inst.STATISTIC_FILE);
				if (File.Exists (path)) {
					File.Delete (path);
				}
				File.WriteAllText (path, json);
			}


			// Runs in both modes; quick mode only skips the statistics write.
			StartCoroutine (Co_WaitForSeconds ());
		}

		return boardEmpty;
	}

	/// <summary>
	/// END_GAME is set before the wait, which stops event handling and autosave during the
	/// one-second delay.
	/// </summary>
	IEnumerator Co_WaitForSeconds ()
	{
		Ctrl.Inst.END_GAME = true;
		yield return new WaitForSeconds (1f);
		showEndGame ();
	}

	void showEndGame ()
	{
		Ctrl.Inst.END_GAME = true;

		DestroyObject (gunBubble);
		DestroyObject (gun2Bubble);

		if (Ctrl.Inst.gameState != 3) {
			// Each unused step adds 250, so 10 steps left add 2500, and this bonus counts toward
			// the win test below.
			int addBonus = STEPS_COL * 250;
			SCORE += addBonus;
			txtScore.text = SCORE.ToString ();
		}

		endGamePanel.SetActive (true);
		_endGame_levelTxt.text = "Level " + LEVEL_NUMBER.ToString ();
		if(LEVEL_NUMBER == 0)
			_endGame_levelTxt.text = "Quick";

		_endGame_highScore_txt.text = SCORE.ToString ();

		if (Ctrl.Inst.gameState == 3) {
			_endGame_star_1.enabled = true;
			_endGame_star_2.enabled = true;
			_endGame_star_3.enabled = true;
			return;
		}

		bool boardEmpty = true;
		for (int i = 0; i < Ctrl.Inst.sprites.Count; i++) {
			if (Ctrl.Inst.sprites [i] != null) {
				boardEmpty = false;
				break;
			}
		}

		// A win needs both an empty board and LOW_SCORE, so running out of steps with bubbles left
		// is always a loss.
		if (SCORE >= save.LOW_SCORE && boardEmpty) {
			_endGame_winImg.enabled = true;
			_endGame_next.GetComponent<Image> ().enabled = true;
			_endGame_next.enabled = true;

			int nextLvl = LEVEL_NUMBER + 1;
			// After the last level the levels scene is loaded instead of showing Next.
			if (nextLvl > Ctrl.LEVELS_COUNT)
				SceneManager.LoadScene ("_levels");


			_endGame_star_1.enabled = true;
			// With HI_SCORE = 7000 the second star needs 4667 points and the third needs the
			// level's HI_SCORE.
			if (SCORE >= HI_SCORE / 1.5f) {
				_endGame_star_2.enabled = true;
			}
			if (SCORE >= save.HI_SCORE) {
				_endGame_star_3.enabled = true;
			}

			stat.gameData [LEVEL_NUMBER - 1].passed = true;
		} else {
			_endGame_loseImg.enabled = true;
		}

		// The statistics file is rewritten for a new record or when the level is marked passed.
		if (SCORE > stat.gameData [LEVEL_NUMBER - 1].record || stat.gameData [LEVEL_NUMBER - 1].passed) {
			if (SCORE > stat.gameData [LEVEL_NUMBER - 1].record)
				stat.gameData [LEVEL_NUMBER - 1].record = SCORE;

			string json = JsonUtility.ToJson (stat);
			string path = Path.Combine (Application.persistentDataPath, Ctrl.Inst.STATISTIC_FILE);
			if (File.Exists (path)) {
				File.Delete (path);
			}
			File.WriteAllText (path, json);
		}

	}

	/// <summary>
	/// Every bubble not already moving is shifted down by the given number of rows; the return
	/// value is true whenever any bubble remains.
	/// </summary>
	bool moveBubblesDown (int lines)
	{
		bool moveNeeded = false;

		for (int i = 0; i < Ctrl.Inst.sprites.Count; i++) {
			if (Ctrl.Inst.sprites [i] == null)
				continue;
			GameObject sprite = (GameObject)Ctrl.Inst.sprites [i];
			if (sprite.GetComponent<Bubble> ().move) {
				moveNeeded = true;
			} else {
				moveNeeded = true;
				sprite.GetComponent<Bubble> ().moveSpriteStep (MoveStepDir.Down, lines);
			}
		}

		if (!borderTop.GetComponent<BorderTop> ().move) {
			borderTop.GetComponent<BorderTop> ().moveSpriteStep (MoveStepDir.Down, lines);
		}

		return moveNeeded;
	}

	bool moveBubblesUp ()
	{
		bool moveNeeded = false;

		if (!borderTop.GetComponent<BorderTop> ().move) {
			borderTop.GetComponent<BorderTop> ().moveSpriteStep (MoveStepDir.Up, 1f);
		}

		for (int i = 0; i < Ctrl.Inst.sprites.Count; i++) {
			if (Ctrl.Inst.sprites [i] == null)
				continue;
			GameObject sprite = (GameObject)Ctrl.Inst.sprites [i];
			if (sprite.GetComponent<Bubble> ().move) {
				moveNeeded = true;
			} else {
				moveNeeded = true;
				sprite.GetComponent<Bubble> ().moveSpriteStep (MoveStepDir.Up, 1f);
			}
		}

		return moveNeeded;
	}


	/// <summary>
	/// Snapshots the round so that Start can rebuild it on replay. PREF_TYPE holds one entry per
	/// grid slot, with -1 for empty, in the order Start reads it back.
	/// </summary>
	public void autosave ()
	{
		if (Ctrl.Inst.END_GAME)
			return;


		save.STATE = Ctrl.Inst.gameState;
		save.LEVEL_NUMBER = LEVEL_NUMBER;
		save.COLORS_COL = COLORS_COL;
		save.LINES_COL = LINES_COL;
		save.COLUMS_COL = COLUMS_COL;

		save.STEPS_COL = STEPS_COL;
		save.DENSITY = DENSITY;
		save.SCORE = SCORE;

		save.BOMB_MAX = BOMB_MAX;
		save.BOMB_BUBBLES_FOR = BOMB_BUBBLES_FOR;

		save.SUPER_BOMB_MAX = SUPER_BOMB_MAX;
		save.SUPER_BOMB_BUBBLES_FOR = SUPER_BOMB_BUBBLES_FOR;
		save.SUPER_BOMB_SHOOTS_KILL_FOR = SUPER_BOMB_SHOOTS_KILL_FOR;
		save.SUPER_BOMB_SHOOTS_KILL_CUR = SUPER_BOMB_SHOOTS_KILL_CUR;



		int bubblePrefType;
		save.CUR_GUN_PREF_TYPE = CUR_GUN_PREF_TYPE;
		save.GUN2_PREF_TYPE = GUN2_PREF_TYPE;

		save.CUR_LEFT_BOMB_PREF_TYPE = CUR_LEFT_BOMB_PREF_TYPE;
		save.CUR_RIGHT_BOMB_PREF_TYPE = CUR_RIGHT_BOMB_PREF_TYPE;

		save.PREF_TYPE = new List<int> ();
		for (int i = 0; i < Ctrl.Inst.sprites.Count; i++) {
			if (Ctrl.Inst.sprites [i] == null) {
				bubblePrefType = -1;
			} else {
				bubblePrefType = ((GameObject)Ctrl.Inst.sprites [i]).GetComponent<Bubble> ().prefType;
			}
	
			save.PREF_TYPE.Add (bubblePrefType);
		}

		string json = JsonUtility.ToJson (save);
		string path = Path.Combine (Application.persistentDataPath, AUTOSAVE_FILE);
		File.WriteAllText (path, json);
	}


	/// <summary>
	/// Both branches delete the autosave, so after a pause or resume a replay finds no file unless
	/// autosave has run again since.
	/// </summary>
	void OnApplicationPause (bool pauseStatus)
	{
		if (pauseStatus) {
			File.Delete (Path.Combine (Application.persistentDataPath, AUTOSAVE_FILE));
		} else {
			string path = Path.Combine (Application.persistentDataPath, AUTOSAVE_FILE);
			if (File.Exists (path)) {
				File.Delete (path);
			}
		}
	}

	void shuffleList (ArrayList deck)
	{
		// Each position is swapped with a random index from the whole list, not only the part
		// after it.
		for (int i = 0; i < deck.Count; i++) {
			int temp = (int)deck [i];
			int randomIndex = Random.Range (0, deck.Count);
			deck [i] = deck [randomIndex];
			deck [randomIndex] = temp;
		}
	}

	/// <summary>
	/// With HI_SCORE = 7000, the first third fills up to about 4667 points, so 2333 points show
	/// 0.167. The second band is scaled so it reaches 1 at HI_SCORE.
	/// </summary>
	void doProgress (float minScore, float hiScore)
	{
		// The bar is driven only in level mode.
		if (Ctrl.Inst.gameState == 5) {
			if (SCORE < hiScore / 1.5f) {
				progressBar.GetComponent<Image> ().fillAmount = (1f / 3f) * (SCORE / (hiScore / 1.5f));
			}
			if (SCORE >= hiScore / 1.5f && SCORE < hiScore) {
				progressBar.GetComponent<Image> ().fillAmount = (2f / 3f) * (SCORE / (hiScore / 1.5f));
			}
			if (SCORE >= hiScore) {
				progressBar.GetComponent<Image> ().fillAmount = 1f;
			}
		}
	}



	/// <summary>
	/// Shows an Android toast; on any other platform the call does nothing.
	/// </summary>
	public void showToast (string txt)
	{
		if (Application.platform == RuntimePlatform.Android) {
			showToastOnUiThread (txt);
		}
	}

	void showToastOnUiThread (string toastString)
	{
		AndroidJavaClass UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		currentActivity = UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		// The text is kept in a field because the Java runnable calls the parameterless showToast,
		// which takes no arguments.
		this.toastString = toastString;
		currentActivity.Call ("runOnUiThread", new AndroidJavaRunnable (showToast));
	}

	void showToast ()
	{
		AndroidJavaObject context = currentActivity.Call<AndroidJavaObject> ("getApplicationContext");
		AndroidJavaClass Toast = new AndroidJavaClass ("android.widget.Toast");
		AndroidJavaObject javaString = new AndroidJavaObject ("java.lang.String", toastString);
		AndroidJavaObject toast = Toast.CallStatic<AndroidJavaObject> ("makeText", context, javaString, Toast.GetStatic<int> ("LENGTH_SHORT"));
		toast.Call ("show");
	}


	/// <summary>
	/// Returns the single prefType left on the board, or -1 when two types differ or the board is
	/// empty. Types 3, 3, 3 give 3, while 3 and 4 give -1.
	/// </summary>
	int checkLastPrefTypes ()
	{
		int checkedType = -1;
		int prefT = -1;

		for (int i = 0; i < Ctrl.Inst.sprites.Count; i++) {
			if (Ctrl.Inst.sprites [i] == null)
				continue;
			prefT = ((GameObject)Ctrl.Inst.sprites [i]).GetComponent<Bubble> ().prefType;

			if (checkedType == -1) {
				checkedType = prefT;
			}

			if (checkedType != -1 && prefT != checkedType) {
				return -1;
			}
		}

		return prefT;
	}



}
