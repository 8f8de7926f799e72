// Stand-in for the ads service (banners): logs what it is asked; there is no ad network here.
using UnityEngine;

public class Ads {
	public static Ads instance = new Ads();

	public void hideBanner(bool hide) {
		Debug.Log("Ads: hideBanner(" + hide + ")");
	}
}
