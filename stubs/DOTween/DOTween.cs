// Replacement for DOTween (DG.Tweening): tweens advance with the frame loop and really reach
// their end values and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
  /// <summary>
  /// Only three of DOTween's eases exist in this stub.
  /// </summary>
  public enum Ease { Linear, OutQuad, OutBounce }
  public enum LoopType { Restart, Yoyo }

  public abstract class Tween {
    internal float elapsed, duration;
    internal int loops = 1;
    internal LoopType loopType;
    internal Ease ease = Ease.OutQuad;
    internal bool playing = true, killed, started;
    internal Action onComplete;
    internal UnityEngine.Object target;

    internal float total => loops < 0 ? float.PositiveInfinity : duration * loops;

    /// <summary>Moves to the given time: the last value is set and OnComplete runs at the end.</summary>
    internal void goTo(float time) {
      if (target is object && target == null) { killed = true; return; }
      if (!started) { started = true; startup(); }
      elapsed = Mathf.Min(time, total);
      var loop = duration <= 0 ? 0 : (int) (elapsed / duration);
      var t = duration <= 0 ? 1 : (elapsed - loop * duration) / duration;
      if (elapsed >= total) { t = 1; loop = loops - 1; }
      if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
      apply(t, evaluate(ease, t));
      if (elapsed >= total && !killed) { killed = true; onComplete?.Invoke(); }
    }

    internal abstract void startup();
    internal abstract void apply(float raw, float eased);

    static float evaluate(Ease e, float t) {
      if (e == Ease.OutQuad) return -t * (t - 2);
      if (e != Ease.OutBounce) return t;
      if (t < 1 / 2.75f) return 7.5625f * t * t;
      if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + .75f;
      if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + .9375f;
      return 7.5625f * (t -= 2.625f / 2.75f) * t + .984375f;
    }
  }

  public class Tweener : Tween {
    /// <summary>Takes the start value and gives the setter for a progress from 0 to 1.</summary>
    readonly Func<Action<float>> capture;
    Action<float> set;
    bool from;

    internal Tweener(Func<Action<float>> capture, float duration) {
      this.capture = capture;
      this.duration = duration;
    }

    internal override void startup() => set = capture();
    internal override void apply(float raw, float eased) => set(from ? 1 - eased : eased);

    /// <summary>Runs from the given end value back to the current one, jumping there at once.</summary>
    public Tweener From() {
      from = true;
      goTo(0);
      return this;
    }
  }

  public class Sequence : Tween {
    readonly List<(float at, Tween tween, Action callback)> items = new List<(float, Tween, Action)>();
    float done = -1;

    public Sequence() { ease = Ease.Linear; }

    public Sequence Append(Tween t) {
      DOTween.active.Remove(t);
      items.Add((duration, t, null));
      duration += t.duration;
      return this;
    }

    public Sequence AppendCallback(Action a) {
      items.Add((duration, null, a));
      return this;
    }

    public Sequence AppendInterval(float seconds) {
      duration += seconds;
      return this;
    }

    internal override void startup() { }

    internal override void apply(float raw, float eased) {
      var now = raw * duration;
      foreach (var (at, tween, callback) in items) {
        if (at > now) continue;
        if (tween != null && (!tween.started || tween.elapsed < tween.duration)) tween.goTo(now - at);
        else if (callback != null && at > done) callback();
      }
      done = now;
    }
  }

  public static class TweenSettings {
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    public static T SetLoops<T>(this T t, int loops, LoopType type = LoopType.Restart) where T : Tween {
      t.loops = loops;
      t.loopType = type;
      return t;
    }
    public static T OnComplete<T>(this T t, Action a) where T : Tween { t.onComplete = a; return t; }
    public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
    /// <summary>
    /// DOTween's Goto pauses the tween when andPlay is false; this stub instead leaves a playing
    /// tween playing.
    /// </summary>
    public static void Goto(this Tween t, float to, bool andPlay = false) {
      t.goTo(to);
      t.playing |= andPlay;
    }
    public static void Kill(this Tween t) => t.killed = true;
    /// <summary>
    /// includeDelay is ignored, since tweens in this stub have no delay at all, unlike DOTween's
    /// SetDelay.
    /// </summary>
    public static void Rewind(this Tween t, bool includeDelay = true) {
      if (t.started) t.goTo(0);
      t.playing = false;
    }
  }

  public static class DOTween {
    internal static readonly List<Tween> active = new List<Tween>();
    static GameObject runner;

    class Runner : MonoBehaviour {
      void Update() {
        foreach (var t in active.ToArray()) if (t.playing && !t.killed) t.goTo(t.elapsed + Time.deltaTime);
        active.RemoveAll(t => t.killed);
      }
    }

    internal static T add<T>(T t) where T : Tween {
      if (runner == null) {
        runner = new GameObject("[DOTween]");
        UnityEngine.Object.DontDestroyOnLoad(runner);
        runner.AddComponent<Runner>();
      }
      active.Add(t);
      return t;
    }

    public static Sequence Sequence() => add(new Sequence());

    public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration) =>
      add(new Tweener(() => { var s = getter(); return p => setter(Vector3.LerpUnclamped(s, end, p)); }, duration));

    public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 end, float duration) =>
      add(new Tweener(() => { var s = getter(); return p => setter(Vector2.LerpUnclamped(s, end, p)); }, duration));

    internal static Tweener on(Transform t, Func<Action<float>> capture, float duration) {
      var tw = add(new Tweener(capture, duration));
      tw.target = t;
      return tw;
    }
  }

  public static class ShortcutExtensions {
    public static Tweener DOLocalMoveX(this Transform t, float x, float duration) => DOTween.on(t, () => {
      var s = t.localPosition.x;
      return p => t.localPosition = new Vector3(s + (x - s) * p, t.localPosition.y, t.localPosition.z);
    }, duration);
    public static Tweener DOLocalMoveY(this Transform t, float y, float duration) => DOTween.on(t, () => {
      var s = t.localPosition.y;
      return p => t.localPosition = new Vector3(t.localPosition.x, s + (y - s) * p, t.localPosition.z);
    }, duration);
    public static Tweener DOScale(this Transform t, Vector3 end, float duration) => DOTween.on(t, () => {
      var s = t.localScale;
      return p => t.localScale = Vector3.LerpUnclamped(s, end, p);
    }, duration);
  }
}
