/*
 * Reads optional save-folder, seed and Android flags from the arguments, then starts a Host and
 * hands it each standard-input line as a command until input ends or the game asks to quit.
 */
using System;
using System.IO;

/// <summary>
/// Starts the game: `dotnet run --project example -- [--data DIR] [--seed N] [--android] &lt; commands`.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string data = Path.Combine(Environment.CurrentDirectory, "save");
		int? seed = null;
		bool android = false;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--data": data = args[++i]; break;
				case "--seed": seed = int.Parse(args[++i]); break;
				case "--android": android = true; break;
				// An unrecognised argument ends the program with exit code 2 before the game
				// starts.
				default: Console.Error.WriteLine("usage: example [--data DIR] [--seed N] [--android] < commands"); return 2;
			}
		}
		var host = new Host(data, seed, android, Console.WriteLine);
		for (string line; !host.Quit && (line = Console.ReadLine()) != null;) host.Run(line);
		// Only a quit from the game prints "quit"; running out of input does not.
		if (host.Quit) Console.WriteLine("quit");
		return 0;
	}
}
