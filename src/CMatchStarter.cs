/*
 * Scene entry: on Start it adds a multiplayer or a local match controller to this object, chosen
 * by the game mode, and initialises it with itself.
 */
using UnityEngine;

public class CMatchStarter : MonoBehaviour {
	public GameObject stonePrefab;
	public GameObject humanPrefab;
	public GameObject aiPrefab;
	public GameObject remotePrefab;
	public MatchUI matchUI;
	public CurlingGameType gameType;

	void Start() {
		CMatchController match = CMatchParameters.InitParameters.gameMode == MatchType.GameModeMultiplayer ? gameObject.AddComponent<CMultiplayerMatchController>() : gameObject.AddComponent<CMatchController>();
		match.Init(this, gameType);
	}
}
