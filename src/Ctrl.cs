/*
 * Holds global game state in one static instance, Inst, shared by every script: world bounds,
 * bubble width, the event queue and the list of placed bubbles.
 */
using System.Collections;

class Ctrl {
	public static Ctrl Inst = new Ctrl();
	
	public static int APP_VER = 1;
	public static int AUTOSAVE_VER = 1;
	public static int STAT_VER = 1;
	public readonly string AUTOSAVE_FILE = "asave.json";
	public readonly string STATISTIC_FILE = "stat.json";
	public static int LEVELS_COUNT = 100;
	public static int LEVELS_PER_SCREEN = 20;
	public int gameState;
	public int lastState;
	public string nextScene; // to LevelOrder
	public string prevScene; // from LevelOrder
	public int firstLevelOnPage;
	public int nextLevel;
	public bool replay;
	
	public float worldMinX;
	public float worldMaxX;
	public bool END_GAME;
	public float b_width;
	public float nextLineOffsetY; // Смещение верхнего ряда и нижнего ряда. Для объекта в центре.
	public bool needRechargeGun;
	/// <summary>
	/// Neither list is created in this class, so both stay null until assigned.
	/// </summary>
	public ArrayList events;
	public ArrayList sprites;
}
