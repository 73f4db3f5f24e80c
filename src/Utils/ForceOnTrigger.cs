/*
 * Applies an impulse force, and optional torque, to what enters the trigger, limited to boats
 * unless onlyCarBody is off, at most once per cooldown.
 */
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.Utils {
  class ForceOnTrigger : MonoBehaviour {
    //Only works with Rigidobodies connected with colliders

    public bool onlyCarBody = true;

    public Vector2 force = new Vector2(0, 10);
    public float torque = 0;

    public float cooldown = 1;
    float lastTrigger = float.MinValue;

    void OnTriggerEnter2D(Collider2D collision) {
      if(Time.time - lastTrigger < cooldown) return;
      var isCarBody = collision.gameObject.layer == (int)Layer.Boat;
      if(!onlyCarBody || isCarBody){
        // Boat and ball hits also notify the play screen; the cooldown restarts even when the
        // collider has no rigidbody to push.
        if (isCarBody || collision.gameObject.layer == (int)Layer.Ball) PlayScreen.instance.gotForce();
        lastTrigger = Time.time;
        if(!collision.attachedRigidbody) return;
        collision.attachedRigidbody.AddForce(force, ForceMode2D.Impulse);
        if (torque != 0) collision.attachedRigidbody.AddTorque(torque, ForceMode2D.Impulse);
      }
    }
  }
}
