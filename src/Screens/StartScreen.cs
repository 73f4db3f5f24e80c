/*
 * Start screen whose more-games and rate buttons stay hidden until the game configuration loads;
 * rate opens the RateUs prompt forced, and more-games appears only when a link is configured,
 * opening it and logging the click.
 */
using com.beltelor.TLPLib.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
    public class StartScreen : Screen {
        public UIClickForwarder start;
        [SerializeField] UIClickForwarder moreGames,
            rate;
        public Image startImage;

        RateUs rateUs;

        public override void afterAwake() {
            moreGames.gameObject.SetActive(false);
            rate.gameObject.SetActive(false);
            com.beltelor.LORVARELGame.LORVARELGame.instance.configuration.onSuccess(cfg => {
                cfg.links.moreGames.each(l => {
                    moreGames.gameObject.SetActive(true);
                    moreGames.onClick.subscribe(_ => openUrl(l));
                });
                rate.gameObject.SetActive(true);
                rate.onClick.subscribe(_ => {
                    Main.buttonEvent("rate star");
                    // A forced show ignores the play-time delay and completed flag; rateUs must be
                    // set through init(RateUs) before a click.
                    rateUs.show(true);
                });
            });
        }

        private void openUrl(string url) {
            Application.OpenURL(url);
            com.beltelor.LORVARELGame.LORVARELGame.instance.analytics.Event("Link clicked", url);

        }

        /// <summary>
        /// Supplies the prompt the rate button opens.
        /// </summary>
        public void init(RateUs rateUs) {
            this.rateUs = rateUs;
        }
    }
}
