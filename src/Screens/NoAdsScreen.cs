using com.beltelor.TLPLib.Components;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>Offers the all pack beside the no-ads purchase.</summary>
  public class NoAdsScreen : Screen {
    public UIClickForwarder buyAll, buyAds;
    public Text allPrice, adsPrice;
  }
}
