/*
 * Builds the Main scene in code: a UI camera and a UI root holding the single-player layer, menu
 * and ad buttons, a leaderboard row and a dialog, then a separate customisation view with its own
 * camera, a stone and two viewpoints. Widget fields are wired to freshly made children, and layers
 * that start closed are deactivated. The single-player layer is pushed onto the navigation manager
 * last.
 */
using UnityEngine;

public static class MainScene {
	public static void Build() {
		// Registers the stone look-model prefab before the customisation stone below is built;
		// MatchScene.Build calls the same method.
		MatchScene.RegisterPrefabs();
		var cam = Go("UICamera", null);
		cam.AddComponent<Camera>().orthographic = true;
		cam.AddComponent<UICamera>();
		var ui = Go("UI Root", null).transform;

		var sp = Go("SinglePlayerLayer", ui).AddComponent<SinglePlayerLayer>();
		sp.scroll = Go("Scroll", sp.transform).AddComponent<UIScrollView>();
		sp.scroll.width = 800;
		var tab = W<UIWidget>("LeagueTab", sp.scroll.transform);
		// The tab sits 100 units right of the scroll view's origin and is 200 wide, inside an
		// 800-wide scroll view; MenuRun logs both left edges to compare them.
		tab.transform.localPosition = new Vector3(100, 0, 0);
		tab.width = 200;
		sp.leagueTab = tab.transform;
		sp.league = Go("LeagueLayer", ui);
		sp.league.AddComponent<UILayer>();
		sp.league.SetActive(false);
		sp.exclamationLeague = W<UISprite>("ExclamationLeague", sp.transform);
		sp.exclamationLeague.gameObject.SetActive(false);
		// The click calls StartPassAndPlay on the layer by name; MatchRun.PassAndPlay and MenuRun
		// press it by sending OnClick to this object's name.
		Go("PassAndPlayButton", sp.transform).AddComponent<UIButton>().onClick.Add(new EventDelegate(sp, "StartPassAndPlay"));

		var fb = Go("FBLikeButton", ui).AddComponent<FBLikeButton>();
		fb.ballText = W<UILabel>("FBLikeLabel", fb.transform);
		Go("LeaderboardsButton", ui).AddComponent<GameNetworksShowLeaderboards>();

		var ad = Go("AdItemButton", ui);
		ad.AddComponent<UISprite>();
		ad.AddComponent<AdItemButton>().badge = W<UISprite>("AdBadge", ad.transform);

		var il = Go("InterstitialAdLayer", ui).AddComponent<InterstitialAdLayer>();
		il.title = W<UILabel>("AdTitle", il.transform);
		il.subtitles = W<UILabel>("AdSubtitle", il.transform);
		il.icon = W<UISprite>("AdIcon", il.transform);
		il.screenshot = W<UISprite>("AdScreenshot", il.transform);
		// Starts inactive, so MenuRun reaches it through UI Root's transform rather than by a
		// scene-wide name search.
		il.gameObject.SetActive(false);

		var le = Go("LeaderboardEntry", ui).AddComponent<LeaderboardEntry>();
		le.rankLabel = W<UILabel>("RankLabel", le.transform);
		le.starLabel = W<UILabel>("StarLabel", le.transform);
		le.nameLabel = W<UILabel>("NameLabel", le.transform);
		le.rankNameLabel = W<UILabel>("RankNameLabel", le.transform);
		le.score = W<UILabel>("ScoreLabel", le.transform);
		le.flag = W<UISprite>("Flag", le.transform);
		le.bck = W<UISprite>("Background", le.transform);

		Dialog(ui);

		var view = Go("CustomisationView", null).transform;
		view.position = new Vector3(0, 0, 100);
		var cc = Go("CustomisationCamera", view).AddComponent<BocceCustomisationCamera>();
		cc.gameObject.AddComponent<Camera>();
		cc.bocceHolder = Go("BocceHolder", view).transform;
		var stone = Go("Stone", cc.bocceHolder);
		stone.AddComponent<BocceAssembler>();
		stone.AddComponent<BocceRotation>();
		// Each viewpoint gets its own Cam, LookAt and Bocce nodes under the view: the overview
		// camera is 4 back and 1.5 up, the close-up 1.5 back and 0.6 up.
		cc.camTransforms.Add(Viewpoint("Overview", (BoccePropertyType)1, view, new Vector3(0, 1.5f, -4), 0));
		cc.camTransforms.Add(Viewpoint("BallCloseUp", BoccePropertyType.BocceBall, view, new Vector3(0, 0.6f, -1.5f), 0.4f));

		NavigationManager.instance.Push(sp.gameObject);
	}

	public static void Dialog(Transform ui) {
		var d = Go("UIDialog", ui).AddComponent<UIDialog>();
		d.titleLabel = W<UILabel>("DialogTitle", d.transform);
		d.messageLabel = W<UILabel>("DialogMessage", d.transform);
		d.buttonLabel = W<UILabel>("DialogButton", d.transform);
	}

	static BocceCustomisationCamera.BocceDisplayPositions Viewpoint(string name, BoccePropertyType type, Transform view, Vector3 cam, float bocceY) {
		var v = Go(name, view).transform;
		var p = new BocceCustomisationCamera.BocceDisplayPositions { type = type, camTransform = Go("Cam", v).transform, lookAtTransform = Go("LookAt", v).transform, bocceTransform = Go("Bocce", v).transform };
		p.camTransform.localPosition = cam;
		p.lookAtTransform.localPosition = p.bocceTransform.localPosition = new Vector3(0, bocceY, 0);
		// The yaw grows with the height: bocceY 0 gives no turn, and the close-up's 0.4 gives 12
		// degrees; the look-at point shares the stone's position.
		p.bocceTransform.localRotation = Quaternion.Euler(0, 30 * bocceY, 0);
		return p;
	}

	static GameObject Go(string name, Transform parent) {
		var g = new GameObject(name);
		// Passing false keeps the new object's identity local transform, so it starts at its
		// parent's origin, or at the world origin when parent is null.
		g.transform.SetParent(parent, false);
		return g;
	}

	static T W<T>(string name, Transform parent) where T : UIWidget {
		return Go(name, parent).AddComponent<T>();
	}
}
