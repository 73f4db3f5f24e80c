// Replacement for the base library's futures and timers (com.beltelor.TLPLib.Concurrent): a
// Future completed once, and ASync callbacks that run as coroutines in the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.TLPLib.Concurrent {
  public class Future<A> {
    Option<A> result;
    readonly List<Action<A>> listeners = new List<Action<A>>();

    public void complete(A a) {
      if (result.isSome) return;
      result = F.some(a);
      foreach (var l in listeners.ToArray()) l(a);
      listeners.Clear();
    }

    public void onSuccess(Action<A> f) {
      if (result.isSome) f(result.get); else listeners.Add(f);
    }

    public Future<Tpl<A, B>> zip<B>(Future<B> other) {
      var f = new Future<Tpl<A, B>>();
      onSuccess(a => other.onSuccess(b => f.complete(F.t(a, b))));
      return f;
    }

    public IRxVal<Option<A>> toRxVal() {
      var r = RxRef.a(result);
      onSuccess(a => r.value = F.some(a));
      return r;
    }
  }

  public static class Future {
    public static Future<A> successful<A>(A a) {
      var f = new Future<A>();
      f.complete(a);
      return f;
    }
  }

  public class ASyncHelperBehaviour : MonoBehaviour { }

  public static class ASync {
    static ASyncHelperBehaviour global;

    static MonoBehaviour behaviour(GameObject go = null) {
      if (go != null) return go.GetComponent<ASyncHelperBehaviour>() ?? go.AddComponent<ASyncHelperBehaviour>();
      if (global == null) {
        var g = new GameObject("ASync helper");
        UnityEngine.Object.DontDestroyOnLoad(g);
        global = g.AddComponent<ASyncHelperBehaviour>();
      }
      return global;
    }

    /// <summary>Calls f every frame from the next one on while it returns true.</summary>
    public static Coroutine EveryFrame(Func<bool> f) => behaviour().StartCoroutine(every(null, f));

    public static Coroutine EveryXSeconds(float seconds, Func<bool> f) => EveryXSeconds(seconds, null, f);

    /// <summary>The coroutine runs on go, so it stops when go is deactivated.</summary>
    public static Coroutine EveryXSeconds(float seconds, GameObject go, Func<bool> f) =>
      behaviour(go).StartCoroutine(every(() => new WaitForSeconds(seconds), f));

    /// <summary>Calls a after the given seconds of game time.</summary>
    public static Coroutine WithDelay(float seconds, Action a) => behaviour().StartCoroutine(delay(seconds, a));

    static IEnumerator every(Func<object> wait, Func<bool> f) {
      do yield return wait?.Invoke(); while (f());
    }

    static IEnumerator delay(float seconds, Action a) {
      yield return new WaitForSeconds(seconds);
      a();
    }
  }
}
