/*
 * Navigates between screens by keeping one active screen and a stack of earlier ones. The
 * constructor prepares every screen, shows the loading screen, wires the back button and polls
 * Escape each frame. changeScreen hides and disables the current screen, pushes it when it records
 * history, then shows the new one and logs an analytics view. back and backTo pop that stack, and
 * refresh keeps the background and back button in step with the active screen and stack depth.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
    public class ScreenController {
        private readonly ScreensBinding binding;

        public readonly RxRef<Screen> active;
        private readonly Stack<Screen> history = new Stack<Screen>();

        public ScreenController(ScreensBinding binding) {
            this.binding = binding;
            // allScreens is only filled in ScreensBinding.Awake, so the binding must have woken
            // before this controller is built.
            foreach (var screen in binding.allScreens) screen.afterAwake();

            active = new RxRef<Screen>(binding.loading);
            LORVARELGame.instance.analytics.AppView(active.value.analyticsScreenName);
            active.value.gameObject.SetActive(true);

            binding.backButton.onClick.subscribe(_ => {
                Main.buttonEvent("Back");
                back();
            });
            refresh();

            ASync.EveryFrame(update);
        }

        private bool update() {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                // if Android back was pressed - delegate to the currently active dialog
                if (!Dialog.handleBack()) back();
            }
            return true;
        }

        public void back() {
            if (history.Count > 0) changeScreen(history.Pop(), false);
        }

        public void backTo(Screen screen) {
            while (history.Count > 0 && active.value != screen) changeScreen(history.Pop(), false);
        }

        public void changeScreen(Screen newScreen, bool recordHistory = true) {
            // Screens with recordInHistory off are never pushed, so back from the next screen
            // skips over them to the one before.
            if (recordHistory && active.value.recordInHistory) history.Push(active.value);

            active.value.gameObject.SetActive(false);
            active.value.disable();

            active.value = newScreen;
            LORVARELGame.instance.analytics.AppView(newScreen.analyticsScreenName);
            newScreen.gameObject.SetActive(true);
            refresh();
        }

        private void refresh() {
            binding.background.SetActive(active.value.useBackground);
            binding.backButton.gameObject.SetActive(history.Count > 0);
        }
    }
}
