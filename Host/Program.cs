// The start: does the Unity player's part. It registers the scenes and prefabs built in code, loads
// Login, then reads commands on standard input (see README) while the game logs to standard output.
using System;
using UnityEngine.SceneManagement;

public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.RegisterAll();
		SceneManager.LoadScene(args.Length > 0 ? args[0] : "Login");
		var commands = new Commands();
		commands.Wait(Commands.FrameTime);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			commands.Run(line);
		}
	}
}
