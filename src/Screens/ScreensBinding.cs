/*
 * Holds scene references to each screen, the back button and the shared background for the screen
 * controller to drive. On Awake it gathers the screens into one array and hides them all, leaving
 * the controller to decide which one is shown.
 */
using System;
using com.beltelor.LORVARELGame;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Components;
using UnityEngine;

namespace Assets.Code.Screens {
    public class ScreensBinding : MonoBehaviour {
        public StartScreen start;
        public CarSelectScreen carSelect;
        public LevelSelectScreen levelSelect;
        public WorldSelectScreen worldSelect;
        public WorldUnlockScreen worldUnlock;
        public NoAdsScreen noAds;
        public PlayScreen play;
        public LevelFinishedScreen levelFinished;
        public LoadingScreen loading;
        public ParentalGateScreen parentalGate;
        public SettingsScreen settings;
        public UIClickForwarder backButton;
        public GameObject background;

        /// <summary>
        /// Built at runtime in Awake instead of being serialized, so it is null until Awake runs.
        /// </summary>
        [NonSerialized]
        public Screen[] allScreens;

        void Awake() {
            allScreens = new Screen[] {
        start, carSelect, levelSelect, worldSelect, worldUnlock, noAds, play, levelFinished, loading, parentalGate,
        settings
      };
            // Every screen starts hidden, and the controller then turns on only the active one.
            foreach (var screen in allScreens) {
                screen.gameObject.SetActive(false);
            }
        }
    }
}
