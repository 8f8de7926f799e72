/*
 * Full-screen ad layer: ShowAd fills the labels and sprites from an ad model, pushes the layer and
 * reports it as shown; OK also reports a click, and both buttons pop the layer.
 */
using UnityEngine;
using ProtoModels;

public class InterstitialAdLayer : UILayer
{
	public UILabel title;
	public UILabel subtitles;
	public UISprite icon;
	public UISprite screenshot;
	public MessageAdConfigModel model;
	public void ShowAd(MessageAdConfigModel ad)
	{
		// With a null ad or no network, nothing is pushed or reported.
		if(ad==null)
			return;
		if(!GGSupportMenu.instance.isNetworkConnected())
			return;
		model = ad;
		UITools.ChangeText(title, model.title);
		UITools.ChangeText(subtitles, model.subtitle);
		UITools.ChangeSprite(icon, model.iconImage);
		UITools.ChangeSprite(screenshot, model.screenshotImage);
		NavigationManager.instance.Push(this.gameObject, true);
		AdBundle.instance.ReportShown(model);
	}

	public void OnOK()
	{
		AdBundle.instance.ReportAdClick(model);
		NavigationManager.instance.Pop(false);
	}

	public void OnCancel()
	{
		NavigationManager.instance.Pop(false);
	}

}
