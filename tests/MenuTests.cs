/*
 * Covers the screens outside the level through the Play harness: the splash fade, main-menu hover
 * sound and link, the credits and quit fades, the high-score table, options saved across runs, the
 * encrypted prefs wrapper, and a scan of the game's sources for sound-volume names. Each scene
 * change is checked by its load line being absent after a fade's worth of waits and present a few
 * waits later.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void SplashFadesInAndOutThenOpensTheMainMenu()
	{
		using (Play play = new Play())
		{
			string splash = play.Run("wait 170");
			Assert.Contains("frame 1: (overlay)", splash);
			// Singleline lets .* cross lines: the output must show an empty frame followed later
			// by an overlay frame whose number starts with 1 and has two or more digits, so the
			// overlay comes back after clearing.
			Assert.Matches(new Regex("frame [0-9]+: \n.*frame 1[0-9]+: \\(overlay\\)", RegexOptions.Singleline), splash);
			Assert.DoesNotContain("load MainMenu", splash);
			Assert.Contains("load MainMenu", play.Run("wait 10"));
		}
	}

	[Fact]
	public void MainMenuHoverLinkCreditsAndQuitEachAfterItsFade()
	{
		using (Play play = new Play())
		{
			play.Run("wait 180");
			// Hovering the mouse at that point plays the main menu's hover sound at 0.3.
			Assert.Contains("sound GuiMainMenu mouseOverSound 0.3", play.Run("mouse 900 428", "wait 1"));
			// The mouse moves away first; pressing the link button makes the host print an open
			// line with the address.
			Assert.Contains("open http://www.game-site.example", play.Run("mouse 0 0", "press game-site.example", "wait 1"));
			Assert.DoesNotContain("load", play.Run("press Credits", "wait 80"));
			Assert.Contains("load CreditsMenu", play.Run("wait 10"));
			play.Run("press Back", "wait 80", "press Quit", "wait 80");
			// Quit also waits for its fade: the host has not quit after 80 waits, but within 10
			// more the output ends with the quit line and Quitted is set.
			Assert.False(play.Host.Quitted);
			Assert.EndsWith("quit\n", play.Run("wait 10"));
			Assert.True(play.Host.Quitted);
		}
	}

	[Fact]
	public void HighScoresShowTheSeededTopFiveAndResetReseedsThem()
	{
		using (Play play = new Play())
		{
			const string seeded = "Top Player: 1000000 | Almost Top Player: 750000 | Barely Top Player: 400000 | Not Top Player: 150000 | Bottom Player: 75000 | [Reset scores] | [Back]";
			Assert.Contains(seeded, play.Run("wait 180", "press \"High Scores\"", "wait 90"));
			// Writing a name under the prefs key FirstName and reloading puts it in the top row,
			// with the seeded score.
			EncryptedPlayerPrefs.SetString("FirstName", "Ann");
			Play.Stats.LoadLeaderBoard();
			Assert.Contains("Ann: 1000000", play.Run("wait 1"));
			// Resetting brings back the seeded table.
			Assert.Contains(seeded, play.Run("press \"Reset scores\"", "wait 2"));
			Assert.Contains("load MainMenu", play.Run("press Back", "wait 80"));
		}
	}

	[Fact]
	public void OptionsBackSavesThemAndTheNextRunShowsAndUsesThem()
	{
		using (Play first = new Play())
		{
			// A fresh prefs file shows every slider at 1 and both options ticked.
			Assert.Contains("Mouse speed | <1> | 0.1x | 1x | 5x | Sound volume | <1> | Music volume | <1> | [x] Show tutorials | [x] Weather effects",
				first.Run("wait 180", "press Options", "wait 90"));
			string back = first.Run("slide \"Mouse speed\" 2.5", "slide \"Sound volume\" 0.5", "slide \"Music volume\" 0.25",
				"toggle \"Show tutorials\"", "toggle \"Weather effects\"", "wait 1", "press Back", "wait 80");
			Assert.Contains("sound GuiOptions mouseClickSound 0.3", back);
			Assert.Contains("load MainMenu", back);
			using (Play second = first.Restart())
			{
				second.Run("wait 240");
				// The menu music plays at 0.7 times the saved music volume: 0.7 × 0.25 = 0.175.
				Assert.Equal(0.7f * 0.25f, Play.Find<AudioSource>("Menu Music").volume, 3);
				Assert.Contains("Mouse speed | <2.5> | 0.1x | 1x | 5x | Sound volume | <0.5> | Music volume | <0.25> | [ ] Show tutorials | [ ] Weather effects",
					second.Run("press Options", "wait 90"));
			}
		}
	}

	[Fact]
	public void CreditsShowNamesAndTitlesAndBackReturns()
	{
		using (Play play = new Play())
		{
			Assert.Contains("Game Design & | Programming: | Dana Whitford | Art: | Dana Whitford | Paul Ostrander",
				play.Run("wait 180", "press Credits", "wait 90"));
			Assert.Contains("load MainMenu", play.Run("press Back", "wait 80"));
		}
	}

	[Fact]
	public void EncryptedPrefsReadBackRejectAValueChangedBehindItsCheckAndDelete()
	{
		using (Play play = new Play())
		{
			play.Run("wait 180");
			EncryptedPlayerPrefs.SetInt("FirstScore", 5);
			EncryptedPlayerPrefs.SetFloat("MouseSns", 12.5f);
			EncryptedPlayerPrefs.SetString("FirstName", "Ann");
			Assert.Equal((5, 12.5f, "Ann"), (EncryptedPlayerPrefs.GetInt("FirstScore"), EncryptedPlayerPrefs.GetFloat("MouseSns"), EncryptedPlayerPrefs.GetString("FirstName")));

			// Writing the same keys straight through PlayerPrefs goes around the wrapper's check,
			// so each wrapped read falls back to the defaults the next assertion lists.
			PlayerPrefs.SetInt("FirstScore", 999999);
			PlayerPrefs.SetFloat("MouseSns", 99999f);
			PlayerPrefs.SetString("FirstName", "Bob");
			Assert.Equal((0, 0f, ""), (EncryptedPlayerPrefs.GetInt("FirstScore"), EncryptedPlayerPrefs.GetFloat("MouseSns"), EncryptedPlayerPrefs.GetString("FirstName")));

			EncryptedPlayerPrefs.SetInt("FirstScore", 7);
			// After DeleteKey the key is gone, and reading it gives 0.
			EncryptedPlayerPrefs.DeleteKey("FirstScore");
			Assert.False(EncryptedPlayerPrefs.HasKey("FirstScore"));
			Assert.Equal(0, EncryptedPlayerPrefs.GetInt("FirstScore"));
		}
	}

	[Fact]
	public void SoundsTableHoldsEveryNameTheScriptsRead()
	{
		using (Play play = new Play())
		{
			play.Run("wait 180");
			string root = AppContext.BaseDirectory;
			// Walks up from the test output folder until it finds a folder named 001_part.
			while (!Directory.Exists(Path.Combine(root, "001_part")))
			{
				root = Path.GetDirectoryName(root);
			}
			int names = 0;
			foreach (string file in Directory.GetFiles(Path.Combine(root, "001_part", "src"), "*.cs"))
			{
				// Captures each lowercase-and-underscore name the sources use as a soundVolumes
				// key; each must be found in the live Stats table with a volume between 0 and 1.
				foreach (Match name in Regex.Matches(File.ReadAllText(file), "soundVolumes\\[\"([a-z_]+)\"\\]"))
				{
					float volume = Play.Stats.soundVolumes[name.Groups[1].Value];
					Assert.InRange(volume, 0f, 1f);
					names++;
				}
			}
			// More than 20 uses must be found, so an empty scan fails.
			Assert.True(names > 20);
		}
	}
}
