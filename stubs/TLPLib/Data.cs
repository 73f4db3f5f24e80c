// Replacement for the base library's stored values (com.beltelor.TLPLib.Data): values kept in
// PlayerPrefs under a key.
using System;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  public static class PrefValue {
    public class Val<A> {
      readonly string key;
      readonly A defaultValue;
      readonly Func<string, A, A> get;
      readonly Action<string, A> set;

      public Val(string key, A defaultValue, Func<string, A, A> get, Action<string, A> set) {
        this.key = key;
        this.defaultValue = defaultValue;
        this.get = get;
        this.set = set;
      }

      public A read => get(key, defaultValue);
      public void write(A value) => set(key, value);
    }

    public static Val<bool> boolean(string key, bool defaultValue) => new Val<bool>(
      key, defaultValue, (k, d) => PlayerPrefs.GetInt(k, d ? 1 : 0) != 0, (k, v) => PlayerPrefs.SetInt(k, v ? 1 : 0)
    );
    public static Val<float> flt(string key, float defaultValue) =>
      new Val<float>(key, defaultValue, PlayerPrefs.GetFloat, PlayerPrefs.SetFloat);
    public static Val<string> str(string key, string defaultValue) =>
      new Val<string>(key, defaultValue, PlayerPrefs.GetString, PlayerPrefs.SetString);

    /// <summary>A reactive reference that writes every change back to the stored value.</summary>
    public static RxRef<A> toRxRef<A>(this Val<A> val) {
      var r = new RxRef<A>(val.read);
      r.changes().subscribe(t => val.write(t._2));
      return r;
    }
  }
}
