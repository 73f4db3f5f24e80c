/*
 * Drives the game from standard input. Main builds a Host, and start resets Engine, registers a
 * loader for every level label and builds the main scene. Each input line then goes to run, which
 * finds its target through find and handler, acts on it and advances Engine with frames. trigger
 * hands a collider to Engine.trigger, and show reads Engine.objects back as a text report of the
 * screen. All of this works on the shared Engine state, so start runs before any command.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets.Code.Screens;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example {
  /// <summary>
  /// The host: loads the main scene, runs frames at 60 a second and takes one command a line:
  /// click NAME, type NAME TEXT, key escape, hold NAME, release NAME, wait SECONDS,
  /// trigger NAME [LAYER], show. With --level LABEL that level scene is opened directly.
  /// </summary>
  public class Host {
    public static void Main(string[] args) {
      // Sets the default culture to invariant, so numbers are formatted and parsed the same way
      // whatever the machine's locale is.
      CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
      var host = new Host();
      // The label after --level is passed to start, for example --level "Desert 3". A --level with
      // nothing after it is ignored.
      var i = Array.IndexOf(args, "--level");
      host.start(i >= 0 && i + 1 < args.Length ? args[i + 1] : null);
      string line;
      while ((line = Console.ReadLine()) != null) host.run(line);
      System.Threading.Tasks.Task.WaitAll(WWW.requests.ToArray(), 5000);
    }

    public void start(string level = null) {
      Engine.reset();
      foreach (var world in Scenes.worldNames) {
        // Registers one loader per label: 4 world names times 12 levels gives 48 entries, from
        // "Meadow 1" to "Ocean 12".
        for (var n = 1; n <= 12; n++) {
          var label = world + " " + n;
          // label is declared inside the loop, so each lambda keeps its own value rather than the
          // last one.
          Engine.levels[label] = () => Scenes.level(label);
        }
      }
      Scenes.main();
      // A --level label goes to Engine.load only after the main scene has been built.
      if (level != null) Engine.load(level);
      // Five frames run before the first command is read.
      frames(5);
    }

    public static void frames(int count) {
      for (var i = 0; i < count; i++) Engine.frame();
    }

    /// <summary>
    /// Among active objects with exactly this name, the last one in Engine.objects is used.
    /// Inactive objects are ignored.
    /// </summary>
    static GameObject find(string name) =>
      Engine.objects.LastOrDefault(g => g.activeInHierarchy && g.name == name);

    /// <summary>The handler on the named object, or the first one below it.</summary>
    static T handler<T>(string name) where T : class {
      // Searches the object itself and everything below it for the first component that implements
      // T.
      var h = find(name)?.GetComponentsInChildren<Component>().OfType<T>().FirstOrDefault();
      if (h == null) Console.WriteLine("no active " + typeof(T).Name.Substring(1).Replace("Handler", "") + " target: " + name);
      return h;
    }

    public void run(string line) {
      // Splits at the first space only, so "click buy all" gives the command click and the
      // argument "buy all".
      var parts = line.Trim().Split(' ', 2);
      var arg = parts.Length > 1 ? parts[1].Trim() : "";
      // One blank PointerEventData is passed to whichever handler runs.
      var e = new PointerEventData();
      switch (parts[0]) {
        case "click": handler<IPointerClickHandler>(arg)?.OnPointerClick(e); break;
        case "hold": handler<IPointerDownHandler>(arg)?.OnPointerDown(e); break;
        case "release": handler<IPointerUpHandler>(arg)?.OnPointerUp(e); break;
        case "key":
          // escape is the only key known, and it goes to Input.press.
          if (arg == "escape") Input.press(KeyCode.Escape);
          else Console.WriteLine("unknown key: " + arg);
          break;
        case "type":
          // The first word names the field and the rest, spaces kept, becomes its text. A bare
          // "type NAME" empties the field.
          var p = arg.Split(' ', 2);
          var field = find(p[0])?.GetComponent<InputField>();
          if (field == null) Console.WriteLine("no active input field: " + p[0]);
          else field.text = p.Length > 1 ? p[1] : "";
          break;
        case "wait":
          // Seconds become frames at 60 a second, rounded. wait 0.5 runs 30 frames, wait 0.01
          // rounds 0.6 up to 1, and wait 0 runs none.
          frames((int) Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 60));
          // Returns without the extra frame that the other commands get.
          return;
        case "trigger": trigger(arg); break;
        case "show":
          Console.Write(show());
          return;
        case "":
          return;
        default:
          Console.WriteLine("unknown command: " + line);
          return;
      }
      // click, hold, release, key, type and trigger each end with one frame, so their effects are
      // in place before the next command.
      frames(1);
    }

    /// <summary>The car (or a body on the given layer) enters the trigger object NAME.</summary>
    static void trigger(string arg) {
      var words = arg.Split(' ');
      var name = arg;
      var layer = -1;
      // If the whole argument names an active object, it is the name even when it ends in a
      // number, so "trigger coin 1" hits coin 1. Only otherwise is a final number read as a layer:
      // "trigger ball booster 8" sends a body on layer 8 into ball booster.
      if (find(arg) == null && words.Length > 1 && int.TryParse(words.Last(), out var l)) {
        name = string.Join(" ", words.SkipLast(1));
        layer = l;
      }
      var target = find(name);
      if (target == null) { Console.WriteLine("no active trigger: " + name); return; }
      // Without a layer, the collider is the one on the active Car(Clone). With a layer, it is the
      // first active object on that layer, other than the target, that has a Collider2D.
      var collider = layer < 0 ? find("Car(Clone)")?.GetComponent<Collider2D>()
        : Engine.objects.Where(g => g.activeInHierarchy && g.layer == layer && g != target)
            .Select(g => g.GetComponent<Collider2D>()).FirstOrDefault(c => c != null);
      // When nothing on the layer has a collider, a new object with a Rigidbody2D and a
      // BoxCollider2D is made on that layer to stand in for it.
      if (collider == null && layer >= 0) {
        var g = new GameObject("body on layer " + layer) { layer = layer };
        g.AddComponent<Rigidbody2D>();
        collider = g.AddComponent<BoxCollider2D>();
      }
      // Reached only without a layer, when no active Car(Clone) with a Collider2D is found.
      if (collider == null) { Console.WriteLine("no car is playing"); return; }
      Engine.trigger(target, collider);
    }

    /// <summary>The active screen and what a player sees of it.</summary>
    public static string show() {
      var s = new StringBuilder();
      var live = Engine.objects.Where(g => g.activeInHierarchy).ToList();
      // The first active object that carries a Screen gives the screen name. With none, the line
      // ends after "screen: ".
      var screen = live.Select(g => g.GetComponent<Screen>()).FirstOrDefault(x => x != null);
      s.AppendLine("screen: " + screen?.baseScreenName);
      foreach (var t in live.Select(g => g.GetComponent<Text>()).Where(t => t != null && t.text != "")) {
        // Line breaks become " / " so each text stays on one output line.
        s.AppendLine("  text " + t.name + ": " + t.text.Replace("\n", " / "));
      }
      // A clickable is named by itself or its nearest ancestor with a name of its own, and shows the
      // first text and the lock, play and done marks below that.
      GameObject named(GameObject g) => live.Count(x => x.name == g.name) == 1 || g.transform.parent == null ? g : named(g.transform.parent.gameObject);
      string caption(GameObject g) {
        var n = named(g);
        // Only the first text below the named object counts, and only when it is non-empty and
        // differs from the object's name. A level button whose label reads 3 and whose lock image
        // shows reads "NAME (3, lock)".
        var notes = n.GetComponentsInChildren<Text>().Select(t => t.text).Take(1).Where(t => t != "" && t != n.name)
          .Concat(n.GetComponentsInChildren<Image>().Select(i => i.sprite?.name).Where(x => x == "lock" || x == "play" || x == "done"));
        return n.name + (notes.Any() ? " (" + string.Join(", ", notes) + ")" : "");
      }
      // Clickables that share a name and a parent resolve to the same ancestor, so a name can
      // repeat in this list.
      s.AppendLine("  click: " + string.Join(", ", live.Where(g => g.GetComponent<IPointerClickHandler>() != null).Select(caption)));
      var holds = live.Where(g => g.GetComponent<IPointerDownHandler>() != null).Select(g => g.name).ToList();
      // The hold and type lines appear only when there is something to list, and time scale only
      // when it differs from 1.
      if (holds.Count > 0) s.AppendLine("  hold: " + string.Join(", ", holds));
      var inputs = live.Where(g => g.GetComponent<InputField>() != null).Select(g => g.name).ToList();
      if (inputs.Count > 0) s.AppendLine("  type: " + string.Join(", ", inputs));
      if (Time.timeScale != 1) s.AppendLine("  time scale: " + Time.timeScale);
      var level = Engine.objects.FirstOrDefault(g => g.GetComponent<Assets.Code.Level>() != null);
      // Level objects are listed only on the play and level finished screens.
      if (level != null && (screen is PlayScreen || screen is LevelFinishedScreen)) {
        // Skip(1) leaves out the level root, which GetComponentsInChildren returns first. Passing
        // true includes inactive children, so hidden objects are reported as inactive.
        foreach (var t in level.transform.GetComponentsInChildren<Transform>(true).Skip(1)) {
          var g = t.gameObject;
          var state = (g.activeSelf ? "" : " inactive")
            + string.Concat(g.GetComponents<Behaviour>().Where(b => !b.enabled).Select(b => " " + b.GetType().Name + " off"));
          var joints = g.GetComponents<HingeJoint2D>().Length;
          if (joints > 0) state += " " + joints + " joints";
          var offset = g.GetComponent<Renderer>()?.sharedMaterial?.mainTextureOffset ?? Vector2.zero;
          if (offset != Vector2.zero) state += " texture offset " + offset;
          var b = g.GetComponent<Rigidbody2D>();
          // An object with a Rigidbody2D is always listed with its pose. Rotation prints with at
          // most one decimal, so 12.34 shows as 12.3.
          if (b != null) state += $" at {b.position} turned {b.rotation:0.#} velocity {b.velocity} spin {b.angularVelocity}";
          // Objects with nothing to report are left out.
          if (state != "") s.AppendLine("  level " + g.name + ":" + state);
        }
      }
      return s.ToString();
    }
  }
}
