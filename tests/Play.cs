using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the program through the example's host, with its own prefs file; Run gives what the
/// commands printed.
/// </summary>
public sealed class Play : IDisposable
{
	readonly StringWriter output = new StringWriter();
	readonly string prefs;
	readonly bool ownPrefs;

	public Play(string prefsFile = null)
	{
		ownPrefs = prefsFile == null;
		prefs = prefsFile ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
		Host = new Host(output, prefs);
	}

	public Host Host { get; }

	public string Output { get { return output.ToString(); } }

	public string Run(params string[] lines)
	{
		int start = output.GetStringBuilder().Length;
		Host.Run(lines);
		return output.ToString().Substring(start);
	}

	/// <summary>The same player's next run: this one closes, a new one opens on its prefs.</summary>
	public Play Restart()
	{
		Engine.Quit();
		return new Play(prefs);
	}

	public static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	public static Stats Stats { get { return Find<Stats>("StatsObject"); } }

	public static AppScript App { get { return Find<AppScript>("AppObject"); } }

	public static GuideWisp Guide { get { return Find<GuideWisp>("Guide"); } }

	/// <summary>
	/// Moves the guide from the cell corner where it spawns, in reach of the wisps of three cells,
	/// to its cell's centre, out of reach of all.
	/// </summary>
	public static void CentreGuide()
	{
		Guide.transform.position += new Vector3(12.5f, 0f, 12.5f);
	}

	/// <summary>
	/// Splash, main menu, Start, the level generated; the first tutorial open or closed. While the
	/// tutorial holds the game, the guide is centred in its cell.
	/// </summary>
	public string ToLevel(bool disableTutorials = true)
	{
		string level = Run("wait 180", "press Start", "wait 125");
		if (Stats.TutorialsOn)
		{
			CentreGuide();
		}
		return level + (disableTutorials ? Run("press \"Disable tutorials\"", "wait 2") : "");
	}

	/// <summary>Four commons, then two rares: half the twelve wisps follow.</summary>
	public string GatherHalf()
	{
		return Run("move Guide CommonWisp#0", "wait 2", "move Guide CommonWisp#1", "wait 2", "move Guide CommonWisp#2", "wait 2",
			"move Guide CommonWisp#3", "wait 2", "move Guide RareWisp#0", "wait 2", "move Guide RareWisp#1", "wait 2");
	}

	public void Dispose()
	{
		Engine.Quit();
		if (ownPrefs)
		{
			File.Delete(prefs);
		}
	}
}
