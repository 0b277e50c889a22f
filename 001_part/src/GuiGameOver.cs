/*
 * Game-over screen. Start loads the leaderboard and places the player's score into the first of
 * the five slots it meets or beats. It then picks happy or sad music depending on whether the
 * score made the list. OnGUI lists the five places and turns the matching row into a name text
 * field with glowing text. Continue fades the music out, saves the leaderboard and jumps to the
 * main menu through the base class's fade. Awake needs scene objects named Happy, Sad and Gong,
 * each with an AudioSource.
 */
using System;
using UnityEngine;

public class GuiGameOver : GuiBase
{
	#region members
	public GUIStyle PlaceStyle;
	public GUIStyle NameStyle;
	public GUIStyle ScoreStyle;
	public GUIStyle TitleStyle;
	public Color glowColor = Color.white;

	private GUIContent _continueContent;
	private Rect _quitButtonRect;
	private Rect _congratsRect;
	private Rect _name1Rect;
	private Rect _score1Rect;
	private Rect _name2Rect;
	private Rect _score2Rect;
	private Rect _name3Rect;
	private Rect _score3Rect;
	private Rect _name4Rect;
	private Rect _score4Rect;
	private Rect _name5Rect;
	private Rect _score5Rect;
	private Rect _place1Rect;
	private Rect _place2Rect;
	private Rect _place3Rect;
	private Rect _place4Rect;
	private Rect _place5Rect;
	private AudioSource _gongSource;
	private AudioSource _happySource;
	private AudioSource _sadSource;
	private bool _win;
	private float buttonWidth;
	#endregion

	#region methods

	public override void Awake()
	{
		base.Awake();
		_happySource = GameObject.Find("Happy").GetComponent<AudioSource>();
		_sadSource = GameObject.Find("Sad").GetComponent<AudioSource>();
		_gongSource = GameObject.Find("Gong").GetComponent<AudioSource>();
	}

	public override void Start()
	{
		base.Start();
		buttonWidth = Screen.width * 0.8f;

		float screenWidthMid = Screen.width / 2;
		float screenHeightMid = Screen.height / 2;
		_quitButtonRect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid + 140.0f, buttonWidth, 50);

		_congratsRect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid - 250.0f, buttonWidth, 100);
		_place1Rect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid - 150.0f, buttonWidth, 50);
		_place2Rect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid - 100.0f, buttonWidth, 50);
		_place3Rect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid - 50.0f, buttonWidth, 50);
		_place4Rect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid, buttonWidth, 50);
		_place5Rect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid + 50.0f, buttonWidth, 50);

		// Name fields fill the left half of the row and score text starts at the screen centre, on
		// the same y as the place rows.
		_name1Rect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid - 150.0f, buttonWidth / 2.0f, 50);
		_name2Rect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid - 100.0f, buttonWidth / 2.0f, 50);
		_name3Rect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid - 50.0f, buttonWidth / 2.0f, 50);
		_name4Rect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid, buttonWidth / 2.0f, 50);
		_name5Rect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid + 50.0f, buttonWidth / 2.0f, 50);

		_score1Rect = new Rect(screenWidthMid, screenHeightMid - 150.0f, buttonWidth, 50);
		_score2Rect = new Rect(screenWidthMid, screenHeightMid - 100.0f, buttonWidth, 50);
		_score3Rect = new Rect(screenWidthMid, screenHeightMid - 50.0f, buttonWidth, 50);
		_score4Rect = new Rect(screenWidthMid, screenHeightMid, buttonWidth, 50);
		_score5Rect = new Rect(screenWidthMid, screenHeightMid + 50.0f, buttonWidth, 50);
		_continueContent = new GUIContent("Continue", "button1");

		stats.LoadLeaderBoard();
		// Slots are checked from the top down, and >= lets an equal score take the higher slot.
		// The first slot met or beaten gets SlideScore with the number of slots below it (4 for
		// first, down to 1 for fourth) and then takes the score. A fifth-place score simply
		// overwrites Score5.
		if (stats.Score >= stats.Score1)
		{
			stats.SlideScore(4);
			stats.Score1 = stats.Score;
		}
		else if (stats.Score >= stats.Score2)
		{
			stats.SlideScore(3);
			stats.Score2 = stats.Score;
		}
		else if (stats.Score >= stats.Score3)
		{
			stats.SlideScore(2);
			stats.Score3 = stats.Score;
		}
		else if (stats.Score >= stats.Score4)
		{
			stats.SlideScore(1);
			stats.Score4 = stats.Score;
		}
		else if (stats.Score >= stats.Score5)
		{
			stats.Score5 = stats.Score;
		}

		// Set up glow color.
		glowColor.a = 0.8f;
		
		FadeIn(2f);
		_happySource.volume *= stats.MusicVolume;
		_sadSource.volume *= stats.MusicVolume;
		
		// The player didn't get into top 5.
		if(stats.Score < stats.Score5)
		{
			_sadSource.mute = false;
			StartCoroutine(FadeAudio(2.0f, GuiBase.Fade.In, _sadSource, 0.0f, stats.soundVolumes["sad"] * stats.MusicVolume));
			_win = false;
		}
		else
		{
			_happySource.mute = false;
			_gongSource.mute = false;
			StartCoroutine(FadeAudio(2.0f, GuiBase.Fade.In, _happySource, 0.0f, stats.soundVolumes["happy"] * stats.MusicVolume));
			_win = true;
		}
	}

	public override void OnGUI()
	{
		Screen.lockCursor = false;
		GUI.skin = customSkin;

		// Only the first slot whose score equals the player's score is made editable. With slots 1
		// and 2 both at 50 and a player score of 50, slot 1 gets the field and slot 2 stays a
		// plain label.
		bool didPlace = false;
		if (stats.Score == stats.Score1 && !didPlace)
		{
			DrawText(_congratsRect, "Congratulations, you beat the highest score!!!", TitleStyle, glowColor);
			GUI.SetNextControlName("NameField");
			// TextField returns the edited string every frame. The typed name is written straight
			// into the stats and persisted when Continue calls SaveLeaderBoard.
			stats.Name1 = GUI.TextField(_name1Rect, stats.Name1, NameStyle);
			DrawText(_score1Rect, ": " + stats.Score1, ScoreStyle, glowColor);
			didPlace = true;
		}
		else
		{
			GUI.Label(_place1Rect, stats.Name1 + ": " + stats.Score1, PlaceStyle);
		}

		if (stats.Score == stats.Score2 && !didPlace)
		{
			DrawText(_congratsRect, "Congratulations, you are second!", TitleStyle, glowColor);
			GUI.SetNextControlName("NameField");
			stats.Name2 = GUI.TextField(_name2Rect, stats.Name2, NameStyle);
			DrawText(_score2Rect, ": " + stats.Score2, ScoreStyle, glowColor);
			didPlace = true;
		}
		else
		{
			GUI.Label(_place2Rect, stats.Name2 + ": " + stats.Score2, PlaceStyle);
		}

		if (stats.Score == stats.Score3 && !didPlace)
		{
			DrawText(_congratsRect, "Congratulations, you are third!", TitleStyle, glowColor);
			GUI.SetNextControlName("NameField");
			stats.Name3 = GUI.TextField(_name3Rect, stats.Name3, NameStyle);
			DrawText(_score3Rect, ": " + stats.Score3, ScoreStyle, glowColor);
			didPlace = true;
		}
		else
		{
			GUI.Label(_place3Rect, stats.Name3 + ": " + stats.Score3, PlaceStyle);
		}

		if (stats.Score == stats.Score4 && !didPlace)
		{
			DrawText(_congratsRect, "Congratulations, you are fourth!", TitleStyle, glowColor);
			GUI.SetNextControlName("NameField");
			stats.Name4 = GUI.TextField(_name4Rect, stats.Name4, NameStyle);
			DrawText(_score4Rect, ": " + stats.Score4, ScoreStyle, glowColor);
			didPlace = true;
		}
		else
		{
			GUI.Label(_place4Rect, stats.Name4 + ": " + stats.Score4, PlaceStyle);
		}

		if (stats.Score == stats.Score5 && !didPlace)
		{
			DrawText(_congratsRect, "Congratulations, you are fifth!", TitleStyle, glowColor);
			GUI.SetNextControlName("NameField");
			stats.Name5 = GUI.TextField(_name5Rect, stats.Name5, NameStyle);
			DrawText(_score5Rect, ": " + stats.Score5, ScoreStyle, glowColor);
			didPlace = true;
		}
		else
		{
			GUI.Label(_place5Rect, stats.Name5 + ": " + stats.Score5, PlaceStyle);
		}

		// Each editable row names its field "NameField", so keyboard focus goes to whichever row
		// was placed. With no placed row, the message depends on whether any points were scored.
		if (didPlace)
		{
			GUI.FocusControl("NameField");
		}
		else if (stats.Score > 0)
		{
			DrawText(_congratsRect, "You did only " + stats.Score + " points...", TitleStyle, glowColor);
		}
		else
		{
			DrawText(_congratsRect, "You got no points...", TitleStyle, glowColor);
		}
		
		if (GUI.Button(_quitButtonRect, _continueContent))
		{
			audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
			// The music that Start faded in is the one faded out, from its target level down to 0
			// over 2 seconds.
			if(_win)
			{
				StartCoroutine(FadeAudio(2.0f, GuiBase.Fade.Out, _happySource, 0.0f, stats.soundVolumes["happy"] * stats.MusicVolume));
			}
			else
			{
				StartCoroutine(FadeAudio(2.0f, GuiBase.Fade.Out, _sadSource, 0.0f, stats.soundVolumes["sad"] * stats.MusicVolume));
			}
			stats.SaveLeaderBoard();
			jumpToLevel = "MainMenu";
			shouldJump = true;
		}

		DrawCursor();
		EventHandler();
	}
	#region events

	private void Update()
	{
		FadeOutJump(1.5f);
	}
	#endregion

	#endregion
}
