/*
 * Help screen that also shows the five leaderboard entries loaded from the stats. Reset clears the
 * board and reloads it, so the labels show the cleared values on the next GUI pass. Back sets the
 * jump to the main menu, which Update runs through the base class's 1.5-second fade-out.
 */
using System;
using UnityEngine;

public class GuiHelp : GuiBase
{
	#region members
	public GUIStyle ScoreStyle;

	private GUIContent _backContent;
	private GUIContent _resetContent;
	private Rect _backButtonRect;
	private Rect _resetButtonRect;
	private Rect _place1Rect;
	private Rect _place2Rect;
	private Rect _place3Rect;
	private Rect _place4Rect;
	private Rect _place5Rect;
	#endregion

	#region methods
	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		float buttonWidth = Screen.width * 0.5f;
		// The two buttons are each a quarter of the screen wide and sit side by side under the
		// list: Reset on the left half of the centred block, Back on the right.
		_backButtonRect = new Rect(Screen.width / 2, Screen.height / 2 + 140, buttonWidth / 2.0f, 50);
		_resetButtonRect = new Rect(Screen.width / 2 - buttonWidth / 2.0f, Screen.height / 2 + 140, buttonWidth / 2.0f, 50);

		// Tooltips "button1" and "button2" route hover sounds through EventHandler to the matching
		// base handlers.
		_resetContent = new GUIContent("Reset scores", "button1");
		_backContent = new GUIContent("Back", "button2");

		_place1Rect = new Rect(Screen.width / 2 - buttonWidth / 2.0f, Screen.height / 2 - 150, buttonWidth, 50);
		_place2Rect = new Rect(Screen.width / 2 - buttonWidth / 2.0f, Screen.height / 2 - 100, buttonWidth, 50);
		_place3Rect = new Rect(Screen.width / 2 - buttonWidth / 2.0f, Screen.height / 2 - 50, buttonWidth, 50);
		_place4Rect = new Rect(Screen.width / 2 - buttonWidth / 2.0f, Screen.height / 2, buttonWidth, 50);
		_place5Rect = new Rect(Screen.width / 2 - buttonWidth / 2.0f, Screen.height / 2 + 50, buttonWidth, 50);

		stats.LoadLeaderBoard();
		
		FadeIn(2f);
	}

	public override void OnGUI()
	{
		GUI.skin = customSkin;

		GUI.Label(_place1Rect, stats.Name1 + ": " + stats.Score1, ScoreStyle);
		GUI.Label(_place2Rect, stats.Name2 + ": " + stats.Score2, ScoreStyle);
		GUI.Label(_place3Rect, stats.Name3 + ": " + stats.Score3, ScoreStyle);
		GUI.Label(_place4Rect, stats.Name4 + ": " + stats.Score4, ScoreStyle);
		GUI.Label(_place5Rect, stats.Name5 + ": " + stats.Score5, ScoreStyle);
		
		if (GUI.Button(_resetButtonRect, _resetContent))
		{
			audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
			// The load after the reset refreshes the Name and Score fields that the labels above
			// read.
			stats.ResetLeaderBoard();
			stats.LoadLeaderBoard();
		}
		if (GUI.Button(_backButtonRect, _backContent))
		{
			audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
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
