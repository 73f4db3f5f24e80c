/*
 * Shows how a level ended: a win or retry title, the time and the coins. The restart and next
 * buttons' clicks are passed on, and the screen is kept out of history.
 */
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>The result of a level; next shows only after a win.</summary>
  public class LevelFinishedScreen : Screen {
    public Text title, timeText, coinsText;
    public UIClickForwarder restart, next;

    public IObservable<Unit> restartClick {
      get { return restart.onClick; }
    }

    public IObservable<Unit> nextClick {
      get { return next.onClick; }
    }

    public override bool recordInHistory {
      get { return false; }
    }

    public void refresh(bool won, float time, int coins) {
      title.text = won ? "Well done!" : "Try again!";
      // The "0.0" format rounds to one decimal: 12.36 seconds gives "12.4 s".
      timeText.text = time.ToString("0.0") + " s";
      coinsText.text = coins.ToString();
      // The next button shows only after a win.
      next.gameObject.SetActive(won);
    }
  }
}
