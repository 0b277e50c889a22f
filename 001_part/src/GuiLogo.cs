/*
 * Runs the logo scene. A screen narrower than 1024 switches to the first listed resolution at
 * least 1024 wide, the scene fades in from black over one second, starts fading back to black one
 * second before LogoShowTime, then loads MainMenu.
 */
using UnityEngine;

public class GuiLogo : MonoBehaviour {
	
	public float LogoShowTime = 3.5f;
	
	QuickTimer _timer;
	bool _fadeout;
	
	Color _alphaOff;
	Color _alphaOn;
	
	// Use this for initialization
	void Start () 
		{
		if(Screen.width < 1024)
			{
			foreach(Resolution res in Screen.resolutions)
			    {
				if(res.width >=1024)
					{
					Screen.SetResolution(res.width, res.height, true);
					break;
					}
			    }
			}
		
		Screen.showCursor = false;
		_timer = new QuickTimer();
		_timer.Reset();
		
		_alphaOff = new Color(0f, 0f, 0f, 0f);
		_alphaOn = new Color(0f, 0f, 0f, 1f);
		
		CameraFade cameraScript = this.GetComponent<CameraFade>();
		cameraScript.SetScreenOverlayColor(_alphaOn);
		cameraScript.StartFade(_alphaOff, 1f);
		}

	
	// Update is called once per frame
	void Update () 
		{
		// _fadeout stops the fade-out from restarting on later frames.
		if(_timer.Difference() > LogoShowTime - 1f && !_fadeout)
			{
			CameraFade cameraScript = this.GetComponent<CameraFade>();
			cameraScript.SetScreenOverlayColor(_alphaOff);
			cameraScript.StartFade(_alphaOn, 1f);
			_fadeout = true;
			}
		if(_timer.Difference() > LogoShowTime)
			{
			_timer.Stop();
			Application.LoadLevel("MainMenu");
			}
		}
	
	}
