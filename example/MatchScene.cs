/*
 * Builds the Match scene in code: stone, player and splash prefabs registered with EngineHost,
 * three cameras, the sheet's colliders and water effects, a MatchUI widget tree, two sweepers, and
 * a CMatchStarter wired to the prefabs and UI. MatchRun and OnlineRun reach the static fields
 * directly. physics must be set before Build, which copies it onto the stone prefab. Each helper
 * makes one named object at a local position under a parent, and objects that start closed are
 * deactivated near the end of Build, after their children exist.
 */
using System.Collections.Generic;
using UnityEngine;

// The sea splash's particles, as a person would see them.
public class SplashLog : MonoBehaviour {
	void Start() {
		Debug.Log("Splash at " + transform.position);
	}
}

// Builds the Match scene (what the Unity scene file holds) and its prefabs.
public static class MatchScene {
	public static CStone.PhysicsType physics = CStone.PhysicsType.SpinAndFrict;
	public static Camera camera, uiCamera;
	public static MatchUI ui;
	public static CurlingGameType gameType;

	static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) {
		var g = new GameObject(name);
		// The parent is assigned before the local position, so x, y and z are measured from the
		// parent; assigning parent keeps the world pose, which for a new object is the origin.
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) where T : Component {
		return Go(name, parent, x, y, z).AddComponent<T>();
	}

	static Renderer Mesh(string name, Transform parent, float sx, float sy, float sz, float z = 0) {
		var r = Add<MeshRenderer>(name, parent, 0, 0, z);
		r.transform.localScale = new Vector3(sx, sy, sz);
		return r;
	}

	static UISprite Sprite(string name, Transform parent, float x, float y, int w = 100, int h = 100) {
		var s = Add<UISprite>(name, parent, x, y);
		s.width = w;
		s.height = h;
		return s;
	}

	/// <summary>
	/// Index 0 is player 1's label at x -400, and index 1 is player 2's at x 400, both at the given
	/// height.
	/// </summary>
	static UILabel[] Labels(string name, Transform parent, float y) {
		return new[] { Add<UILabel>("P1" + name, parent, -400, y), Add<UILabel>("P2" + name, parent, 400, y) };
	}

	/// <summary>
	/// A 160 by 60 sprite whose UIButton calls method on target by name, passing arg when given;
	/// the preset-message buttons use arg for their text.
	/// </summary>
	static void Button(string name, Transform parent, float x, float y, MonoBehaviour target, string method, string arg = null) {
		Sprite(name, parent, x, y, 160, 60).gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method, arg));
	}

	static BoxCollider Box(string name, float x, float y, float z, float sx, float sy, float sz) {
		var b = Add<BoxCollider>(name, null, x, y, z);
		b.size = new Vector3(sx, sy, sz);
		return b;
	}

	/// <summary>
	/// Places the arrow 0.1 above the sheet's top at z = CCourt.halphLengthToCenter, with a
	/// distance range of 1 to 7; its extension sprite lives in the UI tree at height y and is 20
	/// wide.
	/// </summary>
	static ArrowController Arrow(string name, Transform uiRoot, float y) {
		var a = Add<ArrowController>(name, null, 0, 0.1f, CCourt.halphLengthToCenter);
		Mesh("ArrowHead", a.transform, 0.3f, 0.01f, 0.4f);
		Mesh("ArrowBody", a.transform, 0.12f, 0.01f, 1f);
		a.minDistance = 1;
		a.maxDistance = 7;
		a.extensionSprite = Sprite(name + "Extension", uiRoot, 0, y, 20);
		return a;
	}

	/// <summary>
	/// Three 16-pixel lights at x 0, 20 and 40 inside the holder.
	/// </summary>
	static SpinLights Lights(string name, Transform parent, float x) {
		var l = Add<SpinLights>(name, parent, x);
		for (int i = 0; i < 3; i++)
			l.lights.Add(Sprite(name + i, l.transform, i * 20, 0, 16, 16));
		return l;
	}

	// The stone look model that BocceModelConfig names; the Main scene's customisation view needs it too.
	public static void RegisterPrefabs() {
		var model = EngineHost.NewPrefab("StoneModel");
		var look = model.AddComponent<CurlingStoneLookModel>();
		look.stoneRenderer = Mesh("Granite", model.transform, 1, 1, 1);
		look.handleRenderer = Mesh("Handle", model.transform, 1, 1, 1);
	}

	public static void Build() {
		RegisterPrefabs();

		var stonePrefab = EngineHost.NewPrefab("Stone");
		stonePrefab.tag = "Stone";
		stonePrefab.AddComponent<Rigidbody>();
		stonePrefab.AddComponent<SphereCollider>().radius = CCourt.stoneRadius;
		stonePrefab.AddComponent<AudioSource>();
		var stone = stonePrefab.AddComponent<CStone>();
		// Read once, when Build runs; changing physics afterwards does not change this prefab's
		// CStone.
		stone.physicsType = physics;
		stone.lookAssembler = stonePrefab.AddComponent<CurlingStoneLookAssembler>();
		stone.arrow = Mesh("ScoreMarker", stonePrefab.transform, 0.1f, 0.1f, 0.1f).transform;
		// The score marker floats 0.5 above the stone and bobs with frequency 1 and amplitude
		// 0.05.
		stone.arrow.localPosition = new Vector3(0, 0.5f, 0);
		var bob = stone.arrow.gameObject.AddComponent<StoneMarkerArrow>();
		bob.frequency = 1;
		bob.amplitude = 0.05f;
		stone.rotArrow = Mesh("SpinMarker", stonePrefab.transform, 0.3f, 0.01f, 0.3f).transform;

		var human = EngineHost.NewPrefab("HumanPlayer");
		human.AddComponent<CHumanPlayer>();
		var ai = EngineHost.NewPrefab("AiPlayer");
		ai.AddComponent<CAiPlayer>();
		var remote = EngineHost.NewPrefab("RemotePlayer");
		remote.AddComponent<CRemotePlayer>();
		var splash = EngineHost.NewPrefab("Splash");
		splash.AddComponent<ParticleSystem>();
		var seaSplash = EngineHost.NewPrefab("SeaSplash");
		seaSplash.AddComponent<ParticleSystem>();
		seaSplash.AddComponent<SplashLog>();

		camera = Add<Camera>("Main Camera", null, 0, 1.5f, 17);
		camera.tag = "MainCamera";
		// The camera sits 1.5 up at z 17 and looks toward negative z, tilted down by atan(1.5/31),
		// about 2.8 degrees.
		camera.transform.rotation = Quaternion.LookRotation(new Vector3(0, -1.5f, -31));
		var camBeh = camera.gameObject.AddComponent<CameraBehaviour>();
		uiCamera = Add<Camera>("UICamera", null, 0, 0, -1000);
		uiCamera.orthographic = true;
		// Half the screen height makes one UI unit one pixel: a 720-pixel screen gives size 360,
		// so the widget positions below are pixel offsets.
		uiCamera.orthographicSize = Screen.height / 2f;
		uiCamera.gameObject.AddComponent<UICamera>();
		var houseCamera = Add<Camera>("HouseCamera", null, 0, 8, -CCourt.halphLengthToCenter);
		// Looks straight down on the house centre from 8 up, with negative z as screen up.
		houseCamera.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.back);
		var zoomInPos = Go("ZoomInPosition", null, 0, 5, -9).transform;
		// Looks toward negative z, about 44 degrees down, atan(5/5.1).
		zoomInPos.rotation = Quaternion.LookRotation(new Vector3(0, -5, -5.1f));

		float length = CCourt.halphLengthToMaxPlay + 18;
		// With L = CCourt.halphLengthToMaxPlay, the box is L + 18 long and centred at 9 - L/2, so
		// it runs from z = 18 to z = -L, and its top face is at y = 0.
		Box("Sheet", 0, -0.5f, 9 - CCourt.halphLengthToMaxPlay / 2, CCourt.width, 1, length).tag = "Floor";
		// Each wall is 1.5 wide and centred 0.75 outside the half width, so its inner face lies on
		// the sheet's edge. Each spans y -0.25 to 0.75 and twice the sheet length around z = 0.
		Box("LeftBoundary", -CCourt.halphWidth - 0.75f, 0.25f, 0, 1.5f, 1, 2 * length);
		Box("RightBoundary", CCourt.halphWidth + 0.75f, 0.25f, 0, 1.5f, 1, 2 * length);
		// A trigger 40 wide and 100 long spanning y -4 to -2, below the sheet.
		var below = Box("OutOfBounds", 0, -3, 0, 40, 2, 100);
		below.isTrigger = true;
		below.gameObject.AddComponent<BallOutsideBounds>();
		// Spans z from -L - 12 to -L, starting exactly where the sheet ends, and y from -0.55 to
		// -0.05.
		var sea = Box("Sea", 0, -0.3f, -CCourt.halphLengthToMaxPlay - 6, 10, 0.5f, 12);
		sea.isTrigger = true;
		sea.gameObject.AddComponent<SeaTrigger>().splashPrefab = seaSplash;
		var fountain = Add<FountainEffect>("Fountain", null, 0, 0, -CCourt.halphLengthToMaxPlay - 8);
		fountain.splashPrefab = splash;
		fountain.centralSplash = fountain.gameObject.AddComponent<ParticleSystem>();
		fountain.smallSplashes = new List<GameObject>();
		for (int i = 0; i < 4; i++)
			fountain.smallSplashes.Add(Go("FountainJet" + i, fountain.transform, Mathf.Sin(i * 1.57f), 0, Mathf.Cos(i * 1.57f)));

		var marker = Add<AreaMarkerController>("AreaMarker", null, 0, 0.01f, -CCourt.halphLengthToCenter);
		marker.gameObject.AddComponent<MeshRenderer>();
		var broomMarker = Mesh("BroomMarker", null, 0.3f, 0.01f, 0.3f).transform;

		ui = Add<MatchUI>("MatchUI", null, 0, 0, -1000);
		var root = ui.transform;
		ui.camBeh = camBeh;
		ui.marker = marker;
		ui.broomMarker = broomMarker;
		ui.directionArrow = Arrow("Arrow", root, -250);
		ui.directionArrow.slider = Sprite("HitSlider", root, 0, -330, 300, 20).gameObject.AddComponent<HitSlider>();
		ui.directionArrow.slider.slider = Sprite("HitSliderThumb", ui.directionArrow.slider.transform, 0, 0, 20, 20).gameObject;
		ui.spinArrow = Arrow("SpinArrow", root, -250);

		var spin = ui.spinSlider = Add<SpinSlider>("SpinSlider", root, 0, -300);
		spin.visibility = Go("SpinSliderPanel", spin.transform);
		// MatchRun.Turn places its spin touch across this 300-wide container, so spins of -1 and 1
		// land about 150 units either side of its centre.
		spin.container = Sprite("SpinContainer", spin.visibility.transform, 0, 0, 300, 60);
		spin.target = Sprite("SpinThumb", spin.visibility.transform, 0, 0, 40, 60);
		spin.spinSprite = Sprite("SpinIcon", spin.visibility.transform, 0, 50, 40, 40);
		// The left lights cover x -200 to -160 and the right lights 160 to 200, mirroring each
		// other about the slider's centre.
		spin.leftLights = Lights("LeftLights", spin.visibility.transform, -200);
		spin.rightLights = Lights("RightLights", spin.visibility.transform, 160);

		var zoom = ui.zoomInButton = Add<ZoomInButton>("ZoomInButton", root, 560, 260);
		zoom.ui = ui;
		zoom.broomMarker = broomMarker;
		zoom.zoomInPos = zoomInPos;
		zoom.camSpeed = 5;
		zoom.mainCamera = camBeh;
		zoom.mainCamera2 = houseCamera.gameObject;
		// Both buttons share one spot, and MatchRun sends OnClick to them by these names. Button
		// returns nothing, so the fields below look the children up by name.
		Button("ZoomButton", zoom.transform, 0, 0, zoom, "OnZoomClick");
		Button("BackButton", zoom.transform, 0, 0, zoom, "OnBack");
		zoom.zoomButton = zoom.transform.Find("ZoomButton").gameObject;
		zoom.zoomButtonSprite = zoom.zoomButton.GetComponent<UISprite>();
		zoom.backButton = zoom.transform.Find("BackButton").gameObject;

		var hand = ui.handPointer = Add<HandPointer>("HandPointer", root);
		hand.hand = Sprite("Hand", hand.transform, 0, 0);
		hand.pointer = Sprite("HandPointerDot", hand.transform, 0, 0, 20, 20);
		hand.handShadow = Sprite("HandShadow", hand.transform, 0, 0);
		hand.textDisplayContainer = Go("HandTextPanel", hand.transform, 0, 80);
		hand.text = Add<UILabel>("HandText", hand.textDisplayContainer.transform);
		ui.textBubble = Add<TextBubble>("TextBubble", root, 0, 150);
		ui.textBubble.textLabel = Add<UILabel>("BubbleText", ui.textBubble.transform);

		ui.gameDone = ui.gameObject.AddComponent<MultiplayerGameDone>();
		ui.gameDone.winnerLabel = Add<UILabel>("WinnerText", root, 0, 100);
		ui.gameDone.infoLabel = Add<UILabel>("GameDoneInfo", root, 0, 50);
		ui.disconnect = Add<DisconnectMessageController>("DisconnectMessage", root);
		ui.disconnect.timer = Add<UILabel>("DisconnectTimer", ui.disconnect.transform);
		ui.waitingForOpponentToStartMessage = Add<UILabel>("WaitingForOpponent", root).gameObject;
		ui.rematchPanel = Go("RematchPanel", root, 0, -100);
		// MatchRun and OnlineRun press these by name; OnlineRun also checks rematchButton's active
		// state before asking for a rematch.
		Button("RematchButton", ui.rematchPanel.transform, -100, 0, ui, "OnRematch");
		Button("MenuButton", ui.rematchPanel.transform, 100, 0, ui, "OnExit");
		ui.rematchButton = ui.rematchPanel.transform.Find("RematchButton").gameObject;
		ui.rematchLabel = Add<UILabel>("RematchLabel", ui.rematchPanel.transform, 0, 60);
		ui.presetMessages = Go("PresetMessages", root, -560, 0);
		string[] messages = { "Good luck!", "Nice shot!", "Oops!", "Good game!" };
		// The four buttons stack at y 100, 30, -40 and -110, each passing its own text to
		// OnPresetMessage.
		for (int i = 0; i < messages.Length; i++)
			Button("PresetMessage" + i, ui.presetMessages.transform, 0, 100 - 70 * i, ui, "OnPresetMessage", messages[i]);
		Button("ExitButton", root, -560, 300, ui, "OnExit");
		MainScene.Dialog(root);
		ui.centerText = Add<UILabel>("CenterText", root, 0, 200);
		ui.timerLabel = Add<UILabel>("Timer", root, 0, 330);
		// The score rows stack 30 apart, from y 330 down to 240.
		ui.names = Labels("Name", root, 330);
		ui.scores = Labels("Score", root, 300);
		ui.sets = Labels("Sets", root, 270);
		ui.stones = Labels("Stones", root, 240);

		for (int i = 0; i < 2; i++) {
			float side = i == 0 ? -1 : 1;
			// Sweeper1 stands at x -0.5 and Sweeper2 at x 0.5, at z = CCourt.halphLengthToCenter -
			// 1; ThrowLog and OnlineRun read sweepers[0].
			var sweeper = Add<CurlingCharacter>("Sweeper" + (i + 1), null, 0.5f * side, 0, CCourt.halphLengthToCenter - 1);
			sweeper.gameObject.AddComponent<Animator>();
			sweeper.gameObject.AddComponent<AudioSource>();
			sweeper.shirtRenderer = Mesh("Shirt", sweeper.transform, 0.4f, 0.6f, 0.3f);
			sweeper.renderers.Add(sweeper.shirtRenderer);
			sweeper.greenTexture = new Texture2D(1, 1) { name = "green-shirt" };
			sweeper.redTexture = new Texture2D(1, 1) { name = "red-shirt" };
			// The offsets mirror with side: each sweeper keeps 0.4 toward its own side and 0.8
			// toward negative z from the stone.
			sweeper.offsetFromBall = new Vector3(0.4f * side, 0, -0.8f);
			sweeper.offsetFromEndRange = new GaussParams { mean = 1, sigma = 0.3f, min = 0.3f, max = 2 };
			ui.sweepers.Add(sweeper);
		}

		ui.textBubble.gameObject.SetActive(false);
		broomMarker.gameObject.SetActive(false);
		ui.disconnect.gameObject.SetActive(false);
		ui.waitingForOpponentToStartMessage.SetActive(false);
		// The rematch panel must start inactive, because MatchRun.Play returns as soon as it is
		// active.
		ui.rematchPanel.SetActive(false);
		gameType = Add<CurlingGameType>("GameType");
		// The starter receives the stone and player prefabs, the match UI and the game type built
		// above.
		var starter = Add<CMatchStarter>("MatchStarter");
		starter.stonePrefab = stonePrefab;
		starter.humanPrefab = human;
		starter.aiPrefab = ai;
		starter.remotePrefab = remote;
		starter.matchUI = ui;
		starter.gameType = gameType;
	}
}
