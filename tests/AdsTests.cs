/*
 * Checks the advertising around the screen flow by reading what the game prints, such as banners
 * shown or hidden and interstitials after each level result. One test rewrites a copy of the
 * config before start to list the banner screens; others set up billing through TLPIAB to control
 * the no-ads button and to switch every ad off.
 */
using System.IO;
using com.beltelor.LORVARELGame;
using Xunit;

namespace Tests {
  public class AdsTests {
    /// <summary>
    /// True when Main's no-ads object is itself active, whatever its parents are.
    /// </summary>
    static bool noAdsShown => Game.get<Assets.Code.Main>().noAds.gameObject.activeSelf;

    [Fact]
    public void bannersShowOnTheirScreensAndEachResultShowsAnInterstitial() {
      var game = new Game();
      Assert.Contains("[ads] banner hidden", game.run("click start"));
      var printed = game.run("click Meadow");
      Assert.Contains("[ads] banner shown", printed);
      Assert.Contains("[ads] banner hidden", game.run("click Red car"));
      Assert.Contains("[ads] banner shown", game.run("click level 1"));
      Assert.Contains("[ads] interstitial shown", game.run("trigger finish"));
      Assert.Contains("[ads] interstitial shown", game.run("click restart", "trigger finish"));
    }

    [Fact]
    public void theConfigNamesTheBannerScreensAndCanRefreshTheBannerOnEveryChange() {
      var game = new Game(beforeStart: () => {
        var file = Path.GetTempFileName();
        // A plain text replacement, so it only takes effect if the config holds exactly this
        // opening of the game section; the new keys go first inside it.
        File.WriteAllText(file, File.ReadAllText(LORVARELGame.configFile)
          .Replace("\"game\": {", "\"game\": { \"show-banner-screens\": [\"world select\", \"car select\"], \"always-refresh-banner\": true,"));
        LORVARELGame.configFile = file;
      });
      Assert.Contains("[ads] banner shown", game.run("click start"));
      Assert.Contains("[ads] banner shown", game.run("click Meadow"));
      Assert.Contains("[ads] banner hidden", game.run("click Red car"));
    }

    [Fact]
    public void noAdsShowsWhereListedWhileBillingWorksAndLeadsToItsScreenOrTheGate() {
      var game = new Game(beforeStart: () => TLPIAB.init("test key"));
      game.run("click start");
      Assert.False(noAdsShown);
      game.run("click Meadow");
      Assert.True(noAdsShown);
      Assert.Contains("Button / Click / No-ads-corner", game.run("click no ads"));
      Assert.StartsWith("screen: No Ads", game.show());
      game.run("click buy no ads");
      Assert.StartsWith("screen: Parental Gate", game.show());
      Assert.False(noAdsShown);

      // Once the no-ads product is owned, going back leaves the button hidden.
      TLPIAB.markOwned("no_ads");
      game.run("key escape");
      Assert.False(noAdsShown);
    }

    [Fact]
    public void unlockingAllSwitchesEveryAdOff() {
      var game = new Game(beforeStart: () => TLPIAB.init("test key"));
      // Marked after the game has started, yet every later screen and the level result still print
      // no banner message.
      TLPIAB.markOwned(Assets.Code.Main.allPacksSku);
      Assert.DoesNotContain("[ads] banner", game.run("click start", "click Meadow", "click Red car", "click level 1", "trigger finish"));
      Assert.False(noAdsShown);
    }

    [Fact]
    public void theOfferwallButtonShowsTheOfferwall() {
      var game = new Game();
      Assert.True(game.screens.start.isActiveAndEnabled && Game.get<Assets.Code.OfferwallButton>().image.enabled);
      var printed = game.run("click offerwall");
      Assert.Contains("Button / Click / Offerwall-click-fixed", printed);
      Assert.Contains("[offerwall] shown", printed);
      Assert.DoesNotContain("offerwall", game.run("click start") + game.show());
    }
  }
}
