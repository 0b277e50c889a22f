/*
 * Speed pickup that sets SpeedFactor to 1.3 or 0.6 through the 80/20 PowerupChance roll. It also
 * tints the fireflies by hue (130 when good, 0 when bad) and plays the matching sound. Start sets
 * the initial hue to 290. A tutorial shows the first time (if tutorials are on), a message
 * otherwise.
 */
using UnityEngine;

public class SpeedPickup : PickupItem
{
    public override void Start()
    {
        base.Start();
        GuiBase.SetFireFlyColor(new ColorHSV(290, 0.4f, 1).ToColor());
    }

    protected override void TriggerEffect()
    {
        if (stats.PowerupChance())
        {
            _appComponent.SpeedFactor = 1.3f;
            GuiBase.SetFireFlyColor(new ColorHSV(130, 0.4f, 1).ToColor());
            audio.PlayOneShot(positiveSound, powerVolume * stats.SoundVolume);

            if (stats.FirstSpeedPickup && stats.TutorialsOn)
            {
                _guiHudComponent.SpeedInfo = true;
            }
            else
            {
                _guiHudComponent.DisplayMessage(PickupMessageType.SpeedGood);
            }
        }
        else
        {
            _appComponent.SpeedFactor = 0.6f;
            GuiBase.SetFireFlyColor(new ColorHSV(0, 0.4f, 1).ToColor());
            audio.PlayOneShot(negativeSound, powerVolume * stats.SoundVolume);

            if (stats.FirstSpeedPickup && stats.TutorialsOn)
            {
                _guiHudComponent.SpeedInfo = true;
            }
            else
            {
                _guiHudComponent.DisplayMessage(PickupMessageType.SpeedBad);
            }
        }
    }
}
