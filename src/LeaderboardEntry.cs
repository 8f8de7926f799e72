/*
 * Fills one leaderboard row's labels, flag and background from a ranking record, using distinct
 * colour and sprite for the player's own row.
 */
using UnityEngine;
using ProtoModels.Lead;

public class LeaderboardEntry : MonoBehaviour {
	public UILabel rankLabel;
	public UILabel starLabel;
	public UILabel nameLabel;
	public UILabel rankNameLabel;
	public UILabel score;
	public UISprite flag;
	public UISprite bck;
	private Color playerColour = new Color(0f, 0.714f, 0.22f, 1f);
	private Color opponentColour = new Color(0.122f, 0.223f, 0.31f, 1f);
	private string playerSprite = "dialog-bck-down";
	private string opponentSprite = "dialog-bck";
	public void InitEntry(Leaderboard.Ranking ranking, bool isPlayer) {
		// The index is zero-based, so index 0 shows as "#1".
		UITools.ChangeText(rankLabel, "#" + (ranking.leaderboardIndex+1).ToString());
		UITools.ChangeText(starLabel, ranking.stars);
		UITools.ChangeText(nameLabel, ranking.name);
        // The flag sprite name is the lower-cased country plus "-flag".
        UITools.ChangeSprite(flag, ranking.country.ToLower() + "-flag");
		int scoreValue = 0;                                            
		// If the score text isn't an integer, the score label keeps its previous text.
		if(int.TryParse(ranking.score, out scoreValue)) {
            UITools.ChangeText(score, GGFormat.FormatPrice(scoreValue, false));
		}
		int levelValue = 0;
		// Stars are read as a level number, turned into a games count and then into a level name.
		if(int.TryParse(ranking.stars, out levelValue)) {
			float levelGames = LevelSystem.instance.GetGamesForLevel(levelValue);
			string levelName = LevelSystem.instance.FindLevelName(levelGames);
			UITools.ChangeText(rankNameLabel, levelName);
		}
		bck.color = (isPlayer) ? playerColour : opponentColour;
		UITools.ChangeSprite(bck, (isPlayer) ? playerSprite : opponentSprite);
	}
}
