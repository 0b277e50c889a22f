/*
 * Runs the main menu. Awake makes sure a StatsObject exists, and Start lays out a staggered button
 * column, loads the leaderboard and settings, and fades the music in. OnGUI turns each click into
 * a click sound, a music fade-out and a pending scene jump through jumpToLevel and shouldJump.
 * Update drives the jump every frame through GuiBase's FadeOutJump.
 */
using UnityEngine;

public class GuiMainMenu : GuiBase {

	private Rect startButtonRect;
	private Rect helpButtonRect;
	private Rect optionsButtonRect;
	private Rect creditsButtonRect;
	private Rect quitButtonRect;
	
	private Rect wispsGameComRect;
	
	private GUIContent startContent;
	private GUIContent helpContent;
	private GUIContent optionsContent;
	private GUIContent creditsContent;
	private GUIContent quitContent;
	private GUIContent linkContent;
	private GUIContent buyContent;

	public GameObject statsPrefab;
	
	public AudioClip mouseClickStartSound;
	
	public AudioSource musicSource;
	private float musicMin;
	private float musicMax;
	
	public override void Awake()
		{
		base.Awake();
		
		// The stats prefab is instantiated only when no object named StatsObject exists, so an
		// existing one is reused rather than duplicated.
		GameObject statsObject = GameObject.Find("StatsObject");
        if (statsObject == null) 
			{
            statsObject = (GameObject) Instantiate(statsPrefab);
            statsObject.name = "StatsObject";
			}
		}
	
	public override void Start() 
		{
		base.Start();
		
		// Buttons sit 50 px apart starting at 42% of screen height, with x offsets of 5, 15, 25,
		// 15 and 0 forming a curve. At 1920x1080, startX is 1536, startY is 453.6 and the width is
		// 307.2.
		float startX = Screen.width * 0.80f;
		float startY = Screen.height * 0.42f;
		
		float buttonWidth = Screen.width * 0.16f;
		float buttonHeight = 50f;
		
		float distance = 50;
		
		startButtonRect = new Rect(startX + 5, startY, buttonWidth, buttonHeight);
		helpButtonRect = new Rect(startX + 15, startY + distance, buttonWidth, buttonHeight);
		optionsButtonRect = new Rect(startX + 25, startY + (distance * 2), buttonWidth, buttonHeight);
		creditsButtonRect = new Rect(startX + 15, startY + (distance * 3), buttonWidth, buttonHeight);
		quitButtonRect = new Rect(startX, startY + (distance * 4), buttonWidth, buttonHeight);
		
		// The link is placed up from the bottom edge, allowing for heightOffset.
		wispsGameComRect = new Rect(50, Screen.height - heightOffset - 100, 400, 100);
		
		startContent = new GUIContent("Start", "button1");
		helpContent = new GUIContent("High Scores", "button2");
		optionsContent = new GUIContent("Options", "button3");
		creditsContent = new GUIContent("Credits", "button4");
		quitContent = new GUIContent("Quit", "button5");
		linkContent = new GUIContent("game-site.example", "button6");
		buyContent = new GUIContent("Buy Now!", "button7");

		// musicMax below reads stats.MusicVolume, so it is computed after these setup calls.
		stats.CreateLeaderBoard();
		stats.LoadLeaderBoard();
		stats.LoadSettings();
		stats.ResetGame();
		
		// musicMin is always zero, and both bounds are reused by every fade-out in OnGUI.
		musicMin = 0f * stats.MusicVolume;
		musicMax = stats.soundVolumes["menu_music"] * stats.MusicVolume;
		
		FadeIn(3f);
		StartCoroutine(FadeAudio(1f, Fade.In, musicSource, musicMin, musicMax));
		}
	
	public override void OnGUI() 
		{	
		GUI.skin = customSkin;
        if (GUI.Button(startButtonRect, startContent)) 
			{
            // Start uses its own click sound and a 2.5 s fade, longer than the 1.5 s fade the
            // other buttons use.
            audio.PlayOneShot(mouseClickStartSound, stats.soundVolumes["mouse_start"] * stats.SoundVolume);
			StartCoroutine(FadeAudio(2.5f, Fade.Out, musicSource, musicMin, musicMax));
			jumpToLevel = "GameMap";
			shouldJump = true;
			}
        if (GUI.Button(helpButtonRect, helpContent)) 
			{
			audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
			StartCoroutine(FadeAudio(1.5f, Fade.Out, musicSource, musicMin, musicMax));
			jumpToLevel = "HelpMenu";
			shouldJump = true;
			}
		if (GUI.Button(optionsButtonRect, optionsContent)) 
			{
            audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
			StartCoroutine(FadeAudio(1.5f, Fade.Out, musicSource, musicMin, musicMax));
			jumpToLevel = "OptionsMenu";
			shouldJump = true;
			}
	    if (GUI.Button(creditsButtonRect, creditsContent)) 
			{
          	audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
			StartCoroutine(FadeAudio(1.5f, Fade.Out, musicSource, musicMin, musicMax));
			jumpToLevel = "CreditsMenu";
			shouldJump = true;
			}
        if (GUI.Button(quitButtonRect, quitContent)) 
			{
            audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
			StartCoroutine(FadeAudio(1.5f, Fade.Out, musicSource, musicMin, musicMax));
			shouldJump = true;
			}
		
		// The link button is drawn with linkSkin instead of customSkin.
		GUI.skin = linkSkin;
		if(GUI.Button (wispsGameComRect, linkContent))
			{
			audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
			Application.OpenURL("http://www.game-site.example");
			}
		
        DrawCursor();
		
		EventHandler();
        }
	
	void Update()
	    {
		// The GameMap jump gets 2 only while jumpTimer runs. Every other case, including no
		// pending jump, calls FadeOutJump with 1.7 each frame.
		if(jumpTimer.On && jumpToLevel == "GameMap")
			FadeOutJump(2f);
		else
			FadeOutJump(1.7f);
		
		}
	
	
}
