using System;
using com.beltelor.LORVARELGame;
using com.beltelor.TLPLib.Data;
using UnityEngine;

namespace Assets.Code.Models {
  /// <summary>
  /// A world's state: how it is unlocked and which of its levels are done. Permanent unlocks and
  /// progress are kept in prefs; a temporary unlock lasts this launch and a timed one until
  /// tempUnlockTime.
  /// </summary>
  public class WorldModel {
    public const int levels = 12;

    public readonly WorldBinding binding;
    readonly PrefValue.Val<bool> unlockedPermanently;
    bool unlockedTemporary;

    /// <summary>In Time.time units; the timed unlock runs while Time.time is below it.</summary>
    public float tempUnlockTime { get; private set; }
    public int lastStartedLevel { get; private set; }

    public WorldModel(WorldBinding binding) {
      this.binding = binding;
      unlockedPermanently = PrefValue.boolean("world-unlocked-" + binding.prefix, false);
    }

    /// <summary>Bought, unlocked for good, or unlocked for this launch.</summary>
    public bool isUnlocked {
      get {
        return unlockedTemporary || unlockedPermanently.read
          || !string.IsNullOrEmpty(binding.androidSKU) && TLPIAB.purchaseState(binding.androidSKU).value;
      }
    }

    public bool isUnlockedTimed {
      get { return Time.time < tempUnlockTime; }
    }

    public void unlockPermanently() {
      unlockedPermanently.write(true);
    }

    public void unlockTemporary() {
      unlockedTemporary = true;
    }

    public void unlockTimed(float seconds) {
      tempUnlockTime = Time.time + seconds;
    }

    public void unlockTimed(DateTime until) {
      unlockTimed((float) (until - DateTime.Now).TotalSeconds);
    }

    PrefValue.Val<bool> completed(int level) {
      return PrefValue.boolean("level-completed-" + getLevelLabel(level), false);
    }

    public bool isLevelCompleted(int level) {
      return completed(level).read;
    }

    /// <summary>
    /// Level 1 is always open; any other level opens once the one before it is completed.
    /// </summary>
    public bool canPlayLevel(int level) {
      return level >= 1 && level <= levels && (level == 1 || isLevelCompleted(level - 1));
    }

    public void levelCompleted(int level) {
      completed(level).write(true);
    }

    public void levelStarted(int level) {
      lastStartedLevel = level;
    }

    /// <summary>Also the name of the level's scene, e.g. "Meadow 3".</summary>
    public string getLevelLabel(int level) {
      return binding.prefix + " " + level;
    }
  }
}
