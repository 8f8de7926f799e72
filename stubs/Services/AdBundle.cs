// Stand-in for the cross-promotion ad service: logs the reports it is given; nothing is sent anywhere.
using UnityEngine;
using ProtoModels;

public class AdBundle {
	public static AdBundle instance = new AdBundle();

	public void ReportAdClick(AdConfigModel ad) {
		Debug.Log("AdBundle: ReportAdClick " + ad.name);
	}

	public void ReportAdClick(MessageAdConfigModel ad) {
		Debug.Log("AdBundle: ReportAdClick " + ad.title);
	}

	public void ReportShown(MessageAdConfigModel ad) {
		Debug.Log("AdBundle: ReportShown " + ad.title);
	}
}
