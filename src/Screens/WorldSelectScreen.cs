using System.Linq;
using Assets.Code.Models;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>A button for each world, and Buy All.</summary>
  public class WorldSelectScreen : Screen {
    public WorldButton buttonPrefab;
    public Transform container;
    public UIClickForwarder buyAll;

    readonly Subject<WorldModel> worldClicks = new Subject<WorldModel>();
    public IObservable<WorldModel> worldClick {
      get { return worldClicks; }
    }

    WorldModel[] worlds = new WorldModel[0];
    WorldButton[] buttons = new WorldButton[0];

    public void init(WorldModel[] worlds) {
      this.worlds = worlds;
      buttons = worlds.Select((world, index) => {
        var button = Instantiate(buttonPrefab);
        button.name = world.binding.label;
        // Woken before it goes under the hidden screen, so setIndex and setWorld find it ready.
        button.gameObject.SetActive(true);
        button.transform.SetParent(container, false);
        button.setIndex(index);
        button.setWorld(world);
        button.onClick.subscribe(_ => worldClicks.push(world));
        return button;
      }).ToArray();
    }

    /// <summary>Shows the worlds' current unlock state again.</summary>
    public void refresh() {
      for (var i = 0; i < buttons.Length; i++) buttons[i].setWorld(worlds[i]);
    }

    void OnEnable() {
      refresh();
    }

    public override void tick() {
      foreach (var button in buttons) button.tick();
    }
  }
}
