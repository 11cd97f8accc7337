/*
 * Fixed string names of the game's UI windows, gathered in one class so each window is referred to
 * through a shared constant instead of a repeated literal.
 */
using UnityEngine;

/// <summary>
/// Because these are const, their values are compiled into each caller, so changing one needs its
/// callers rebuilt.
/// </summary>
public class WindowID
{
    public const string WINDOW_MENU = "Menu";
    public const string WINDOW_SHOP = "Shop";
    public const string WINDOW_NOTIFICATION = "Notification";
    public const string WINDOW_SETTINGS = "Settings";
    public const string WINDOW_LEVEL = "Level";
    public const string WINDOW_REVIVE = "Revive";
    public const string WINDOW_GAMEOVER = "GameOver";
    public const string WINDOW_LEVELCOMPLETED = "LevelCompleted";
    public const string WINDOW_PRELEVELBOOSTER = "PrelevelBooster";
    public const string WINDOW_DAILYREWARD = "DailyReward";
	public const string WINDOW_RATEUS = "RateUs";
	public const string WINDOW_UNLOCKMAP = "UnlockMap";
	public const string WINDOW_CHARACTERS = "Characters";
	public const string WINDOW_GAMECHARACTERS = "GameCharacters";
	public const string WINDOW_CREDITS = "Credits";
	public const string WINDOW_PAUSE = "Pause";
	public const string WINDOW_SELECT_HERO = "SelectHero";
}
