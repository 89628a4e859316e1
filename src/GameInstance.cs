/*
 * Keeps game-wide options in static fields with in-code defaults and copies them to and from Unity
 * PlayerPrefs. LoadSetting overwrites a field only when its key exists, so the defaults stand on a
 * first run, and SaveSetting writes all seven keys each time.
 */
using UnityEngine;
using Game;
using Game.Data;
using Game.Logic;
using Game.Core;

internal class GameInstance {
    public static float Difficulty = 1f;
    public static bool Music = true;
    public static bool FirstEntry = false;
    public static string QQGroup = null;
    public static bool DebugMode = false;
    /// <summary>
    /// MapLine and FightSpeed have no initializer, so they start as false and 0 until they are
    /// loaded.
    /// </summary>
    public static bool MapLine;
    public static int FightSpeed;
    public static bool GeneralNeverDie = false;
    public static bool SpecialGeneral = false;
    public static bool ArrowNeedGold = true;

    public static void LoadSetting() {
        if (PlayerPrefs.HasKey("Difficulty")) {
            Difficulty = PlayerPrefs.GetFloat("Difficulty");
        }
        if (PlayerPrefs.HasKey("Music")) {
            // Booleans are stored as the strings from ToString and read back with bool.Parse,
            // which throws FormatException on any other text under that key.
            Music = bool.Parse(PlayerPrefs.GetString("Music"));
        }
        if (PlayerPrefs.HasKey("MapLine")) {
            MapLine = bool.Parse(PlayerPrefs.GetString("MapLine"));
        }
        if (PlayerPrefs.HasKey("FightSpeed")) {
            FightSpeed = PlayerPrefs.GetInt("FightSpeed");
        }
        if (PlayerPrefs.HasKey("GeneralNeverDie")) {
            GeneralNeverDie = bool.Parse(PlayerPrefs.GetString("GeneralNeverDie"));
        }
        if (PlayerPrefs.HasKey("SpecialGeneral")) {
            SpecialGeneral = bool.Parse(PlayerPrefs.GetString("SpecialGeneral"));
        }
        if (PlayerPrefs.HasKey("ArrowNeedGold")) {
            ArrowNeedGold = bool.Parse(PlayerPrefs.GetString("ArrowNeedGold"));
        }
    }

    public static void SaveSetting() {
        PlayerPrefs.SetFloat("Difficulty", Difficulty);
        PlayerPrefs.SetString("Music", Music.ToString());
        PlayerPrefs.SetString("MapLine", MapLine.ToString());
        PlayerPrefs.SetInt("FightSpeed", FightSpeed);
        PlayerPrefs.SetString("GeneralNeverDie", GeneralNeverDie.ToString());
        PlayerPrefs.SetString("SpecialGeneral", SpecialGeneral.ToString());
        PlayerPrefs.SetString("ArrowNeedGold", ArrowNeedGold.ToString());
    }
}
