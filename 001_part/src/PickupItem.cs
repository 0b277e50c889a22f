/*
 * Base class for collectibles that act once. When an object named "Guide" enters the trigger while
 * IsEnabled is set, the subclass's TriggerEffect runs, then the item hides itself and disables, so
 * later entries do nothing. Update passes to the base class only while the game is running and not
 * paused.
 */
using UnityEngine;

public class PickupItem : Entity
{
    public bool IsEnabled;
    public AudioClip positiveSound;
    public AudioClip negativeSound;
    protected float powerVolume;

    protected const float messageTimeout = 2;
    protected const float tutorialTimeout = 10;
    protected const float infoTimeout = 10;

    protected GuiHud _guiHudComponent;

    public enum PickupMessageType
    {
        Portal,
        Sword,
        ScoreGood,
        ScoreBad,
        SpeedGood,
        SpeedBad,
        TimeGood,
        TimeBad
    }

    public PickupItem()
    {
        IsEnabled = true;
        IsVisible = true;
    }

    public override void Awake()
    {
        base.Awake();
        // Reads from stats.soundVolumes, so the volume table must be loaded before Awake; a
        // missing "power_up" key makes the dictionary lookup throw.
        powerVolume = stats.soundVolumes["power_up"];
        _guiHudComponent = GameObject.Find("GuiObject").GetComponent<GuiHud>();
    }

    public override void Update()
    {
        if (stats.GameStarted && !stats.GamePaused)
        {
            base.Update();
        }
    }

    protected virtual void TriggerEffect()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (IsEnabled && other.gameObject.name == "Guide")
        {
            // The effect runs before the item is hidden and disabled.
            TriggerEffect();
            SetVisibility(false);
            IsEnabled = false;
        }
    }
}
