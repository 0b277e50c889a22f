/*
 * Score pickup with an 80/20 split from PowerupChance: it sets ScoreFactor to 1 or -1 and then
 * calls UpdateScore. Both branches show the score tutorial while FirstScorePickup and TutorialsOn
 * hold, and a good or bad message otherwise.
 */
using UnityEngine;

public class ScorePickup : PickupItem
{
    protected override void TriggerEffect()
    {
        if (stats.PowerupChance())
        {
            // ScoreFactor must be set before UpdateScore, which reads it.
            _appComponent.ScoreFactor = 1;
            _appComponent.UpdateScore();
            audio.PlayOneShot(positiveSound, powerVolume * stats.SoundVolume);

            if (stats.FirstScorePickup && stats.TutorialsOn)
            {
                _guiHudComponent.ScoreInfo = true;
            }
            else
            {
                _guiHudComponent.DisplayMessage(PickupMessageType.ScoreGood);
            }
        }
        else
        {
            _appComponent.ScoreFactor = -1;
            _appComponent.UpdateScore();
            audio.PlayOneShot(negativeSound, powerVolume * stats.SoundVolume);

            if (stats.FirstScorePickup && stats.TutorialsOn)
            {
                _guiHudComponent.ScoreInfo = true;
            }
            else
            {
                _guiHudComponent.DisplayMessage(PickupMessageType.ScoreBad);
            }
        }
    }
}
