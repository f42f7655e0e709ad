/*
 * Starts an async load of Ctrl.Inst.nextScene, waits one frame, then lets the scene activate.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour 
{		
	private AsyncOperation async;

	IEnumerator Start()
	{
		async = SceneManager.LoadSceneAsync(Ctrl.Inst.nextScene);
		yield return true;
		async.allowSceneActivation = true;
	}
}
