// A stand-in for the Unity engine: the immediate-mode GUI. It records what each OnGUI draws
// (labels, buttons, toggles, text fields, slider values, textures by name) and takes the host's
// queued clicks, typed text, slider values and toggles.
using System.Globalization;

namespace UnityEngine
{
	public enum EventType
	{
		Repaint
	}

	public class Event
	{
		public EventType type = EventType.Repaint;

		public static Event current { get; } = new Event();
	}

	public class GUIContent
	{
		public string text;
		public string tooltip;

		public GUIContent(string text, string tooltip)
		{
			this.text = text;
			this.tooltip = tooltip;
		}
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUISkin : Object
	{
	}

	public static class GUI
	{
		static string lastLabel;

		public static GUISkin skin { get; set; }

		public static Color color { get; set; } = Color.white;

		/// <summary>The tooltip of the button under the mouse, once that button is drawn.</summary>
		public static string tooltip { get; set; } = string.Empty;

		static void Draw(string text)
		{
			Engine.drawn.Add(text);
		}

		public static void Label(Rect position, string text)
		{
			lastLabel = text;
			Draw(text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Label(position, text);
		}

		public static void Label(Rect position, Texture image)
		{
			DrawTexture(position, image);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			if (image != null && !string.IsNullOrEmpty(image.name))
			{
				Draw("(" + image.name + ")");
			}
		}

		/// <summary>True when the host queued a press of this text.</summary>
		public static bool Button(Rect position, GUIContent content)
		{
			Draw("[" + content.text + "]");
			if (position.Contains(new Vector3(Engine.Mouse.x, Screen.height - Engine.Mouse.y, 0f)))
			{
				tooltip = content.tooltip;
			}
			return Engine.Presses.Remove(content.text);
		}

		/// <summary>Takes a value queued for the label drawn just before it.</summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			if (lastLabel != null && Engine.Slides.TryGetValue(lastLabel, out float queued))
			{
				Engine.Slides.Remove(lastLabel);
				value = Mathf.Clamp(queued, leftValue, rightValue);
			}
			Draw("<" + value.ToString("0.##", CultureInfo.InvariantCulture) + ">");
			return value;
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			if (Engine.Toggles.Remove(text))
			{
				value = !value;
			}
			Draw((value ? "[x] " : "[ ] ") + text);
			return value;
		}

		public static string TextField(Rect position, string text, GUIStyle style)
		{
			if (Engine.Typed != null)
			{
				text = Engine.Typed;
				Engine.Typed = null;
			}
			Draw("{" + text + "}");
			return text;
		}

		public static void SetNextControlName(string name)
		{
		}

		public static void FocusControl(string name)
		{
		}
	}
}
