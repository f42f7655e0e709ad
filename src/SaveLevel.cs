/*
 * Level definition that LevelsController parses from the Resources text asset Levels/lvl_N.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SaveLevel
{	
	public int VER = 1;
	public int STATE;
	public int LEVEL_NUMBER;
	public int COLORS_COL;
	public int LINES_COL;
	public int COLUMS_COL;
	public int STEPS_COL;
	public float DENSITY;
	public int SCORE;

	public int BOMB_MAX;
	public int BOMB_BUBBLES_FOR;

	public int SUPER_BOMB_MAX;
	public int SUPER_BOMB_BUBBLES_FOR;
	public int SUPER_BOMB_SHOOTS_KILL_FOR;
	public int SUPER_BOMB_SHOOTS_KILL_CUR;

	public int LOW_SCORE;
	public int MED_SCORE;
	/// <summary>
	/// Sets the third star; two thirds of it sets the second.
	/// </summary>
	public int HI_SCORE;

	public int CUR_GUN_PREF_TYPE;
	public int GUN2_PREF_TYPE;
	public int CUR_LEFT_BOMB_PREF_TYPE;
	public int CUR_RIGHT_BOMB_PREF_TYPE;

	public List<int> PREF_TYPE;
}
