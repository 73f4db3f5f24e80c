// Stand-in for Unity's physics, rendering, audio, animation and particle components (UnityEngine).
// They hold their values; nothing is simulated, drawn or heard. A few print one line.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public enum ForceMode2D { Force, Impulse }
  public enum RigidbodyInterpolation2D { None, Interpolate }

  public class Rigidbody2D : Component {
    public Vector2 velocity;
    public Vector2 position {
      get => transform.position;
      set => transform.position = new Vector3(value.x, value.y, transform.position.z);
    }
    public float rotation, angularVelocity, mass = 1;
    public RigidbodyInterpolation2D interpolation;
    public void MovePosition(Vector2 p) => position = p;
    public void MoveRotation(float r) => rotation = r;
    /// <summary>
    /// The mode is ignored here: every call adds f / mass to velocity at once, which Unity does
    /// only for Impulse, while Unity spreads Force over the physics step.
    /// </summary>
    public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) {
      velocity += f * (1 / mass);
      Console.WriteLine($"[physics] {name} force {f}, velocity {velocity}");
    }
    public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force) {
      angularVelocity += t / mass;
      Console.WriteLine($"[physics] {name} torque {t}");
    }
  }

  public class Collider2D : Behaviour {
    public bool isTrigger;
    public Rigidbody2D attachedRigidbody {
      get {
        for (var t = transform; t != null; t = t.parent) if (t.GetComponent<Rigidbody2D>() is Rigidbody2D b) return b;
        return null;
      }
    }
  }
  public class BoxCollider2D : Collider2D { }

  public class Joint2D : Behaviour {
    public Rigidbody2D connectedBody;
  }
  public class AnchoredJoint2D : Joint2D {
    public Vector2 anchor, connectedAnchor;
  }
  public class HingeJoint2D : AnchoredJoint2D { }

  public class ScriptableObject : Object { }

  public class Sprite : Object { }

  public class Material : Object {
    public Vector2 mainTextureOffset;
    readonly Dictionary<string, int> ints = new Dictionary<string, int>();
    public Material() { }
    public Material(Material source) { name = source.name; mainTextureOffset = source.mainTextureOffset; }
    public void SetInt(string key, int v) => ints[key] = v;
  }

  public class Renderer : Component {
    public bool enabled = true;
    public Material sharedMaterial;
    /// <summary>As in Unity, the first read gives this renderer its own copy of the material.</summary>
    public Material material {
      get {
        if (!own) { sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial); own = true; }
        return sharedMaterial;
      }
      set { sharedMaterial = value; own = true; }
    }
    bool own;
  }

  public class SpriteRenderer : Renderer {
    public Sprite sprite;
    public Color color = Color.white;
  }

  public class Camera : Behaviour {
    public int cullingMask = -1;
  }

  public class AudioClip : Object {
    public float length = 1;
  }

  public class AudioSource : Behaviour {
    public AudioClip clip;
    public float volume = 1, time;
    public bool loop, isPlaying;
    public void Play() {
      isPlaying = true;
      Console.WriteLine($"[audio] {name} plays {(clip == null ? "nothing" : clip.name)} at volume {volume:0.##}");
    }
    public void Stop() {
      if (isPlaying) Console.WriteLine($"[audio] {name} stops");
      isPlaying = false;
    }
  }

  public class Animator : Behaviour {
    public string lastTrigger;
    public void SetTrigger(string t) => lastTrigger = t;
  }

  public class ParticleSystem : Component {
    public void Emit(int count) => Console.WriteLine($"[particles] {name} emits {count} at {transform.position}");
  }
}
