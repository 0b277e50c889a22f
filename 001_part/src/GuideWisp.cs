/*
 * Steers the lead wisp by mouse and keeps the camera, the marker and the follower count in step
 * with it. Update turns mouse deltas into a clamped CurrentMove, places the camera and the
 * "Sphere" object, and adjusts CurrentDistance from speed. FixedUpdate applies CurrentMove as
 * impulses. DecreaseFollowers arms the timers whose sounds Update plays later.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuideWisp : Wisp
{
	/// <summary>
	/// Delay after DecreaseFollowers before Update plays the crash or lose sound.
	/// </summary>
	private const float _maxTimeCount = 0.4f;

	public CharacterWisp DirectFollower;
	public List<CharacterWisp> Followers;
	public AudioClip[] hitSounds;
	public AudioClip[] wispSounds;
	public AudioClip killSound, crashSound, loseSound;

	private QuickTimer _crashTimer, _loseTimer;
	private int _followersCount;
	private const float _distIncCoeff = 12f;
	private const float _distDecCoeff = 12f;
	
	public float CurrentDistance;
	private Vector3 _oldPosition, _modelRotation, _cameraRotation;
	private Vector3 _sphereOffset;
	private GameObject _sphere;
	private Vector2 CurrentMove;
	private float _cameraHeight;
	private float _targetCameraHeight;
	private float _cameraCoefficient;
	private bool _ending;
	private bool _justPaused;
	private Vector3 _pauseVelocity;
	private Vector3 _finalMovement;
	
	/// <summary>
	/// Setting zero also drops DirectFollower, so KillTail uses it before resetting the count.
	/// </summary>
	public int FollowersCount
	{
		get{return _followersCount;}
		private set 
		{ 
			_followersCount = value;
			if(_followersCount == 0) 
			{
				DirectFollower = null;
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		_crashTimer = new QuickTimer();
		_loseTimer = new QuickTimer();
		Followers = new List<CharacterWisp>();
		IsVisible = true;
		
		FollowersCount = 0;
		CurrentDistance = stats.MaxDistance;
		DirectFollower = null;
		_oldPosition = transform.position;
		_modelRotation = new Vector3(270f, 0f, 0f);
		_targetCameraHeight = _cameraHeight = stats.MaxCameraHeight;
		// This is the cosine of CameraAngle in degrees: with 60 it is 0.5, so height 100 gives
		// camera offset (0, 100, -50).
		_cameraCoefficient = Mathf.Sin(Mathf.PI * ((90f - stats.CameraAngle) / 180f));
		_cameraRotation = new Vector3(0f, _cameraHeight, -_cameraHeight * _cameraCoefficient);
		_levelComponent.mainCamera.transform.position = transform.position + _cameraRotation;
		_oldPosition = transform.position;
		CurrentMove = Vector2.zero;
		_sphere = GameObject.Find("Sphere");
		_sphereOffset = Vector3.zero;
		_finalMovement = Vector3.zero;
		_ending = false;
	}
	
	/// <summary>
	/// Divides by the largest delta magnitude seen so far, giving -1 to 1; with MouseMax 2 and
	/// delta 3, MouseMax becomes 3 and 1 is returned. GetVertMovement shares the same MouseMax.
	/// </summary>
	private float GetHorizMovement()
	{
		float mouseX = Input.GetAxis("Mouse X");
		if(Mathf.Abs(mouseX) > stats.MouseMax) 
		{
			stats.MouseMax = Mathf.Abs(mouseX);
		}
		return mouseX / stats.MouseMax;
	}
	
	private float GetVertMovement()
	{
		float mouseY = Input.GetAxis("Mouse Y");
		if(Mathf.Abs(mouseY) > stats.MouseMax) 
		{
			stats.MouseMax = Mathf.Abs(mouseY);
		}
		return mouseY / stats.MouseMax;
	}
	
	public override void Update()
	{
		if(stats.GameStarted && !stats.GamePaused)
		{
			base.Update();
			// Each tail sound plays once, after its timer runs past _maxTimeCount.
			if(_crashTimer.On && _crashTimer.Difference() > _maxTimeCount)
			{
				_crashTimer.Stop();
				audio.PlayOneShot(crashSound, stats.soundVolumes["crash_tail"] * stats.SoundVolume);
			}
			if(_loseTimer.On && _loseTimer.Difference() > _maxTimeCount)
			{
				_loseTimer.Stop();
				audio.PlayOneShot(loseSound, stats.soundVolumes["lose_tail"] * stats.SoundVolume);
			}
			
			if(Input.GetButtonUp("Fire1") && _appComponent.Assimilate(false))
			{
				// Emitted before KillTail zeroes FollowersCount, so the burst gives ten particles
				// per follower.
				ParticleEmitter blink = GameObject.Find("Redeeming System").GetComponent<ParticleEmitter>();
				blink.Emit(FollowersCount * 10);
				KillTail(true);
				audio.PlayOneShot(killSound, stats.soundVolumes["kill_tail"] * stats.SoundVolume);
				_ending = true;
			}
			
			CurrentMove.x += GetHorizMovement() * stats.Sensitivity * stats.MouseSpeed;
			CurrentMove.y += GetVertMovement() * stats.Sensitivity * stats.MouseSpeed;
			// Caps the offset length: (30, 40) with a limit of 25 becomes (15, 20).
			if(CurrentMove.magnitude > stats.MaxSphereDistance)
			{
				CurrentMove.Normalize();
				CurrentMove *= stats.MaxSphereDistance;
			}
			
			// Scrolling forward lowers the target; the height then eases toward it by Lerp.
			_targetCameraHeight -= Input.GetAxis("Mouse ScrollWheel") * 200f;
			_targetCameraHeight = Mathf.Clamp(_targetCameraHeight, stats.MinCameraHeight, stats.MaxCameraHeight);
			if(_cameraHeight != _targetCameraHeight)
			{
				_cameraHeight = Mathf.Lerp(_cameraHeight, _targetCameraHeight, Time.deltaTime);
			}
			
			// Below MedVelocity the distance grows 12 per second, otherwise it shrinks 12, then it
			// is clamped.
			if(rigidbody.velocity.magnitude < stats.MedVelocity)
			{
				CurrentDistance += Time.deltaTime * _distIncCoeff;
			}
			else
			{
				CurrentDistance -= Time.deltaTime * _distDecCoeff;
			}
			
			// LookRotation needs a nonzero direction; this must run before _oldPosition is
			// updated.
			if(rigidbody.velocity != Vector3.zero && transform.position != _oldPosition)
			{
				Quaternion rotation = Quaternion.LookRotation(transform.position - _oldPosition);
				rotation.eulerAngles += _modelRotation;
				transform.FindChild("wisp_body").rotation = rotation;
				transform.FindChild("Armor").rotation = rotation;
			}
			
			CurrentDistance = Mathf.Clamp(CurrentDistance, stats.MinDistance, stats.MaxDistance);
		
			_cameraRotation.y = _cameraHeight;
			_cameraRotation.z = -_cameraHeight * _cameraCoefficient;
			_levelComponent.mainCamera.transform.position = transform.position + _cameraRotation;
			_oldPosition = transform.position;
			
			// The marker sits 30 units above, displaced by CurrentMove.
			_sphereOffset.x = CurrentMove.x;
			_sphereOffset.y = 30f;
			_sphereOffset.z = CurrentMove.y;
			_sphere.transform.position = transform.position + _sphereOffset;
		}
	}
		
	public void FixedUpdate()
	{
		if(stats.GameStarted && !stats.GamePaused)
		{
			// On resume, restores the velocity saved when the pause began.
			if(_justPaused)
			{
				rigidbody.velocity = _pauseVelocity;
				_justPaused = false;
			}

			_finalMovement = CurrentMove.x * transform.right + CurrentMove.y * transform.forward;
			_finalMovement *= stats.GuideSpeed * _appComponent.SpeedFactor;
			rigidbody.AddForce(_finalMovement, ForceMode.Impulse);
		}
		else if(!_justPaused)
		{
			_justPaused = true;
			_pauseVelocity = rigidbody.velocity;
			rigidbody.velocity = Vector3.zero;
		}
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		if(collision.gameObject.name == "Wall" && !_ending)
		{
			// Random.Range with int bounds excludes the upper one, so any clip may be picked.
			audio.PlayOneShot(hitSounds[Random.Range(0, hitSounds.GetLength(0))], stats.soundVolumes["hit_wall"] * stats.SoundVolume);
			audio.PlayOneShot(wispSounds[Random.Range(0, wispSounds.GetLength(0))], stats.soundVolumes["wisp"] * stats.SoundVolume);
		}
	}
	
	public void KillTail(bool assimilated)
	{
		// Reports the count before it is zeroed; only DirectFollower gets CheckDeath here.
		_appComponent.UpdateRemaining(FollowersCount, assimilated);
		DirectFollower.Assimilated = true;
		DirectFollower.CheckDeath(DirectFollower.Lives);
		Followers.Clear();
		FollowersCount = 0;
	}
	
	public void IncreaseFollowers()
	{
		FollowersCount++;
		_appComponent.UpdateCompletionLevel(FollowersCount);
	}
	
	public void DecreaseFollowers(DecreaseReason reason)
	{
		// Count and completion update first; the reason only picks which delayed sound timer
		// restarts.
		FollowersCount--;
		_appComponent.UpdateCompletionLevel(FollowersCount);
		switch(reason)
		{
			case DecreaseReason.Crash:
				_crashTimer.Reset();
			break;
			case DecreaseReason.Lost:
				_loseTimer.Reset();
			break;
		}
	}
}
