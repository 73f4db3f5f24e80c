/*
 * When a boat or ball enters the trigger, enables every MonoBehaviour on the assigned behaviour's
 * game object, at most once per cooldown; without an assigned behaviour the component removes
 * itself at Start.
 */
using com.beltelor.TLPLib.Logger;
using UnityEngine;

namespace Assets.Code.Utils {
  public class EnableOnTrigger : MonoBehaviour {

    public float cooldown = 1;
    float lastTrigger = float.MinValue;

    public MonoBehaviour behaviour;

    void Start() {
      if(behaviour == null) {
        if (Log.isInfo) Log.info("Behaviour not assigned: " + name);
        Destroy(this);
      }
    }

    void OnTriggerEnter2D(Collider2D collision) {
      if (Time.time - lastTrigger < cooldown) return;
      if (collision.gameObject.layer == (int)Layer.Boat || collision.gameObject.layer == (int)Layer.Ball) {
        lastTrigger = Time.time;
        foreach(var component in behaviour.GetComponents<MonoBehaviour>()) {
          component.enabled = true;
        }
      }
    }
  }
}
