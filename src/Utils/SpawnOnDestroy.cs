/*
 * Spawns the prefab at this object's world pose when it is destroyed.
 */
using UnityEngine;

namespace Assets.Code.Utils
{
    class SpawnOnDestroy : MonoBehaviour
    {
        public GameObject prefab;

        internal void OnDestroy()
        {
            var spawned = Instantiate(prefab);
            // Unparented, so local equals world.
            spawned.transform.localPosition = transform.position;
            spawned.transform.localRotation = transform.rotation;
        }
    }
}
