/*
 * The static InitParameters holds the settings for the next match. CreateDefault sets single
 * player against the computer using the saved player name, and SetPassAndPlay switches to two
 * local players. The multiplayer fields describe the opponent.
 */
using System.Collections.Generic;

public enum MatchType { GameModeSinglePlayer, GameModePassToPlay, GameModeMultiplayer }

public class CMatchParameters {
	public static CMatchParams InitParameters = CMatchParams.CreateDefault();

	public class CMatchParams {
		public MatchType gameMode;
		public int activePlayerTag;
		public string player1Name;
		public string player2Name;
		public float EloRatingK = 32;
		public CMultiplayerParams multiplayerParams = new CMultiplayerParams();

		public static CMatchParams CreateDefault() {
			return new CMatchParams { gameMode = MatchType.GameModeSinglePlayer, player1Name = GGPlayerSettings.instance.Model.name, player2Name = "Computer" };
		}

		public void SetPassAndPlay() {
			gameMode = MatchType.GameModePassToPlay;
			player1Name = "Player 1";
			player2Name = "Player 2";
		}
	}

	public class CMultiplayerParams {
		public MultiplayerRooms.RoomType roomType;
		public int multiplayerVersion;
		public string supportRoomNameGUID;
		public float opponentStoneMass;
		public int opponentLevel = 1;
		public int opponentCoins;
		public float eloRank = 1000;
		/// <summary>
		/// Opponent looks start as a copy of the parts of the first bocce config entry.
		/// GetBocceInfo returns the first part of the given type, or the default value when none
		/// matches.
		/// </summary>
		public List<SinglePlayerBocceConfig.BoccePartInfo> opponentBocce = new List<SinglePlayerBocceConfig.BoccePartInfo>(SinglePlayerBocceConfig.instance.bocce[0].parts);

		public SinglePlayerBocceConfig.BoccePartInfo GetBocceInfo(BoccePropertyType type) {
			return opponentBocce.Find(p => p.type == type);
		}
	}
}
