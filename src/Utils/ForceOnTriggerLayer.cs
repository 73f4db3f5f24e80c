/*
 * Applies an impulse force and optional torque to colliders whose layer is in layerMask, at most
 * once per cooldown, notifying the play screen for boats and balls.
 */
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.Utils {
  public class ForceOnTriggerLayer : MonoBehaviour {
    //Only works with Rigidobodies connected with colliders

    public LayerMask layerMask;

    public Vector2 force = new Vector2(0, 10);
    public float torque = 0;

    public float cooldown = 1;
    float lastTrigger = float.MinValue;

    void OnTriggerEnter2D(Collider2D collision) {
      if (Time.time - lastTrigger < cooldown) return;
      var gameLayer = collision.gameObject.layer;
      // Shift binds tighter than &, so this tests the layer's bit: layer 8 gives 256, which
      // matches only if bit 8 is set in the mask.
      if ((1 << gameLayer & layerMask) != 0) {
        if (gameLayer == (int)Layer.Boat || gameLayer == (int)Layer.Ball) PlayScreen.instance.gotForce();
        lastTrigger = Time.time;
        collision.attachedRigidbody.AddForce(force, ForceMode2D.Impulse);
        if (torque != 0) collision.attachedRigidbody.AddTorque(torque, ForceMode2D.Impulse);
      }
    }
  }
}
