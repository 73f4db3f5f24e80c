using System;
using Assets.Code.Utils;
using UnityEngine;

namespace Assets.Code {
  /// <summary>The game's worlds in the order the menu shows them; the first one is free.</summary>
  public class DataForGameType : MonoBehaviour {
    public WorldBinding[] worlds;
  }

  /// <summary>Physics layers that the triggers check by number.</summary>
  public enum Layer {
    Ball = 8,
    Boat = 9
  }

  /// <summary>
  /// Filled in by the build. Billing is set up only with a key, and none is built in here.
  /// </summary>
  public static class GeneratedBuildInfo {
    public static readonly string androidPublicKey = "";
    public static readonly string aptoidePublicKey = "";
  }
}

namespace Assets.Code.Utils {
  [Serializable]
  public class Audio {
    public AudioClip clip;
    public float volume = 1;
  }

  [Serializable]
  public class AudioWithFade : Audio {
    public float fadeInDuration, fadeOutDuration;
    public bool startAtRandomAndLoop;
  }
}
