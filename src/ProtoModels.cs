/*
 * Plain data holders with public fields and no behaviour: two ad descriptions, and a leaderboard
 * ranking row whose stars and score are kept as strings.
 */
namespace ProtoModels {
	public class AdConfigModel {
		public string name;
		public string iconImage;
		public string badgeImage;
		public string actionLink;
	}

	public class MessageAdConfigModel {
		public string title;
		public string subtitle;
		public string iconImage;
		public string screenshotImage;
	}
}

namespace ProtoModels.Lead {
	public class Leaderboard {
		public class Ranking {
			public int leaderboardIndex;
			public string stars;
			public string name;
			public string country;
			public string score;
		}
	}
}
