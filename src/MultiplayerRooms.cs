/*
 * Holds one shared table of three multiplayer rooms, each with an entry fee, a prize and a score
 * value, and looks a room up by its type.
 */
using System;

public class MultiplayerRooms
{
	public enum RoomType { Club, National, World }

	public class RoomInfo
	{
		public RoomType type;
		public int fee, prize;
		public float score;
	}

	public static readonly MultiplayerRooms instance = new MultiplayerRooms();

	public RoomInfo[] rooms = {
		new RoomInfo { type = RoomType.Club, fee = 50, prize = 100, score = 1 },
		new RoomInfo { type = RoomType.National, fee = 250, prize = 500, score = 2 },
		new RoomInfo { type = RoomType.World, fee = 1000, prize = 2000, score = 4 },
	};

	public RoomInfo FindRoomByType(RoomType type) {
		// Returns the first room whose type matches, or null when no room has that type.
		return Array.Find(rooms, r => r.type == type);
	}
}
