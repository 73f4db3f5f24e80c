/*
 * Shows the offerwall button only while an offerwall is ready. Awake hides the image, Start waits
 * for the offerwall to load before wiring clicks and storing it, and Update copies its readiness
 * onto the image each frame.
 */
using com.beltelor.LORVARELGame;
using UnityEngine;
using com.beltelor.LORVARELGame.Offerwalls;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using UnityEngine.UI;

namespace Assets.Code {
    public class OfferwallButton : MonoBehaviour {
        public UIClickForwarder button;

        public Image image;

        void Awake() {
            image.enabled = false;
        }

        Option<TLPOfferwall> offerwallOpt = F.none<TLPOfferwall>();

        void Start() {
            LORVARELGame.instance.offerwall.onSuccess(ow =>
                button.onClick.subscribe(_ => {
                    // The image doubles as the ready flag, so clicks made while it is hidden do
                    // nothing.
                    if(!image.enabled) return;
                    Main.buttonEvent("Offerwall-click-fixed");
                    ow.show();
                }));

            LORVARELGame.instance.offerwall.onSuccess(ow => offerwallOpt = F.some(ow));
        }

        void Update() {
            offerwallOpt.each(ow => image.enabled = ow.isReady);
        }
    }
}
