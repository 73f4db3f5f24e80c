// Replacement for the base library's extension methods (com.beltelor.TLPLib.Extensions).
using System;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  /// <summary>Lets an object without a graphic of its own receive pointer events.</summary>
  public class UIEventsHack : MonoBehaviour { }

  public static class Exts {
    public static A tap<A>(this A a, Action<A> f) {
      f(a);
      return a;
    }

    public static A EnsureComponent<A>(this GameObject go) where A : Component =>
      go.GetComponent<A>() ?? go.AddComponent<A>();

    public static void setLayerRecursively(this GameObject go, int layer) {
      foreach (var t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = layer;
    }

    public static Option<A> random<A>(this A[] a) =>
      a.Length == 0 ? F.none<A>() : F.some(a[UnityEngine.Random.Range(0, a.Length)]);

    /// <summary>Changes the HSV brightness (the largest channel) with f; hue and saturation stay.</summary>
    public static Color modifyBrightness(this Color c, Func<float, float> f) {
      var v = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
      var k = v == 0 ? 0 : Mathf.Clamp01(f(v)) / v;
      return new Color(c.r * k, c.g * k, c.b * k, c.a);
    }
  }
}
