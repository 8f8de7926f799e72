/*
 * Walks through the Main scene's menu by script and logs what each step leaves on screen. Three
 * comma-separated options supply the ad button model, the interstitial ad text and a leaderboard
 * row. The run clicks buttons by name, opens and backs out of the league layer twice, feeds models
 * to the ad and leaderboard widgets, answers a dialog, assembles and deletes a customisation stone
 * while moving its camera, and ends by starting pass-and-play. Click sends one message and runs
 * one frame, so each log reflects that frame.
 */
using UnityEngine;
using ProtoModels;
using ProtoModels.Lead;

public static class MenuRun {
	public static int Menu(string[] args) {
		// Name, icon, badge and action link. Because the option is split on commas, a value cannot
		// contain one, and fewer than four fields fail when the model below is built.
		string[] a = Program.Option(args, "--ad", "Curling Stars,icon-curling-stars,badge-new,market://details?id=com.example.curlingstars").Split(',');
		string[] m = Program.Option(args, "--interstitial", "Bocce Party,Roll with friends,icon-bocce,screenshot-bocce").Split(',');
		// Leaderboard index, stars, name, country and score; the index is parsed as an integer.
		string[] r = Program.Option(args, "--ranking", "0,7,Ana,PT,12345").Split(',');
		EngineHost.LoadScene("Main");
		// The condition never holds, so this only runs until the limit of 12.
		EngineHost.RunUntil(() => false, 12);
		var sp = Object.FindObjectOfType<SinglePlayerLayer>();
		Debug.Log("league tab left edge " + sp.leagueTab.GetComponent<UIWidget>().worldCorners[0].x + ", scroll view left edge " + sp.scroll.worldCorners[0].x);

		Click("FBLikeButton");
		Click("LeaderboardsButton");
		// Two open-and-back cycles, with the tutorial flag logged before each, show its value
		// before and after the first opening.
		for (int i = 0; i < 2; i++) {
			Debug.Log("shownMainMenuTutorial: " + GGPlayerSettings.instance.Model.shownMainMenuTutorial);
			Click("SinglePlayerLayer", "OnLeague");
			Top();
			Debug.Log("> back key");
			// Escape is held for exactly one frame.
			EngineHost.SetKey(KeyCode.Escape, true);
			EngineHost.RunFrame();
			EngineHost.SetKey(KeyCode.Escape, false);
			Top();
		}

		var adButton = Object.FindObjectOfType<AdItemButton>();
		Click("AdItemButton");
		// The second model has no action link and an empty badge name, so its log can be set
		// against the first.
		foreach (var ad in new[] { new AdConfigModel { name = a[0], iconImage = a[1], badgeImage = a[2], actionLink = a[3] }, new AdConfigModel { name = "No Link", iconImage = "icon-plain", badgeImage = "" } }) {
			Debug.Log("> AdItemButton.Init " + ad.name);
			adButton.Init(ad);
			Debug.Log("icon " + adButton.GetComponent<UISprite>().spriteName + ", badge " + adButton.badge.spriteName + (adButton.badge.gameObject.activeSelf ? " shown" : " hidden"));
			Click("AdItemButton");
		}

		// Looked up through UI Root's transform because the layer starts inactive: GameObject.Find
		// skips inactive objects, while Transform.Find does not.
		var layer = GameObject.Find("UI Root").transform.Find("InterstitialAdLayer").GetComponent<InterstitialAdLayer>();
		var msg = new MessageAdConfigModel { title = m[0], subtitle = m[1], iconImage = m[2], screenshotImage = m[3] };
		foreach (string button in new[] { "OnOK", "OnCancel" }) {
			Debug.Log("> InterstitialAdLayer.ShowAd " + msg.title);
			layer.ShowAd(msg);
			Top();
			Click("InterstitialAdLayer", button);
			Top();
		}
		Debug.Log("> device offline; InterstitialAdLayer.ShowAd " + msg.title);
		// The connection flag is cleared only around this one call and is restored right after it.
		GGSupportMenu.instance.networkConnected = false;
		layer.ShowAd(msg);
		GGSupportMenu.instance.networkConnected = true;
		Debug.Log("> InterstitialAdLayer.ShowAd null");
		layer.ShowAd(null);
		Top();

		var row = Object.FindObjectOfType<LeaderboardEntry>();
		var player = new Leaderboard.Ranking { leaderboardIndex = int.Parse(r[0]), stars = r[1], name = r[2], country = r[3], score = r[4] };
		var other = new Leaderboard.Ranking { leaderboardIndex = 1, stars = "3", name = "Bo", country = "SE", score = "n/a" };
		foreach (var k in new[] { player, other }) {
			Debug.Log("> LeaderboardEntry.InitEntry " + k.name + " score " + k.score + (k == player ? " (player)" : " (opponent)"));
			// The second argument is true only for the player's own row.
			row.InitEntry(k, k == player);
			Debug.Log("flag " + row.flag.spriteName + ", background " + row.bck.spriteName + " " + row.bck.color);
		}

		Debug.Log("> UIDialog.ShowOk");
		UIDialog.instance.ShowOk("Well done", "You reached a new league", "OK", ok => Debug.Log("dialog done: " + ok));
		Click("UIDialog", "OnOK");

		var cam = Object.FindObjectOfType<BocceCustomisationCamera>();
		var assembler = cam.bocceHolder.GetComponentInChildren<BocceAssembler>();
		Debug.Log("> BocceModelConfig.CreateBocce");
		BocceModelConfig.instance.CreateBocce(assembler);
		// GetChild(0) throws if the assembly left no children.
		Debug.Log("stone parts: " + assembler.assembledParts.Count + ", " + assembler.transform.GetChild(0).name);
		View(cam, "default viewpoint");
		cam.SetNewDestination(BoccePropertyType.BocceBall);
		View(cam, "SetNewDestination(BocceBall)");
		cam.ResetCamPosition();
		View(cam, "ResetCamPosition");
		BocceModelConfig.instance.DeleteBocce(assembler);
		// Unity removes objects passed to Destroy at the end of a frame, so the counts are read
		// after one frame has run.
		EngineHost.RunFrame();
		Debug.Log("> DeleteBocce: parts " + assembler.assembledParts.Count + ", children " + assembler.transform.childCount);

		Click("PassAndPlayButton");
		Debug.Log("scene: " + EngineHost.loadedScene + ", " + CMatchParameters.InitParameters.player1Name + " vs " + CMatchParameters.InitParameters.player2Name);
		return 0;
	}

	static void Click(string name, string message = "OnClick") {
		Debug.Log("> click " + name + (message == "OnClick" ? "" : " (" + message + ")"));
		EngineHost.Send(name, message);
		EngineHost.RunFrame();
	}

	static void Top() {
		Debug.Log("top layer: " + NavigationManager.instance.top.name);
	}

	static void View(BocceCustomisationCamera cam, string what) {
		// The condition never holds, so each view gives the camera the full limit of 50 to move
		// before logging.
		EngineHost.RunUntil(() => false, 50);
		Debug.Log(what + ": camera " + cam.transform.position + ", stone holder " + cam.bocceHolder.position);
	}
}
