/*
 * Settings screen that mirrors the persisted sound and music toggles in labels and icons, flips
 * them on click, hides the restore-purchases and redeem-code rows, and clears the redeem field
 * each time it is enabled.
 */
using com.beltelor.TLPLib.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
    public class SettingsScreen : Screen {
        public UIClickForwarder sounds, music, restorePurchases, redeemCode;
        [SerializeField] GameObject redeemCodeLine;

        [SerializeField] Text soundsText;
        [SerializeField] Text musicText;

        [SerializeField] Sprite
            sprSoundsOn;

        [SerializeField] Sprite sprSoundsOff, sprMusicOn, sprMiusicOff;
        [SerializeField] Image soundsIcon, musicIcon;

        public InputField redeemField;

        public override void afterAwake() {
            // Each change of a setting redraws its label and icon; the click handlers below write
            // to the same values, so the display follows every toggle.
            Settings.soundsEnabled.subscribe(on => {
                soundsText.text = enabledText("Sounds", on);
                soundsIcon.sprite = on ? sprSoundsOn : sprSoundsOff;
            });
            Settings.musicEnabled.subscribe(on => {
                musicText.text = enabledText("Music", on);
                musicIcon.sprite = on ? sprMusicOn : sprMiusicOff;
            });

            sounds.onClick.subscribe(_ => Settings.soundsEnabled.value = !Settings.soundsEnabled.value);
            music.onClick.subscribe(_ => Settings.musicEnabled.value = !Settings.musicEnabled.value);

            restorePurchases.gameObject.SetActive(false);
            redeemCodeLine.gameObject.SetActive(false);

        }

        private static string enabledText(string text, bool enabled) {
            // Example: Sounds with true gives Sounds ON.
            return text + " " + (enabled ? "ON" : "OFF");
        }

        internal void OnEnable() {
            redeemField.text = "";
        }
    }
}
