/*
 * Shifts a Rigidbody2D by a set velocity on every physics step by writing its position directly,
 * even when movement is zero.
 */
using UnityEngine;

namespace Assets.Code.Utils
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class BodyMoveAnimation : MonoBehaviour
    {
        [SerializeField] private Vector2 movement;

        private Rigidbody2D body;

        internal void Start()
        {
            body = GetComponent<Rigidbody2D>();
        }

        internal void FixedUpdate()
        {
            body.position += movement*Time.fixedDeltaTime;
        }
    }
}
