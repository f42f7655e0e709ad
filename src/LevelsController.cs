/*
 * Builds the level-select page from the saved stats file. It stretches the canvas to the screen's
 * aspect ratio and picks a page, then places one button per level in rows of four, with stars on
 * passed levels and locks on unreachable ones. Ctrl.Inst.firstLevelOnPage holds the page start,
 * MenuItems shifts it for the arrows, and Ctrl.Inst.lastState decides whether it is recomputed.
 * Back returns to "_start".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;

public class LevelsController : MonoBehaviour 
{
	public Object BtnLevelPref;
	public GameObject canvas;
	public Sprite spriteWin;
	public Sprite spriteLock;
	SaveGameData stat;
	public GameObject _btn_prev_screen;
	public GameObject _btn_next_screen;
	public GameObject sprite_coming_soon;
	public Sprite stars_hi;
	public Sprite stars_middle;
	public Sprite stars_low;

	string toastString;
	AndroidJavaObject currentActivity;

	void Start () 
	{
		// Canvas width is 2 times the aspect ratio, e.g. 1920x1080 gives about 3.56, and only x is
		// scaled to fit it.
		float cScreenRatio = (float)Screen.width/Screen.height;

		float glWidth = 2f;
		float canvWidth = glWidth*cScreenRatio;
		float canvScale = canvWidth/canvas.GetComponent<RectTransform>().rect.width;

		canvas.transform.localScale = new Vector3(canvScale,1,1);
		
		float canvPosX = canvas.transform.position.x;
		float canvLeftPos = canvPosX - (canvWidth/2);

		// Each of the four columns is a quarter of the width, and the first button sits half a
		// slot in from the left edge.
		float ofsX = canvWidth/4;
		float curX = canvLeftPos + ofsX/2;		
		float curY = 1.5f;
		float startX = curX;

		float buttonsInRow = 0;

		//load stat
		string filePath = Path.Combine(Application.persistentDataPath, Ctrl.Inst.STATISTIC_FILE);
		
		//load stat
		if(File.Exists(filePath))
		{
			string json_string = File.ReadAllText(filePath);
			stat = JsonUtility.FromJson<SaveGameData>(json_string);
		}

		// lastState 0, set by MenuItems' menu entries, means the page is chosen from progress; any
		// other value keeps firstLevelOnPage.
		if(Ctrl.Inst.lastState == 0)
		{
			int page = 1;
			//find last open level
			for(int i=0;i<stat.gameData.Count;i++)
			{
				// At the last entry the last page is used: with 40 entries and 20 per screen, i =
				// 39 gives ceil(1.95) = 2.
				if(i+1 >= stat.gameData.Count){
					page = (int)Mathf.Ceil((float)i/Ctrl.LEVELS_PER_SCREEN);
					break;
				}
					
				if(stat.gameData[i].passed){
					if(!stat.gameData[i+1].passed){
						// Page holding index i+1; e.g. with 20 per screen, i = 19 gives
						// 20/20 + 1 = 2, so the page starts at index 20.
						page = (i+1)/Ctrl.LEVELS_PER_SCREEN + 1;
						break;
					}
				}
				else
				{
					// Reached only at i = 0, because any later i is reached only after two passed
					// levels in a row.
					page = 1;
					break;
				}
			}
			// Pages start at 1, so page 2 with 20 per screen starts at index 20.
			Ctrl.Inst.firstLevelOnPage = page*Ctrl.LEVELS_PER_SCREEN - Ctrl.LEVELS_PER_SCREEN;
		}

		int curLvl = 0;
		//generate board		
		for(int i=Ctrl.Inst.firstLevelOnPage;i<Ctrl.Inst.firstLevelOnPage+Ctrl.LEVELS_PER_SCREEN;i++)
		{
			buttonsInRow++;
			if(i >= stat.gameData.Count)
				break;

			GameObject item = Instantiate(BtnLevelPref) as GameObject;

			// Child renderer 1 is the passing star, 2 appears at HI_SCORE/1.5 and 3 at HI_SCORE,
			// e.g. HI_SCORE 300 with record 200 shows two stars.
			if(stat.gameData[i].passed)
			{
				//show star
				TextAsset txt    = (TextAsset)Resources.Load("Levels/lvl_" + (i + 1), typeof(TextAsset));
               	string json_string = txt.text;
				SaveLevel lvl = JsonUtility.FromJson<SaveLevel>(json_string);
				
				int record = stat.gameData[i].record;

				(item.GetComponentsInChildren<SpriteRenderer>()[1]).enabled = true;

				if(record >= lvl.HI_SCORE/1.50f)
				{
					//show star
					(item.GetComponentsInChildren<SpriteRenderer>()[2]).enabled = true;
				}

				if(record >= lvl.HI_SCORE)
				{
					//show star
					(item.GetComponentsInChildren<SpriteRenderer>()[3]).enabled = true;
				}
			}
			else if(i > 0)
			{
				// Only an unpassed level after another unpassed one is locked, so the first
				// unpassed level stays playable; without its collider OnMouseDown never fires.
				if(!stat.gameData[i-1].passed)
				{					
					item.GetComponent<SpriteRenderer>().sprite = spriteLock;
					item.GetComponent<BoxCollider2D>().enabled = false;
					item.GetComponent<LevelsBtn>().locked = true;
				}
			}
				
			item.transform.SetParent(canvas.transform);
			item.transform.position = new Vector3(startX,curY,0);
			item.GetComponent<LevelsBtn>().levelNumber = i+1;
			startX += ofsX;
			
			if(buttonsInRow == 4)
			{
				buttonsInRow = 0;
				startX = curX;
				curY -= 0.27f;
			}
			curLvl = item.GetComponent<LevelsBtn>().levelNumber = i+1;
		}

		// curLvl is the last level placed, so the previous arrow hides on the first page.
		if((curLvl - Ctrl.LEVELS_PER_SCREEN) <= 0)
		{
			_btn_prev_screen.SetActive(false);
		}else{
			_btn_prev_screen.SetActive(true);
		}

		if(Ctrl.LEVELS_COUNT - curLvl == 0)
		{
			_btn_next_screen.SetActive(false);
			sprite_coming_soon.SetActive(true);
		}else{
			_btn_next_screen.SetActive(true);
		}

		// Non-zero lastState keeps firstLevelOnPage when a page arrow reloads this scene.
		Ctrl.Inst.lastState = 101;
	}
	
	void Update () 
	{
		//android back pressed button
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Ctrl.Inst.prevScene = SceneManager.GetActiveScene().name;
			SceneManager.LoadScene("_start");
        }
	}

	public void showToast(string txt)
	{
		// Does nothing off Android; the text goes through toastString because the runnable posted
		// to the UI thread takes no arguments.
		if (Application.platform == RuntimePlatform.Android) {
			showToastOnUiThread(txt);
		}
	}

	void showToastOnUiThread(string toastString) {
		// Create java class from Unity Player
		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

		// Fetch currentActivity of android app
		currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		// Set global variable accessible in Runnable
		this.toastString = toastString;

		// Dispatched a class implementing Runnable
		currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(showToast));
	}

	void showToast() {
		// Get Application context
		AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");

		// Create java class for android toast
		AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");

		// Create CharSequence to pass the to make method
		AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", toastString);

		// Call Toast
		AndroidJavaObject toast = Toast.CallStatic<AndroidJavaObject>("makeText", context, javaString, Toast.GetStatic<int>("LENGTH_SHORT"));
		
		// Show android toast message
		toast.Call("show");
	}
}
