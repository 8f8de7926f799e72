/*
 * Shows one ad entry as a button: Init applies the model's icon and an optional badge, and a click
 * opens the model's link and then reports the click.
 */
using UnityEngine;
using ProtoModels;

public class AdItemButton : MonoBehaviour
{
	private AdConfigModel model;
	private UISprite sprite;
	public UISprite badge;
	public void Init(AdConfigModel model)
	{
		this.model = model;
		sprite = transform.GetComponent<UISprite>();
		UITools.ChangeSprite(sprite, model.iconImage);
		if(badge==null)
			return;
		if(!string.IsNullOrEmpty(model.badgeImage))
		{
			UITools.ChangeSprite(badge, model.badgeImage);
			badge.cachedGameObject.SetActive(true);
		}else{
			badge.cachedGameObject.SetActive(false);
		}
	}

	public void OnClick()
	{
		// Clicks are ignored before Init or when the ad has no link.
		if(model==null || string.IsNullOrEmpty(model.actionLink))
			return;
		GGSupportMenu.instance.OpenStoreUrl(model.actionLink, ConfigBase.instance.rateProvider);
		AdBundle.instance.ReportAdClick(model);
	}
}
