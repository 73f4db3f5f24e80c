using UnityEngine;
using com.beltelor.TLPLib.Concurrent;

namespace Assets.Code.Utils {
public class TimeScale : MonoBehaviour {
  public float duration = 1f;
  public float timeScale = 0.3f;

  void OnEnable() {
    var prevScale = Time.timeScale;
    // Scales the current value, e.g. 1 × 0.3 = 0.3; prevScale restores it.
    Time.timeScale *= timeScale;
    ASync.WithDelay(duration * timeScale, () => Time.timeScale = prevScale);
  }
}
}
