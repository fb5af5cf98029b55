// The player program: starts the game and reads typed commands from standard input, one a line
// (press NAME, tap X Y, wait SECONDS, back, suspend, screen, quit). An optional argument names a
// file in which PlayerPrefs are kept between runs.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Device.Start(args.Length > 0 ? args[0] : null);
		string line;
		while (!Engine.hasQuit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 2);
			string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
			if (words[0] == "quit")
				break;
			switch (words[0])
			{
				case "press":
					if (!Device.Press(argument))
						Console.WriteLine("no button " + argument);
					break;
				case "tap":
					string[] point = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Device.Tap(float.Parse(point[0], CultureInfo.InvariantCulture), float.Parse(point[1], CultureInfo.InvariantCulture));
					break;
				case "wait":
					Device.Wait(float.Parse(argument, CultureInfo.InvariantCulture));
					break;
				case "back":
					Device.Back();
					break;
				case "suspend":
					Device.Suspend();
					break;
				case "screen":
					Console.Write(Device.Screen());
					break;
				case "":
					break;
				default:
					Console.WriteLine("unknown command " + words[0]);
					break;
			}
		}
		PlayerPrefs.Save();
	}
}
