/*
 * Moves a Rigidbody2D at a set velocity and turns it at a set angular speed on each physics step,
 * through MovePosition and MoveRotation.
 */
using UnityEngine;

namespace Assets.Code.Utils
{
    [RequireComponent (typeof (Rigidbody2D))] 
    public class Body2DMove : MonoBehaviour
    {
        [SerializeField]
        private Vector2 movement;
        [SerializeField]
        private float rotationSpeed;
        
        private Rigidbody2D body;

        internal void Start()
        {
            body = GetComponent<Rigidbody2D>();
        }

        internal void FixedUpdate()
        {
            // Zero values skip the call, so no move is requested for that axis of motion.
            if (movement.x != 0 || movement.y != 0)
            {
                // movement is in units per second; for example (2, 0) with a 0.02 s step moves
                // 0.04 units.
                body.MovePosition(body.position + movement * Time.fixedDeltaTime);
            }
            if (rotationSpeed != 0)
            {
                body.MoveRotation(body.rotation + rotationSpeed * Time.fixedDeltaTime);
            }
        }
    }
}
