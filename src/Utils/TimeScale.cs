using UnityEngine;
using com.beltelor.TLPLib.Concurrent;

namespace Assets.Code.Utils {
public class TimeScale : MonoBehaviour {
  public float duration = 1f;
  public float timeScale = 0.3f;

  void OnEnable() {
    // Scales the current value, e.g. 1 × 0.3 = 0.3; dividing takes back only this factor, so
    // overlapping slowdowns end at the normal scale.
    Time.timeScale *= timeScale;
    ASync.WithDelay(duration * timeScale, () => Time.timeScale /= timeScale);
  }
}
}
