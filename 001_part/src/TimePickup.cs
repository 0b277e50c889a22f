/*
 * Time pickup that sets TimeFactor to 1.2 or 0.8 through the 80/20 PowerupChance roll, plays the
 * matching sound and shows the time tutorial or message. Whichever branch runs, CheckTimeLimit is
 * then called to apply the new factor.
 */
using UnityEngine;

public class TimePickup : PickupItem
{
    protected override void TriggerEffect()
    {
        if (stats.PowerupChance())
        {
            _appComponent.TimeFactor = 1.2f;
            audio.PlayOneShot(positiveSound, powerVolume * stats.SoundVolume);

            if (stats.FirstTimePickup && stats.TutorialsOn)
            {
                _guiHudComponent.TimeInfo = true;
            }
            else
            {
                _guiHudComponent.DisplayMessage(PickupMessageType.TimeGood);
            }
        }
        else
        {
            _appComponent.TimeFactor = 0.8f;
            audio.PlayOneShot(negativeSound, powerVolume * stats.SoundVolume);

            if (stats.FirstTimePickup && stats.TutorialsOn)
            {
                _guiHudComponent.TimeInfo = true;
            }
            else
            {
                _guiHudComponent.DisplayMessage(PickupMessageType.TimeBad);
            }
        }

        // Runs after both branches, once TimeFactor has been set.
        _appComponent.CheckTimeLimit();
    }
}
