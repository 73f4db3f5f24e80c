using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// The car's physics: a body on the car layer and wheels that a motor turns while going.
  /// </summary>
  public class BaseCar : MonoBehaviour {
    public Rigidbody2D body;
    public Rigidbody2D[] wheels;
    public float motorSpeed = 1200;
    public float tiltTorque = 5;

    public void init(bool useInterpolation) {
      body.interpolation = useInterpolation ? RigidbodyInterpolation2D.Interpolate : RigidbodyInterpolation2D.None;
      body.gameObject.layer = (int) Layer.Boat;
    }

    /// <summary>
    /// Runs every physics step: the wheels turn forward while go is held (backwards with reverse),
    /// and tilt leans the body.
    /// </summary>
    public void updatePhysics(bool go, bool reverse, float tilt) {
      var speed = go ? (reverse ? motorSpeed : -motorSpeed) : 0;
      foreach (var wheel in wheels) {
        wheel.angularVelocity = speed;
      }
      if (tilt != 0) body.AddTorque(tilt * tiltTorque);
    }
  }
}
