/*
 * Builds the main scene and each level scene in code as trees of GameObjects, setting component
 * fields by name through reflection. Each scene root is made inactive, every object and field is
 * filled in, and only then is the root activated, so the whole tree wakes with its references
 * already in place. Templates go through prefab into one inactive holder that is kept across scene
 * loads. main wires screens, dialog, worlds, car and audio into ScreensBinding and Main. level
 * places a row of objects and triggers along x for one label.
 */
using System;
using System.Linq;
using Assets.Code;
using Assets.Code.Screens;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Example {
  /// <summary>
  /// Builds the scenes as Unity would load them: every object made first, with the fields the
  /// scene file would fill, then the whole scene woken at once. Sprites and sounds are blank.
  /// </summary>
  public static class Scenes {
    /// <summary>
    /// Four worlds in menu order. Host registers 12 levels for each name, and world takes its
    /// colour, SKU and gravity from the name's position here, with one colour for each of these
    /// four names.
    /// </summary>
    public static readonly string[] worldNames = { "Meadow", "Desert", "Snow", "Ocean" };

    static GameObject go(string name, Transform parent, params Type[] types) {
      // RectTransform is put ahead of the requested types, so every object made here gets one.
      var g = new GameObject(name, types.Prepend(typeof(RectTransform)).ToArray());
      // Passing false keeps the object's local position, rotation and scale instead of preserving
      // its world pose.
      if (parent != null) g.transform.SetParent(parent, false);
      return g;
    }

    /// <summary>Adds a component by its type name, as a scene file names it, and fills its fields.</summary>
    static Component add(GameObject g, string type, params object[] fields) {
      // The type is looked up first in the assembly holding Main and then in the one holding
      // UIClickForwarder. It must be the full name, for example "Assets.Code.ParentalButton".
      var c = g.AddComponent(typeof(Main).Assembly.GetType(type) ?? typeof(UIClickForwarder).Assembly.GetType(type));
      return fill(c, fields);
    }

    static T add<T>(GameObject g, params object[] fields) where T : Component => (T) fill(g.AddComponent<T>(), fields);

    static T fill<T>(T target, params object[] fields) {
      // Names and values alternate, so fields has an even length. For example ("label", t, "go",
      // true) sets two fields.
      for (var i = 0; i < fields.Length; i += 2) {
        var name = (string) fields[i];
        // The value is stored as it is, so its runtime type must fit the field. This is why main
        // builds a typed array for the parental gate buttons.
        findField(target.GetType(), name).SetValue(target, fields[i + 1]);
      }
      return target;
    }

    static System.Reflection.FieldInfo findField(Type t, string name) {
      // Walks up through the base types because GetField does not return private fields declared
      // in a base class. The match nearest the runtime type wins.
      for (; t != null; t = t.BaseType) {
        var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        if (f != null) return f;
      }
      // A misspelt field name stops the scene build with this exception instead of being skipped.
      throw new ArgumentException("No field " + name);
    }

    /// <summary>
    /// The value goes into the Text's text field. The default "" leaves the label empty, and show
    /// leaves empty labels out.
    /// </summary>
    static Text text(string name, Transform parent, string value = "") => add<Text>(go(name, parent), "text", value);
    static UIClickForwarder button(string name, Transform parent) =>
      go(name, parent, typeof(Image), typeof(UIClickForwarder)).GetComponent<UIClickForwarder>();
    /// <summary>
    /// Sprites and clips carry only a name, plus a length for clips. show and the lock, play and
    /// done marks read sprites by name.
    /// </summary>
    static Sprite sprite(string name) => new Sprite { name = name };
    static AudioClip clip(string name, float length) => new AudioClip { name = name, length = length };
    /// <summary>Prefabs are kept under an inactive holder: they never run, and their copies do.</summary>
    static Transform prefabs;
    static GameObject prefab(string name) {
      // The holder is made on first use and turned inactive, so nothing under it wakes.
      // DontDestroyOnLoad keeps it, and every prefab built under it, through later scene loads.
      if (prefabs == null) {
        prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(prefabs);
      }
      return go(name, prefabs);
    }
    /// <summary>
    /// Gives an object a solid body: it sets the layer, adds a non-trigger BoxCollider2D and a
    /// Rigidbody2D, and returns the rigidbody. Finish and Coin react only to layer 9 (Layer.Boat),
    /// so a body left on the default layer 0 is ignored by them.
    /// </summary>
    static Rigidbody2D body(GameObject g, int layer = 0) {
      g.layer = layer;
      add<BoxCollider2D>(g, "isTrigger", false);
      return add<Rigidbody2D>(g);
    }

    public static void main() {
      var root = go("Main scene", null);
      // The root stays inactive until the end of main, so no component below it wakes before every
      // field has been filled.
      root.SetActive(false);
      var t = root.transform;

      var canvas = go("Canvas", t).transform;
      var st = go("Start", canvas).transform;
      var start = add<StartScreen>(st.gameObject, "start", button("start", st), "moreGames", button("more games", st),
        "rate", button("rate", st));
      // startImage is set after the screen is added, because it reads the button already stored in
      // start.start.
      start.startImage = start.start.GetComponent<Image>();

      var carSelect = go("Car select", canvas);
      // The car select and level select screens each get a template button kept under its own
      // prefab holder, plus a container object.
      var carButton = button("car button", prefab("car buttons").transform);
      add<CarSelectScreen>(carSelect, "buttonPrefab", carButton, "container", go("cars", carSelect.transform).transform);

      var levelSelect = go("Level select", canvas);
      var levelButton = button("level button", prefab("level buttons").transform);
      text("label", levelButton.transform);
      // The sprite names lock and done on these images are among the marks show adds to a
      // clickable's caption.
      add<Image>(go("lock", levelButton.transform), "sprite", sprite("lock"));
      add<Image>(go("completed", levelButton.transform), "sprite", sprite("done"));
      add<LevelSelectScreen>(levelSelect, "buttonPrefab", levelButton, "container", go("levels", levelSelect.transform).transform);

      var worldSelect = go("World select", canvas);
      add<WorldSelectScreen>(worldSelect, "buttonPrefab", worldButton(),
        "container", go("worlds", worldSelect.transform).transform, "buyAll", button("buy all", worldSelect.transform));

      var unlock = go("World unlock", canvas).transform;
      add<WorldUnlockScreen>(unlock.gameObject, "buyPack", button("buy world", unlock), "buyAll", button("buy all", unlock),
        "watchAds", button("watch ad", unlock), "allPrice", text("all price", unlock, "$4.99"));
      text("title", unlock, "This world is locked");

      var noAds = go("No ads", canvas).transform;
      add<NoAdsScreen>(noAds.gameObject, "buyAll", button("buy all", noAds), "buyAds", button("buy no ads", noAds),
        "allPrice", text("all price", noAds, "$4.99"), "adsPrice", text("ads price", noAds, "$1.99"));

      var camera = add<Camera>(go("Camera", t));
      var play = go("Play", canvas);
      add<PlayScreen>(play, "camera", camera, "levelLabel", text("level", play.transform),
        "coinAudio", new Audio { clip = clip("coin", 0.5f) },
        "forceAudio", new AudioWithFade { clip = clip("whoosh", 2), volume = 0.8f, fadeInDuration = 0.2f, fadeOutDuration = 0.5f });

      var finished = go("Level finished", canvas).transform;
      add<LevelFinishedScreen>(finished.gameObject, "title", text("title", finished), "timeText", text("time", finished),
        "coinsText", text("coins", finished), "restart", button("restart", finished), "next", button("next", finished));

      var loading = go("Loading", canvas);
      text("text", loading.transform, "Loading...");
      add<LoadingScreen>(loading);

      var gate = go("Parental gate", canvas).transform;
      var answers = Enumerable.Range(1, 3).Select(i => {
        var b = go("answer " + i, gate, typeof(Image));
        return add(b, "Assets.Code.ParentalButton", "label", text("label", b.transform));
      }).ToArray();
      // add returns Component, so answers is a Component[]. An array of answers[0]'s own runtime
      // type is created and filled with Array.Copy, so it can be set into the buttons field.
      var answerArray = Array.CreateInstance(answers[0].GetType(), 3);
      Array.Copy(answers, answerArray, 3);
      add<ParentalGateScreen>(gate.gameObject, "question", text("question", gate), "buttons", answerArray);

      var settingsT = go("Settings", canvas).transform;
      var redeemLine = go("redeem line", settingsT);
      // The redeem button and redeem field sit under redeem line, which is also passed in as
      // redeemCodeLine.
      add<SettingsScreen>(settingsT.gameObject, "sounds", button("sounds", settingsT), "music", button("music", settingsT),
        "restorePurchases", button("restore purchases", settingsT), "redeemCode", button("redeem", redeemLine.transform),
        "redeemCodeLine", redeemLine, "soundsText", text("sounds label", settingsT), "musicText", text("music label", settingsT),
        "sprSoundsOn", sprite("sounds on"), "sprSoundsOff", sprite("sounds off"), "sprMusicOn", sprite("music on"),
        "sprMiusicOff", sprite("music off"), "soundsIcon", go("sounds icon", settingsT, typeof(Image)).GetComponent<Image>(),
        "musicIcon", go("music icon", settingsT, typeof(Image)).GetComponent<Image>(),
        "redeemField", go("redeem field", redeemLine.transform, typeof(InputField)).GetComponent<InputField>());

      var offerwall = go("offerwall", canvas, typeof(Image));
      // The nested add call returns the new UIClickForwarder, so it can serve directly as the
      // button field's value.
      add<OfferwallButton>(offerwall, "button", add<UIClickForwarder>(offerwall), "image", offerwall.GetComponent<Image>());
      var noAdsButton = button("no ads", canvas);
      var settingsButton = button("settings", canvas);
      var back = button("back", canvas);
      var menuBackground = go("Menu background", t);

      var foreground = go("Foreground", t).GetComponent<RectTransform>();
      var dialogPrefab = prefab("Dialog");
      var d = dialogPrefab.transform;
      var input = go("input", d, typeof(InputField));
      // Dialog is built on a prefab. Its button1 and button2 fields hold GameObjects, so their
      // labels are added underneath them afterwards through dialog.button1 and dialog.button2.
      var dialog = add<Dialog>(dialogPrefab, "text", text("text", d), "button1", button("button 1", d).gameObject,
        "button2", button("button 2", d).gameObject, "closeButton", button("close", d).gameObject,
        "input", input.GetComponent<InputField>(), "placeHolder", text("placeholder", input.transform));
      dialog.button1Label = text("label", dialog.button1.transform);
      dialog.button2Label = text("label", dialog.button2.transform);

      var worlds = go("Worlds", t);
      // The indexed Select passes each name with its position to world, from ("Meadow", 0) to
      // ("Ocean", 3).
      var data = add<DataForGameType>(worlds, "worlds", worldNames.Select(world).ToArray());

      var car = prefab("Car");
      var wheels = new[] { "front wheel", "back wheel" }.Select(n => add<Rigidbody2D>(go(n, car.transform))).ToArray();
      // The car prefab has two wheel rigidbodies below it and a body made by body on layer 0.
      // BaseCar.init is what moves that body to Layer.Boat.
      var carPhysics = add<BaseCar>(car, "body", body(car), "wheels", wheels);

      var audio = go("Audio", t, typeof(AudioSource));
      var mainGO = go("Game", t);
      var rate = go("Rate us", t);
      var small = go("mascot small", rate.transform);
      var big = go("mascot big", rate.transform);
      var mascot = go("mascot", small.transform, typeof(Animator));
      var rateUs = add<RateUs>(rate, "mascot", mascot, "mascotAnimator", mascot.GetComponent<Animator>(), "mascotPosSmall", small.transform,
        "mascotPosBig", big.transform, "dialogPosSmall", go("dialog area", rate.transform).GetComponent<RectTransform>());


      // ScreensBinding gets every screen component, plus the back button and the menu background.
      var screens = add<ScreensBinding>(mainGO, "start", start, "carSelect", carSelect.GetComponent<CarSelectScreen>(),
        "levelSelect", levelSelect.GetComponent<LevelSelectScreen>(), "worldSelect", worldSelect.GetComponent<WorldSelectScreen>(),
        "worldUnlock", unlock.GetComponent<WorldUnlockScreen>(), "noAds", noAds.GetComponent<NoAdsScreen>(),
        "play", play.GetComponent<PlayScreen>(), "levelFinished", finished.GetComponent<LevelFinishedScreen>(),
        "loading", loading.GetComponent<LoadingScreen>(), "parentalGate", gate.GetComponent<ParentalGateScreen>(),
        "settings", settingsT.GetComponent<SettingsScreen>(), "backButton", back, "background", menuBackground);
      // Main is added last, once every object it refers to exists. This includes the particle
      // prefabs, the dialog prefab, rate us, the foreground canvas and the world data.
      add<Main>(mainGO, "screens", screens, "car", carPhysics, "background", add<SpriteRenderer>(go("Background", t)),
        "audioBinding", add<AudioBinding>(audio, "audioSource", audio.GetComponent<AudioSource>()),
        "backgroundAudio", add<AudioSource>(go("Background music", t), "clip", clip("music", 90), "loop", true),
        "noAds", noAdsButton, "settings", settingsButton, "offerwall", offerwall.GetComponent<OfferwallButton>(),
        "menuTerrain", add<Ferr2DT_PathTerrain>(go("Menu terrain", t)),
        "splashGO", particles("Splash"), "mudSplashGo", particles("Mud splash"), "smokeGo", particles("Smoke"),
        "dialogGO", dialog, "rateUs", rateUs, "canvasForeground", foreground, "gameData", data);
      // Activating the root wakes the whole main scene at once.
      root.SetActive(true);
    }

    static GameObject particles(string name) {
      // A particle template is an inactive prefab that holds only a ParticleSystem.
      var p = prefab(name);
      add<ParticleSystem>(p);
      return p;
    }

    static WorldButton worldButton() {
      // The World button template has an inner element holding the label, unlock text, background,
      // lock, effects with a glow, a timer with clock images and time text, a mask, and car start
      // and end points. The car animation runs 3 s after a 2 s delay.
      var b = prefab("World button").transform;
      var inner = go("inner", b);
      var timer = go("timer", inner.transform);
      var effects = go("effects", inner.transform);
      go("glow", effects.transform, typeof(Image));
      var mask = go("mask", inner.transform);
      return add<WorldButton>(b.gameObject, "label", text("label", inner.transform), "unlockLabel", text("unlock", inner.transform, "Unlock"),
        "background", go("background", inner.transform, typeof(Image)).GetComponent<Image>(),
        "lockImage", go("lock", inner.transform, typeof(Image)).GetComponent<Image>(), "effects", effects,
        "innerElement", inner.GetComponent<RectTransform>(), "timer", timer,
        "clockBack", go("clock", timer.transform, typeof(Image)).GetComponent<Image>(),
        "colorFront", go("clock front", timer.transform, typeof(Image)).GetComponent<Image>(),
        "timeText", text("time", timer.transform), "mask", add<SpriteRenderer>(mask),
        "carStartPos", go("car start", inner.transform).transform, "carEndPos", go("car end", inner.transform).transform,
        "carMaterial", new Material { name = "car stencil" }, "carAnimationDuration", 3f, "carAnimationDelay", 2f);
    }

    static WorldBinding world(string name, int index) {
      // world runs once per world name, so each world gets its own prefab and its own Red car and
      // Blue car prefabs.
      var w = prefab(name);
      // Colours are picked by index, in the same order as worldNames.
      var colors = new[] { new Color(0.4f, 0.8f, 0.2f), new Color(0.9f, 0.7f, 0.3f), new Color(0.6f, 0.8f, 1f), new Color(0.1f, 0.4f, 0.9f) };
      var cars = new[] { "Red car", "Blue car" }.Select(n => {
        var c = prefab(n);
        var look = add<CarSprites>(c, "body", add<SpriteRenderer>(c, "sprite", sprite(n)));
        // wheels is assigned directly after add, and holds two transforms placed under the car.
        look.wheels = new[] { go("wheel 1", c.transform).transform, go("wheel 2", c.transform).transform };
        return look;
      }).ToArray();
      // The first world gets an empty androidSKU, which WorldModel.isUnlocked skips. The others
      // use world_ plus the lowercased name, for example world_desert. Ocean, at index 3, gets
      // gravity -12 and the rest get -15.
      return add<WorldBinding>(w, "label", name, "background", sprite(name + " background"),
        "levelButtonImage", sprite("level button"), "levelButtonColor", colors[index], "worldTextColor", Color.white,
        "worldTextOutline", Color.black, "worldButton", sprite(name + " button"), "lockIcon", sprite("lock"),
        "playIcon", sprite("play"), "terrain", new Ferr2DT_TerrainMaterial { name = name + " terrain" },
        "androidSKU", index == 0 ? "" : "world_" + name.ToLower(), "gravity", index == 3 ? -12f : -15f, "cars", cars);
    }

    /// <summary>
    /// A level scene as a designer would place it: start, finish, water and mud to lose in, coins,
    /// and the level components of the game.
    /// </summary>
    public static void level(string label) {
      // The root is named "Level " plus the label, for example "Level Meadow 3", and stays
      // inactive until every piece is placed.
      var root = go("Level " + label, null);
      root.SetActive(false);
      var t = root.transform;
      // at places a child at local x with y 0, so the level runs in a line from start at 0 to
      // finish at 100.
      GameObject at(string name, float x, params Type[] types) {
        var g = go(name, t, types);
        g.transform.localPosition = new Vector3(x, 0);
        return g;
      }
      GameObject trigger(string name, float x) {
        var g = at(name, x);
        // trigger adds a trigger BoxCollider2D, unlike the solid collider that body adds.
        add<BoxCollider2D>(g, "isTrigger", true);
        return g;
      }

      var ball = at("ball", 5);
      ball.tag = "Ball";
      // The ball is tagged Ball and sits on layer 8 (Layer.Ball), so both ball booster, which
      // checks the layer mask, and tag booster, which checks the tag, respond to it.
      body(ball, (int) Layer.Ball);
      var platform = at("platform", 30);
      // The platform's mover starts disabled, and platform switch at x 25 enables it.
      add<Body2DMove>(body(platform).gameObject, "movement", new Vector2(2, 0), "rotationSpeed", 0f).enabled = false;
      add<BodyMoveAnimation>(body(at("cloud", 40)).gameObject, "movement", new Vector2(-1, 0));
      var windmill = add<Body2DMove>(body(at("windmill", 45)).gameObject, "movement", Vector2.zero, "rotationSpeed", 90f);
      // The windmill's mover, spinning at 90, starts disabled, and windmill switch at x 44 turns
      // it on.
      windmill.enabled = false;
      var gateGO = at("gate", 60);
      var slow = at("slow motion", 70);
      add<TimeScale>(slow, "duration", 2f, "timeScale", 0.5f);
      // slow motion starts inactive and gate starts active. gate switch at x 58 deactivates gate,
      // and slow motion switch at x 68 activates slow motion with timeScale 0.5 for 2.
      slow.SetActive(false);
      var crate = at("crate", 50);
      add(crate, "Assets.Code.Utils.SpawnOnDestroy", "prefab", prefab("broken crate"));
      // The river's texture offset animation is the kind of change show reports as texture offset.
      add<TextureOffsetAnimation>(at("river", 80, typeof(SpriteRenderer)), "endValue", new Vector2(1, 0), "duration", 4f);

      var plank = at("plank", 90);
      var plankBody = body(plank);
      // The bridge spans from x 88 to x 98 in 4 segments, with plankBody as its body field.
      add<BridgeGenerator>(at("bridge", 90), "segments", 4, "startPoint", at("bridge start", 88).transform,
        "endPoint", at("bridge end", 98).transform, "body", plankBody);

      var boat = at("boat", 75);
      // The boat is a second BaseCar, with a propeller rigidbody as its only wheel, and
      // CarAutoPlay drives it.
      var boatCar = add<BaseCar>(boat, "body", body(boat), "wheels", new[] { add<Rigidbody2D>(go("propeller", boat.transform)) });
      add<CarAutoPlay>(boat, "boat", boatCar, "go", true);

      add<AnalyticsOnTrigger>(trigger("flag", 10), "action", "Flag reached", "label", label);
      add<EnableOnTrigger>(trigger("platform switch", 25), "behaviour", platform.GetComponent<Body2DMove>());
      add<DisableEnableBehaviourOnTrigger>(trigger("windmill switch", 44), "enable", true, "behaviour", windmill);
      add<DisableEnableGOOnTrigger>(trigger("gate switch", 58), "enable", false, "go", gateGO);
      add<DisableEnableGOOnTrigger>(trigger("slow motion switch", 68), "enable", true, "go", slow);
      add(trigger("jump pad", 20), "Assets.Code.Utils.ForceOnTrigger", "force", new Vector2(0, 10));
      // The mask 1 << 8 = 256 selects only Layer.Ball.
      add<ForceOnTriggerLayer>(trigger("ball booster", 6), "layerMask", (LayerMask) (1 << (int) Layer.Ball), "force", new Vector2(8, 4));
      add<ForceOnTriggerTag>(trigger("tag booster", 7), "tag", "Ball", "force", new Vector2(-8, 4), "torque", 2f);
      add(trigger("speed pad", 35), "Assets.Code.Utils.VelocityOnTrigger", "velocity", new Vector2(15, 0));

      // The coins sit at x 12, 22 and 32, from 10 * i + 2.
      foreach (var i in Enumerable.Range(1, 3)) add<Coin>(trigger("coin " + i, 10 * i + 2));
      // Water (splash 1) and mud (splash 2) set won to false, so they lose. finish keeps won's
      // default of true.
      add<Finish>(trigger("water", 85), "won", false, "splashType", 1);
      add<Finish>(trigger("mud", 65), "won", false, "splashType", 2);
      add<Finish>(trigger("finish", 100));
      add<Level>(root, "start", at("start", 0).transform);
      // Activation wakes the level. Level.Awake then runs the pending onLoad or, when there is
      // none, arranges test mode.
      root.SetActive(true);
    }
  }
}
