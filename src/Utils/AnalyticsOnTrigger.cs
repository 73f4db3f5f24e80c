/*
 * Sends a custom analytics event with the configured action and label when a boat or ball enters
 * the trigger, at most once per cooldown seconds.
 */
using com.beltelor.LORVARELGame;
using UnityEngine;

namespace Assets.Code.Utils {
  public class AnalyticsOnTrigger : MonoBehaviour {
    public string action, label;

    public float cooldown = 1;
    /// <summary>
    /// Starting at float.MinValue makes the first hit pass the cooldown check; only matching hits
    /// restart it.
    /// </summary>
    float lastTrigger = float.MinValue;

    void OnTriggerEnter2D(Collider2D collision) {
      if(Time.time - lastTrigger < cooldown) return;
      if(collision.gameObject.layer == (int)Layer.Boat || collision.gameObject.layer == (int)Layer.Ball) {
        lastTrigger = Time.time;
        LORVARELGame.instance.analytics.Event("Custom trigger", action, label);
      }
    }
  }
}
