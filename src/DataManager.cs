/*
 * Keeps the three global values in static fields loaded lazily from PlayerPrefs on the first get
 * or set, and writes every change straight through with an immediate Save. Per-title scores and
 * saves, and per-scene unlock flags and saves, use keys made of a prefix plus the title or scene
 * name.
 */
using UnityEngine;

// Saved data over PlayerPrefs: My First Home's money and points, the competition entry, best profits and saves.
public static class DataManager
{
    private const string SpendingMoneyKey = "SpendingMoney";
    private const string BonusPointsKey = "BonusPoints";
    private const string CompetitionKey = "HasEnteredCompetition";

    private static bool _loaded;
    private static int _spendingMoney;
    private static int _bonusPoints;
    private static bool _hasEnteredCompetition;

    public static int SpendingMoney
    {
        get
        {
            Load();
            return _spendingMoney;
        }
        set
        {
            Load();
            _spendingMoney = value;
            SetInt(SpendingMoneyKey, value);
        }
    }

    public static int BonusPoints
    {
        get
        {
            Load();
            return _bonusPoints;
        }
        set
        {
            Load();
            _bonusPoints = value;
            SetInt(BonusPointsKey, value);
        }
    }

    public static bool HasEnteredCompetition
    {
        get
        {
            Load();
            return _hasEnteredCompetition;
        }
        set
        {
            Load();
            _hasEnteredCompetition = value;
            SetInt(CompetitionKey, value ? 1 : 0);
        }
    }

    /// <summary>
    /// Rereads all three values, replacing any cached ones. Missing keys default to 0 and false.
    /// </summary>
    public static void RefreshAllData()
    {
        _spendingMoney = PlayerPrefs.GetInt(SpendingMoneyKey, 0);
        _bonusPoints = PlayerPrefs.GetInt(BonusPointsKey, 0);
        _hasEnteredCompetition = PlayerPrefs.GetInt(CompetitionKey, 0) == 1;
        _loaded = true;
    }

    public static int GetScore(string title)
    {
        return PlayerPrefs.GetInt("Score " + title, 0);
    }

    // keeps the best score
    public static void SetScore(string title, int score)
    {
        // The stored default is 0, so a first score must be positive to be kept. With 500 stored,
        // 300 is ignored and 650 replaces it.
        if (score > GetScore(title))
        {
            SetInt("Score " + title, score);
        }
    }

    public static void SetHouseUnlocked(string sceneName, bool unlocked)
    {
        SetInt("Unlocked " + sceneName, unlocked ? 1 : 0);
    }

    public static bool IsChallengeSaved(string title)
    {
        // An empty string counts as no save, so SaveChallenge with empty data clears one.
        return !string.IsNullOrEmpty(LoadChallenge(title));
    }

    public static string LoadChallenge(string title)
    {
        return PlayerPrefs.GetString("Challenge " + title, string.Empty);
    }

    public static void SaveChallenge(string title, string data)
    {
        SetString("Challenge " + title, data);
    }

    public static bool IsHouseSaved(string sceneName)
    {
        return !string.IsNullOrEmpty(PlayerPrefs.GetString("House " + sceneName, string.Empty));
    }

    public static string LoadHouse()
    {
        // Keyed by the currently loaded scene, unlike IsHouseSaved, which takes a scene name.
        return PlayerPrefs.GetString("House " + Application.loadedLevelName, string.Empty);
    }

    public static void SaveHouse(string data)
    {
        SetString("House " + Application.loadedLevelName, data);
    }

    private static void Load()
    {
        if (!_loaded)
        {
            RefreshAllData();
        }
    }

    private static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        // Each write is flushed to disk at once.
        PlayerPrefs.Save();
    }

    private static void SetString(string key, string data)
    {
        // Null data is stored as empty, which reads back as not saved.
        PlayerPrefs.SetString(key, data ?? string.Empty);
        PlayerPrefs.Save();
    }
}
