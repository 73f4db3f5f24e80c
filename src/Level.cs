using System;
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// Sits in every level scene. When the scene loads it runs the one-shot onLoad; a scene opened
  /// directly has none, and then Main starts test mode.
  /// </summary>
  public class Level : MonoBehaviour {
    public static Action onLoad;

    public Transform start;

    void Awake() {
      if (onLoad != null) {
        var a = onLoad;
        onLoad = null;
        a();
      }
      else {
        Main.onLoad = () => FindObjectOfType<Main>().testMode();
      }
    }
  }

  /// <summary>
  /// The end of a level: the car reaching it wins, or loses where won is off (water, a pit).
  /// splashType 1 splashes water and 2 mud as the car falls in.
  /// </summary>
  public class Finish : MonoBehaviour {
    public bool won = true;
    public int splashType;

    void OnTriggerEnter2D(Collider2D collision) {
      if (collision.gameObject.layer != (int) Layer.Boat) return;
      var body = collision.attachedRigidbody;
      if (splashType > 0 && body) {
        WaterSplash.splash(collision.transform.position, body.velocity.magnitude / 10, splashType);
      }
      PlayScreen.instance.finish(won);
    }
  }

  /// <summary>Picked up once by the car.</summary>
  public class Coin : MonoBehaviour {
    void OnTriggerEnter2D(Collider2D collision) {
      if (collision.gameObject.layer != (int) Layer.Boat) return;
      gameObject.SetActive(false);
      PlayScreen.instance.coin();
    }
  }
}
