/*
 * Calls Level, AppScript and GuideWisp members directly on a generated first level to pin the
 * rules the level runs on: wisp tiers joining in order with the background indicator, the score
 * formula, and when losing wisps ends the game. Level() returns a Play already in the level, and
 * each test disposes it in a using block.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the level's jobs rest on, on a generated first level.</summary>
public class RuleTests
{
	static Play Level()
	{
		Play play = new Play();
		play.ToLevel();
		return play;
	}

	[Fact]
	public void CheckWispTakesTiersInOrderAndSetsTheIndicator()
	{
		using (Level())
		{
			Level level = Play.Find<Level>("AppObject");
			Renderer indicator = Play.Find<Renderer>("LevelBackground");
			// Tiers 1 and 2 are refused before the commons are in, and the indicator stays green.
			Assert.False(level.CheckWisp(1, true));
			Assert.False(level.CheckWisp(2, true));
			Assert.Equal("greenMaterial", indicator.sharedMaterial.name);
			for (int i = 0; i < 4; i++)
			{
				Assert.True(level.CheckWisp(0, true));
			}
			Assert.Equal("redMaterial", indicator.sharedMaterial.name);
			// A common checked with false is accepted but counts one out again, so a rare is
			// refused until another common comes in.
			Assert.True(level.CheckWisp(0, false));
			Assert.False(level.CheckWisp(1, true));
			Assert.True(level.CheckWisp(0, true));
			for (int i = 0; i < 4; i++)
			{
				Assert.True(level.CheckWisp(1, true));
			}
			Assert.Equal("blueMaterial", indicator.sharedMaterial.name);
			for (int i = 0; i < 4; i++)
			{
				Assert.True(level.CheckWisp(2, true));
			}
			Assert.Equal("completedMaterial", indicator.sharedMaterial.name);
		}
	}

	[Fact]
	public void ScoreSquaresTheFollowersTakesTheFactorAndAddsABonusForEachRun()
	{
		using (Level())
		{
			GuideWisp guide = Play.Guide;
			AppScript app = Play.App;
			foreach ((string name, int k) in new[] { ("CommonWisp", 0), ("CommonWisp", 1), ("RareWisp", 0), ("CommonWisp", 2), ("EpicWisp", 0), ("EpicWisp", 1), ("EpicWisp", 2) })
			{
				guide.Followers.Add(Engine.Objects.Where(o => o.name == name).ElementAt(k).GetComponent<CharacterWisp>());
				guide.IncreaseFollowers();
			}
			// 7² = 49, runs: two commons 2² = 4, three epics 3⁴ = 81; single wisps give nothing.
			Assert.Equal(49 + 4 + 81, app.CurrentScore);
			app.ScoreFactor = 1;
			app.UpdateScore();
			// With ScoreFactor 1 the follower count is cubed: 7³ = 343, and the run bonuses stay 4
			// + 81.
			Assert.Equal(343 + 4 + 81, app.CurrentScore);
			app.ScoreFactor = -1;
			Play.Stats.ScoreLevelCoeff = 2;
			app.UpdateScore();
			// With ScoreFactor -1 the count itself is used, and the coefficient multiplies the
			// whole: 2 × (7 + 4 + 81) = 184.
			Assert.Equal(2 * (7 + 4 + 81), app.CurrentScore);
		}
	}

	[Fact]
	public void TheGameEndsWhenHalfTheWispsAreLostButNotThroughAssimilation()
	{
		using (Level())
		{
			AppScript app = Play.App;
			app.UpdateRemaining(5, false);
			Assert.False(Play.Stats.GameOver);
			// A count reached through assimilation, the true flag, does not end the game.
			app.UpdateRemaining(1, true);
			Assert.False(Play.Stats.GameOver);
			// Reaching 0 without assimilation sets both GameOver and GamePaused.
			app.UpdateRemaining(0, false);
			Assert.True(Play.Stats.GameOver && Play.Stats.GamePaused);
		}
	}
}
