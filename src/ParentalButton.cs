/*
 * A numbered button that labels itself via init and reports its number on each click.
 */
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  class ParentalButton : MonoBehaviour {
    [SerializeField] Text label;

    int number;

    public IObservable<int> onClick;

    public void Awake() {
      // The mapping reads the field at click time, so the value set by init after Awake is the one
      // emitted.
      onClick = gameObject.AddComponent<UIClickForwarder>().onClick.map(_ => number);
    }

    public void init(int number) {
      label.text = number.ToString();
      this.number = number;
    }
  }
}
