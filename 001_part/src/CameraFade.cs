using UnityEngine;

/// <summary>
/// A colour overlay over the whole screen: SetScreenOverlayColor sets it at once, StartFade moves
/// it to a colour over some seconds, frame by frame, and OnGUI draws it while it is not
/// transparent.
/// </summary>
public class CameraFade : MonoBehaviour
{
	private Texture2D _overlay;
	private Color _color = new Color(0f, 0f, 0f, 0f);
	private Color _fadeFrom;
	private Color _fadeTo;
	private float _fadeTime;
	private float _fadeElapsed;

	void Awake()
	{
		_overlay = new Texture2D(1, 1);
		_overlay.name = "overlay";
	}

	public void SetScreenOverlayColor(Color color)
	{
		_color = color;
		_fadeTime = 0f;
	}

	public void StartFade(Color color, float seconds)
	{
		_fadeFrom = _color;
		_fadeTo = color;
		_fadeTime = seconds;
		_fadeElapsed = 0f;
	}

	void Update()
	{
		if (_fadeElapsed < _fadeTime)
		{
			_fadeElapsed += Time.deltaTime;
			_color = Color.Lerp(_fadeFrom, _fadeTo, _fadeElapsed / _fadeTime);
		}
	}

	void OnGUI()
	{
		if (_color.a > 0f)
		{
			Color previous = GUI.color;
			GUI.color = _color;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), _overlay);
			GUI.color = previous;
		}
	}
}
