/*
 * When an object on the Ball or Boat layer enters this trigger, sets the chosen Behaviour's
 * enabled flag to the enable field.
 */
using UnityEngine;
using com.beltelor.TLPLib.Logger;

namespace Assets.Code.Utils
{
    public class DisableEnableBehaviourOnTrigger : MonoBehaviour
    {
        public bool enable = false;
        public Behaviour behaviour;

        internal void Start()
        {
            if(behaviour == null)
            {
                if (Log.isInfo) Log.info("Behaviour not assigned: " + name);
                // With no target the component removes itself, so the trigger handler does not
                // reach a null behaviour.
                Destroy(this);
            }
        }

        internal void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.layer == (int)Layer.Ball || collision.gameObject.layer == (int)Layer.Boat)
            {
                // Later entries set the same value again, so each instance switches only one way.
                behaviour.enabled = enable;
            }
        }
    }
}
