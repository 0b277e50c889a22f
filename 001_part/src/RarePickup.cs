/*
 * When collected, turns on assimilation through the app component, plays the positive sound, then
 * shows the sword tutorial the first time (if tutorials are on) or a message otherwise.
 */
using UnityEngine;

public class RarePickup : PickupItem
{
    protected override void TriggerEffect()
    {
        _appComponent.Assimilate(true);
        audio.PlayOneShot(positiveSound, powerVolume * stats.SoundVolume);

        if (stats.FirstSwordPickup && stats.TutorialsOn)
        {
            _guiHudComponent.SwordInfo = true;
        }
        else
        {
            _guiHudComponent.DisplayMessage(PickupMessageType.Sword);
        }
    }
}
