/*
 * QuickTimer measures game time elapsed since its last Reset. Stats is a MonoBehaviour that
 * survives scene loads and holds tuning values, run state, settings, the leaderboard and tutorial
 * flags. ResetGame and NextLevel size each level through CalculateWispCount and CalculateMaxScore
 * and set TimeLimit; NextLevel then reloads the current scene. Settings are stored in PlayerPrefs,
 * while the leaderboard and the timeTrial value go through EncryptedPlayerPrefs. LoadSoundVolumes
 * fills the volume table that pickups and wisps look up by name.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class QuickTimer
{
    private bool _on;
    public bool On
    {
        get { return _on; }
        set { _on = value; }
    }

    private float _recTime;
    public float RecTime
    {
        get { return _recTime; }
        set { _recTime = value; }
    }

    public QuickTimer()
    {
        _on = false;
        _recTime = 0;
    }

    public void Reset()
    {
        _recTime = Time.time;
        _on = true;
    }

    public void Stop()
    {
        _on = false;
        _recTime = 0;
    }

    /// <summary>
    /// After Stop, _recTime is 0, so this returns the time since the game began; callers check On
    /// first.
    /// </summary>
    public float Difference()
    {
        return Time.time - _recTime;
    }
}

public class Stats : MonoBehaviour
{
    public float timeTrial;
    public QuickTimer trialTimer;

    // Character.
    public float CharacterSpeed = 15;
    public float MaxTeleportDistance = 60;
    public float MinDistance;
    public int MaxCharacterLives = 3;

    // Wisps.
    public float MaxDistance = 15;
    public float DragDistance = 20;
    public float MaxInertiaTime = 0.2f;
    public float MaxInvulnerableTime = 0.5f;
    public float GuideSpeed = 18;
    public float MaxSphereDistance = 100;
    public float MedVelocity = 100;
    public float TreeGlowingSpeed = 0.3f;
    public float PortalGlowingSpeed = 0.5f;

    // Game.
    public bool GamePaused;
    public bool GameOver;
    public Dictionary<string, float> soundVolumes;
    public GameObject Target;
    public bool GameStarted;
    public float TimeLimit;

    public float TimeCoeff = 10f;

    public int CurrentLevel;
    public int WispCount;
    public int CommonWispCount;
    public int RareWispCount;
    public int EpicWispCount;
    public int LevelIncreaseStep = 2;
    public int LevelRoadSize = 3;

    public int MaxScore;
    public float ScoreLevelCoeff;
    public float LastLevelCompletion;
    public int Score;
    public int HighestCombo;

    // Camera.
    public float MaxCameraHeight = 320;
    public float MinCameraHeight = 120;
    public float CameraAngle = 78;

    // Settings.
    public float Sensitivity = 0.5f;

    public float MouseSpeed = 1;
    public float SoundVolume = 1;
    public float MusicVolume = 1;
    public bool TutorialsOn = true;
    public bool WeatherOn = true;
    public float MouseSum = 1;
    public long MouseCounter = 1;
    public float MouseMax = 1;

    // Leaderboard.
    public string Name1;
    public int Score1;
    public string Name2;
    public int Score2;
    public string Name3;
    public int Score3;
    public string Name4;
    public int Score4;
    public string Name5;
    public int Score5;

    // Tutorial(s).
    public bool FirstGame = true;
    public bool FirstTimePickup = true;
    public bool FirstSpeedPickup = true;
    public bool FirstScorePickup = true;
    public bool FirstSwordPickup = true;
    public bool FirstPortal = true;
    public bool FirstTailLose = true;
    public bool FirstTailSmash = true;

    public void Awake()
    {
        // Keeps this object, and so all the state below, across the scene reload in NextLevel.
        DontDestroyOnLoad(gameObject);

        // The keys are assigned before any EncryptedPlayerPrefs call below.
        EncryptedPlayerPrefs.keys = new string[5] { "KEY_PLACEHOLDER_1", "KEY_PLACEHOLDER_2", "KEY_PLACEHOLDER_3", "KEY_PLACEHOLDER_4", "KEY_PLACEHOLDER_5" };

        if (!EncryptedPlayerPrefs.HasKey("MouseSns"))
        {
            // On the first run, 1800 is stored under "MouseSns" and used as timeTrial.
            EncryptedPlayerPrefs.SetFloat("MouseSns", 1800);
            timeTrial = 1800;
        }
        else
        {
            timeTrial = EncryptedPlayerPrefs.GetFloat("MouseSns");
        }

        trialTimer = new QuickTimer();
        trialTimer.Reset();
    }

    public void OnApplicationQuit()
    {
        // Example: with 1800 stored, quitting 600 s after Awake stores 1200.
        EncryptedPlayerPrefs.SetFloat("MouseSns", timeTrial - trialTimer.Difference());
    }

    private void CalculateWispCount()
    {
        // Uses integer division: level 0 gives 12 wisps, level 3 gives 12 + 1 * 3 = 15, and level
        // 4 gives 18, split equally into thirds.
        WispCount = 12 + ((CurrentLevel / LevelIncreaseStep) * 3);
        CommonWispCount = RareWispCount = EpicWispCount = WispCount / 3;
    }

    private int CalculateMaxScore(float scoreCoeff)
    {
        float countCoeff = Mathf.Pow(WispCount, 2f);
        // At level 0 with coefficient 1: 144 + 4² + 4³ + 4⁴ = 144 + 16 + 64 + 256 = 480; the cast
        // to int truncates.
        float maxScore = scoreCoeff * (countCoeff + Mathf.Pow(CommonWispCount, 2f) + Mathf.Pow(RareWispCount, 3f) + Mathf.Pow(EpicWispCount, 4f));
        return (int)maxScore;
    }

    public void ResetGame()
    {
        // Loads the volume table first, since pickups read it in Awake.
        LoadSoundVolumes();
        Target = null;
        GamePaused = false;
        GameOver = false;
        GameStarted = false;
        // CurrentLevel is reset before the counts are derived from it, giving 12 wisps, MaxScore
        // 480 and TimeLimit 120.
        CurrentLevel = 0;
        ScoreLevelCoeff = 1;
        CalculateWispCount();
        MaxScore = CalculateMaxScore(ScoreLevelCoeff);
        LastLevelCompletion = 50;
        Score = 0;
        HighestCombo = 0;
        TimeLimit = WispCount * TimeCoeff;
    }

    public void NextLevel()
    {
        // Level.
        GamePaused = false;
        GameOver = false;
        GameStarted = false;
        // CurrentLevel is not changed here; counts and the coefficient use whatever value it
        // already holds.
        ScoreLevelCoeff = CurrentLevel + 1;
        CalculateWispCount();
        MaxScore = CalculateMaxScore(ScoreLevelCoeff);

        // Game.
        TimeLimit = WispCount * TimeCoeff;

        // Reload.
        Application.LoadLevel(Application.loadedLevel);
    }

    public bool PowerupChance()
    {
        float chance = Random.Range(0f, 100f);

        // Range(0, 100) values of 20 or more, about 80% of rolls, count as positive.
        if (chance >= 20) // 80% chance for a positive powerup.
            return true;

        return false;
    }

    public void LoadSettings()
    {
        // Each setting is overwritten only if its key exists, so the field defaults stay on the
        // first run.
        if (PlayerPrefs.HasKey("WeatherOn"))
        {
            WeatherOn = PlayerPrefs.GetInt("WeatherOn") == 1;
        }

        if (PlayerPrefs.HasKey("TutorialsOn"))
        {
            TutorialsOn = PlayerPrefs.GetInt("TutorialsOn") == 1;
        }

        if (PlayerPrefs.HasKey("MouseSpeed"))
        {
            MouseSpeed = PlayerPrefs.GetFloat("MouseSpeed");
        }

        if (PlayerPrefs.HasKey("SoundVolume"))
        {
            SoundVolume = PlayerPrefs.GetFloat("SoundVolume");
        }
        
        if (PlayerPrefs.HasKey("MusicVolume"))
        {
            MusicVolume = PlayerPrefs.GetFloat("MusicVolume");
        }
    }

    public void SaveSettings()
    {
        PlayerPrefs.SetInt("WeatherOn", ((WeatherOn) ? 1 : 0));
        PlayerPrefs.SetFloat("MouseSpeed", MouseSpeed);
        PlayerPrefs.SetFloat("SoundVolume", SoundVolume);
        PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
        PlayerPrefs.SetInt("TutorialsOn", ((TutorialsOn) ? 1 : 0));
    }

    /// <summary>
    /// Shifts entries down one slot from the bottom up, so each entry is copied before it is
    /// overwritten. count 4 frees slot 1, count 1 frees slot 4, count 0 leaves slot 5 to be
    /// replaced, and the old fifth entry is dropped.
    /// </summary>
    public void SlideScore(int count)
    {
        if (count >= 1)
        {
            Score5 = Score4;
            Name5 = Name4;
        }
        if (count >= 2)
        {
            Score4 = Score3;
            Name4 = Name3;
        }
        if (count >= 3)
        {
            Score3 = Score2;
            Name3 = Name2;
        }
        if (count >= 4)
        {
            Score2 = Score1;
            Name2 = Name1;
        }
    }

    public void LoadLeaderBoard()
    {
        Name1 = EncryptedPlayerPrefs.GetString("FirstName");
        Score1 = EncryptedPlayerPrefs.GetInt("FirstScore");

        Name2 = EncryptedPlayerPrefs.GetString("SecondName");
        Score2 = EncryptedPlayerPrefs.GetInt("SecondScore");

        Name3 = EncryptedPlayerPrefs.GetString("ThirdName");
        Score3 = EncryptedPlayerPrefs.GetInt("ThirdScore");

        Name4 = EncryptedPlayerPrefs.GetString("FourthName");
        Score4 = EncryptedPlayerPrefs.GetInt("FourthScore");

        Name5 = EncryptedPlayerPrefs.GetString("FifthName");
        Score5 = EncryptedPlayerPrefs.GetInt("FifthScore");
    }

    public void SaveLeaderBoard()
    {
        EncryptedPlayerPrefs.SetString("FirstName", Name1);
        EncryptedPlayerPrefs.SetInt("FirstScore", Score1);

        EncryptedPlayerPrefs.SetString("SecondName", Name2);
        EncryptedPlayerPrefs.SetInt("SecondScore", Score2);

        EncryptedPlayerPrefs.SetString("ThirdName", Name3);
        EncryptedPlayerPrefs.SetInt("ThirdScore", Score3);

        EncryptedPlayerPrefs.SetString("FourthName", Name4);
        EncryptedPlayerPrefs.SetInt("FourthScore", Score4);

        EncryptedPlayerPrefs.SetString("FifthName", Name5);
        EncryptedPlayerPrefs.SetInt("FifthScore", Score5);
    }

    public void CreateLeaderBoard()
    {
        // Each default pair is written only if its name key is missing, so saved entries are kept.
        if (!EncryptedPlayerPrefs.HasKey("FirstName"))
        {
            EncryptedPlayerPrefs.SetString("FirstName", "Top Player");
            EncryptedPlayerPrefs.SetInt("FirstScore", 1000000);
        }

        if (!EncryptedPlayerPrefs.HasKey("SecondName"))
        {
            EncryptedPlayerPrefs.SetString("SecondName", "Almost Top Player");
            EncryptedPlayerPrefs.SetInt("SecondScore", 750000);
        }

        if (!EncryptedPlayerPrefs.HasKey("ThirdName"))
        {
            EncryptedPlayerPrefs.SetString("ThirdName", "Barely Top Player");
            EncryptedPlayerPrefs.SetInt("ThirdScore", 400000);
        }

        if (!EncryptedPlayerPrefs.HasKey("FourthName"))
        {
            EncryptedPlayerPrefs.SetString("FourthName", "Not Top Player");
            EncryptedPlayerPrefs.SetInt("FourthScore", 150000);
        }

        if (!EncryptedPlayerPrefs.HasKey("FifthName"))
        {
            EncryptedPlayerPrefs.SetString("FifthName", "Bottom Player");
            EncryptedPlayerPrefs.SetInt("FifthScore", 75000);
        }
    }

    public void ResetLeaderBoard()
    {
        EncryptedPlayerPrefs.DeleteKey("FirstName");
        EncryptedPlayerPrefs.DeleteKey("FirstScore");

        EncryptedPlayerPrefs.DeleteKey("SecondName");
        EncryptedPlayerPrefs.DeleteKey("SecondScore");

        EncryptedPlayerPrefs.DeleteKey("ThirdName");
        EncryptedPlayerPrefs.DeleteKey("ThirdScore");

        EncryptedPlayerPrefs.DeleteKey("FourthName");
        EncryptedPlayerPrefs.DeleteKey("FourthScore");

        EncryptedPlayerPrefs.DeleteKey("FifthName");
        EncryptedPlayerPrefs.DeleteKey("FifthScore");

        // Recreates the five default entries after deleting them.
        CreateLeaderBoard();
    }

    public void LoadSoundVolumes()
    {
        // Open file.
        TextAsset txtAsset = Resources.Load("sounds") as TextAsset;
        StringReader strReader = new StringReader(txtAsset.text);

        // New table.
        soundVolumes = new Dictionary<string, float>();
        char[] c = { '=' };

        // Scan table ignoring lines starting with '#'.
        string s = strReader.ReadLine();
        while (s != null)
        {
            // Skips empty lines and lines starting with '#'; every other line must read
            // name=value.
            if (s.Length > 0 && s[0] != '#')
            {
                string[] parts = s.Split(c);
                // Add throws on a duplicate name, a line with no '=' has no parts[1], and ToSingle
                // parses using the current culture.
                soundVolumes.Add(parts[0], System.Convert.ToSingle(parts[1]));
            }

            s = strReader.ReadLine();
        }
    }
}
