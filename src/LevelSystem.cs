/*
 * Maps games won to a 1-based level and a level name using the thresholds in games.
 */
using UnityEngine;

public class LevelSystem {
	public static readonly LevelSystem instance = new LevelSystem();

	float[] games = { 0, 2, 5, 10, 20, 35, 55, 80, 110, 150 };
	string[] names = { "Rookie", "Beginner", "Club Player", "Lead", "Second", "Vice Skip", "Skip", "Master", "Champion", "Legend" };

	public float GetGamesForLevel(int level) {
		return games[Mathf.Clamp(level - 1, 0, games.Length - 1)];
	}

	public int FindLevel(float gamesWon) {
		int level = 1;
		// For example, 7 wins passes the thresholds 2 and 5 and stops at 10, giving level 3.
		while (level < games.Length && games[level] <= gamesWon)
			level++;
		return level;
	}

	public string FindLevelName(float gamesWon) {
		return names[FindLevel(gamesWon) - 1];
	}

	public float Progress(float gamesWon) {
		int level = FindLevel(gamesWon);
		// Fraction between the current and next thresholds; 7 wins gives InverseLerp(5, 10, 7) =
		// 0.4. The top level reports 1.
		return level == games.Length ? 1 : Mathf.InverseLerp(GetGamesForLevel(level), GetGamesForLevel(level + 1), gamesWon);
	}
}
