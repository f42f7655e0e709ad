/*
 * Root of the stats JSON file: one GameData per level, plus Ctrl.STAT_VER.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SaveGameData 
{
	public List<GameData> gameData;
	public int ver = Ctrl.STAT_VER;
}
