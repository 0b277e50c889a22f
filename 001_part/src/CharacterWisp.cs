/*
 * Drives one collectible wisp. While idle, it waits until the guide (stats.Target) is within
 * DragDistance with a clear line of sight, then joins a chain of followers that trails the guide.
 * Each FixedUpdate it refreshes its look and steers toward its own target with impulse forces,
 * which CheckLinecast and the inertia timer govern. The guide's DirectFollower and each wisp's
 * target field link the chain, so state changes ripple back along it. A wisp drops out when the
 * one ahead stops following, and it dies when the one ahead is dead. Wall hits cost lives, with a
 * short invulnerability window after each hit.
 */
using UnityEngine;

public class CharacterWisp : Wisp
{
    private int _layerMask;
    public GameObject target;
    public bool IsFollowing { get; set; }
    public bool Assimilated { get; set; }
    private bool _dead;

    public AudioClip[] hitSounds;
    public AudioClip collectSound;
    public int Type;

    public Material idleMaterial;
    public Material followMaterial;

    private Transform body;
    private Light glowLight;

    private Vector3 _lastForce;
    /// <summary>
    /// Runs while the line of sight to the target is blocked; once it runs past MaxInertiaTime, the
    /// wisp drops out of the chain.
    /// </summary>
    private QuickTimer _inertiaTimer;
    /// <summary>
    /// Starts on a hit that leaves the wisp alive; while it is on, further hits are ignored unless
    /// Assimilated is set.
    /// </summary>
    private QuickTimer _invulnerableTimer;
    private GuideWisp _guideWispComponent;

    private GuiHud _guiHudComponent;
    private bool _newForce;

    public ParticleSystem explosion;
    public ParticleSystem locator;

    public override void Awake()
    {
        base.Awake();
        _guiHudComponent = GameObject.Find("GuiObject").GetComponent<GuiHud>();
    }

    public override void Start()
    {
        base.Start();

        // _lives, stats, _levelComponent, _appComponent and the light colours are inherited from
        // Wisp.
        _lives = stats.MaxCharacterLives;
        _materialEndColor = Color.black;

        // The complement of bits 8 to 13 makes CheckLinecast test every layer except those six
        // (for example, 1 << 8 is 256).
        _layerMask = ~((1 << 8) | (1 << 9) | (1 << 10) | (1 << 11) | (1 << 12) | (1 << 13));

        IsFollowing = false;
        target = stats.Target;
        _dead = false;
        _lastForce = Vector3.zero;
        _inertiaTimer = new QuickTimer();
        _invulnerableTimer = new QuickTimer();
        Assimilated = false;
        // stats.Target must already be set when Start runs, because the guide component is read
        // from it here.
        _guideWispComponent = stats.Target.GetComponent<GuideWisp>();

        // References.
        body = transform.FindChild("wisp_body");
        glowLight = transform.FindChild("Point light").light;
        // Replaces any explosion set in the inspector with the child named "Explosion".
        explosion = transform.FindChild("Explosion").GetComponent<ParticleSystem>();

        // Set look.
        UpdateLook();
    }

    public void FixedUpdate()
    {
        // Nothing runs before the game starts or while it is paused, not even the look update.
        if (stats.GameStarted && !stats.GamePaused)
        {
            // Update look.
            UpdateLook();

            if (IsAlive())
            {
                // Get distance between both characters.
                float distance = Vector3.Distance(target.transform.position, transform.position);

                // If wisp is not already following ...
                if (!IsFollowing)
                {
                    // If wisp is within range and there's a clear path to him ...
                    if (distance <= stats.DragDistance && CheckLinecast())
                    {
                        // Check wisp max number.
                        if (_levelComponent.CheckWisp(Type, true))
                        {
                            // Start following.
                            IsFollowing = true;
                            locator.Pause();
                            locator.renderer.enabled = false;
                            audio.PlayOneShot(collectSound, stats.soundVolumes["wisp_collect"] * stats.SoundVolume);

                            _guideWispComponent.Followers.Add(this);
                            _guideWispComponent.IncreaseFollowers();
                            _inertiaTimer.Stop();

                            // The newest follower always takes the slot directly behind the guide,
                            // and a null or dead DirectFollower counts as a free slot.
                            if (_guideWispComponent.DirectFollower == null)
                            {
                                _guideWispComponent.DirectFollower = this;
                            }
                            else if (!_guideWispComponent.DirectFollower.IsAlive())
                            {
                                _guideWispComponent.DirectFollower = this;
                            }
                            else
                            {
                                // The previous direct follower now chases this wisp, so the chain
                                // runs guide, newest, then older followers.
                                _guideWispComponent.DirectFollower.target = gameObject;
                                _guideWispComponent.DirectFollower = this;
                            }
                        }
                    }
                }
                else
                {
                    transform.rotation = Quaternion.LookRotation(target.transform.position - transform.position);

                    // A target equal to the guide means this wisp is the direct follower; true
                    // lets an inertia timeout clear DirectFollower.
                    if (target == stats.Target)
                    {
                        // Process inertia.
                        ProcessInertia(true);
                    }
                    else
                    {
                        // Get target component.
                        CharacterWisp characterWisp = target.GetComponent<CharacterWisp>();

                        // If target wisp is alive ...
                        if (characterWisp.IsAlive())
                        {
                            // If target wisp is following ...
                            if (characterWisp.IsFollowing)
                            {
                                // Process inertia.
                                ProcessInertia(false);
                            }
                            else
                            {
                                // Stop following.
                                IsFollowing = false;
                                // If the wisp ahead has dropped out, this wisp releases its type
                                // slot, its place among the followers and the guide's count, then
                                // falls back to targeting the guide as an idle wisp.
                                _levelComponent.CheckWisp(Type, false);
                                locator.Play();
                                locator.renderer.enabled = true;

                                if (stats.FirstTailLose && stats.TutorialsOn)
                                {
                                    _guiHudComponent.TailLoseInfo = true;
                                }

                                _guideWispComponent.Followers.Remove(this);
                                _guideWispComponent.DecreaseFollowers(DecreaseReason.Lost);
                                target = stats.Target;
                            }
                        }
                        // Else target is dead ...
                        else
                        {
                            // If next on line is assimilated ...
                            if (characterWisp.Assimilated)
                            {
                                // This one too.
                                Assimilated = true;
                            }

                            // Check death.
                            CheckDeath(Lives);
                        }
                    }
                }
            }
        }
    }

    protected void UpdateLook()
    {
        // factor grows as lives are lost; with max 3, lives 3 gives 0, lives 1 gives 0.667 and
        // lives 0 gives 1.
        float factor = 1 - ((float)_lives / stats.MaxCharacterLives);

        // Change material.
        if (IsFollowing)
        {
            body.renderer.material = followMaterial;
        }
        else
        {
            body.renderer.material = idleMaterial;
        }

        // Change light.
        glowLight.color = Color.Lerp(lightBeginColor, lightEndColor, factor);

        // Change wisp color.
        Material material = body.renderer.material;
        // Lerps from the material's current colour toward _materialEndColor (black from Start); at
        // full lives the factor is 0 and the colour is unchanged.
        material.color = Color.Lerp(material.color, _materialEndColor, factor);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Walls are recognised by object name, not by layer or tag.
        if (collision.gameObject.name == "Wall")
        {
            if (stats.FirstTailSmash && stats.TutorialsOn)
            {
                _guiHudComponent.TailSmashInfo = true;
            }

            explosion.Emit(30);

            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // Length - 1.
            audio.PlayOneShot(hitSounds[Random.Range(0, hitSounds.GetLength(0))], stats.soundVolumes["wisp_hit_wall"] * stats.SoundVolume);
            CheckDeath(1);
        }
    }

    /// <summary>
    /// Worked example with MaxInvulnerableTime 0.5: a hit at t=0 takes 3 lives to 2 and starts the
    /// timer; a hit at t=0.3 is ignored; a hit at t=0.6 only stops the timer; the next hit costs a
    /// life again.
    /// </summary>
    public void CheckDeath(int lostLives)
    {
        if (!_dead)
        {
            // If wisp is not invulnerable or it's assimilated ...
            if (!_invulnerableTimer.On || Assimilated)
            {
                // Reduce lives.
                _lives -= lostLives;

                // If wisp has no lives left ...
                if (!IsAlive())
                {
                    // A dying follower leaves the Followers list, but CheckWisp is not called and
                    // DirectFollower is kept; the joining code treats a dead DirectFollower as
                    // free.
                    if (IsFollowing)
                    {
                        // Stop following.
                        IsFollowing = false;
                        locator.Pause();
                        locator.renderer.enabled = false;
                        _guideWispComponent.Followers.Remove(this);
                        target = stats.Target;

                        // In case of death by wall hit ...
                        if (!Assimilated)
                        {
                            _guideWispComponent.DecreaseFollowers(DecreaseReason.Crash);

                            // Check for game over.
                            _appComponent.UpdateRemaining(1, false);
                        }
                    }

                    // Die trying.
                    _dead = true;
                    UpdateLook();
                }
                else
                {
                    _invulnerableTimer.Reset();
                }
            }
            // Else check invulnerability time.
            else if (_invulnerableTimer.Difference() > stats.MaxInvulnerableTime)
            {
                _invulnerableTimer.Stop();
            }
        }
    }

    /// <summary>
    /// With the default MaxInertiaTime of 0.2, the first blocked step starts the timer, the wisp
    /// keeps coasting on its last force, and a block lasting past 0.2 s drops it; a clear step in
    /// between stops the timer.
    /// </summary>
    private void ProcessInertia(bool directFollower)
    {
        // If there's a clear path to target ...
        if (CheckLinecast())
        {
            // Possibility to get new force.
            _newForce = true;

            // Process movement.
            ProcessMovement();

            // Stop inertia timer.
            _inertiaTimer.Stop();

        }
        // Else there's an obstruction ...
        else
        {
            // No new force possible.
            _newForce = false;

            // Process movement.
            ProcessMovement();

            // If inertia timer is not on ...
            if (!_inertiaTimer.On)
            {
                // Start inertia timer.
                _inertiaTimer.Reset();
            }
            else
            {
                // Check inertia time.
                if (_inertiaTimer.Difference() > stats.MaxInertiaTime)
                {
                    // Stop following.
                    IsFollowing = false;
                    _levelComponent.CheckWisp(Type, false);
                    _guideWispComponent.Followers.Remove(this);
                    _guideWispComponent.DecreaseFollowers(DecreaseReason.Lost);
                    target = stats.Target;

                    // No more direct.
                    if (directFollower)
                    {
                        _guideWispComponent.DirectFollower = null;
                    }

                    // Stop timer.
                    _inertiaTimer.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Example: at distance 20, CurrentDistance 15 and CharacterSpeed 15, the force is the unit
    /// direction times 5 times 15, so 75 toward the target. When the wisp is closer than
    /// CurrentDistance the factor is negative and pushes it away.
    /// </summary>
    private void ProcessMovement()
    {
        // If there's a possibility to set new force ...
        if (_newForce)
        {
            // Calculate distance.
            float changingDistance = Vector3.Distance(target.transform.position, transform.position) - _guideWispComponent.CurrentDistance;

            // Calculate new force.
            _lastForce = (target.transform.position - transform.position).normalized * changingDistance * stats.CharacterSpeed;
        }

        // Applied as an impulse on every physics step; while the path is blocked, the same
        // _lastForce is reused.
        rigidbody.AddForce(_lastForce, ForceMode.Impulse);
    }

    private bool CheckLinecast()
    {
        // Casts from the target to this wisp and returns true when nothing on the masked layers
        // lies between them.
        return !Physics.Linecast(target.transform.position, transform.position, _layerMask);
    }
}
