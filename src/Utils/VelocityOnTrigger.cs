/*
 * Sets the velocity of boats entering the trigger, or of any collider when onlyCarBody is off, at
 * most once per cooldown.
 */
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.Utils {
  class VelocityOnTrigger : MonoBehaviour {
    //Only works with Rigidobodies connected with colliders

    public bool onlyCarBody = true;

    public Vector2 velocity = new Vector2(0, 10);

    public float cooldown = 1;
    float lastTrigger = float.MinValue;

    void OnTriggerEnter2D(Collider2D collision) {
      if (Time.time - lastTrigger < cooldown) return;
      var isCarBody = collision.gameObject.layer == (int)Layer.Boat;
      if (!onlyCarBody || isCarBody) {
        if (isCarBody || collision.gameObject.layer == (int)Layer.Ball) PlayScreen.instance.gotForce();
        
        lastTrigger = Time.time;
        // Assignment replaces the current velocity outright instead of adding to it.
        collision.attachedRigidbody.velocity = velocity;
      }
    }
  }
}
