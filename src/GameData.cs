/*
 * One level's saved progress in SaveGameData: passed flag and best score.
 */
using System;

[Serializable]
public class GameData 
{
	public bool passed;
	public int record;
}
