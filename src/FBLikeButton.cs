/*
 * Shows the coin reward for liking the page and hides itself once the saved player model records
 * the like; clicking opens the like prompt.
 */
using UnityEngine;

public class FBLikeButton : MonoBehaviour {
    public UILabel ballText;


  void Awake()
  {
    ballText.text = "+" + GGPlayerSettings.instance.CoinsForLike() + " Coins";
      
  }

  void OnEnable()
  {
    // Runs the visibility check at once so the button is hidden on enable if the page is already
    // liked.
    Update();
  }

  public void OnClick()
  {
    GGSupportMenu.instance.showFacebookLike();
  }

  public void Update()
  {
    bool newActive = !GGPlayerSettings.instance.Model.playerLikedFacebookPage;
    if (gameObject.activeSelf != newActive)
    {
      // Once hidden, this object no longer gets Update, so it only reappears if something else
      // activates it.
      gameObject.SetActive(newActive);
    }
  }




}
