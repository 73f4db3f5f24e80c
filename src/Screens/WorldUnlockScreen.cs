using com.beltelor.LORVARELGame;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>
  /// Ways to open a locked world: buy it, buy all, or watch a rewarded ad for a while. The watch
  /// button shows only while an ad is ready; Main shows buy once billing answers.
  /// </summary>
  public class WorldUnlockScreen : Screen {
    public UIClickForwarder buyPack, buyAll, watchAds;
    public Text allPrice;

    readonly Subject<Unit> watched = new Subject<Unit>();
    public IObservable<Unit> watchedIncentivized {
      get { return watched; }
    }

    IncentivizedAdShower adShower;

    public override void afterAwake() {
      buyPack.gameObject.SetActive(false);
    }

    public void init(IncentivizedAdShower adShower) {
      this.adShower = adShower;
      watchAds.onClick.subscribe(_ => adShower.show().onSuccess(ok => {
        if (ok) watched.push(Unit._);
      }));
      tick();
    }

    public override void tick() {
      watchAds.gameObject.SetActive(adShower.ready);
    }

    public bool hasActiveButtons() {
      tick();
      return buyPack.gameObject.activeSelf || buyAll.gameObject.activeSelf || watchAds.gameObject.activeSelf;
    }
  }
}
