using System;

/// <summary>
/// Starts the game: loads "Logo" and reads the commands of the README from standard input. End
/// of input closes the window. Settings and scores go to the file named by PLAYERPREFS.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Host host = new Host(Console.Out, Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt");
		host.Run(Console.In);
	}
}
