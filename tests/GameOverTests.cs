/*
 * Drives the game-over screen through the shared Play harness, reading back the printed screen and
 * the saved Stats. Each test sets a final score against a freshly seeded five-row leaderboard,
 * then checks where the score lands, which rows slide down, which music plays and how loud. The
 * last test follows the trial seconds from one run to the next, checking that each run's length
 * comes off them.
 */
using UnityEngine;
using Xunit;

public class GameOverTests
{
	/// <summary>
	/// Reseeds the table before loading the scene, so each call compares its score with the same
	/// five seeded rows, whatever earlier calls saved; it returns what two waits print.
	/// </summary>
	static string GameOver(Play play, int score)
	{
		Play.Stats.Score = score;
		Play.Stats.ResetLeaderBoard();
		Application.LoadLevel("GameOver");
		return play.Run("wait 2");
	}

	[Fact]
	public void ATopFiveScoreTakesATypedNameAndContinueSavesTheTable()
	{
		using (Play play = new Play())
		{
			play.Run("wait 180");
			Play.Stats.MusicVolume = 0.5f;
			string over = GameOver(play, 500000);
			Assert.Contains("load GameOver", over);
			// The name field, shown in braces, starts with the name of the row the new score
			// displaces, here the seeded third row.
			Assert.Contains("Top Player: 1000000 | Almost Top Player: 750000 | Congratulations, you are third! | {Barely Top Player} | : 500000 | Barely Top Player: 400000 | Not Top Player: 150000 | [Continue]", over);
			Assert.Contains("sound Happy unmuted", over);
			Assert.Contains("{Ann}", play.Run("type Ann", "wait 1"));
			play.Run("wait 100");
			// The expected volume is 0.2 times the music volume set above: 0.2 × 0.5 = 0.1,
			// compared to three decimals.
			Assert.Equal(0.2f * 0.5f, Play.Find<AudioSource>("Happy").volume, 3);
			Assert.Contains("load MainMenu", play.Run("press Continue", "wait 80"));
			Assert.Contains("Top Player: 1000000 | Almost Top Player: 750000 | Ann: 500000 | Barely Top Player: 400000 | Not Top Player: 150000",
				play.Run("wait 100", "press \"High Scores\"", "wait 90"));
		}
	}

	[Fact]
	public void AScoreTakesTheFirstPlaceItReachesAndLowerRowsSlideDown()
	{
		using (Play play = new Play())
		{
			play.Run("wait 180");
			Stats stats = Play.Stats;
			GameOver(play, 1000000);
			// 1000000 ties the top score and goes in with it; the seeded rows slide down one, so
			// 75000 drops out and 150000 is now fifth.
			Assert.Equal(new[] { 1000000, 1000000, 750000, 400000, 150000 }, new[] { stats.Score1, stats.Score2, stats.Score3, stats.Score4, stats.Score5 });
			Assert.Equal(("Top Player", "Top Player", "Not Top Player"), (stats.Name1, stats.Name2, stats.Name5));
			GameOver(play, 75000);
			Assert.Equal(new[] { 1000000, 750000, 400000, 150000, 75000 }, new[] { stats.Score1, stats.Score2, stats.Score3, stats.Score4, stats.Score5 });
			// 75000 ties the seeded fifth row and takes it, and the field again starts with the
			// displaced row's name.
			Assert.Contains("{Bottom Player}", Engine.Screen);
			GameOver(play, 80000);
			// 80000 beats the seeded 75000 but not 150000, so it becomes row five.
			Assert.Equal(new[] { 150000, 80000 }, new[] { stats.Score4, stats.Score5 });
			stats.MusicVolume = 0.5f;
			// 1000 is below every seeded row, so the table stays as seeded and the screen shows
			// the low-score line instead of a name field.
			string below = GameOver(play, 1000);
			Assert.Equal(new[] { 150000, 75000 }, new[] { stats.Score4, stats.Score5 });
			Assert.Contains("You did only 1000 points...", below);
			Assert.Contains("sound Sad unmuted", below);
			play.Run("wait 100");
			Assert.Equal(0.2f * 0.5f, Play.Find<AudioSource>("Sad").volume, 3);
			// A score of zero gets its own line.
			Assert.Contains("You got no points...", GameOver(play, 0));
		}
	}

	[Fact]
	public void TrialSecondsStartAt1800AndEachRunTakesItsLength()
	{
		using (Play first = new Play())
		{
			first.Run("wait 180");
			Assert.Equal(1800f, Play.Stats.timeTrial);
			first.Run("wait 500");
			using (Play second = first.Restart())
			{
				// The remaining trial seconds are saved under the prefs key "MouseSns", and the
				// next run loads that value into timeTrial.
				float left = EncryptedPlayerPrefs.GetFloat("MouseSns");
				// After the first run's waits the saved value is about 10.06 below 1800, compared
				// to one decimal.
				Assert.Equal(1800f - 10.06f, left, 1);
				second.Run("wait 180");
				Assert.Equal(left, Play.Stats.timeTrial);
				second.Run("wait 250", "quit");
				// Quitting saves again, taking the second run's length off the value it loaded.
				Assert.Equal(left - 5.06f, EncryptedPlayerPrefs.GetFloat("MouseSns"), 1);
			}
		}
	}
}
