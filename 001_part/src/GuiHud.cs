/*
 * Draws the in-game HUD and all of its overlay screens through Unity's immediate-mode OnGUI, which
 * runs several times per frame. While stats.GamePaused is set it shows one screen, picked by
 * priority: a pending tutorial, a game-over screen, the score screen, then the pause menu.
 * Otherwise it shows the loading image, the victory screen, or the live HUD with the level number,
 * a pickup message, score texts and shader-driven progress bars. Update toggles pause on Escape
 * and forces pause while a tutorial is pending, and the tutorial buttons clear that pending flag.
 * DisplayMessage sets CurrentMessage, which Invoke clears 1.3 s later.
 */
using UnityEngine;

public class GuiHud : GuiBase 
	{
	
	/// <summary>
	/// Full-screen images drawn into loadRect. GameMenuImage backs the pause, score and game-over
	/// screens, and LevelLoadImage backs loading and the main-menu exit.
	/// </summary>
	public Texture GameMenuImage;
	public Texture LevelLoadImage;
	/// <summary>
	/// One image per tutorial screen, each drawn full-screen by its matching Show method.
	/// </summary>
	public Texture FirstTutorial;
	public Texture PortalTutorial;
	public Texture ScoreTutorial;
	public Texture SpeedTutorial;
	public Texture SwordTutorial;
	public Texture TailLoseTutorial;
	public Texture TailSmashTutorial;
	public Texture TimeTutorial;
	/// <summary>
	/// Pickup message images. DisplayMessage copies one of them into CurrentMessage, and the live
	/// HUD draws it while it is non-null.
	/// </summary>
	public Texture PortalMessage;
	public Texture SwordMessage;
	public Texture ScoreGoodMessage;
	public Texture ScoreBadMessage;
	public Texture SpeedGoodMessage;
	public Texture SpeedBadMessage;
	public Texture TimeGoodMessage;
	public Texture TimeBadMessage;
	public Texture CurrentMessage;
	
	/// <summary>
	/// Found by object name in Start. It supplies the screen flags, scores, timer and completion
	/// values that OnGUI reads.
	/// </summary>
	private AppScript _appComponent;
		
	/// <summary>
	/// Layout rectangles are built once in Start from GuiBase's width, height and heightOffset, and
	/// they are not recomputed afterwards.
	/// </summary>
	private Rect levelRect;
	private Rect finalScoreScreen;
	private Rect bestComboRect;
	private Rect currentScoreRect;
	private Rect completionRect;
	private Rect messageRect;
	private Rect gameOverMessageRect;
	private Rect resumeButtonRect;
	private Rect menuButtonRect;
	private Rect continueButtonRect;
	private Rect totalScoreRect;
	private Rect levelScoreRect;
	private Rect contTutorialRect;
	private Rect disableTutorialRect;
	private GUIContent contTutorialContent;
	private GUIContent disableTutorialContent;
	private GUIContent resumeContent;
	private GUIContent mainMenuContent;
	private GUIContent scoreContinueContent;

	/// <summary>
	/// Progress bar objects whose materials are recoloured and cut off in the live HUD.
	/// </summary>
	private	GameObject _timeBar;
	private	GameObject _wispBar;
	private	GameObject _scoreBar;

	/// <summary>
	/// Bar colours. The score and time bars share the same neutral and good values, and bad is red
	/// for both.
	/// </summary>
	private	Color _scoreNeutral;
	private Color _scoreGood;
	private Color _scoreBad;
	private Color _timeNeutral;
	private Color _timeGood;
	private Color _timeBad;
	
	
	public GUIStyle ScoreStyle;
	public GUIStyle ComboStyle;
	public GUIStyle LevelStyle;
	public GUIStyle totalScoreStyle;
	public GUIStyle levelScoreStyle;
	
	/// <summary>
	/// Music started on the victory screen and faded out when the score screen continues.
	/// </summary>
	private	AudioSource _happySource;
	
	/// <summary>
	/// Guards the victory branch so that Play and the fade-in start once rather than on every OnGUI
	/// call.
	/// </summary>
	private bool _happyMusicPlaying;
	
	public Color GlowColor = Color.white;

	/// <summary>
	/// Per-topic gates. A tutorial shows only when its stats flag and this field are both true and
	/// tutorials are on. FirstGame needs no gate.
	/// </summary>
	public bool PortalInfo;
	public bool ScoreInfo;
	public bool SpeedInfo;
	public bool SwordInfo;
	public bool TailLoseInfo;
	public bool TailSmashInfo;
	public bool TimeInfo;

	public override void Awake() 
		{
		base.Awake();
		}
	
	public override void Start () 
		{
		base.Start();
		
		// Start needs scene objects named AppObject, TimeProgress, WispProgress, ScoreProgress and
		// Happy.
		_appComponent = (AppScript) GameObject.Find("AppObject").GetComponent("AppScript");
		
		_timeBar = GameObject.Find("TimeProgress");
		_wispBar = GameObject.Find("WispProgress");
		_scoreBar = GameObject.Find("ScoreProgress");
		
		levelRect = new Rect(width /2.345f, height - height/5.1f + heightOffset, width / 7f, height / 4.1f);

		// The second GUIContent argument is the tooltip string, which differs for each button.
		resumeContent = new GUIContent("Resume game", "button1");
		mainMenuContent = new GUIContent("Main menu", "button2");
		scoreContinueContent = new GUIContent("Continue", "button3");
		contTutorialContent = new GUIContent("Continue", "button4");
		disableTutorialContent = new GUIContent("Disable tutorials", "button5");
		
		contTutorialRect = new Rect(width * 0.25f, height - 150 + heightOffset, 200, 50);
		disableTutorialRect = new Rect(width * 0.75f - 200, height - 150 + heightOffset, 200, 50);
		gameOverMessageRect = new Rect(0, height / 2 - 50+ heightOffset, width, 100);
		resumeButtonRect = new Rect(width / 2 - 100, height / 2 - 50 + heightOffset, 200, 50);
		menuButtonRect = new Rect(width / 2 - 100, height / 2 + heightOffset, 200, 50);
		currentScoreRect = new Rect(width / 2 - 200, height / 2 - 180 + heightOffset, 400, 50);
		bestComboRect = new Rect(width / 2 - 200, height / 2 - 110 + heightOffset, 400, 50);
		completionRect = new Rect(width / 2 - 300, height / 2 - 50 + heightOffset, 600, 50);
		finalScoreScreen = new Rect(width / 2 - 300, height / 2 + 50 + heightOffset, 600, 70);
		continueButtonRect = new Rect(width / 2 - 100, height / 2 + 140 + heightOffset, 200, 50);
		messageRect = new Rect(width / 2 - (width / 8), height / 4 + heightOffset, width / 4, width / 8);
		totalScoreRect = new Rect(width * 0.1f, height - 50 + heightOffset, width * 0.1f, 50);
		levelScoreRect = new Rect(width * 0.8f, height - 50 + heightOffset, width * 0.1f, 50);
		
		// The game begins unpaused, but Update pauses it again on the next frame if a tutorial is
		// pending.
		stats.GamePaused = false;
		
		// The system cursor stays hidden. The tutorial, score and pause screens unlock the cursor
		// and call DrawCursor, while the live HUD locks it.
		Screen.showCursor = false;
		Screen.lockCursor = false;
		
		GlowColor.a = 0.8f;
		
		jumpTimer = new QuickTimer();
		
		_happySource = (AudioSource) GameObject.Find("Happy").GetComponent("AudioSource");
		
		_happySource.volume *= stats.MusicVolume;
		
		_happyMusicPlaying = false;
		
		_scoreNeutral = new Color(0f, .445f, 1f);
		_scoreGood = new Color(0f, .886f, .082f);
		_scoreBad = Color.red;
		
		_timeNeutral = new Color(0f, .445f, 1f);
		_timeGood = new Color(0f, .886f, .082f);
		_timeBad = Color.red;
		
		// With tutorials off, the sensitivity prompt appears immediately and FirstGame is cleared
		// here. With tutorials on, ShowFirstGameTutorial shows the same prompt after a button
		// press instead.
		if(stats.FirstGame && !stats.TutorialsOn)
			{
			GameObject.Find("Info").GetComponent<MessageDisplayer>().DisplayMessage("Please shake the mouse as fast as you can", 10f);
			GameObject.Find("Info").GetComponent<MessageDisplayer>().DisplayMessage("for a few times to autodetect sensitivity...", 10f);
			stats.FirstGame = false;
			}
		
		CurrentMessage = null;
		}
	
	public override void OnGUI() 
		{
		// Branch order sets priority: tutorials come before game over, game over before the score
		// screen, and the pause menu shows only when nothing else applies. The tutorial tests
		// mirror those in Update; if they drifted apart, Update would pause for a tutorial that
		// OnGUI never shows.
		if(stats.GamePaused)
			{
			if(stats.FirstGame && stats.TutorialsOn)
				{
				ShowFirstGameTutorial();
				return;
				}
			else if(stats.FirstPortal && PortalInfo && stats.TutorialsOn)
				{
				ShowPortalTutorial();
				return;
				}
			else if(stats.FirstScorePickup && ScoreInfo && stats.TutorialsOn)
				{
				ShowScoreTutorial();
				return;
				}
			else if(stats.FirstSpeedPickup && SpeedInfo && stats.TutorialsOn)
				{
				ShowSpeedTutorial();
				return;
				}
			else if(stats.FirstSwordPickup && SwordInfo && stats.TutorialsOn)
				{
				ShowSwordTutorial();
				return;
				}
			else if(stats.FirstTailLose && TailLoseInfo && stats.TutorialsOn)
				{
				ShowTailLoseTutorial();
				return;
				}
			else if(stats.FirstTailSmash && TailSmashInfo && stats.TutorialsOn)
				{
				ShowTailSmashTutorial();
				return;
				}
			else if(stats.FirstTimePickup && TimeInfo && stats.TutorialsOn)
				{
				ShowTimeTutorial();
				return;
				}
			else if(stats.GameOver)
				{
				// The first flag that is set picks the image and text. With none set, this branch
				// draws nothing.
				if(_appComponent.GameOverMenuScreen)
					{
					GUI.DrawTexture(loadRect, LevelLoadImage);
					}
				else if(_appComponent.GameOverTimeScreen)
					{
					GUI.DrawTexture(loadRect, GameMenuImage);
					DrawText(gameOverMessageRect, "Time's up!", ComboStyle, GlowColor);
					}
				else if(_appComponent.GameOverKillScreen)
					{
					GUI.DrawTexture(loadRect, GameMenuImage);
					DrawText(gameOverMessageRect, "You led your followers into the trees...", ComboStyle, GlowColor);
					}
				}
			else if(_appComponent.ScoreScreen)
				{
				Screen.lockCursor = false;
				GUI.skin = customSkin;
				
				// Sword chance is zero below 50 completion and rises 2 points per unit above it.
				// For example, 75 gives (75 - 50) * 2 = 50, shown in fixed-point format.
				float bestChance = 0f;
				if(_appComponent.CompletionLevel >= 50f)
				bestChance = ((_appComponent.CompletionLevel - 50f) * 2f);
				
				GUI.DrawTexture(loadRect, GameMenuImage);
				// The level score is CurrentScore plus SwordScore, the same sum the live HUD shows
				// as Now.
				DrawText(currentScoreRect, "This level: " + (_appComponent.CurrentScore + _appComponent.SwordScore), ComboStyle, GlowColor);
				DrawText(bestComboRect, "Best level: " + stats.HighestCombo, ComboStyle, GlowColor);
				DrawText(completionRect, "Sword chance: " + bestChance.ToString("F") + "%", ComboStyle, GlowColor);
				DrawText(finalScoreScreen, "Total score: " + stats.Score + " !", ScoreStyle, GlowColor);
				
				if(GUI.Button(continueButtonRect, scoreContinueContent)) 
					{
					audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
					// Happy music fades out over one second as play resumes through ContinueGame.
					StartCoroutine(FadeAudio(1f, Fade.Out, _happySource, 0f, stats.soundVolumes["score_happy"] * stats.MusicVolume));
					_appComponent.ContinueGame();
					}
				
				DrawCursor();
				
				EventHandler();
				}
			else
				{
				Screen.lockCursor = false;
				GUI.skin = customSkin;
				GUI.DrawTexture(loadRect, GameMenuImage);
				if(GUI.Button(resumeButtonRect, resumeContent)) 
					{
					audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
					// GamePaused is true here, so toggling it unpauses and returns to the live
					// HUD.
					stats.GamePaused = !stats.GamePaused;
					}
				if(GUI.Button(menuButtonRect, mainMenuContent)) 
					{
					audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
					// The flag is set before EndGame so that the game-over branch draws
					// LevelLoadImage once stats.GameOver is set.
					_appComponent.GameOverMenuScreen = true;
					_appComponent.EndGame(false, false);
					}
				DrawCursor();
				
				EventHandler();
				}
			}
		else
			{
			GUI.skin = customSkin;
			if(_appComponent.LevelLoading)
				{
				GUI.DrawTexture(loadRect, LevelLoadImage);
				}
			else if(_appComponent.VictoryScreen)
				{
				if(!_happyMusicPlaying)
					{
					_happySource.Play();
					StartCoroutine(FadeAudio(2f, Fade.In, _happySource, 0f, stats.soundVolumes["score_happy"] * stats.MusicVolume));
					_happyMusicPlaying = true;
					}
				GUI.DrawTexture(loadRect, GameMenuImage);
				DrawText(gameOverMessageRect, "Portal activated...", ScoreStyle, GlowColor);
				}
			else
				{
				// Locks the cursor during play. The tutorial, score and pause screens unlock it
				// again.
				Screen.lockCursor = true;
				if(CurrentMessage != null)
					GUI.DrawTexture(messageRect, CurrentMessage);
				DrawText(levelRect, (stats.CurrentLevel + 1).ToString(), LevelStyle, GlowColor);
				
				// ScoreFactor values 0, 1 and -1 pick neutral, good and bad. Any other value
				// leaves the previous colour in place.
				switch(_appComponent.ScoreFactor)
					{
					case(0):
					_scoreBar.renderer.material.SetColor("_Color", _scoreNeutral);
					break;
					
					case(1):
					_scoreBar.renderer.material.SetColor("_Color", _scoreGood);
					break;
					
					case(-1):
					_scoreBar.renderer.material.SetColor("_Color", _scoreBad);
					break;
					}
				
				// TimeFactor is matched against the exact values 1, 1.2 and 0.8. Any other value
				// keeps the previous colours.
				if(_appComponent.TimeFactor == 1f)
					{
					_timeBar.renderer.material.SetColor("_Color", _timeNeutral);
					_timeBar.renderer.material.SetColor("_SecondaryColor", _timeNeutral);
					}
				else if(_appComponent.TimeFactor == 1.2f)
					{
					_timeBar.renderer.material.SetColor("_Color", _timeGood);
					_timeBar.renderer.material.SetColor("_SecondaryColor", _timeGood);
					}
				else if(_appComponent.TimeFactor == 0.8f)
					{
					_timeBar.renderer.material.SetColor("_Color", _timeBad);
					_timeBar.renderer.material.SetColor("_SecondaryColor", _timeBad);
					}
				
				// Mathf.Lerp clamps its third argument to 0..1, so _CutOff moves from 1 down to
				// minus _TrailFactor as elapsed time reaches the scaled limit. For example,
				// _TrailFactor 0.2 with half the limit used gives 1 + (-0.2 - 1) * 0.5 = 0.4.
				_timeBar.renderer.material.SetFloat("_CutOff", Mathf.Lerp(1f, - _timeBar.renderer.material.GetFloat("_TrailFactor"), _appComponent.Time/(stats.TimeLimit * _appComponent.NoobHelper() * _appComponent.TimeFactor)));
				
				// The wisp bar fills against twice CompletionNeeded. Reaching CompletionNeeded
				// gives a ratio of 0.5, which puts _CutOff halfway between 1 and minus
				// _TrailFactor.
				_wispBar.renderer.material.SetFloat("_CutOff", Mathf.Lerp(1f, - _wispBar.renderer.material.GetFloat("_TrailFactor"), _appComponent.CompletionLevel/(_appComponent.CompletionNeeded * 2f)));
				
				DrawText(totalScoreRect, "Total: " + stats.Score, totalScoreStyle, GlowColor);
				DrawText(levelScoreRect, "Now: " + (_appComponent.CurrentScore + _appComponent.SwordScore), levelScoreStyle, GlowColor);
				}
			}
		}
	
	public void Update() 
		{
		// Escape and the tutorial check are both skipped while a level loads.
		if(!_appComponent.LevelLoading)
			{
			if (Input.GetKeyUp (KeyCode.Escape)) 
				{
				stats.GamePaused = !stats.GamePaused;
				}
			// This runs after the Escape toggle, so a pending tutorial pauses the game again in
			// the same frame and Escape cannot dismiss it. Only the tutorial buttons, which clear
			// the First flag, end that pause.
			if(stats.TutorialsOn)
				{
				if(stats.FirstGame 
		   		|| (stats.FirstPortal && PortalInfo) 
		   		|| (stats.FirstScorePickup && ScoreInfo)
		   		|| (stats.FirstSpeedPickup && SpeedInfo)
			   	|| (stats.FirstSwordPickup && SwordInfo)
			   	|| (stats.FirstTailLose && TailLoseInfo)
			   	|| (stats.FirstTailSmash && TailSmashInfo)
			   	|| (stats.FirstTimePickup && TimeInfo))
					{
					stats.GamePaused = true;
					}
				}
			}
		}
	
	/// <summary>
	/// Static helper that looks up the Info object by name on every call.
	/// </summary>
	public static void DisplayInfo(string text, float timeout)
		{
		GameObject.Find("Info").GetComponent<MessageDisplayer>().DisplayMessage(text, timeout);
		}
	
	public void DisplayMessage(PickupItem.PickupMessageType type)
		{
		// Unlisted message types leave CurrentMessage unchanged but still schedule the clear.
		switch(type)
			{
			case(PickupItem.PickupMessageType.Portal):
			CurrentMessage = PortalMessage;
			break;
			
			case(PickupItem.PickupMessageType.Sword):
			CurrentMessage = SwordMessage;
			break;
			
			case(PickupItem.PickupMessageType.ScoreGood):
			CurrentMessage = ScoreGoodMessage;
			break;
			
			case(PickupItem.PickupMessageType.ScoreBad):
			CurrentMessage = ScoreBadMessage;
			break;
			
			case(PickupItem.PickupMessageType.SpeedGood):
			CurrentMessage = SpeedGoodMessage;
			break;
			
			case(PickupItem.PickupMessageType.SpeedBad):
			CurrentMessage = SpeedBadMessage;
			break;
			
			case(PickupItem.PickupMessageType.TimeGood):
			CurrentMessage = TimeGoodMessage;
			break;
			
			case(PickupItem.PickupMessageType.TimeBad):
			CurrentMessage = TimeBadMessage;
			break;
			}
		
		// Each call schedules its own clear, and an earlier pending Invoke still fires. A message
		// set shortly after another can therefore vanish before its own 1.3 s is up.
		Invoke ("StopDisplayMessage", 1.3f);
		}
	
	private void StopDisplayMessage()
		{
		CurrentMessage = null;
		}
	
	/// <summary>
	/// Shared by every tutorial screen. GamePaused is true here, so both buttons resume play by
	/// flipping it; disabling also turns tutorials off and saves settings. It returns true on
	/// either click so the caller clears its First flag, since Update would pause again on the next
	/// frame otherwise.
	/// </summary>
	private bool TutorialsButtons()
		{
		if(GUI.Button(contTutorialRect, contTutorialContent)) 
			{
			audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
			stats.GamePaused = !stats.GamePaused;
			return true;
			}
		
		if(GUI.Button(disableTutorialRect, disableTutorialContent)) 
			{
			audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
			stats.TutorialsOn = false;
			stats.SaveSettings();
			stats.GamePaused = !stats.GamePaused;
			return true;
			}
		
		return false;
		}
	
	/// <summary>
	/// Every Show method follows the same steps: unlock the cursor, draw its image full-screen,
	/// clear its stats flag on a tutorial button press, then draw the cursor and call EventHandler.
	/// </summary>
	private void ShowFirstGameTutorial()
		{
		Screen.lockCursor = false;
		GUI.skin = customSkin;
		GUI.DrawTexture(loadRect, FirstTutorial);
		if(TutorialsButtons())
			{
			// The sensitivity prompt appears once this tutorial closes, matching the tutorials-off
			// path in Start.
			GameObject.Find("Info").GetComponent<MessageDisplayer>().DisplayMessage("Please shake the mouse as fast as you can", 10f);
			GameObject.Find("Info").GetComponent<MessageDisplayer>().DisplayMessage("for a few times to autodetect sensitivity...", 10f);
			stats.FirstGame = false;
			}
		DrawCursor();
		
		EventHandler();
		}
	
	private void ShowPortalTutorial()
		{
		Screen.lockCursor = false;
		GUI.skin = customSkin;
		GUI.DrawTexture(loadRect, PortalTutorial);
		if(TutorialsButtons())
			{
			stats.FirstPortal = false;
			}
		DrawCursor();
		
		EventHandler();
		}
	
	private void ShowScoreTutorial()
		{
		Screen.lockCursor = false;
		GUI.skin = customSkin;
		GUI.DrawTexture(loadRect, ScoreTutorial);
		if(TutorialsButtons())
			{
			stats.FirstScorePickup = false;
			}
		DrawCursor();
		
		EventHandler();
		}
	
	private void ShowSpeedTutorial()
		{
		Screen.lockCursor = false;
		GUI.skin = customSkin;
		GUI.DrawTexture(loadRect, SpeedTutorial);
		if(TutorialsButtons())
			{
			stats.FirstSpeedPickup = false;
			}
		DrawCursor();
		
		EventHandler();
		}
	
	private void ShowSwordTutorial()
		{
		Screen.lockCursor = false;
		GUI.skin = customSkin;
		GUI.DrawTexture(loadRect, SwordTutorial);
		if(TutorialsButtons())
			{
			stats.FirstSwordPickup = false;
			}
		DrawCursor();
		
		EventHandler();
		}
	
	private void ShowTailLoseTutorial()
		{
		Screen.lockCursor = false;
		GUI.skin = customSkin;
		GUI.DrawTexture(loadRect, TailLoseTutorial);
		if(TutorialsButtons())
			{
			stats.FirstTailLose = false;
			}
		DrawCursor();
		
		EventHandler();
		}
	
	private void ShowTailSmashTutorial()
		{
		Screen.lockCursor = false;
		GUI.skin = customSkin;
		GUI.DrawTexture(loadRect, TailSmashTutorial);
		if(TutorialsButtons())
			{
			stats.FirstTailSmash = false;
			}
		DrawCursor();
		
		EventHandler();
		}
	
	private void ShowTimeTutorial()
		{
		Screen.lockCursor = false;
		GUI.skin = customSkin;
		GUI.DrawTexture(loadRect, TimeTutorial);
		if(TutorialsButtons())
			{
			stats.FirstTimePickup = false;
			}
		DrawCursor();
		
		EventHandler();
		}

	}
