/*
 * Loads the main menu with the network reported as connected, takes the single-player layer, and
 * checks menu parts: the league tab and back key, the Facebook like button, the leaderboard button
 * and row, ad buttons, the interstitial ad, and the customisation camera. Calls to outside
 * services show up as console lines, and `Asked` gathers them in order. Tests can therefore
 * compare the exact sequence of calls a click caused.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using ProtoModels;
using ProtoModels.Lead;
using Xunit;

/// <summary>
/// The "engine" collection keeps these tests from running in parallel with the other classes that
/// drive the same engine host.
/// </summary>
[Collection("engine")]
public class MenuTests : IDisposable {
	readonly TextWriter console = Console.Out;
	readonly StringWriter log = new StringWriter();
	readonly SinglePlayerLayer layer;

	public MenuTests() {
		EngineHost.Reset();
		EngineHost.persistentDataPath = Path.Combine(Path.GetTempPath(), "menu-" + Guid.NewGuid().ToString("N"));
		// The network flag is set before the scene loads, so ad and store paths act as online.
		GGSupportMenu.instance.networkConnected = true;
		Program.RegisterScenes();
		Console.SetOut(log);
		EngineHost.LoadScene("Main");
		EngineHost.RunFrame();
		layer = UnityEngine.Object.FindObjectOfType<SinglePlayerLayer>();
	}

	public void Dispose() {
		Console.SetOut(console);
	}

	/// <summary>
	/// Looks up a component by its path under "UI Root". A path that does not exist fails the test
	/// at once.
	/// </summary>
	static T Ui<T>(string path) {
		return GameObject.Find("UI Root").transform.Find(path).GetComponent<T>();
	}

	string Asked() {
		// Multiline makes ^ match at each line start, and the lazy match stops before an optional
		// \r. Lines from GGSupportMenu, AdBundle and GameNetwork are joined with "|". When there
		// are none, the result is "".
		return string.Join("|", Regex.Matches(log.ToString(), "^(GGSupportMenu|AdBundle|GameNetwork): .*?(?=\r?$)", RegexOptions.Multiline).Select(m => m.Value));
	}

	/// <summary>
	/// The key is pressed for one frame and released on the next, so the back key counts as one
	/// full press.
	/// </summary>
	static void BackKey() {
		EngineHost.SetKey(KeyCode.Escape, true);
		EngineHost.RunFrame();
		EngineHost.SetKey(KeyCode.Escape, false);
		EngineHost.RunFrame();
	}

	[Fact]
	public void LeagueSavesTutorialOnceAndBackKeyPopsToLayer() {
		// The league tab's left edge sits 50 units inside the scroll view's left edge.
		Assert.Equal(layer.scroll.worldCorners[0].x + 50, layer.leagueTab.GetComponent<UIWidget>().worldCorners[0].x, 3);
		string dir = EngineHost.persistentDataPath;
		for (int i = 0; i < 2; i++) {
			EngineHost.Send("SinglePlayerLayer", "OnLeague");
			Assert.True(layer.league.activeSelf);
			Assert.False(layer.gameObject.activeSelf);
			// The first opening writes one file, the saved tutorial flag, and the second writes
			// none. Files are deleted after each check so that each count starts from zero.
			Assert.Equal(i == 0 ? 1 : 0, Directory.GetFiles(dir).Length);
			foreach (string f in Directory.GetFiles(dir))
				File.Delete(f);
			BackKey();
			Assert.False(layer.league.activeSelf);
			Assert.True(layer.gameObject.activeSelf);
		}
		// On the layer itself, the back key leaves the layer open.
		BackKey();
		Assert.True(layer.gameObject.activeSelf);
		Assert.True(GGPlayerSettings.instance.Model.shownMainMenuTutorial);
	}

	[Fact]
	public void FBLikeButtonShowsCoinsAsksForLikeAndHidesWhenLiked() {
		var button = Ui<FBLikeButton>("FBLikeButton");
		Assert.Equal("+" + GGPlayerSettings.instance.CoinsForLike() + " Coins", button.ballText.text);
		EngineHost.Send("FBLikeButton", "OnClick");
		EngineHost.RunFrame();
		// The click asks for one like dialog, and the button stays until the liked flag is set.
		Assert.Equal("GGSupportMenu: showFacebookLike", Asked());
		Assert.True(button.gameObject.activeSelf);
		GGPlayerSettings.instance.Model.playerLikedFacebookPage = true;
		// One frame later the button notices the flag and hides.
		EngineHost.RunFrame();
		Assert.False(button.gameObject.activeSelf);
	}

	[Fact]
	public void LeaderboardsButtonOpensPlatformLeaderboard() {
		EngineHost.Send("LeaderboardsButton", "OnClick");
		Assert.Equal("GameNetwork: showLeaderboard", Asked());
	}

	[Fact]
	public void LeaderboardEntryFillsRowAndKeepsLabelsOfNonNumbers() {
		var row = Ui<LeaderboardEntry>("LeaderboardEntry");
		string level7 = LevelSystem.instance.FindLevelName(LevelSystem.instance.GetGamesForLevel(7));
		// The rank shown is leaderboardIndex + 1, the score gets thousands separators, and the
		// flag sprite is the lower-case country plus "-flag". The player's own row uses
		// "dialog-bck-down" and its own colour.
		row.InitEntry(new Leaderboard.Ranking { leaderboardIndex = 0, stars = "7", name = "Ana", country = "PT", score = "1234567" }, true);
		Assert.Equal(new[] { "#1", "7", "Ana", "1,234,567", level7, "pt-flag", "dialog-bck-down" }, new[] { row.rankLabel.text, row.starLabel.text, row.nameLabel.text, row.score.text, row.rankNameLabel.text, row.flag.spriteName, row.bck.spriteName });
		Assert.Equal(new Color(0f, 0.714f, 0.22f, 1f), row.bck.color);
		// A score of "n/a" leaves the last score and level texts in place, while the rank, stars,
		// name, flag and background change.
		row.InitEntry(new Leaderboard.Ranking { leaderboardIndex = 4, stars = "-", name = "Bo", country = "SE", score = "n/a" }, false);
		Assert.Equal(new[] { "#5", "-", "Bo", "1,234,567", level7, "se-flag", "dialog-bck" }, new[] { row.rankLabel.text, row.starLabel.text, row.nameLabel.text, row.score.text, row.rankNameLabel.text, row.flag.spriteName, row.bck.spriteName });
		Assert.Equal(new Color(0.122f, 0.223f, 0.31f, 1f), row.bck.color);
	}

	[Fact]
	public void AdItemButtonOpensStoreOnlyAfterInitWithLink() {
		var ad = Ui<AdItemButton>("AdItemButton");
		// A click before Init, and the click after the linkless Init, add no calls. Only the click
		// while the link is set opens the store and reports the ad.
		EngineHost.Send("AdItemButton", "OnClick");
		ad.Init(new AdConfigModel { name = "Stars", iconImage = "icon-stars", badgeImage = "badge-new", actionLink = "market://stars" });
		Assert.Equal("icon-stars", ad.GetComponent<UISprite>().spriteName);
		Assert.Equal("badge-new", ad.badge.spriteName);
		Assert.True(ad.badge.gameObject.activeSelf);
		EngineHost.Send("AdItemButton", "OnClick");
		// An empty badge image hides the badge.
		ad.Init(new AdConfigModel { name = "Plain", iconImage = "icon-plain", badgeImage = "" });
		Assert.False(ad.badge.gameObject.activeSelf);
		EngineHost.Send("AdItemButton", "OnClick");
		Assert.Equal("GGSupportMenu: OpenStoreUrl market://stars (GooglePlay)|AdBundle: ReportAdClick Stars", Asked());
	}

	[Fact]
	public void InterstitialShowsOnlyOnlineAdsOkReportsAndCancelPops() {
		var ad = Ui<InterstitialAdLayer>("InterstitialAdLayer");
		var msg = new MessageAdConfigModel { title = "Party", subtitle = "Roll", iconImage = "icon", screenshotImage = "shot" };
		// A null ad, or any ad while offline, is neither shown nor reported.
		ad.ShowAd(null);
		GGSupportMenu.instance.networkConnected = false;
		ad.ShowAd(msg);
		GGSupportMenu.instance.networkConnected = true;
		Assert.False(ad.gameObject.activeSelf);
		Assert.Equal("", Asked());
		ad.ShowAd(msg);
		Assert.Equal(new[] { "Party", "Roll", "icon", "shot" }, new[] { ad.title.text, ad.subtitles.text, ad.icon.spriteName, ad.screenshot.spriteName });
		Assert.True(ad.gameObject.activeSelf && layer.gameObject.activeSelf);
		// OK reports a click and hides the ad. Cancel hides it without a report and leaves the
		// layer open.
		EngineHost.Send("InterstitialAdLayer", "OnOK");
		Assert.False(ad.gameObject.activeSelf);
		ad.ShowAd(msg);
		EngineHost.Send("InterstitialAdLayer", "OnCancel");
		Assert.False(ad.gameObject.activeSelf);
		Assert.True(layer.gameObject.activeSelf);
		Assert.Equal("AdBundle: ReportShown Party|AdBundle: ReportAdClick Party|AdBundle: ReportShown Party", Asked());
	}

	[Fact]
	public void CustomisationViewBuildsStoneAndSwitchesViewpoint() {
		var cam = UnityEngine.Object.FindObjectOfType<BocceCustomisationCamera>();
		var assembler = cam.bocceHolder.GetComponentInChildren<BocceAssembler>();
		// One part is assembled for each configured model, and each part is parented to the
		// assembler.
		BocceModelConfig.instance.CreateBocce(assembler);
		Assert.Equal(BocceModelConfig.instance.bocceModels.Count, assembler.assembledParts.Count);
		Assert.Equal(assembler.transform, assembler.assembledParts[0].model.transform.parent);
		// View 1 is the close view set by SetNewDestination, and view 0 is the one
		// ResetCamPosition returns to. After 100 frames, the camera must match the view's height
		// and horizontal distance, and the stone holder must sit at the view's stone point.
		foreach (int v in new[] { 1, 0 }) {
			if (v == 1)
				cam.SetNewDestination(BoccePropertyType.BocceBall);
			else
				cam.ResetCamPosition();
			EngineHost.RunUntil(() => false, 100);
			var d = cam.camTransforms[v];
			Assert.Equal(Vector3Ex.HorizontalDistance(d.camTransform.position, d.bocceTransform.position), Vector3Ex.HorizontalDistance(cam.transform.position, d.bocceTransform.position), 3);
			Assert.Equal(d.camTransform.position.y, cam.transform.position.y, 3);
			Assert.True(Vector3.Distance(d.bocceTransform.position, cam.bocceHolder.position) < 0.01f);
		}
		var close = cam.camTransforms[1];
		// With no stone point for the view, the holder stays where it was while the camera still
		// reaches the view distance.
		close.bocceTransform = null;
		cam.SetNewDestination(BoccePropertyType.BocceBall);
		Vector3 held = cam.bocceHolder.position;
		EngineHost.RunUntil(() => false, 10);
		Assert.Equal(Vector3Ex.HorizontalDistance(close.camTransform.position, held), Vector3Ex.HorizontalDistance(cam.transform.position, held), 3);
		Assert.Equal(held, cam.bocceHolder.position);
		BocceModelConfig.instance.DeleteBocce(assembler);
		// Destroyed children disappear only at the end of a frame, so one frame runs before the
		// assembler is checked.
		EngineHost.RunFrame();
		Assert.Empty(assembler.assembledParts);
		Assert.Equal(0, assembler.transform.childCount);
	}
}
