/*
 * Credits screen. Start lays out one centre column and two side columns 300 pixels either side,
 * with titles and names on 50-pixel rows, and then fades the screen in. OnGUI draws the labels and
 * a Back button that sets the jump to the main menu. Update hands that jump to the base class's
 * fade-out.
 */
using System;
using UnityEngine;

public class GuiCredits : GuiBase
{
	#region Inspector
	public GUIStyle titleStyle;
	public GUIStyle nameStyle;
	#endregion

	#region members
	private GUIContent backContent;
	private Rect backButtonRect;
	private Rect designRect;
	private Rect programmingRect;
	private Rect progName1Rect;
	private Rect artRect;
	private Rect artName1Rect;
	private Rect artName2Rect;
	private Rect artName3Rect;
	private Rect sponsorsRect;
	private Rect sponsorsName1Rect;
	private Rect specialThanksRect;
	private Rect specialThanksName1Rect;
	private Rect specialThanksName2Rect;
	private Rect musicRect;
	private Rect musicName1Rect;
	#endregion

	#region methods

	public override void Start()
	{
		base.Start();
		float buttonWidth = Screen.width * 0.15f;
		float rectWidth = Screen.width * 0.2f;
		// Screen.width / 2 is integer division, so an odd width of 1025 gives 512.
		float screenWidthMid = Screen.width / 2;
		float screenHeightMid = Screen.height / 2;
		backButtonRect = new Rect(screenWidthMid - buttonWidth / 2.0f, screenHeightMid + 180.0f, buttonWidth, 50);
		// The tooltip "button2" makes EventHandler call button2OnMouseOver, which plays the hover
		// sound.
		backContent = new GUIContent("Back", "button2");
		
		designRect = new Rect(screenWidthMid - rectWidth / 2.0f, screenHeightMid - 100.0f, rectWidth, 50);
		programmingRect = new Rect(screenWidthMid - rectWidth / 2.0f, screenHeightMid - 50.0f, rectWidth, 50);
		progName1Rect = new Rect(screenWidthMid - rectWidth / 2.0f, screenHeightMid, rectWidth, 50);

		// With a screen width of 1280, rectWidth is 256, so the left column starts at x = 640 -
		// 300 - 128 = 212.
		artRect = new Rect(screenWidthMid - 300.0f - rectWidth / 2.0f, screenHeightMid - 200.0f, rectWidth, 50);
		artName1Rect = new Rect(screenWidthMid - 300.0f - rectWidth / 2.0f, screenHeightMid - 150.0f, rectWidth, 50);
		artName2Rect = new Rect(screenWidthMid - 300.0f - rectWidth / 2.0f, screenHeightMid - 100.0f, rectWidth, 50);
		artName3Rect = new Rect(screenWidthMid - 300.0f - rectWidth / 2.0f, screenHeightMid - 50.0f, rectWidth, 50);

		musicRect = new Rect(screenWidthMid + 300.0f - rectWidth / 2.0f, screenHeightMid - 200.0f, rectWidth, 50);
		musicName1Rect = new Rect(screenWidthMid + 300.0f - rectWidth / 2.0f, screenHeightMid - 150.0f, rectWidth, 50);

		sponsorsRect = new Rect(screenWidthMid - 300.0f - rectWidth / 2.0f, screenHeightMid + 50.0f, rectWidth, 50);
		sponsorsName1Rect = new Rect(screenWidthMid - 300.0f - rectWidth / 2.0f, screenHeightMid + 100.0f, rectWidth, 50);

		specialThanksRect = new Rect(screenWidthMid + 300.0f - rectWidth / 2.0f, screenHeightMid, rectWidth, 50);
		specialThanksName1Rect = new Rect(screenWidthMid + 300.0f - rectWidth / 2.0f, screenHeightMid + 50.0f, rectWidth, 50);
		specialThanksName2Rect = new Rect(screenWidthMid + 300.0f - rectWidth / 2.0f, screenHeightMid + 100.0f, rectWidth, 50);
		// Runs after base.Start, because the fade needs the base state and the jump timer it
		// creates.
		FadeIn(2f);
	}

	public override void OnGUI()
	{
		GUI.skin = customSkin;
		GUI.Label(designRect, "Game Design &", titleStyle);
		GUI.Label(programmingRect, "Programming:", titleStyle);
		GUI.Label(progName1Rect, "Dana Whitford", nameStyle);

		GUI.Label(artRect, "Art:", titleStyle);
		GUI.Label(artName1Rect, "Dana Whitford", nameStyle);
		GUI.Label(artName2Rect, "Paul Ostrander", nameStyle);
		GUI.Label(artName3Rect, "artassets . example", nameStyle);

		GUI.Label(musicRect, "Music and Sounds:", titleStyle);
		GUI.Label(musicName1Rect, "Leo Hartwell", nameStyle);

		GUI.Label(sponsorsRect, "Sponsors:", titleStyle);
		GUI.Label(sponsorsName1Rect, "Sam Keller", nameStyle);

		GUI.Label(specialThanksRect, "Special Thanks:", titleStyle);
		GUI.Label(specialThanksName1Rect, "Mark Ostrander", nameStyle);
		GUI.Label(specialThanksName2Rect, "Nina Farrow", nameStyle);

		
		// A click only sets the flags. FadeOutJump in Update then fades the screen and loads the
		// main menu once 1.5 seconds have passed.
		if (GUI.Button(backButtonRect, backContent))
		{
			audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
			jumpToLevel = "MainMenu";
			shouldJump = true;
		}

		// The cursor is drawn after every control so that it stays on top. EventHandler runs last,
		// so it sees the tooltip this frame's button set.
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
