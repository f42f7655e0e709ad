/*
 * Makes sure the stats file in persistentDataPath has at least Ctrl.LEVELS_COUNT level entries
 * before the menu opens. A short file is padded with unpassed, zero-score entries and rewritten,
 * and a missing file is created. Then "_start" loads through "_loading".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class Preload : MonoBehaviour 
{

	void Start () 
	{
		string filePath = Path.Combine(Application.persistentDataPath, Ctrl.Inst.STATISTIC_FILE);
		
		//load stat
		if(File.Exists(filePath))
		{
			string json_string = File.ReadAllText(filePath);
			SaveGameData stat = JsonUtility.FromJson<SaveGameData>(json_string);

			if(Ctrl.LEVELS_COUNT > stat.gameData.Count)
			{
				for(int i=stat.gameData.Count;i<Ctrl.LEVELS_COUNT;i++)
				{
					GameData tmpGd = new GameData();
					tmpGd.passed = false;
					tmpGd.record = 0;
					stat.gameData.Add(tmpGd);
				}
				//save stat
				string json_string2 = JsonUtility.ToJson(stat);
				File.Delete(filePath);
				File.WriteAllText(filePath, json_string2);
			}
		}

		//save stat
		if(!File.Exists(filePath))
		{
			SaveGameData stat = new SaveGameData();
			GameData tmpGD = new GameData();
			tmpGD.passed = false;
			tmpGD.record = 0;
			stat.gameData = new System.Collections.Generic.List<GameData>();
			for(int i=0;i<Ctrl.LEVELS_COUNT;i++)
			{
				// The same GameData object is added every time, but JSON writes each entry
				// separately, so they load back as distinct records.
				stat.gameData.Add(tmpGD);
			}
			string json_string = JsonUtility.ToJson(stat);
			File.WriteAllText(filePath, json_string);
		}

		Ctrl.Inst.nextScene = "_start";
		SceneManager.LoadScene("_loading");
	}
}
