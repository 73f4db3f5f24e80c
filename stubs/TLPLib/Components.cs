// Replacement for the base library's components (com.beltelor.TLPLib.Components): a click
// forwarder for UI objects and a pool of game objects.
using System;
using IObservable = com.beltelor.TLPLib.Reactive.IObservable<com.beltelor.TLPLib.Functional.Unit>;
using System.Collections.Generic;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using Smooth.Dispose;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.TLPLib.Components {
  public class UIClickForwarder : MonoBehaviour, IPointerClickHandler {
    readonly Subject<Unit> clicks = new Subject<Unit>();
    public IObservable onClick => clicks;
    public void OnPointerClick(PointerEventData eventData) => clicks.push(Unit._);
  }

  public class GameObjectPool<A> {
    public readonly string name;
    readonly Stack<A> free = new Stack<A>();
    readonly Func<A> create;
    readonly Action<A> onBorrow, onRelease;

    public GameObjectPool(string name, Func<A> create, Action<A> onBorrow, Action<A> onRelease) {
      this.name = name;
      this.create = create;
      this.onBorrow = onBorrow;
      this.onRelease = onRelease;
    }

    public A Borrow() {
      var a = free.Count > 0 ? free.Pop() : create();
      onBorrow(a);
      return a;
    }

    public void Release(A a) {
      onRelease(a);
      free.Push(a);
    }

    public Disposable<A> BorrowDisposable() => new Disposable<A>(Borrow(), Release);
  }
}
