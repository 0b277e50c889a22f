/*
 * Portal that glows while the level is completed. Update plays the particles for as long as
 * _appComponent.Completed is true, and IsActive limits the tutorial or message to one showing each
 * time completion begins. Start clears IsEnabled, so the trigger inherited from PickupItem ignores
 * the guide unless something sets it again.
 */
using UnityEngine;

public class Portal : PickupItem
{
    private ParticleSystem particles;
    private bool IsActive;

    public override void Start()
    {
        base.Start();
        IsEnabled = false;
        IsActive = false;
        particles = GameObject.Find("PortalParticles").GetComponent<ParticleSystem>();
    }

    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Replaces PickupItem.Update without calling base.Update.
    /// </summary>
    public override void Update()
    {
        if (stats.GameStarted && !stats.GamePaused)
        {
            if (_appComponent.Completed)
            {
                particles.Play();
                // Play is called every frame, but the info or message only shows on the first
                // frame after completion starts.
                if (!IsActive)
                {
                    IsActive = true;
                    if (stats.FirstPortal && stats.TutorialsOn)
                    {
                        _guiHudComponent.PortalInfo = true;
                    }
                    else
                    {
                        _guiHudComponent.DisplayMessage(PickupMessageType.Portal);
                    }
                }
            }
            else
            {
                particles.Stop();
                IsActive = false;
            }
        }
    }
}
