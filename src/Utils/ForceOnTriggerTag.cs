/*
 * Applies an impulse force and optional torque to colliders carrying the configured tag, at most
 * once per cooldown, notifying the play screen when the collider is a boat or ball.
 */
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.Utils {
  public class ForceOnTriggerTag : MonoBehaviour {
    //Only works with Rigidobodies connected with colliders

    public string tag;

    public Vector2 force = new Vector2(0, 10);
    public float torque = 0;

    public float cooldown = 1;
    float lastTrigger = float.MinValue;

    void OnTriggerEnter2D(Collider2D collision) {
      if (Time.time - lastTrigger < cooldown) return;
      var gameLayer = collision.gameObject.layer;
      // The layer is read only for the notification; the tag alone decides whether the push
      // happens.
      if (collision.CompareTag(tag)) {
        if (gameLayer == (int)Layer.Boat || gameLayer == (int)Layer.Ball) PlayScreen.instance.gotForce();
        lastTrigger = Time.time;
        collision.attachedRigidbody.AddForce(force, ForceMode2D.Impulse);
        if (torque != 0) collision.attachedRigidbody.AddTorque(torque, ForceMode2D.Impulse);
      }
    }
  }
}
