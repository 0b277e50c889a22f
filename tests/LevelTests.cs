/*
 * Plays through the level scene with the Play harness: starting a level, steering, gathering
 * wisps, pickups, the portal and score screen, the clock running out, crashing the chain, pausing,
 * tutorials, weather and screen layout. Each test issues commands and waits, then checks the
 * printed output and live objects found by name. RainSeed finds the first seed whose first two
 * Random draws are 11 or 12 out of 0–12 and then at least 30 out of 0–99; the weather test sets
 * that seed before starting a level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	[Fact]
	public void StartGeneratesTheFirstLevelAfterItsFadeWithItsHud()
	{
		using (Play play = new Play())
		{
			// Start waits for its fade: the map is not loaded after 95 waits, but it is within 30
			// more.
			Assert.DoesNotContain("load GameMap", play.Run("wait 180", "press Start", "wait 95"));
			Assert.Contains("load GameMap", play.Run("wait 30"));
			// Centring moves the guide out of reach of every wisp before the tutorial is closed
			// and play resumes.
			Play.CentreGuide();
			string hud = play.Run("press \"Disable tutorials\"", "wait 2");
			// The HUD must read level 1, a total of 0 and a current score of 0; the whole output
			// is given as the failure message.
			Assert.True(hud.Contains("1 | Total: 0 | Now: 0"), play.Output);
			string list = play.Run("list");
			// The suffix after # is an index. Index 3 is present and 4 absent for commons, so
			// there are four commons, and no rare item appears on this first level.
			foreach (string name in new[] { "Guide#0", "CommonWisp#3", "RareWisp#3", "EpicWisp#3", "Time Item#0", "Speed Item#0", "Score Item#0", "Portal Item#0", "Wall#0", "Game Terrain#0", "Wall Tile#0", "Tree#0" })
			{
				Assert.Contains(name, list);
			}
			Assert.DoesNotContain("CommonWisp#4", list);
			Assert.DoesNotContain("Rare Item", list);
			Assert.Equal(25, Play.Find<Level>("AppObject").LevelWidth);
			Assert.Equal(1f, Play.Find<Renderer>("WispProgress").sharedMaterial.GetFloat("_CutOff"));
			play.Run("wait 500");
			float cutOff = Play.Find<Renderer>("TimeProgress").sharedMaterial.GetFloat("_CutOff");
			// The time bar's cut-off falls linearly from 1 toward -0.1 as App.Time goes over 120 ×
			// 1.25 = 150; after 500 waits it must lie between -0.1 and -0.02, near its end.
			Assert.Equal(Mathf.Lerp(1f, -0.1f, Play.App.Time / (120f * 1.25f)), cutOff, 4);
			Assert.InRange(cutOff, -0.1f, -0.02f);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void MouseAxesSteerTheGuideAndTheCameraFollows()
	{
		using (Play play = new Play())
		{
			play.ToLevel();
			Vector3 start = Play.Guide.transform.position;
			play.Run("axis \"Mouse X\" 0.5", "wait 50", "axis \"Mouse X\" 0", "axis \"Mouse Y\" 0.5", "wait 50");
			Vector3 moved = Play.Guide.transform.position;
			// Mouse X alone for 50 waits, then Mouse Y alone for 50, must each carry the guide
			// more than 10 along its axis.
			Assert.True(moved.x > start.x + 10f && moved.z > start.z + 10f);
			Vector3 camera = Camera.main.transform.position;
			// The camera keeps the guide's x and sits above it and behind it in z, while the light
			// sphere stays exactly 30 above the guide.
			Assert.Equal(moved.x, camera.x, 3);
			Assert.True(camera.y > moved.y && camera.z < moved.z);
			Assert.Equal(moved.y + 30f, GameObject.Find("Sphere").transform.position.y, 3);
		}
	}

	[Fact]
	public void WispsJoinInTierOrderScoreWithRunBonusesAndOpenThePortalAtHalf()
	{
		using (Play play = new Play())
		{
			play.ToLevel(false);
			play.Run("press Continue", "wait 2");
			// A rare wisp cannot join before the commons are in, so touching it plays no collect
			// sound.
			Assert.DoesNotContain("RareWisp collectSound", play.Run("move Guide RareWisp#0", "wait 2"));
			string commons = play.Run("move Guide CommonWisp#0", "wait 2", "move Guide CommonWisp#1", "wait 2", "move Guide CommonWisp#2", "wait 2", "move Guide CommonWisp#3", "wait 2");
			// Splitting on the sound line gives one more piece than it has occurrences, so four
			// sounds give five pieces.
			Assert.Equal(4, commons.Split("sound CommonWisp collectSound 0.7").Length - 1);
			// Four followers squared is 16, plus the four-common run bonus 2⁴ = 16, so the current
			// score reads 32.
			Assert.Contains("Now: 32", commons);
			Assert.Equal("redMaterial", Play.Find<Renderer>("LevelBackground").sharedMaterial.name);
			Assert.False(Play.App.Completed);
			// Two rares bring six followers: 6² = 36, plus 16 for the commons and 2³ = 8 for the
			// rares, gives 60. Six of twelve wisps also marks the level completed at 50 and opens
			// the portal tutorial.
			string rares = play.Run("move Guide RareWisp#0", "wait 2", "move Guide RareWisp#1", "wait 2");
			Assert.Contains("Now: 60", rares);
			Assert.Contains("(PortalTutorial) | [Continue] | [Disable tutorials]", rares);
			Assert.True(Play.App.Completed);
			Assert.Equal(50f, Play.App.CompletionLevel);
			Assert.Equal(6, Play.Guide.Followers.Count);
		}
	}

	[Fact]
	public void PickupsApplyTheirRollWithItsMessage()
	{
		using (Play play = new Play())
		{
			play.Run("wait 180");
			Play.Stats.CurrentLevel = 1;
			Play.Stats.LastLevelCompletion = 100f;
			play.ToLevel();
			AppScript app = Play.App;
			string time = play.Run("touch \"Time Item\" Guide", "wait 1");
			// Each pickup rolls good or bad; the test reads the factor that was set and expects
			// the message and sound for that outcome, good meaning a time factor of 1.2.
			Assert.Contains(app.TimeFactor == 1.2f ? "(TimeGoodMessage)" : "(TimeBadMessage)", time);
			Assert.Contains(app.TimeFactor == 1.2f ? "sound Time Item positiveSound 0.7" : "sound Time Item negativeSound 0.7", time);
			// The 70 waits let the earlier message close before the next touch, as the final check
			// on the last frame shows.
			string speed = play.Run("wait 70", "touch \"Speed Item\" Guide", "wait 1");
			Assert.Contains(app.SpeedFactor == 1.3f ? "(SpeedGoodMessage)" : "(SpeedBadMessage)", speed);
			Color firefly = Play.Find<DimLight>("Sphere").FireFlyLight.color;
			// A good speed roll makes the firefly light greener than it is red; a bad one does
			// not.
			Assert.Equal(app.SpeedFactor == 1.3f, firefly.g > firefly.r);
			string score = play.Run("wait 70", "touch \"Score Item\" Guide", "wait 1");
			Assert.Contains(app.ScoreFactor == 1 ? "(ScoreGoodMessage)" : "(ScoreBadMessage)", score);
			// The rare item gives its message once; touching it again plays no sound.
			Assert.Contains("(SwordMessage)", play.Run("wait 70", "touch \"Rare Item\" Guide", "wait 1"));
			Assert.DoesNotContain("sound", play.Run("touch \"Rare Item\" Guide", "wait 70"));
			Assert.DoesNotContain("Message)", play.Output.Split('\n').Last(l => l.StartsWith("frame")));
		}
	}

	[Fact]
	public void TeleportScoresShowsTheScoreScreenAndContinueOpensTheNextLevel()
	{
		using (Play play = new Play())
		{
			play.Run("wait 180");
			Play.Stats.MusicVolume = 0.5f;
			play.ToLevel();
			// Half the wisps make the score 60 and open the portal, which Fire1 at the portal then
			// uses.
			play.GatherHalf();
			Assert.Contains("Portal activated...", play.Run("move Guide \"Portal Item\"", "button Fire1", "wait 100"));
			Assert.Contains("This level: 60 | Best level: 60 | Sword chance: 0.00% | Total score: 60 ! | [Continue]", play.Run("wait 60"));
			Assert.Equal(0.2f * 0.5f, Play.Find<AudioSource>("Happy").volume, 3);
			Assert.Equal(60, Play.Stats.Score);
			string next = play.Run("press Continue", "wait 100");
			Assert.Contains("load GameMap", next);
			Assert.Contains("2 | Total: 60 | Now: 0", next);
			// After Continue the HUD reads level 2 with 60 carried into Total, and Stats hold
			// CurrentLevel 1 and ScoreLevelCoeff 2.
			Assert.Equal((1, 2f), (Play.Stats.CurrentLevel, Play.Stats.ScoreLevelCoeff));
		}
	}

	[Fact]
	public void TimeRunningOutSoundsTheHurryThenEndsTheGame()
	{
		using (Play play = new Play())
		{
			play.ToLevel();
			// No hurry cue sounds in the first 6700 waits; within the next 100 come the Hurry
			// music, the Clock and the gong, in that order.
			Assert.DoesNotContain("Hurry", play.Run("wait 6700"));
			string hurry = play.Run("wait 100");
			Assert.Contains("sound Hurry unmuted\nsound Clock unmuted\nsound Gong gong 0.9", hurry);
			string end = play.Run("wait 900");
			Assert.Contains("Time's up!", end);
			Assert.Contains("load GameOver", end);
		}
	}

	[Fact]
	public void CrashingTheChainUntilHalfIsLostEndsTheGame()
	{
		using (Play play = new Play())
		{
			play.ToLevel();
			play.GatherHalf();
			// The last follower gathered, the second rare, is the one directly behind the guide,
			// so the hits below go to RareWisp#1.
			Assert.Same(Play.Guide.Followers[5], Play.Guide.DirectFollower);
			// These four hits play the rare's hit sound but lose too few wisps to end the game.
			string crash = play.Run("hit RareWisp#1 Wall", "wait 30", "hit RareWisp#1 Wall", "hit RareWisp#1 Wall", "wait 30", "hit RareWisp#1 Wall", "wait 1");
			Assert.Contains("sound RareWisp hitSounds 0.6", crash);
			Assert.False(Play.Stats.GameOver);
			play.Run("hit RareWisp#1 Wall", "wait 5");
			// The fifth hit leaves 6 of the twelve wisps, half, and that sets GameOver.
			Assert.Equal(6, Play.App.RemainingWisps);
			Assert.True(Play.Stats.GameOver);
			string end = play.Run("wait 200");
			Assert.Contains("You led your followers into the trees...", end);
			Assert.Contains("load GameOver", end);
		}
	}

	[Fact]
	public void PauseStopsTheClockAndOffersResumeAndMainMenu()
	{
		using (Play play = new Play())
		{
			play.ToLevel();
			Assert.Contains("(GameMenuImage) | [Resume game] | [Main menu]", play.Run("wait 50", "key Escape", "wait 1"));
			play.Run("wait 500", "press \"Resume game\"", "wait 51");
			// App.Time, compared at zero decimals, must read 148; the 500 waits spent in the pause
			// menu are not counted.
			Assert.Equal(150f - 2f, Play.App.Time, 0);
			Assert.Contains("load MainMenu", play.Run("key Escape", "wait 1", "press \"Main menu\"", "wait 200"));
		}
	}

	[Fact]
	public void FirstTutorialsCloseWithContinueOrDisableAndStayOffNextRun()
	{
		using (Play first = new Play())
		{
			// Without disabling, the first tutorial holds the level open with both buttons
			// offered.
			Assert.Contains("(FirstTutorial) | [Continue] | [Disable tutorials]", first.ToLevel(false));
			Assert.Contains("Please shake the mouse as fast as you can", first.Run("press Continue", "wait 2"));
			Assert.Contains("(TimeTutorial) | [Continue] | [Disable tutorials]", first.Run("touch \"Time Item\" Guide", "wait 2"));
			Assert.Contains("1 | Total: 0", first.Run("press \"Disable tutorials\"", "wait 2"));
			Assert.False(Play.Stats.TutorialsOn);
			// Disabling was saved to prefs, so the restarted run on the same prefs opens no
			// tutorial, while the shake prompt still shows.
			using (Play second = first.Restart())
			{
				string level = second.ToLevel(false);
				Assert.DoesNotContain("Tutorial", level);
				Assert.Contains("1 | Total: 0 | Now: ", level);
				Assert.Contains("Please shake the mouse as fast as you can", level);
			}
		}
	}

	/// <summary>
	/// Changes Random.seed while searching; the caller sets it again to the seed returned. The loop
	/// has no bound and ends only when a seed passes.
	/// </summary>
	static int RainSeed()
	{
		for (int seed = 0; ; seed++)
		{
			Random.seed = seed;
			int environment = Random.Range(0, 13);
			if ((environment == 11 || environment == 12) && Random.Range(0, 100) >= 30)
			{
				return seed;
			}
		}
	}

	[Fact]
	public void WeatherOnBringsRainFogFrogsAndLightningAndOffBringsNone()
	{
		// Runs the same rainy seed twice, once with weather on and once with it off.
		foreach (bool weather in new[] { true, false })
		{
			using (Play play = new Play())
			{
				play.Run("wait 180");
				Play.Stats.WeatherOn = weather;
				Random.seed = RainSeed();
				string level = play.ToLevel();
				ParticleEmitter rain = GameObject.Find("Rain Storm").GetComponentInChildren<ParticleEmitter>();
				Light lightning = Play.Find<Level>("AppObject").lightningLight;
				bool flashed = false;
				// Samples the lightning light after each of 300 single waits, since a flash shows
				// only on frames where the light is enabled with positive intensity.
				for (int i = 0; i < 300; i++)
				{
					play.Run("wait 1");
					flashed |= lightning.enabled && lightning.intensity > 0f;
				}
				// With weather on, the level plays rain and frogs, the rain and fog emitters run
				// and lightning flashes; with it off, none of these happen.
				Assert.Equal(weather, level.Contains("sound Rain rain 0.5") && level.Contains("sound Frogs frogs"));
				Assert.Equal(weather, rain.enabled && GameObject.Find("Fog").GetComponentInChildren<ParticleEmitter>().enabled);
				Assert.Equal(weather, flashed);
				// Snow stays off either way on this seed.
				Assert.False(GameObject.Find("Snow Storm").GetComponentInChildren<ParticleEmitter>().enabled);
			}
		}
	}

	[Fact]
	public void ScreenBandsPlanesFireflyAndInfoMessagesFitTheScreen()
	{
		using (Play play = new Play())
		{
			play.Run("wait 180");
			// The menu already narrows the camera to start at 0.125 of the screen height.
			Assert.Equal(0.125f, Camera.main.rect.y);
			play.ToLevel();
			Rect band = Camera.main.rect;
			// In the level the camera covers the full width and the middle 0.75 of the height,
			// from 0.125 to 0.875.
			Assert.Equal((0f, 0.125f, 1f, 0.75f), (band.x, band.y, band.width, band.height));
			Assert.Equal(0.75f, GameObject.Find("TimeProgress").transform.localScale.x, 3);
			DimLight firefly = Play.Find<DimLight>("Sphere");
			Color color = firefly.FireFlyLight.color;
			// At rest the firefly is bluer than red and redder than green, with alpha 0.7.
			Assert.True(color.b > color.r && color.r > color.g && color.a == 0.7f);
			play.Run("axis \"Mouse X\" 1", "wait 100");
			// After 100 waits of Mouse X shaking, the light range lies between 10.5 and 20, and
			// the glow particle size matches it.
			Assert.InRange(firefly.FireFlyLight.range, 10.5f, 20f);
			Assert.Equal(firefly.FireFlyLight.range, Play.Find<ParticleSystem>("Sphere Glow").startSize);
			Assert.Contains("Please shake the mouse as fast as you can", play.Output);
			// The shake prompt has left the last frame after 400 more waits.
			Assert.DoesNotContain("Please shake", play.Run("wait 400").Split('\n').Last(l => l.StartsWith("frame")));
		}
	}
}
