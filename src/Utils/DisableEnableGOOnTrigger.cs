/*
 * When an object on the Ball or Boat layer enters this trigger, activates or deactivates the
 * chosen GameObject according to enable.
 */
using UnityEngine;
using com.beltelor.TLPLib.Logger;

namespace Assets.Code.Utils
{
    public class DisableEnableGOOnTrigger : MonoBehaviour
    {
        public bool enable = false;
        public GameObject go;

        internal void Start()
        {
            if (go == null)
            {
                if (Log.isInfo) Log.info("GameObject not assigned: " + name);
                // A missing target removes this component instead of letting triggers hit a null
                // reference.
                Destroy(this);
            }
        }

        internal void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.layer == (int)Layer.Ball || collision.gameObject.layer == (int)Layer.Boat)
            {
                go.SetActive(enable);
            }
        }
    }
}
