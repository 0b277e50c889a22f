/*
 * Base for the menu screens, drawn with Unity's immediate-mode GUI. Start finds the Stats
 * component, hides the system cursor and works out a letterbox area from the aspect ratio, and
 * DrawCursor then draws a texture cursor in its place. A subclass leaves a screen by setting
 * jumpToLevel and shouldJump, and calls FadeOutJump from Update each frame to fade to black and
 * then load the level or quit. FadeIn must run before EventHandler, because it creates the
 * jumpTimer that EventHandler reads. EventHandler turns tooltip changes into SendMessage calls,
 * which is how the buttonNOnMouseOver sound handlers below are reached.
 */
using System;
using UnityEngine;
using System.Collections;

public class GuiBase : MonoBehaviour
{
	#region Enums
	public enum Fade
	{
		In,
		Out
	}
	#endregion

	#region Constants
	private const float NORMAL_ASPECT = 4.0f / 3.0f;
	private const float COMPUTER_WIDE_ASPECT = 16.0f / 10.0f;
	private const float EPSILON = 0.01f;
	#endregion

	#region Inspector
	public GUISkin customSkin;
	public GUISkin linkSkin;
	public Texture2D cursor;
	public int cursorSizeX = 32;
	public int cursorSizeY = 32;
	public Texture2D background;
	public AudioClip mouseOverSound;
	public AudioClip mouseClickSound;
	public GameObject cursorParticleSystem;
	#endregion

	#region Members
	protected string jumpToLevel;
	protected bool shouldJump;
	protected QuickTimer jumpTimer;

	protected string lastToolTip = " ";
	protected Rect cursorRect;
	protected Rect loadRect;
	protected Stats stats;
	protected float width;
	protected float height;
	protected float heightOffset;
	#endregion

	#region Methods
	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		stats = GameObject.Find("StatsObject").GetComponent<Stats>();
		Screen.showCursor = false;
		cursorRect = new Rect(0, 0, cursorSizeX, cursorSizeY);
		
		width = Screen.width;
		height = Screen.height;
		float aspectRatio = (float)Screen.width / Screen.height;

		// Only 4:3 and 16:10 screens are shrunk. For 1024x768, height becomes 576, so heightOffset
		// is (768 - 576) / 2 = 96. For 1280x800, height becomes 720 and the offset is 40. Any
		// other ratio keeps the full height and an offset of 0.
		if (Mathf.Abs(aspectRatio - NORMAL_ASPECT) < EPSILON)
		{
			height *= 0.75f;
		}
		else if (Mathf.Abs(aspectRatio - COMPUTER_WIDE_ASPECT) < EPSILON)
		{
			height *= 0.9f;
		}

		heightOffset = (Screen.height - height) / 2;
		// The rect starts one pixel above the offset and is two pixels taller than the area.
		loadRect = new Rect(0, heightOffset - 1, width, height + 2);
	}

	public virtual void OnGUI()
	{
	}

	protected void DrawCursor()
	{
		cursorRect.x = Input.mousePosition.x - (cursorSizeX / 2);
		// GUI coordinates start at the top left and mouse coordinates at the bottom left, so y is
		// flipped and the texture is centred on the pointer. With a 32-pixel cursor, a mouse at
		// (100, 700) on a 768-high screen gives x = 84 and y = 768 - 700 - 16 = 52.
		cursorRect.y = Screen.height - Input.mousePosition.y - (cursorSizeY / 2);
		cursorRect.width = cursorSizeX;
		cursorRect.height = cursorSizeY;

		GUI.Label(cursorRect, cursor);

		Ray particlesRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		float dist = Camera.main.farClipPlane;
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(particlesRay, out hit, dist))
		{
			Vector3 hitPoint = hit.point;
			// Only x and y come from the raycast hit; depth is fixed at 5 before the cursor
			// particle emitter is moved there.
			hitPoint.z = 5;
			cursorParticleSystem.particleEmitter.transform.position = hitPoint;
		}
	}

	/// <summary>
	/// Draws the text in the given colour at all eight neighbours of the rect, each offset pixels
	/// away, and steps round them corner by corner. The style's own colour is put back afterwards.
	/// Rect is a struct, so moving it here never changes the caller's rect.
	/// </summary>
	public static void DrawTextOutline(Rect rect, string text, float offset, GUIStyle style, Color color)
	{
		Color aux = style.normal.textColor;
		style.normal.textColor = color;

		rect.x -= offset;
		GUI.Label(rect, text, style);
		rect.y -= offset;
		GUI.Label(rect, text, style);
		rect.x += offset;
		GUI.Label(rect, text, style);
		rect.x += offset;
		GUI.Label(rect, text, style);
		rect.y += offset;
		GUI.Label(rect, text, style);
		rect.y += offset;
		GUI.Label(rect, text, style);
		rect.x -= offset;
		GUI.Label(rect, text, style);
		rect.x -= offset;
		GUI.Label(rect, text, style);
		rect.x += offset;
		rect.y -= offset;

		style.normal.textColor = aux;
	}

	public static void DrawText(Rect rect, string text, GUIStyle style, Color glowColor)
	{
		Color glowAux = style.normal.textColor;
		glowAux.a = 0.05f;
		// The halo is built from the style's own colour in three passes: alpha 0.05 at 6 pixels,
		// 0.15 at 3 and 0.25 at 1. The text is then drawn on top in glowColor.
		DrawTextOutline (rect, text, 6, style, glowAux);
		glowAux.a = 0.15f;
		DrawTextOutline (rect, text, 3, style, glowAux);
		glowAux.a = 0.25f;
		DrawTextOutline (rect, text, 1, style, glowAux);

		Color normalAux = style.normal.textColor;
		style.normal.textColor = glowColor;
		GUI.Label(rect, text, style);

		style.normal.textColor = normalAux;
	}

	/// <summary>
	/// The screen starts as opaque black and fades to clear over the given seconds. The fresh timer
	/// is what FadeOutJump and EventHandler test later.
	/// </summary>
	protected void FadeIn(float seconds)
	{
		shouldJump = false;
		jumpTimer = new QuickTimer();
		CameraFade fade = GetComponent<CameraFade>();
		fade.SetScreenOverlayColor(new Color(0f, 0f, 0f, 1f));
		fade.StartFade(new Color(0f, 0f, 0f, 0f), seconds);
	}

	/// <summary>
	/// Works in two phases. The first call after shouldJump is set starts a fade to black, which
	/// always takes 3 seconds whatever the argument, and resets the timer. Later calls, while the
	/// timer reports On, wait until its difference passes seconds and then load jumpToLevel, or
	/// quit the application if it is null.
	/// </summary>
	protected void FadeOutJump(float seconds)
	{
		if (jumpTimer != null)
		{
			if (shouldJump)
			{
				CameraFade fade = GetComponent<CameraFade>();
				fade.SetScreenOverlayColor(new Color(0f, 0f, 0f, 0f));
				fade.StartFade(new Color(0f, 0f, 0f, 1f), 3);
				shouldJump = false;
				jumpTimer.Reset();
			}
			else if (jumpTimer.On)
			{
				if (jumpTimer.Difference() > seconds)
				{
					jumpTimer.Stop();
					if (jumpToLevel == null)
					{
						Application.Quit();
					}
					else
					{
						Application.LoadLevel(jumpToLevel);
					}
				}
			}
		}
	}


	protected void EventHandler()
	{
		// Messages are sent only on Repaint and only when the tooltip has changed. For example,
		// moving onto a button with tooltip "button2" sends "button2OnMouseOver". Hover messages
		// are held back while the jump timer runs.
		if (Event.current.type == EventType.Repaint && GUI.tooltip != lastToolTip)
		{
			if (lastToolTip != string.Empty)
			{
				SendMessage(lastToolTip + "OnMouseOut", SendMessageOptions.DontRequireReceiver);
			}
			if (GUI.tooltip != string.Empty && !jumpTimer.On)
			{
				SendMessage(GUI.tooltip + "OnMouseOver", SendMessageOptions.DontRequireReceiver);
			}
			lastToolTip = GUI.tooltip;
		}
	}

	protected void button1OnMouseOver()
	{
		// Hover volume is the per-sound factor times the master sound volume. The six handlers
		// below are identical.
		audio.PlayOneShot(mouseOverSound, stats.soundVolumes["mouse_over"] * stats.SoundVolume);
	}

	protected void button2OnMouseOver()
	{
		audio.PlayOneShot(mouseOverSound, stats.soundVolumes["mouse_over"] * stats.SoundVolume);
	}

	protected void button3OnMouseOver()
	{
		audio.PlayOneShot(mouseOverSound, stats.soundVolumes["mouse_over"] * stats.SoundVolume);
	}

	protected void button4OnMouseOver()
	{
		audio.PlayOneShot(mouseOverSound, stats.soundVolumes["mouse_over"] * stats.SoundVolume);
	}

	protected void button5OnMouseOver()
	{
		audio.PlayOneShot(mouseOverSound, stats.soundVolumes["mouse_over"] * stats.SoundVolume);
	}

	protected void button6OnMouseOver()
	{
		audio.PlayOneShot(mouseOverSound, stats.soundVolumes["mouse_over"] * stats.SoundVolume);
	}

	protected void buttonOnMouseOut()
	{
	}

	public static IEnumerator FadeAudio(float timer, Fade fadeType, AudioSource source, float min, float max)
	{
		float start = fadeType == Fade.In ? min : max;
		float end = fadeType == Fade.In ? max : min;
		float i = 0.0f;
		// The step is the fraction of the fade covered per second. With timer 2 at 60 fps, each
		// frame adds about 1/120, so the fade takes about 120 frames. Lerp clamps, so the last
		// overshoot lands exactly on end.
		float step = 1.0f / timer;
		while (i <= 1.0f)
		{
			i += step * Time.deltaTime;
			source.volume = Mathf.Lerp(start, end, i);
			yield return new WaitForSeconds(Time.deltaTime);
		}
	}

	public static IEnumerator FadeLight(float timer, Fade fadeType, Light light, float min, float max)
	{
		float start = fadeType == Fade.In ? min : max;
		float end = fadeType == Fade.In ? max : min;
		float i = 0.0f;
		float step = 1.0f / timer;
		
		while (i <= 1.0f)
		{
			i += step * Time.deltaTime;
			light.intensity = Mathf.Lerp(start, end, i);
			yield return new WaitForSeconds(Time.deltaTime);
		}
		// After rising to end, the light falls back to start at the same rate. It is then switched
		// off.
		while (i >= 0.0f)
		{
			i -= step * Time.deltaTime;
			light.intensity = Mathf.Lerp(start, end, i);
			yield return new WaitForSeconds(Time.deltaTime);
		}
		if (i <= 0.0f)
			light.enabled = false;
	}

	public static void SetFireFlyColor(Color color)
	{
		color.a = 0.7f;
		GameObject sphere = GameObject.Find("Sphere");
		sphere.GetComponent<DimLight>().FireFlyLight.color = color;
		GameObject.Find("SphereParticles").GetComponent<ParticleSystem>().startColor = color;
	}
	#endregion
}
