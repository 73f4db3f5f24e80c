/*
 * Creates one numbered button for each level, once, in init. It then repaints the buttons from
 * selectedWorld's current world: the button image, the lock's colour, the lock wherever the level
 * can't be played yet, and the completed mark. This repaint runs on every world change and every
 * time the screen is enabled again. A click publishes its level number, counted from 1.
 */
using System.Linq;
using Assets.Code.Models;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>
  /// The twelve levels of the selected world in its colours; a locked level shows its lock and a
  /// completed one its mark.
  /// </summary>
  public class LevelSelectScreen : Screen {
    public UIClickForwarder buttonPrefab;
    public Transform container;

    readonly Subject<int> levelClicks = new Subject<int>();
    public IObservable<int> levelClick {
      get { return levelClicks; }
    }

    UIClickForwarder[] buttons;

    protected override void init() {
      // Range(1, levels) yields 1 to levels in order, so buttons[i] holds level i + 1; refresh
      // relies on that order.
      buttons = Enumerable.Range(1, WorldModel.levels).Select(level => {
        var button = Instantiate(buttonPrefab);
        button.name = "level " + level;
        button.transform.SetParent(container, false);
        button.GetComponentInChildren<Text>(true).text = level.ToString();
        button.gameObject.SetActive(true);
        button.onClick.subscribe(_ => levelClicks.push(level));
        return button;
      }).ToArray();
      textOutlines(selectedWorld);
      selectedWorld.subscribe(_ => refresh());
    }

    void OnEnable() {
      // OnEnable may run before init has built the buttons; the null check skips any such call.
      if (buttons != null) refresh();
    }

    void refresh() {
      var world = selectedWorld.value;
      for (var i = 0; i < buttons.Length; i++) {
        var level = i + 1;
        buttons[i].GetComponent<Image>().sprite = world.binding.levelButtonImage;
        // The children named "lock" and "completed" must exist in the prefab, or Find gives null
        // and the next line throws.
        var locked = buttons[i].transform.Find("lock");
        locked.gameObject.SetActive(!world.canPlayLevel(level));
        locked.GetComponent<Image>().color = world.binding.lockColor;
        buttons[i].transform.Find("completed").gameObject.SetActive(world.isLevelCompleted(level));
      }
    }
  }
}
