using System;
using System.IO;

/// <summary>
/// The game data and texts the game ships with, Data/game.json and Data/descriptions.json beside
/// the assembly: what the start reads while PlayerPrefs holds no copy from the backend.
/// </summary>
public partial class LocalData
{
	public static string descriptions { get { return Read("descriptions.json"); } }

	public static string game { get { return Read("game.json"); } }

	private static string Read(string file)
	{
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file));
	}
}
