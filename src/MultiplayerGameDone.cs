/*
 * FromMatch builds GameParams with names and total points. Chained setters then fill it, each
 * returning the same object. ShowAnim turns it into a winner line and an info line, adding each
 * optional part only when it is set. onDone runs after showTime through WaitAndExecute, so it must
 * be set.
 */
using System;
using UnityEngine;

/// <summary>
/// The end-of-match panel: winner, points, coins won and level or mission progress; calls
/// onDone after showTime.
/// </summary>
public class MultiplayerGameDone : MonoBehaviour {
	public UILabel winnerLabel;
	public UILabel infoLabel;
	public float showTime = 3f;

	public class GameParams {
		public string[] names;
		public int[] points;
		public int winnerIndex;
		public int winnings;
		public float levelStart, levelEnd, missionStart, missionEnd;
		public string levelNameStart, levelNameEnd, playerLevel, opponentLevel, mission;
		public Action onDone;

		public static GameParams FromMatch(CMatchController match) {
			CMatchParameters.CMatchParams p = CMatchParameters.InitParameters;
			CurlingGameType.Score[] s = match.gameType.score;
			// Points are totalPoints from the game type's score for players 0 and 1.
			return new GameParams { names = new[] { p.player1Name, p.player2Name }, points = new[] { s[0].totalPoints, s[1].totalPoints } };
		}

		public GameParams SetWinnerIndex(int index) {
			winnerIndex = index;
			return this;
		}

		public GameParams SetWinnings(int coins) {
			winnings = coins;
			return this;
		}

		public GameParams SetLevels(float start, float end) {
			levelStart = start;
			levelEnd = end;
			return this;
		}

		public GameParams SetLevelNames(string start, string end) {
			levelNameStart = start;
			levelNameEnd = end;
			return this;
		}

		public GameParams SetPlayerLevels(string player, string opponent) {
			playerLevel = player;
			opponentLevel = opponent;
			return this;
		}

		public GameParams SetDelegate(Action onDone) {
			this.onDone = onDone;
			return this;
		}

		public GameParams SetMissionProgress(string name, float start, float end) {
			mission = name;
			missionStart = start;
			missionEnd = end;
			return this;
		}
	}

	static string Percent(float f) {
		// Converts a fraction to a whole percent; for example, 0.456 gives "46%".
		return Mathf.RoundToInt(f * 100) + "%";
	}

	public void ShowAnim(GameParams p) {
		// winnerIndex must be 0 or 1 to index names.
		winnerLabel.text = p.names[p.winnerIndex] + " Wins!";
		string info = "Points " + p.points[0] + " - " + p.points[1];
		// Coins show only when positive; level progress shows only once an end level name is set,
		// and levels only when the player's level is set.
		if (p.winnings > 0)
			info += ", +" + p.winnings + " coins";
		if (p.levelNameEnd != null)
			info += ", " + p.levelNameStart + " " + Percent(p.levelStart) + " -> " + p.levelNameEnd + " " + Percent(p.levelEnd);
		if (p.playerLevel != null)
			info += ", level " + p.playerLevel + " vs " + p.opponentLevel;
		if (p.mission != null)
			info += ", " + p.mission + " " + Percent(p.missionStart) + " -> " + Percent(p.missionEnd);
		infoLabel.text = info;
		this.WaitAndExecute(showTime, p.onDone);
	}
}
