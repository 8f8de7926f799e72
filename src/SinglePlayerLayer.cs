/*
 * Drives a single-player menu layer. It aligns the league tab to the scroll view's left edge on
 * enable and once more a few frames later, and keeps the league exclamation mark shown. It also
 * opens the league screen or starts a pass-and-play match.
 */
using UnityEngine;
using GGUtil;

public class SinglePlayerLayer : UILayer {

  public UIScrollView scroll;
  public GameObject league;

  public Transform leagueTab;

  private Transform firstTab;

  protected bool isAligned = false;

  private int tableRepositionCount = 0;

  public UISprite exclamationLeague;

  void OnEnable()
  {
    tableRepositionCount = 0;
    isAligned = false;
    firstTab = leagueTab;
    UITools.AlignToLeftOnScroll(firstTab.GetComponent<UIWidget>(), scroll, 50f);
      Ads.instance.hideBanner(false);
  }

  void Update()
  {
    // The post-increment makes this check see 10 on the eleventh Update after enable, so the
    // alignment is repeated once after a few frames.
    if (tableRepositionCount++ == 10 && !isAligned)
    {
      UITools.AlignToLeftOnScroll(firstTab.GetComponent<UIWidget>(), scroll, 50f);
      isAligned = true;
    }

    bool newActive = true;
    if (newActive != exclamationLeague.cachedGameObject.activeSelf)
    {
      exclamationLeague.cachedGameObject.SetActive(newActive);
    }

    base.Update();
  }

  public void OnLeague()
  {
    NavigationManager.instance.Push(league.gameObject);

    // The tutorial flag is set and saved only on the first visit, so later visits do not write
    // settings again.
    if (!GGPlayerSettings.instance.Model.shownMainMenuTutorial)
    {
        GGPlayerSettings.instance.Model.shownMainMenuTutorial = true;
        GGPlayerSettings.instance.Save();
    }
  }

    public void StartPassAndPlay()
    {
        CMatchParameters.CMatchParams matchParameters = CMatchParameters.CMatchParams.CreateDefault();
        matchParameters.SetPassAndPlay();
        ScreenNavigation.instance.LoadMatch(matchParameters);
    }


}
