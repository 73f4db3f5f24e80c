/*
 * Runs a BaseCar on its own: init(false) once in Awake, then updatePhysics on each physics step
 * with go.
 */
using UnityEngine;

namespace Assets.Code.Utils
{
    public class CarAutoPlay : MonoBehaviour
    {
        public BaseCar boat;
        public bool go;


        internal void Awake()
        {
            boat.init(false);
        }

        internal void FixedUpdate()
        {
            boat.updatePhysics(go, false, 0);
        }
    }
}
