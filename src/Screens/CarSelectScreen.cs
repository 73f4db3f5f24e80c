/*
 * Builds one clickable button for each car of the world that selectedWorld holds, and rebuilds the
 * whole set whenever it changes. Each click is passed on through carClick as that car's sprites.
 */
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>One button for each car of the selected world.</summary>
  public class CarSelectScreen : Screen {
    public UIClickForwarder buttonPrefab;
    public Transform container;

    readonly Subject<CarSprites> carClicks = new Subject<CarSprites>();
    public IObservable<CarSprites> carClick {
      get { return carClicks; }
    }

    protected override void init() {
      selectedWorld.subscribe(w => {
        // Inactive buttons are included, so every old button under the container goes, hidden ones
        // too; a prefab placed under the container would be destroyed as well.
        foreach (var old in container.GetComponentsInChildren<UIClickForwarder>(true)) Destroy(old.gameObject);
        foreach (var car in w.binding.cars) {
          var button = Instantiate(buttonPrefab);
          button.name = car.name;
          button.transform.SetParent(container, false);
          button.GetComponent<Image>().sprite = car.body.sprite;
          // The copy takes the prefab's active state, so it is switched on here even if the prefab
          // is kept inactive.
          button.gameObject.SetActive(true);
          // Each pass of foreach has its own car variable, so each button pushes its own car.
          button.onClick.subscribe(_ => carClicks.push(car));
        }
      });
    }
  }
}
