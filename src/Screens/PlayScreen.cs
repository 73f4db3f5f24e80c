using Assets.Code.Utils;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>
  /// Plays a level: a copy of the car at the level's start, driven while the screen is held, and
  /// followed by the camera. finished tells (won, seconds, coins, go presses).
  /// </summary>
  public class PlayScreen : Screen, IPointerDownHandler, IPointerUpHandler {
    public static PlayScreen instance;

    public Camera camera;
    public Audio coinAudio;
    public AudioWithFade forceAudio;
    public float forceAudioSeconds = 1;
    public Text levelLabel;

    readonly Subject<Tpl<bool, float, int, int>> finishes = new Subject<Tpl<bool, float, int, int>>();
    public IObservable<Tpl<bool, float, int, int>> finished {
      get { return finishes; }
    }

    public override bool useBackground {
      get { return false; }
    }

    public override bool recordInHistory {
      get { return false; }
    }

    BaseCar car;
    CarSprites look;
    WorldBinding world;
    float startTime, zoom;
    int coins, goPresses;
    bool held, done;

    void Awake() {
      instance = this;
    }

    public PlayScreen init(BaseCar car, CarSprites carSprites, WorldBinding world, string label) {
      var level = FindObjectOfType<Level>();
      this.world = world;
      this.car = Instantiate(car);
      this.car.transform.SetParent(level.transform, false);
      this.car.transform.position = new Vector3(level.start.position.x, level.start.position.y, world.carZ);
      look = Instantiate(carSprites);
      look.transform.SetParent(this.car.transform, false);
      look.gameObject.SetActive(true);
      this.car.gameObject.SetActive(true);
      this.car.init(Main.useInterpolation);
      levelLabel.text = label;
      zoom = world.initialCameraZoom;
      camera.transform.position = cameraTarget();
      startTime = Time.time;
      coins = goPresses = 0;
      held = done = false;
      return this;
    }

    Vector3 cameraTarget() {
      var p = car.transform.position;
      return new Vector3(p.x, p.y + world.cameraY, zoom);
    }

    public void OnPointerDown(PointerEventData eventData) {
      held = true;
      goPresses++;
    }

    public void OnPointerUp(PointerEventData eventData) {
      held = false;
    }

    void FixedUpdate() {
      if (car) car.updatePhysics(held && !done, false, 0);
    }

    /// <summary>The camera zooms out with the car's speed and follows it.</summary>
    void Update() {
      if (!car) return;
      if (held && !done) look.rotateWheels(-car.motorSpeed * Time.deltaTime);
      var targetZoom = world.initialCameraZoom - car.body.velocity.magnitude * world.cameraSpeedZoom;
      zoom = Mathf.MoveTowards(zoom, targetZoom, world.cameraZoomChangeSpeed * Time.deltaTime);
      var p = camera.transform.position;
      var t = cameraTarget();
      var step = world.cameraMoveChangeSpeed * Time.deltaTime;
      camera.transform.position = new Vector3(Mathf.MoveTowards(p.x, t.x, step), Mathf.MoveTowards(p.y, t.y, step), zoom);
    }

    public void coin() {
      coins++;
      AudioPlayer.play(coinAudio);
    }

    /// <summary>A push from the level: a puff of smoke and its sound at the car.</summary>
    public void gotForce() {
      if (!car) return;
      WaterSplash.smoke(car.transform.position);
      AudioPlayer.play(forceAudio, forceAudioSeconds);
    }

    /// <summary>Only the first finish or loss of a run counts.</summary>
    public void finish(bool won) {
      if (done) return;
      done = true;
      finishes.push(F.t(won, Time.time - startTime, coins, goPresses));
    }
  }
}
