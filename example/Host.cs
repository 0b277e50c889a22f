/*
 * Drives the stub Engine from text commands: the constructor resets it, opens the prefs file,
 * sends its reports to the output and loads Logo. Each command line is split into words and
 * dispatched. Screen actions are queued only when the current Engine.Screen shows their target,
 * and wait runs frames and prints the screen whenever it changes. Object commands address
 * Engine.Objects by NAME or NAME#K.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part: registers the scenes, loads the first, and runs frames and input from
/// commands, printing scene loads, each changed screen, sounds, URLs and the quit.
/// </summary>
public class Host
{
	readonly TextWriter output;
	/// <summary>
	/// The screen last printed; Frame compares each new screen against it, so unchanged frames
	/// print nothing.
	/// </summary>
	List<string> shown = new List<string>();

	public Host(TextWriter output, string prefsPath)
	{
		this.output = output;
		// Reset must come first because it sets Report back to a no-op; assigning Report after it,
		// and before LoadScene, lets the load line reach the output.
		Engine.Reset();
		PlayerPrefs.Open(prefsPath);
		Engine.Report = output.WriteLine;
		Scenes.Register();
		Engine.LoadScene("Logo");
	}

	public bool Quitted { get { return Engine.Quitted; } }

	/// <summary>Runs commands, one a line, until they end or the program quits.</summary>
	public void Run(TextReader input)
	{
		string line;
		while (!Engine.Quitted && (line = input.ReadLine()) != null)
		{
			Command(line);
		}
		// Engine.Quit does nothing once the engine has quit, so a quit command is not reported
		// twice, and end of input quits here.
		Engine.Quit();
	}

	/// <summary>
	/// Unlike Run(TextReader), this ends without quitting, and lines after a quit are skipped.
	/// </summary>
	public void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			if (!Engine.Quitted)
			{
				Command(line);
			}
		}
	}

	/// <summary>
	/// A double quote toggles quoting and is dropped; spaces inside quotes stay, and "" gives an
	/// empty word, so type "a b" splits into type and a b.
	/// </summary>
	static List<string> Split(string line)
	{
		List<string> words = new List<string>();
		string word = null;
		bool quoted = false;
		foreach (char c in line)
		{
			if (c == '"')
			{
				quoted = !quoted;
				word = word ?? "";
			}
			else if (char.IsWhiteSpace(c) && !quoted)
			{
				if (word != null)
				{
					words.Add(word);
				}
				word = null;
			}
			else
			{
				word = (word ?? "") + c;
			}
		}
		if (word != null)
		{
			words.Add(word);
		}
		return words;
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>NAME is the first scene object of that name, NAME#K the K-th.</summary>
	static GameObject Find(string reference)
	{
		// Only the last # counts, and only after the first character; a suffix that is not a
		// number leaves the whole reference as the name, with index 0.
		int hash = reference.LastIndexOf('#');
		int index = 0;
		if (hash > 0 && int.TryParse(reference.Substring(hash + 1), out index))
		{
			reference = reference.Substring(0, hash);
		}
		foreach (GameObject o in Engine.Objects)
		{
			// index drops only on a name match, so wisp#2 returns the third object named wisp.
			if (o.name == reference && index-- == 0)
			{
				return o;
			}
		}
		return null;
	}

	bool Shown(bool found, string what)
	{
		if (!found)
		{
			output.WriteLine("nothing to act on: no " + what + " on the screen");
		}
		return found;
	}

	public void Command(string line)
	{
		List<string> w = Split(line);
		if (w.Count == 0)
		{
			return;
		}
		string arg = w.Count > 1 ? w[1] : "";
		switch (w[0])
		{
			case "wait":
				for (int i = int.Parse(arg); i > 0 && !Engine.Quitted; i--)
				{
					Frame();
				}
				break;
			case "press":
				// Queued actions are consumed by the next frame, which clears them after OnGUI.
				if (Shown(Engine.Screen.Contains("[" + arg + "]"), "button " + arg))
				{
					Engine.Presses.Add(arg);
				}
				break;
			case "type":
				if (Shown(Engine.Screen.Exists(t => t.StartsWith("{")), "text field"))
				{
					Engine.Typed = arg;
				}
				break;
			case "slide":
				if (Shown(Engine.Screen.Contains(arg), "label " + arg))
				{
					Engine.Slides[arg] = Number(w[2]);
				}
				break;
			case "toggle":
				if (Shown(Engine.Screen.Contains("[x] " + arg) || Engine.Screen.Contains("[ ] " + arg), "toggle " + arg))
				{
					Engine.Toggles.Add(arg);
				}
				break;
			case "key":
				Engine.KeysUp.Add((KeyCode)Enum.Parse(typeof(KeyCode), arg));
				break;
			case "button":
				Engine.ButtonsUp.Add(arg);
				break;
			case "axis":
				Engine.Axes[arg] = Number(w[2]);
				break;
			case "mouse":
				Engine.Mouse = new Vector3(Number(w[1]), Number(w[2]), 0f);
				break;
			case "move":
				Move(w);
				break;
			case "touch":
			case "hit":
				Contact(w);
				break;
			case "list":
				List(arg);
				break;
			case "quit":
				Engine.Quit();
				break;
			default:
				output.WriteLine("unknown command: " + w[0]);
				break;
		}
	}

	void Frame()
	{
		Engine.Frame();
		if (!Engine.Quitted && !Engine.Screen.SequenceEqual(shown))
		{
			shown = Engine.Screen;
			output.WriteLine("frame " + Engine.FrameCount + ": " + string.Join(" | ", shown));
		}
	}

	void Move(List<string> w)
	{
		GameObject obj = Find(w[1]);
		// With three words, the object moves onto another object's position; otherwise words 2 to
		// 4 are x, y and z.
		GameObject target = w.Count == 3 ? Find(w[2]) : null;
		if (obj == null || (w.Count == 3 && target == null))
		{
			output.WriteLine("nothing to act on: no object " + (obj == null ? w[1] : w[2]));
			return;
		}
		obj.transform.position = target != null ? target.transform.position : new Vector3(Number(w[2]), Number(w[3]), Number(w[4]));
	}

	void Contact(List<string> w)
	{
		GameObject obj = Find(w[1]);
		GameObject other = Find(w[2]);
		if (obj == null || other == null)
		{
			output.WriteLine("nothing to act on: no object " + (obj == null ? w[1] : w[2]));
		}
		else if (w[0] == "touch")
		{
			Engine.Touch(obj, other);
		}
		else
		{
			Engine.Hit(obj, other);
		}
	}

	void List(string name)
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (GameObject o in Engine.Objects)
		{
			// k counts the earlier objects of the same name, so each printed NAME#K is what Find
			// resolves back to this object.
			counts.TryGetValue(o.name, out int k);
			counts[o.name] = k + 1;
			if (name == "" || o.name == name)
			{
				output.WriteLine(o.name + "#" + k + " " + o.transform.position);
			}
		}
		if (name != "" && !counts.ContainsKey(name))
		{
			output.WriteLine("nothing to act on: no object " + name);
		}
	}
}
