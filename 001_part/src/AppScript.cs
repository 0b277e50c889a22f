/*
 * Runs one level as a per-frame state machine: it tracks remaining and following wisps, computes
 * the score and the countdown, opens the portal once completion reaches the threshold, and
 * sequences the victory, game-over and next-level transitions. Update checks its transition timers
 * in a fixed order and returns while any of them runs, so only one phase advances per frame.
 * Otherwise it steps through loading, starting, timing and pausing, using flags shared with Stats.
 * The public update methods feed CheckGameOver, CheckOpenPortal and EndGame. StartGame must run
 * before any scoring, because it sets the guide wisp that CalculateScore reads.
 */
using UnityEngine;
using System;
using System.Threading;

public class AppScript : MonoBehaviour {
	const float NORMAL_ASPECT = 4.0f/3.0f;
	const float COMPUTER_WIDE_ASPECT = 1.6f;
	const float EPSILON = 0.01f;
	/// <summary>
	/// Seconds left at which the hurry and clock sources are unmuted and the gong plays; _hurryFlag
	/// keeps this to once per level.
	/// </summary>
	const float hurryThreshold = 15.0f;
	Level _levelComponent;
	QuickTimer _levelTimer;
	QuickTimer _pauseTimer;
	QuickTimer _nextLevelTimer;
	QuickTimer _victoryTimer;
	QuickTimer _gameOverTimer;
	QuickTimer _continueTimer;
	QuickTimer _killTimer;
	/// <summary>
	/// Set when leaving the score screen; it blocks both startup branches in Update so StartGame is
	/// not run again for the finished level.
	/// </summary>
	bool _killThisLevel;
	Stats stats;
	GuideWisp _guideWisp;
	bool _gameOver;
	bool _hurryFlag;
	/// <summary>
	/// Chosen by EndGame; it decides whether the kill timer leads to the time-out screen or the
	/// kill screen.
	/// </summary>
	bool _timeCriteria;
	/// <summary>
	/// Seconds spent paused, added back into Time so a pause does not use up the limit.
	/// </summary>
	float _pauseTotalTime;
	AudioSource _musicSource;
	AudioSource _gongSource;
	AudioSource _hurrySource;
	AudioSource _clockSource;
	AudioSource _ambianceSource;
	AudioSource _rainSource;
	AudioSource _windSource;
	AudioSource _frogsSource;

	public bool LevelLoading {
		get; set;
	}
	
	public bool ScoreScreen {
		get; set;
	}
	
	public bool VictoryScreen {
		get; set;
	}
	
	public bool GameOverKillScreen {
		get; set;
	}
	
	public bool GameOverTimeScreen {
		get; set;
	}
	
	public bool GameOverMenuScreen {
		get; set;
	}
	
	public bool Completed {
		get; set;
	}
	
	public bool GoNextLevel {
		get; set;
	}

	public int RemainingWisps {
		get; set;
	}
	
	public float CompletionLevel {
		get; set;
	}

	public float CompletionNeeded {
		get; set;
	}

	public int ScoreFactor {
		get; set;
	}
	
	public int CurrentScore {
		get; set;
	}
	
	public int SwordScore {
		get; set;
	}

	public float Time {
		get; set;
	}

	public float SpeedFactor {
		get; set;
	}

	public float TimeFactor {
		get; set;
	}

	public bool LoadNewLevel {
		get; set;
	}

	/// <summary>
	/// Every reference is looked up by object name; Start and Update depend on all of them being
	/// found.
	/// </summary>
	public void Awake() {
		stats = GameObject.Find("StatsObject").GetComponent<Stats>();
		_levelComponent = GameObject.Find ("AppObject").GetComponent<Level>();
		_musicSource = GameObject.Find("Music").GetComponent<AudioSource>();
		_gongSource = GameObject.Find("Gong").GetComponent<AudioSource>();
		_hurrySource = GameObject.Find("Hurry").GetComponent<AudioSource>();
		_clockSource = GameObject.Find("Clock").GetComponent<AudioSource>();
		_ambianceSource = GameObject.Find("Ambiance").GetComponent<AudioSource>();
		_rainSource = GameObject.Find("Rain").GetComponent<AudioSource>();
		_windSource = GameObject.Find("Wind").GetComponent<AudioSource>();
		_frogsSource = GameObject.Find("Frogs").GetComponent<AudioSource>();
	}
	
	public void Start () {
		_levelTimer = new QuickTimer();
		_pauseTimer = new QuickTimer();
		_nextLevelTimer = new QuickTimer();
		_victoryTimer = new QuickTimer();
		_gameOverTimer = new QuickTimer();
		_continueTimer = new QuickTimer();
		_killTimer = new QuickTimer();

		RemainingWisps = stats.WispCount;
		CompletionLevel = 0f;
		// Percentage used both as the portal-opening threshold and as the game-over threshold in
		// CheckGameOver.
		CompletionNeeded = 50.0f;
		Completed = false;
		GoNextLevel = false;
		ScoreFactor = 0;
		SpeedFactor = 1.0f;
		TimeFactor = 1.0f;
		LoadNewLevel = false;
		_killThisLevel = false;
		_hurryFlag = false;
		GameOverTimeScreen = false;
		GameOverKillScreen = false;
		GameOverMenuScreen = false;
		_pauseTotalTime = 0.0f;
		SwordScore = 0;

		Camera camera = GameObject.Find("Main Camera").camera;
		
		// Matches 4:3 and 16:10 within EPSILON and applies a centred viewport. For example,
		// 1024x768 gives 1.333, which takes 75% of the height with 12.5% bands; other aspects keep
		// the camera's rect.
		float screenAspect = (float)Screen.width / Screen.height;
		if(Mathf.Abs(screenAspect - NORMAL_ASPECT) < EPSILON) {
			camera.rect = new Rect(0, 0.125f, 1, 0.75f);
		} else if(Mathf.Abs(screenAspect - COMPUTER_WIDE_ASPECT) < EPSILON) {
			camera.rect = new Rect(0, 0.05f, 1, 0.9f);
		} 
		
		// Each volume is the user's music or sound level times that source's per-sound entry in
		// Stats.
		_musicSource.volume = stats.MusicVolume * stats.soundVolumes["music"];
		_hurrySource.volume = stats.MusicVolume * stats.soundVolumes["hurry"];
		_clockSource.volume = stats.MusicVolume * stats.soundVolumes["clock"];
		_ambianceSource.volume = stats.MusicVolume * stats.soundVolumes["ambiance"];
		_rainSource.volume = stats.MusicVolume * stats.soundVolumes["rain"];
		_windSource.volume = stats.MusicVolume * stats.soundVolumes["wind"];

		_gongSource.volume = stats.SoundVolume * stats.soundVolumes["gong"];
		
		GuiBase.SetFireFlyColor(new ColorHSV(290, 0.40f, 1.0f).ToColor());
	}
	
	public void Update () {
		// Victory chain: one second after the next-level timer starts, the victory screen shows;
		// two seconds later GoNextLevel is raised.
		if(_nextLevelTimer.On) {
			if(_nextLevelTimer.Difference() > 1.0f) {
				_nextLevelTimer.Stop();
				_victoryTimer.Reset();
				VictoryScreen = true;
			}
			return;
		}
		if(_victoryTimer.On) {
			if(_victoryTimer.Difference() > 2.0f) {
				_victoryTimer.Stop();
				GoNextLevel = true;
			}
			return;
		}
		// Defeat chain: 1.5 s after EndGame the game-over screen shows; 2 s later the objects are
		// removed and a scene loads, GameOver or MainMenu depending on _gameOver.
		if(_killTimer.On) {
			if(_killTimer.Difference() > 1.5f) {
				_killTimer.Stop();
				_gameOverTimer.Reset();
				if(_timeCriteria) {
					GameOverTimeScreen = true;
				} else {
					GameOverKillScreen = true;
				}
			}
			return;
		}
		if(_gameOverTimer.On) {
			if(_gameOverTimer.Difference() > 2.0f) {
				_gameOverTimer.Stop();
				_levelComponent.KillObjects();
				if(_gameOver) {
					Application.LoadLevel("GameOver");
				}
				else {
					Application.LoadLevel("MainMenu");
				}
			}
			return;
		}
		if(_continueTimer.On) {
			if(_continueTimer.Difference() > 1.5f) {
				_continueTimer.Stop();
				LoadNewLevel = true;
			}
			return;
		}
		// The first frame shows the score screen and pauses. The code then waits for LoadNewLevel,
		// which the continue timer sets, switches to loading, and on later frames advances the
		// level.
		if(GoNextLevel) {
			if(!ScoreScreen) {
				ScoreScreen = true;
				stats.GamePaused = true;
			} else {
				if(LoadNewLevel) {
					if(!LevelLoading) {
						ScoreScreen = false;
						LevelLoading = true;
						_killThisLevel = true;
					} else {
						NextLevel();
					    stats.NextLevel();
					}
				}
			}
		} else if (!stats.GameStarted && !LevelLoading && !_killThisLevel){
			LevelLoading = true;
			Thread.Sleep(500); 
		} else if (!stats.GameStarted && LevelLoading && !_killThisLevel){
			StartGame();
			stats.GameStarted = true;
			LevelLoading = false;
		} else if (stats.GameStarted && !stats.GamePaused) {
			// The level timer starts on the first unpaused frame; the time in the pause just ended
			// is folded into _pauseTotalTime.
			if(!_levelTimer.On) {
				_levelTimer.Reset();
			}
			if(_pauseTimer.On) {
				_pauseTotalTime += _pauseTimer.Difference();
				_pauseTimer.Stop();
			}
			// For example, TimeLimit 120, TimeFactor 1 and NoobHelper 1.25 give 150 s plus paused
			// seconds, minus the elapsed level time.
			Time = stats.TimeLimit * TimeFactor * NoobHelper() + _pauseTotalTime - _levelTimer.Difference();
			CheckTimeLimit();
			_levelComponent.Glow(UnityEngine.Time.deltaTime, Completed);
		} else if (stats.GameStarted && stats.GamePaused) {
			if(!_pauseTimer.On) {
				_pauseTimer.Reset();
			}
		}
	}

	/// <summary>
	/// Gives extra time on early levels. Level 4 yields Lerp(1.25, 1.0, 0.4) = 1.15, level 10
	/// yields 1.0, and higher levels yield 1.
	/// </summary>
	public float NoobHelper() {
		if(stats.CurrentLevel <= 10) {
			return Mathf.Lerp(1.25f, 1.0f, stats.CurrentLevel / 10.0f);
		}
		return 1.0f;
	}
	
	/// <summary>
	/// Only losses that are not assimilations can trigger game over.
	/// </summary>
	public void UpdateRemaining(int lost, bool assimilated) {
		RemainingWisps -= lost;
		if(!assimilated) {
			CheckGameOver();
		}
	}

	/// <summary>
	/// Followers as a percentage of the level's wisps: 12 of 20 gives 60, which opens the portal at
	/// the 50 threshold.
	/// </summary>
	public void UpdateCompletionLevel(int followers) {
		CompletionLevel = ((float)followers / stats.WispCount) * 100.0f;
		CurrentScore = CalculateScore();
		CheckOpenPortal();
	}

	public void UpdateScore() {
		CurrentScore = CalculateScore();
	}

	public void StartGame() {
		CompletionLevel = 0f;
	    _levelComponent.GenerateMapLevel();
		_guideWisp = stats.Target.GetComponent<GuideWisp>();
		stats.GameStarted = true;
	}
	
	public void NextLevel() {
		stats.LastLevelCompletion = CompletionLevel;
		stats.Target = null;
		stats.CurrentLevel += 1;
	}
	
	public void EndGame(bool gameOver, bool timeCriteria) {
		stats.GameOver = true;
		stats.GamePaused = true;
		_levelTimer.Stop();
		_gameOver = gameOver;
		_killTimer.Reset();
		_timeCriteria = timeCriteria;
	}

	public void ContinueGame() {
		_continueTimer.Reset();
	}

	/// <summary>
	/// With ScoreFactor 0 the base is followers² × ScoreLevelCoeff; 1 multiplies by the followers
	/// again and -1 divides by them. For example, 4 followers with coeff 10 and factor 0 give 160.
	/// The bonus counts runs of adjacent followers of the same type: Common, Common, Floating adds
	/// Bonus(2, Common) = 40, while the single Floating and the initial type -1 add 0.
	/// </summary>
	int CalculateScore() {
		float factor;
		switch(ScoreFactor) {
		case 1:
			factor = _guideWisp.FollowersCount;
			break;
		case -1:
			// Max with 1 keeps the divisor at least 1 when there are no followers.
			factor = (1.0f / Mathf.Max(1, _guideWisp.FollowersCount));
			break;
		default:
			factor = 1;
			break;
		}
		int score = (int)((Mathf.Pow(_guideWisp.FollowersCount, 2) * factor) * (stats.ScoreLevelCoeff));

		// Calculate bonus
		int bonus = 0;
		int typeCount = 0;
		int type = -1;
		foreach(CharacterWisp wisp in _guideWisp.Followers) {
			if(wisp.Type != type) {
				bonus += Bonus(typeCount, type);
				typeCount = 0;
				type = wisp.Type;
			}
			typeCount += 1;
		}
		bonus += Bonus(typeCount, type);
		
		return (score + bonus);
	}

	/// <summary>
	/// Runs shorter than two score nothing; the exponent is 2, 3 or 4 by travel type, and unlisted
	/// types give 0.
	/// </summary>
	int Bonus(int count, int type) {
		if(count > 1) {
			switch(type) {
			case (int)Wisps.TravelType.Common:
				return (int)((Mathf.Pow(count, 2)) * (stats.ScoreLevelCoeff));
			case (int)Wisps.TravelType.Floating:
				return (int)((Mathf.Pow(count, 3)) * (stats.ScoreLevelCoeff));
			case (int)Wisps.TravelType.Burrowing:
				return (int)((Mathf.Pow(count, 4)) * (stats.ScoreLevelCoeff));
			}
		}
		return 0;
	}

	/// <summary>
	/// With a sword, this only stores a score snapshot and returns false. Otherwise it succeeds
	/// only with followers, an open portal and the target within MaxTeleportDistance of the portal.
	/// It then banks CurrentScore plus SwordScore, updates HighestCombo, fades the music and starts
	/// the victory chain.
	/// </summary>
	public bool Assimilate(bool sword) {
		if(sword) {
			SwordScore = CalculateScore();
		} else {
			if(_guideWisp.FollowersCount > 0 && Completed && Vector3.Distance(stats.Target.transform.position, _levelComponent.portal.transform.position) < stats.MaxTeleportDistance) {
				int previousScore = stats.Score;
				stats.Score += CurrentScore + SwordScore;
				int levelScore = stats.Score - previousScore;
				if(levelScore > stats.HighestCombo) {
					stats.HighestCombo = levelScore;
				}
				FadeOutMusic();
				_nextLevelTimer.Reset();
				_levelTimer.Stop();
				return true;
			}		
		}
		return false;
	}

	public void CheckTimeLimit() {
		if(Time <= 0) {
			FadeOutMusic();
			// The second argument selects the time-out game-over screen.
			EndGame(true, true);
		} else if(Time <= hurryThreshold && !_hurryFlag) {
			_hurrySource.mute = false;
			_clockSource.mute = false;
			_gongSource.Play();
			_hurryFlag = true;
		}
	}
	
	public void CheckOpenPortal() {
		Completed = CompletionLevel >= CompletionNeeded;
	}
	
	public void CheckGameOver() {
		// For example, 20 wisps with 10 remaining gives 50, which is at most 50 and ends the game.
		if(((double)RemainingWisps / stats.WispCount) * 100 <= CompletionNeeded) {
			FadeOutMusic();
			EndGame(true, false);
		}
	}

	/// <summary>
	/// Each source fades over one second from its configured volume down to 0.
	/// </summary>
	void FadeOutMusic() {
		StartCoroutine(GuiBase.FadeAudio(1.0f, GuiBase.Fade.Out, _musicSource, 0.0f, stats.soundVolumes["music"] * stats.MusicVolume));
		StartCoroutine(GuiBase.FadeAudio(1.0f, GuiBase.Fade.Out, _hurrySource, 0.0f, stats.soundVolumes["hurry"] * stats.MusicVolume));
		StartCoroutine(GuiBase.FadeAudio(1.0f, GuiBase.Fade.Out, _clockSource, 0.0f, stats.soundVolumes["clock"] * stats.MusicVolume));
		StartCoroutine(GuiBase.FadeAudio(1.0f, GuiBase.Fade.Out, _windSource, 0.0f, stats.soundVolumes["wind"] * stats.MusicVolume));
		StartCoroutine(GuiBase.FadeAudio(1.0f, GuiBase.Fade.Out, _ambianceSource, 0.0f, stats.soundVolumes["ambiance"] * stats.MusicVolume));
		StartCoroutine(GuiBase.FadeAudio(1.0f, GuiBase.Fade.Out, _rainSource, 0.0f, stats.soundVolumes["rain"] * stats.MusicVolume));
		StartCoroutine(GuiBase.FadeAudio(1.0f, GuiBase.Fade.Out, _frogsSource, 0.0f, stats.soundVolumes["ambiance"] * stats.MusicVolume));
	}
}
