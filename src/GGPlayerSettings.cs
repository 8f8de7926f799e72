/*
 * The instance getter reloads the profile whenever the persistent data path differs from the file
 * the cached copy came from. It starts from defaults when no file exists. Changes live only in
 * Model until Save writes the JSON; IncludeFields is needed because PlayerModel uses public
 * fields. Level queries pass gamesWon to LevelSystem.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The player's saved profile (coins, rating, wins, name, flag, stone looks), kept as JSON in
/// the persistent data folder.
/// </summary>
public class GGPlayerSettings {
	[System.Serializable]
	public class PlayerModel {
		public float eloRating = 1000;
		public int multiplayerWins;
		public int multiplayerLoses;
		public float gamesWon;
		public float gamesWonSinceLastSync;
		public int coins = 500;
		public string name = "Player";
		public string flag = "us";
		public bool playerLikedFacebookPage;
		public bool shownMainMenuTutorial;
		public int markTutorialShownTimes;
		public List<ProtoModels.CharacterLookProperty> looks = new List<ProtoModels.CharacterLookProperty>();
	}

	static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
	static GGPlayerSettings instance_;

	public PlayerModel Model;
	string file;

	public static GGPlayerSettings instance {
		get {
			string path = Path.Combine(Application.persistentDataPath, "player.json");
			if (instance_ == null || instance_.file != path)
				instance_ = new GGPlayerSettings { file = path, Model = File.Exists(path) ? JsonSerializer.Deserialize<PlayerModel>(File.ReadAllText(path), json) : new PlayerModel() };
			return instance_;
		}
	}

	public void Save() {
		// Creates the folder first so the first save works when it does not exist yet.
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, JsonSerializer.Serialize(Model, json));
	}

	public void UpdateCoins(int delta) {
		Model.coins += delta;
	}

	public int Level() {
		return LevelSystem.instance.FindLevel(Model.gamesWon);
	}

	public float LevelProgress() {
		return LevelSystem.instance.Progress(Model.gamesWon);
	}

	public string LevelName() {
		return LevelSystem.instance.FindLevelName(Model.gamesWon);
	}

	public ProtoModels.CharacterLookProperty BoccePropertyForType(BoccePropertyType type) {
		// Pads looks with default entries so it can be indexed by type; for example, an empty list
		// and type 0 adds one entry.
		while (Model.looks.Count <= (int)type)
			Model.looks.Add(new ProtoModels.CharacterLookProperty());
		return Model.looks[(int)type];
	}

	public int CoinsForLike() {
		return 100;
	}
}
