/*
 * Options screen. Start lays out the controls around the screen centre, loads the saved settings
 * and fades in. OnGUI binds sliders and toggles directly to Stats every frame, and the Back button
 * saves, plays a click and requests a jump to MainMenu, which Update's FadeOutJump call carries
 * out.
 */
using UnityEngine;
using System;

public class GuiOptions : GuiBase {
	Rect backButtonRect;
	Rect mouseLabelRect;
	Rect mouseSliderRect;
	Rect soundLabelRect;
	Rect soundSliderRect;
	Rect musicLabelRect;
	Rect musicSliderRect;
	Rect tutorialsRect;
	Rect weatherRect;
	Rect leftMouseRect;
	Rect oneMouseRect;
	Rect rightMouseRect;
	GUIContent backContent;

	public override void Awake() {
		base.Awake ();
	}

	public override void Start() {
		base.Start ();

		// The controls are a quarter of the screen wide and are stacked at fixed pixel offsets
		// from the centre. For example, at 1920 wide they start at x = 960 - 240 = 720.
		float rectWidth = Screen.width * 0.25f;

		backButtonRect = new Rect(
			(Screen.width / 2) - (rectWidth / 2),
			Screen.height / 2 + 140,
			rectWidth,
			50);

		mouseLabelRect = new Rect(
			(Screen.width / 2) - (rectWidth / 2),
			Screen.height / 2 - 190,
			rectWidth,
			40);

		mouseSliderRect = new Rect(
			(Screen.width / 2) - (rectWidth / 2),
			Screen.height / 2 - 150,
			rectWidth,
			30);

		// The speed scale labels share the slider's row, with offsets that place them at the left
		// end, near the middle and towards the right.
		leftMouseRect = new Rect(
			(Screen.width / 2) - (rectWidth / 2),
			Screen.height / 2 - 150,
			rectWidth,
			40);

		oneMouseRect = new Rect(
			(Screen.width / 2) - (rectWidth / 3.5f),
			Screen.height / 2 - 150,
			rectWidth,
			40);

		rightMouseRect = new Rect(
			(Screen.width / 2) + (rectWidth / 2.5f),
			Screen.height / 2 - 150,
			rectWidth,
			40);

		soundLabelRect = new Rect(
			(Screen.width / 2) - (rectWidth / 2),
			Screen.height / 2 - 100,
			rectWidth,
			40);
		
		soundSliderRect = new Rect(
			(Screen.width / 2) - (rectWidth / 2),
			Screen.height / 2 - 60,
			rectWidth,
			30);
		
		musicLabelRect = new Rect(
			(Screen.width / 2) - (rectWidth / 2),
			Screen.height / 2 - 30,
			rectWidth,
			40);
		
		musicSliderRect = new Rect(
			(Screen.width / 2) - (rectWidth / 2),
			Screen.height / 2 + 10,
			rectWidth,
			30);
		
		tutorialsRect = new Rect(
			(Screen.width / 2) - (rectWidth / 2),
			Screen.height / 2 + 40,
			rectWidth / 2,
			40);
		
		weatherRect = new Rect(
			Screen.width / 2,
			Screen.height / 2 + 40,
			rectWidth,
			40);

		backContent = new GUIContent("Back", "button2");
		
		// Loaded before the first OnGUI so the controls open on the saved values.
		stats.LoadSettings();
		
		FadeIn (2.0f);
	}
	
	public override void OnGUI() {
		GUI.skin = customSkin;
		
		if (background != null) {
			GUI.DrawTexture(loadRect, background);
		}

		GUI.Label (mouseLabelRect, "Mouse speed");
		stats.MouseSpeed = GUI.HorizontalSlider(mouseSliderRect, stats.MouseSpeed, 0.1f, 5.0f);

		GUI.Label(leftMouseRect, "0.1x");
		GUI.Label(oneMouseRect, "1x");
		GUI.Label(rightMouseRect, "5x");
		
		GUI.Label (soundLabelRect, "Sound volume");
		stats.SoundVolume = GUI.HorizontalSlider(soundSliderRect, stats.SoundVolume, 0.0f, 1.0f);
		
		GUI.Label (musicLabelRect, "Music volume");
		stats.MusicVolume = GUI.HorizontalSlider(musicSliderRect, stats.MusicVolume, 0.0f, 1.0f);
		
		stats.TutorialsOn = GUI.Toggle(tutorialsRect, stats.TutorialsOn, "Show tutorials");
		
		stats.WeatherOn = GUI.Toggle(weatherRect, stats.WeatherOn, "Weather effects");
		
		if(GUI.Button (backButtonRect, backContent)) {
			// Settings are written only when Back is pressed; the sliders change Stats
			// immediately.
			stats.SaveSettings();

			audio.PlayOneShot(mouseClickSound, stats.soundVolumes["mouse_click"] * stats.SoundVolume);
			jumpToLevel = "MainMenu";
			shouldJump = true;
		}
		
		DrawCursor();
		EventHandler();
	}
	
	void Update() {
		FadeOutJump (1.5f);
	}
}
