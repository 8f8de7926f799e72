// Stand-in for the device bridge (store links, Facebook like page, network state): logs what it is asked.
using UnityEngine;

public class GGSupportMenu {
	public static GGSupportMenu instance = new GGSupportMenu();
	public bool networkConnected = true;

	public bool isNetworkConnected() {
		return networkConnected;
	}

	public void OpenStoreUrl(string url, string provider) {
		Debug.Log("GGSupportMenu: OpenStoreUrl " + url + " (" + provider + ")");
	}

	public void showFacebookLike() {
		Debug.Log("GGSupportMenu: showFacebookLike");
	}
}
