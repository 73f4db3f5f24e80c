/*
 * Sound and music toggles as reactive values backed by player prefs, both defaulting to true; the
 * fields stay null until init runs.
 */
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code {
  static class Settings {
    public static RxRef<bool> soundsEnabled, musicEnabled;

    public static void init() {
      soundsEnabled = PrefValue.boolean("sounds-enabled", true).toRxRef();
      musicEnabled = PrefValue.boolean("music-enabled", true).toRxRef();
    }
  }
}
