/*
 * Handles clicks on menu sprites by game object name. Page arrows shift Ctrl.Inst.firstLevelOnPage
 * by one screen, menu entries reset lastState and set gameState (3 quick game, 4 levels), and only
 * "_play" goes through "_loading". fromPlay maps end-of-game buttons to a scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuItems : MonoBehaviour 
{
	void OnMouseDown()
	{
		string goMove;

		switch(this.gameObject.name)
		{
			case "_from_levels_next":
				//next page
				Ctrl.Inst.firstLevelOnPage += Ctrl.LEVELS_PER_SCREEN;
				goMove = "_levels";
			break;
			case "_from_levels_next_bubble":
				//next page
				Ctrl.Inst.firstLevelOnPage += Ctrl.LEVELS_PER_SCREEN;
				goMove = "_levels";
			break;
			case "_from_levels_prev":
				//previous page
				Ctrl.Inst.firstLevelOnPage -= Ctrl.LEVELS_PER_SCREEN;
				// Clamp: with 20 per screen, going back from 10 gives -10, reset to 0.
				if(Ctrl.Inst.firstLevelOnPage < 0)
					Ctrl.Inst.firstLevelOnPage = 0;
				goMove = "_levels";
			break;
			case "_from_levels_prev_bubble":
				//previous page
				Ctrl.Inst.firstLevelOnPage -= Ctrl.LEVELS_PER_SCREEN;
				if(Ctrl.Inst.firstLevelOnPage < 0)
					Ctrl.Inst.firstLevelOnPage = 0;
				goMove = "_levels";
			break;
			case "_menu_quick_game":
				// lastState 0 makes LevelsController pick the page from progress.
				Ctrl.Inst.lastState = 0;
				Ctrl.Inst.gameState = 3; //quick game
				goMove = "_play";
			break;
			case "_menu_levels":
				Ctrl.Inst.lastState = 0;
				Ctrl.Inst.gameState = 4; //levels
				goMove = "_levels";
				Ctrl.Inst.firstLevelOnPage = 0;
			break;
			case "_from_play_next_level":
				Debug.Log("Next level");
				goMove = "_start";
			break;
			default:
				goMove = "_start";
			break;
		}

		this.gameObject.transform.localScale = new Vector3(1.2f,1.2f,1);
		Ctrl.Inst.prevScene = SceneManager.GetActiveScene().name;

		if(goMove == "_play")
		{
			Ctrl.Inst.nextScene = goMove;
			SceneManager.LoadScene("_loading");
		}
		else{
			SceneManager.LoadScene(goMove);
		}
	}

	public void fromPlay(string name)
	{
		string goMove;
		switch(name)
		{
			case "_endGame_next":
					Ctrl.Inst.nextLevel = Ctrl.Inst.nextLevel + 1;
					goMove = "_play";
			break;
			case "_endGame_replay":
					Ctrl.Inst.replay = true;
				goMove = "_play";
			break;
			case "_endGame_exit":
				goMove = "_levels";
				// A quick game (gameState 3) exits to the start menu instead of the level list.
				if(Ctrl.Inst.gameState == 3)
					goMove = "_start";
			break;
			default:
				goMove = "_levels";
			break;
		}
		SceneManager.LoadScene(goMove);
	}
}
