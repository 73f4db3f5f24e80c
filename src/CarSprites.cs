using UnityEngine;

namespace Assets.Code {
  /// <summary>The look of one car: its body sprite and the wheels drawn on it.</summary>
  public class CarSprites : MonoBehaviour {
    public SpriteRenderer body;
    public Transform[] wheels;

    public void rotateWheels(float degrees) {
      foreach (var wheel in wheels) {
        wheel.localRotation = wheel.localRotation * Quaternion.Euler(0, 0, degrees);
      }
    }
  }
}
