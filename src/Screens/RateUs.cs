/*
 * Shows a rate-the-app prompt: a mascot with a small corner dialog that, through button presses or
 * clicks, grows into a chain of config-driven dialogs leading to the store page, a feedback form
 * or closing. init loads the persisted play time and completion flag, then waits for the game
 * configuration, after which cfgLoaded builds the corner dialog or dialogs and takes the delay
 * from an A/B variant. show needs setup finished and, unless forced, enough total play time and no
 * earlier completion; hide slides the mascot out and deactivates everything. Each dialog's text,
 * buttons and actions come from game.dialog-variants, chosen per dialog name by an A/B test.
 */
using Assets.Code.Utils;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using DG.Tweening;
using UnityEngine;
using Val = com.beltelor.TLPLib.Data.PrefValue.Val<float>;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Extensions;

namespace Assets.Code.Screens {
    public class RateUs : MonoBehaviour {
        public GameObject mascot;
        public Animator mascotAnimator;
        public Transform mascotPosSmall;
        public Transform mascotPosBig;
        public RectTransform dialogPosSmall;

        /// <summary>
        /// Trigger last set from a dialog's mascot-trigger; moveCarToBig replays it once the mascot
        /// has slid to the big position.
        /// </summary>
        private string lastTrigger = "";
        /// <summary>
        /// Pause between the corner dialog popping in and corner-2 replacing it; a dialog config's
        /// dialog-show-seconds overrides it.
        /// </summary>
        private float dialogShowSeconds = .6f;
        /// <summary>
        /// Set from the corner dialog's show-corner-2 key while createDialog builds it, which
        /// happens before cfgLoaded checks this flag.
        /// </summary>
        private bool showCorner2 = false;

        private Dialog dialog; // Dialog in the corner
        private Dialog dialog2; // Setup in case show cornet-2 = true;

        /// <summary>
        /// True from a successful show until hide2; show returns early while it is set, so the
        /// prompt never opens twice.
        /// </summary>
        private bool isActive = false;
        private bool inited = false;
        /// <summary>
        /// Set once the configuration has arrived and cfgLoaded began; show does nothing before
        /// that.
        /// </summary>
        private bool started = false;

        private LORVARELConfig cfg;
        /// <summary>
        /// Persisted total play seconds across sessions, rewritten every 60 seconds by Start.
        /// </summary>
        private Val totalTime;
        /// <summary>
        /// Stored total read at init; adding Time.time, which counts from app launch, gives the
        /// total play time.
        /// </summary>
        private float beginTime;
        /// <summary>
        /// Minimum total play seconds before an unforced show, parsed from the delay A/B variant's
        /// name.
        /// </summary>
        private float rateUsDelay;
        private string rateUrl = null;
        /// <summary>
        /// Persisted flag; once true, unforced show calls return early.
        /// </summary>
        private com.beltelor.TLPLib.Data.PrefValue.Val<bool> completed;
        private ABTestWithGA rateUsDelayAB;

        const string triggerTalk = "talk";
        const string triggerJump = "jump";
        const string triggerScaleUp = "scale";
        const string triggerEyes = "eyes";
        const string triggerSad = "sad";

        /// <summary>
        /// init guards itself, so calling it here is harmless if show or hide already ran it; the
        /// timer then saves play time every 60 seconds.
        /// </summary>
        public void Start() {
            init();
            ASync.EveryXSeconds(60, () => {
                var t = getTotalPlayTime();
                totalTime.write(t);
                return true;
            });
        }

        private float getTotalPlayTime() {
            // Example: 1200 seconds saved earlier plus Time.time of 90 gives 1290.
            return beginTime + Time.time;
        }

        /// <summary>
        /// Only the first call does work; show, hide and Start all call it.
        /// </summary>
        public void init() {
            if (inited) return;
            inited = true;
            totalTime = PrefValue.flt("total-time", 0);
            completed = PrefValue.boolean("rate-us-completed", false);
            beginTime = totalTime.read;
            // The eyes timer is registered against gameObject while it is active, and the object
            // is then hidden until show activates it.
            gameObject.SetActive(true);
            ASync.EveryXSeconds(8, gameObject, () => {
                mascotAnimator.SetTrigger(triggerEyes);
                return true;
            });
            gameObject.SetActive(false);
            // Layer 5 is Unity's built-in UI layer.
            mascot.setLayerRecursively(5);
            mascot.SetActive(false);
            // Configuration may arrive later; exceptions from cfgLoaded are caught by doTry and
            // logged rather than escaping the callback.
            com.beltelor.LORVARELGame.LORVARELGame.instance.configuration.onSuccess(cfg => {
                this.cfg = cfg;
                F.doTry(cfgLoaded).exception.each(Log.error);
            });
        }

        private void cfgLoaded() {
            started = true;
            rateUsDelayAB = ABTestWithGA.a("rate-us-delay", cfg.underlying.getSubConfig("game.rate-us-delay-ab"));
            // The variant name itself is the delay, so a variant named 300 means 300 seconds; a
            // non-numeric name makes float.Parse throw, which the doTry in init logs.
            rateUsDelay = float.Parse(rateUsDelayAB.variant.name);
            // Building the corner dialog reads its show-corner-2 key, which decides the check that
            // follows.
            dialog = createDialog("corner", false, true, false);
            if (showCorner2) {
                dialog2 = createDialog("corner-2", false, true, false);
            }
            // Both dialogs fill dialogPosSmall; animateIn swaps from one to the other.
            makeStretched(dialog);
            if (dialog2 != null) makeStretched(dialog2);
            // When corner-2 exists it is the one left visible, so its buttons decide whether the
            // whole corner area must react to clicks.
            var activeDialog = dialog2 ?? dialog;
            var hasButtons = activeDialog.button1.activeSelf || activeDialog.button2.activeSelf;
            // With no buttons, a click on the mascot or the corner area opens question-1 instead.
            if (!hasButtons) {
                mascotPosSmall.gameObject.EnsureComponent<UIEventsHack>();
                dialogPosSmall.gameObject.EnsureComponent<UIEventsHack>();
                var clickStream = mascotPosSmall.gameObject.uiClick().join(dialogPosSmall.gameObject.uiClick());
                clickStream.subscribe(_ => {
                    // Dialog stays alive a little longer than dialog box
                    // So we want to make sure we wont show question for corner-2 one,
                    // Before corner one is finished
                    if (dialogPosSmall.gameObject.activeSelf) {
                        rateUsDelayAB.registerAcion("Dialog box click");
                        showQuestion("question-1");
                    }
                });
            }
            // Corner button presses are also recorded against the delay test, using the button
            // enum's name as the action.
            dialog.onButton.subscribe(b => {
                rateUsDelayAB.registerAcion(b + "");
            });
            // Dialogs start hidden; show turns the corner one on.
            dialog.gameObject.SetActive(false);
            if (dialog2 != null) {
                dialog2.onButton.subscribe(b => {
                    rateUsDelayAB.registerAcion(b + "");
                });
                dialog2.gameObject.SetActive(false);
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Anchors at 0 and 1 with zero offset and size delta make the dialog cover
        /// dialogPosSmall's rect exactly.
        /// </summary>
        void makeStretched(Dialog dialog) {
            var rt = dialog.GetComponent<RectTransform>();
            rt.SetParent(dialogPosSmall, false);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// Hides the corner area and, unless the mascot is already there, slides it 400 units left,
        /// reparents it to mascotPosBig keeping that local offset, slides it back to x 0 and
        /// replays lastTrigger.
        /// </summary>
        void moveCarToBig() {
            dialogPosSmall.gameObject.SetActive(false);
            if (mascot.transform.parent != mascotPosBig) {
                DOTween.Sequence()
                    .Append(mascot.transform.DOLocalMoveX(-400, .5f))
                    .AppendCallback(() => mascot.transform.SetParent(mascotPosBig, false))
                    .Append(mascot.transform.DOLocalMoveX(0, .5f))
                    .AppendCallback(() => mascotAnimator.SetTrigger(lastTrigger));
            }
        }

        /// <summary>
        /// Names reach here from config button actions that are not ButtonAction values, or as
        /// question-1 from a corner click.
        /// </summary>
        void showQuestion(string name) {
            moveCarToBig();
            createDialog(name, false, false, true);
        }

        void showForm() {
            moveCarToBig();
            createDialog("form", true, false, true);
        }

        /// <summary>
        /// Opens the link stored by show, then after one second shows rating-result, which also
        /// marks the prompt completed.
        /// </summary>
        void showStore() {
            moveCarToBig();
            Application.OpenURL(rateUrl);
            ASync.WithDelay(1, showSentRating);
        }

        /// <summary>
        /// Marks the prompt completed even for empty text; only non-empty trimmed text is posted,
        /// and only when rate-us-form-url is configured.
        /// </summary>
        void showSentForm(string text) {
            moveCarToBig();
            dialogCompleted();
            text = text.Trim();
            if (text.Length > 0) {
                cfg.underlying.optString("rate-us-form-url").each(s => {
                    var f = new WWWForm();
                    f.AddField("auth_key", "<AUTH_KEY>");
                    f.AddField("client_id", com.beltelor.LORVARELGame.LORVARELGame.analyticsClientId);
                    f.AddField("data", string.Format("[{0}] {1}", LORVARELSettings.appName, text));
                    // The request is started and not awaited.
                    new WWW(s, f);
                });
            }
            // Analytics gets the text in up to two 500-character pieces: 1200 characters send
            // 0–499 and 500–999 and drop the rest; empty text is sent as [Empty field].
            var evt1Str = text.Substring(0, System.Math.Min(500, text.Length));
            if (evt1Str.Length == 0) evt1Str = "[Empty field]";
            var evt2Str = "";
            if (text.Length > 500) {
                evt2Str = text.Substring(500, System.Math.Min(500, text.Length - 500));
            }
            com.beltelor.LORVARELGame.LORVARELGame.instance.analytics.Event("Complaint", evt1Str, evt2Str);
            createDialog("form-result", false, false, true);
        }

        void showSentRating() {
            moveCarToBig();
            dialogCompleted();
            createDialog("rating-result", false, false, true);
        }

        void dialogCompleted() {
            completed.write(true);
        }

        /// <summary>
        /// Fixed actions that a button-N-action key may name, matched case-insensitively; any other
        /// string is taken as a question dialog name.
        /// </summary>
        enum ButtonAction {
            CLOSE,
            CLOSEFOREVER,
            FORM,
            RATE,
            SENDFORM
        }

        /// <summary>
        /// Picks a variant for the dialog name by A/B test, reads its config, builds the Dialog and
        /// wires its buttons; defaults are 600x350, a green button 1, an orange button 2, no close
        /// button and CLOSE actions. Any exception is logged, hides the prompt and returns null.
        /// </summary>
        Dialog createDialog(string name, bool useInput = false, bool instantiateSeparatly = false, bool closeOnAnyButton = true) {
            try {
                // game.dialog-ab.<name> selects the variant; game.dialog-variants.<variant> holds
                // its settings.
                var ab = ABTestWithGA.a(name, this.cfg.underlying.getSubConfig("game.dialog-ab." + name));
                // This local shadows the cfg field for the rest of the method.
                var cfg = this.cfg.underlying.getSubConfig("game.dialog-variants." + ab.variant.name);
                var text = cfg.getString("text");
                var button1 = cfg.optString("button-1").getOrElse(null);
                var button2 = cfg.optString("button-2").getOrElse(null);
                var width = cfg.optFloat("width").getOrElse(600);
                var height = cfg.optFloat("height").getOrElse(350);
                var button1color = buttonColor(cfg.optString("button-1-color")).getOrElse(Dialog.ButtonColor.GREEN);
                var button2color = buttonColor(cfg.optString("button-2-color")).getOrElse(Dialog.ButtonColor.ORANGE);
                var canClose = cfg.optBool("close").getOrElse(false);
                var button1action = buttonAction(cfg.optString("button-1-action"))
                    .getOrElse(F.left<ButtonAction, string>(ButtonAction.CLOSE));
                var button2action = buttonAction(cfg.optString("button-2-action"))
                    .getOrElse(F.left<ButtonAction, string>(ButtonAction.CLOSE));

                var d = Dialog.create(text, button1, button1color, button2, button2color, canClose, instantiateSeparatly, useInput, width,
                    height, closeOnAnyButton);
                cfg.optString("placeholder-text").each(s => d.placeHolder.text = s);
                // Corner dialogs, built with instantiateSeparatly true, leave the mascot's
                // animation alone.
                if (!instantiateSeparatly) {
                    cfg.optString("mascot-trigger").each(s => {
                        lastTrigger = s.ToLower();
                        mascotAnimator.SetTrigger(lastTrigger);
                    });
                }
                // These keys change fields used later by animateIn and cfgLoaded, so their effect
                // outlives this dialog.
                cfg.optFloat("dialog-show-seconds").each(f => dialogShowSeconds = f);
                cfg.optBool("show-corner-2").each(b => showCorner2 = b);
                // hide-forever marks the prompt completed as soon as the dialog is built.
                cfg.optBool("hide-forever").each(b => {if (b) dialogCompleted();});
                ab.registerView();
                // Left values run a fixed action; a Right value is a dialog name passed to
                // showQuestion.
                System.Action<Either<ButtonAction, string>> doAction = e => {
                    e.voidFold(a => {
                        if (a == ButtonAction.FORM) {
                            showForm();
                        }
                        else if (a == ButtonAction.RATE) {
                            showStore();
                        }
                        else if (a == ButtonAction.SENDFORM) {
                            showSentForm(d.input.text);
                        }
                        else if (a == ButtonAction.CLOSEFOREVER) {
                            dialogCompleted();
                            hide();
                        }
                        else if (a == ButtonAction.CLOSE) {
                            hide();
                        }
                    }, showQuestion);
                };
                // Each press is recorded on this dialog's own A/B test before its action runs.
                d.onButton.subscribe(b => {
                    switch (b) {
                        case Dialog.Button.CLOSE:
                        ab.registerAcion("Close");
                        hide();
                        break;
                        case Dialog.Button.BUTTON1:
                        ab.registerAcion("Button 1 " + button1);
                        doAction(button1action);
                        break;
                        case Dialog.Button.BUTTON2:
                        ab.registerAcion("Button 2 " + button2);
                        doAction(button2action);
                        break;
                        default:
                        break;
                    }
                });
                return d;
            } catch (System.Exception e) {
                Log.error(e);
                hide();
                return null;
            }
        }

        /// <summary>
        /// Gives None when the key is absent, Left for a known action name and Right with the raw
        /// string otherwise; e.g. rate gives Left RATE, question-2 gives Right question-2.
        /// </summary>
        Option<Either<ButtonAction, string>> buttonAction(Option<string> optString) {
            return optString.map((string s) => {
                try {
                    return F.left<ButtonAction, string>((ButtonAction) System.Enum.Parse(typeof (ButtonAction), s, true));
                }
                catch (System.Exception) {
                    return F.right<ButtonAction, string>(s);
                }
            });
        }

        Option<Dialog.ButtonColor> buttonColor(Option<string> optString) {
            // Only exactly green maps to GREEN; any other present value, including Green, gives
            // ORANGE.
            return optString.map(s => s == "green" ? Dialog.ButtonColor.GREEN : Dialog.ButtonColor.ORANGE);
        }

        /// <summary>
        /// forceShow skips the play-time and completed checks but not the active, started or
        /// rate-link checks.
        /// </summary>
        public void show(bool forceShow = false) {
            try {
                init();
                if (isActive || !started) return;
                if (!forceShow) {
                    if (getTotalPlayTime() < rateUsDelay) return;
                    if (completed.read) return;
                }
                // Without a rate link nothing is shown, because showStore opens rateUrl.
                if (cfg.links.rate.isEmpty) return;
                cfg.links.rate.each(s => rateUrl = s);
                gameObject.SetActive(true);
                rateUsDelayAB.registerView();

                isActive = true;

                // Local position is zeroed and then kept by SetParent with worldPositionStays
                // false, so the mascot sits on mascotPosSmall's origin.
                mascot.transform.localPosition = Vector3.zero;
                mascot.transform.SetParent(mascotPosSmall, false);
                mascot.SetActive(true);

                dialogPosSmall.gameObject.SetActive(true);
                dialog.gameObject.SetActive(true);
                if (dialog2 != null) dialog2.gameObject.SetActive(false);

                animateIn();
            }
            catch (System.Exception e) {
                Log.error(e);
                hide();

            }
        }

        /// <summary>
        /// Slides the mascot in from x -300, bounces the corner area up from scale 0, waits
        /// dialogShowSeconds and, when corner-2 exists, swaps to it and bounces the area in again.
        /// </summary>
        void animateIn() {
            dialogPosSmall.transform.localScale = Vector3.zero;
            var seq = DOTween.Sequence()
                .Append(mascot.transform.DOLocalMoveX(-300, .3f).From())
                .Append(dialogPosSmall.transform.DOScale(Vector3.one, .5f).SetEase(Ease.OutBounce))
                .AppendInterval(dialogShowSeconds);
            if (dialog2 != null) {
                seq
                .AppendCallback(() => {
                    dialog.gameObject.SetActive(false);
                    dialog2.gameObject.SetActive(true);
                    dialogPosSmall.transform.localScale = Vector3.zero;
                })
                .Append(DOTween.To(() => Vector3.zero, v => dialogPosSmall.transform.localScale = v, Vector3.one, .5f)
                .SetEase(Ease.OutBounce));
            }
        }

        /// <summary>
        /// If the mascot is at the big position it slides out first and hide2 runs when the tween
        /// completes; otherwise hide2 runs at once.
        /// </summary>
        public void hide() {
            try {
                init();
                if (!isActive) return;

                if (mascot.transform.parent == mascotPosBig) {
                    mascot.transform.DOLocalMoveX(-400, .5f)
                        .OnComplete(hide2);
                }
                else {
                    hide2();
                }
            } catch (System.Exception e) {
                Log.error(e);
            }
        }

        /// <summary>
        /// Clearing isActive lets a later show run again.
        /// </summary>
        void hide2() {
            isActive = false;
            mascot.SetActive(false);
            dialog.gameObject.SetActive(false);
            if (dialog2 != null) dialog2.gameObject.SetActive(false);
            dialogPosSmall.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }
}
