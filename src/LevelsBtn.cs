/*
 * Level button that shows its number unless locked; a click stores the level in Ctrl.Inst and
 * opens "_play" through the "_loading" scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelsBtn : MonoBehaviour 
{
	public int levelNumber;
	public bool locked;

	void Start ()
	{
		if(!locked)
			GetComponentInChildren<Text>().text = levelNumber.ToString();
	}
	
	void OnMouseDown()
	{
		Ctrl.Inst.gameState = 5;
		Ctrl.Inst.nextLevel = levelNumber;
		Ctrl.Inst.prevScene = SceneManager.GetActiveScene().name;
		Ctrl.Inst.nextScene = "_play";
		SceneManager.LoadScene("_loading");
	}
}
