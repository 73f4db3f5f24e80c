// Replacement for the base library's reactive values (com.beltelor.TLPLib.Reactive): observables,
// a value that tells its subscribers of every change, and the operators the game uses.
using System;
using System.Collections.Generic;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Reactive {
  public interface IObservable<A> {
    void subscribe(Act<A> onEvent);

    IObservable<B> map<B>(Func<A, B> f) => new Observable<B>(act => subscribe(a => act(f(a))));

    /// <summary>The events of both.</summary>
    IObservable<A> join(IObservable<A> other) => new Observable<A>(act => { subscribe(act); other.subscribe(act); });
  }

  /// <summary>A value that can be observed: a subscriber is called at once with the current one.</summary>
  public interface IRxVal<A> : IObservable<A> {
    A value { get; }
  }

  public class Subject<A> : IObservable<A> {
    readonly List<Act<A>> subscribers = new List<Act<A>>();
    public void subscribe(Act<A> onEvent) => subscribers.Add(onEvent);
    public void push(A a) {
      foreach (var s in subscribers.ToArray()) s(a);
    }
  }

  class Observable<A> : IObservable<A> {
    readonly Action<Act<A>> onSubscribe;
    public Observable(Action<Act<A>> onSubscribe) { this.onSubscribe = onSubscribe; }
    public void subscribe(Act<A> onEvent) => onSubscribe(onEvent);
  }

  class RxVal<A> : Observable<A>, IRxVal<A> {
    readonly Func<A> get;
    public RxVal(Func<A> get, Action<Act<A>> onSubscribe) : base(onSubscribe) { this.get = get; }
    public A value => get();
  }

  /// <summary>Tells its subscribers only when the value really changes.</summary>
  public class RxRef<A> : IRxVal<A> {
    readonly Subject<A> changes = new Subject<A>();
    A current;

    public RxRef(A value) { current = value; }

    public A value {
      get => current;
      set {
        if (EqualityComparer<A>.Default.Equals(current, value)) return;
        current = value;
        changes.push(value);
      }
    }

    public void subscribe(Act<A> onEvent) {
      changes.subscribe(onEvent);
      onEvent(current);
    }
  }

  public static class RxRef {
    public static RxRef<A> a<A>(A value) => new RxRef<A>(value);
  }

  public static class ObservableOps {
    /// <summary>Emits (previous, current) on every change after the first value.</summary>
    public static IObservable<Tpl<A, A>> changes<A>(this IRxVal<A> o) => new Observable<Tpl<A, A>>(act => {
      var first = true;
      var last = default(A);
      o.subscribe(a => {
        if (!first) act(F.t(last, a));
        first = false;
        last = a;
      });
    });

    public static IRxVal<Tpl<A, B, C>> zip<A, B, C>(this IRxVal<A> a, IRxVal<B> b, IRxVal<C> c) {
      Func<Tpl<A, B, C>> get = () => F.t(a.value, b.value, c.value);
      return new RxVal<Tpl<A, B, C>>(get, act => {
        var ready = false;
        a.subscribe(_ => { if (ready) act(get()); });
        b.subscribe(_ => { if (ready) act(get()); });
        c.subscribe(_ => { if (ready) act(get()); });
        ready = true;
        act(get());
      });
    }
  }
}
