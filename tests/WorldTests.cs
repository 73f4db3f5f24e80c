/*
 * Tests how worlds open: through an ad for a limited time, through purchases that pass a parental
 * gate, through a stored purchase of everything, and through a daily free world. It also checks
 * the WorldModel rules for unlocking and levels, and how the countdown is formatted. Helpers read
 * Main's world models by reflection, pick the countdown line out of the shown screen, and answer
 * the gate by working out its product. Billing is switched on only in games started with
 * TLPIAB.init and a key.
 */
using System;
using System.Linq;
using Assets.Code;
using Assets.Code.Models;
using com.beltelor.LORVARELGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
  public class WorldTests {
    /// <summary>
    /// In these tests, index 1 is the Desert world and index 2 is Snow.
    /// </summary>
    static WorldModel[] worlds(Game game) => (WorldModel[]) Game.member(Game.get<Main>(), "wModels");

    /// <summary>
    /// Returns null when no countdown line is shown, and tests use that to check that a timed
    /// unlock has ended.
    /// </summary>
    static string countdown(string shown) => shown.Split('\n').FirstOrDefault(l => l.StartsWith("  text time:"));

    /// <summary>Answers the parental gate, rightly or not.</summary>
    static string answer(Game game, bool right) {
      // The fourth and sixth words of the question are taken as the two factors, and their product
      // is the right answer.
      var q = game.screens.parentalGate.question.text.Split(' ');
      var product = int.Parse(q[3]) * int.Parse(q[5]);
      var names = game.screens.parentalGate.GetComponentsInChildren<Text>().Select(t => t.text);
      // A wrong answer clicks the first numeric label that differs from the product; First throws
      // if there is no such label.
      return game.run("click " + (right ? product.ToString() : names.First(n => int.TryParse(n, out var x) && x != product)));
    }

    [Fact]
    public void openWorldGoesToCarSelect() {
      var game = new Game();
      Assert.Contains("Event World / Selected / Meadow", game.run("click start", "click Meadow"));
      Assert.StartsWith("screen: Car Select", game.show());
    }

    [Fact]
    public void watchingTheAdOpensTheWorldForAWhileWithACountdown() {
      var game = new Game();
      Assert.Contains("World / Selected Locked / Desert", game.run("click start", "click Desert"));
      Assert.StartsWith("screen: World Unlock", game.show());
      var printed = game.run("click watch ad");
      Assert.Contains("Watch Ad completed / Desert", printed);
      Assert.StartsWith("screen: Car Select", game.show());
      // Escape returns to world select, where the remaining time shows; after 2 seconds it starts
      // with 4:5.
      game.run("key escape", "wait 2");
      Assert.StartsWith("  text time: 4:5", countdown(game.show()));
      // Another 300 seconds runs the timed unlock out, so Desert is locked again.
      game.run("wait 300");
      Assert.Null(countdown(game.show()));
      game.run("click Desert");
      Assert.StartsWith("screen: World Unlock", game.show());
    }

    [Fact]
    public void aWorldBoughtDuringItsTimedUnlockDropsTheCountdown() {
      var game = new Game(beforeStart: () => TLPIAB.init("test key"));
      game.run("click start", "click Desert", "click watch ad", "key escape");
      Assert.NotNull(countdown(game.show()));
      // Owning the world while its timed unlock runs removes the countdown by the next second.
      TLPIAB.markOwned("world_desert");
      game.run("wait 1");
      Assert.Null(countdown(game.show()));
    }

    [Fact]
    public void aLockedWorldWithNoWayToOpenItSaysThereIsNoConnection() {
      var game = new Game();
      // With no ad ready and billing off, a locked world cannot be opened, so world select stays
      // with a message.
      LORVARELGame.instance.incentivizedAdShower.ready = false;
      game.run("click start", "click Snow");
      Assert.StartsWith("screen: World Select", game.show());
      Assert.Contains("No connection to the Internet", game.show());
    }

    [Fact]
    public void withoutABuiltInKeyBillingIsOffAndTheBuyButtonsStayHidden() {
      var game = new Game();
      game.run("click start", "click Desert");
      Assert.DoesNotContain("buy", game.show());
      Assert.False(Game.get<Main>().noAds.gameObject.activeSelf);
    }

    [Fact]
    public void buyingGoesThroughTheGateAndAnUnpaidPurchaseFails() {
      var game = new Game(beforeStart: () => TLPIAB.init("test key"));
      game.run("click start", "click Desert", "click buy world");
      Assert.StartsWith("screen: Parental Gate", game.show());
      // A wrong answer makes no purchase call, shows no failure and returns to world unlock.
      Assert.DoesNotContain("[billing] purchase", answer(game, false));
      Assert.DoesNotContain("Purchase failed", game.show());
      Assert.StartsWith("screen: World Unlock", game.show());

      game.run("click buy world");
      // The sku is not owned yet, so billing reports a failure and the screen says so.
      Assert.Contains("Buy World failed", answer(game, true));
      Assert.Contains("Purchase failed", game.show());

      // Once the sku is owned, the same route succeeds and unlocks Desert permanently.
      TLPIAB.markOwned("world_desert");
      game.run("key escape", "click buy world");
      Assert.Contains("Buy World success", answer(game, true));
      Assert.StartsWith("screen: Car Select", game.show());
      Assert.True(worlds(game)[1].isUnlocked);
    }

    [Fact]
    public void owningAllUnlocksEveryWorldHidesBuyAllAndSwitchesTheAdsOff() {
      var game = new Game(beforeStart: () => TLPIAB.init("test key"));
      game.run("click start", "click buy all");
      // Buy all fails while its sku is unowned and leaves Desert locked.
      Assert.Contains("Buy All failed World Select", answer(game, true));
      Assert.False(worlds(game)[1].isUnlocked);
      TLPIAB.markOwned(Main.allPacksSku);
      // The owned all-packs sku takes effect on going back, which unlocks every world and switches
      // ads off.
      Assert.Contains("[ads] ads switched off", game.run("key escape"));
      Assert.True(worlds(game).All(w => w.isUnlocked));
      Assert.DoesNotContain("buy all", game.show());
    }

    [Fact]
    public void aStoredPurchaseOfAllUnlocksEverythingAtStart() {
      var first = new Game();
      // The flag is written after the first game starts, so the second game, sharing those prefs,
      // reads it at startup.
      PlayerPrefs.SetInt("purchased-all", 1);
      var game = new Game(prefs: first.prefs);
      Assert.True(worlds(game).All(w => w.isUnlocked));
      Assert.Contains("[ads] ads switched off", game.started);
      Assert.Contains("Event World / Selected / Ocean", game.run("click start", "click Ocean"));
    }

    [Fact]
    public void theDailyWorldIsOpenUntilMidnight() {
      var game = new Game(dailyWorld: true);
      var now = DateTime.Now;
      // The daily world is chosen by day of year modulo 4, so day 45 gives index 1.
      var world = worlds(game)[now.DayOfYear % 4];
      Assert.True(world.isUnlockedTimed);
      // The remaining unlock must be at least the seconds left until midnight, less 5 seconds of
      // slack, and at most one day.
      Assert.InRange(world.tempUnlockTime - Time.time, (float) (now.Date.AddDays(1) - now).TotalSeconds - 5, 86400);
    }

    [Fact]
    public void unlockStatesAndLevelRules() {
      var game = new Game();
      var w = worlds(game)[2];
      Assert.False(w.isUnlocked || w.isUnlockedTimed);
      // A timed unlock does not count as permanent, while a permanent one is stored through the
      // binding and seen by a fresh model.
      w.unlockTimed(DateTime.Now.AddSeconds(10));
      Assert.True(w.isUnlockedTimed);
      Assert.False(w.isUnlocked);
      w.unlockPermanently();
      Assert.True(new WorldModel(w.binding).isUnlocked);

      // Only level 1 is open at first; each completed level opens the next, and level 13 is not
      // playable here.
      Assert.True(w.canPlayLevel(1));
      Assert.False(w.canPlayLevel(2));
      Assert.False(w.canPlayLevel(13));
      w.levelCompleted(1);
      Assert.True(new WorldModel(w.binding).canPlayLevel(2));
      Assert.False(w.canPlayLevel(3));
      Assert.Equal("Snow 3", w.getLevelLabel(3));
    }

    /// <summary>
    /// Worked cases: 125 s gives 2:05 and 0.2 s rounds up to 0:01. 3725 s, which is 1 h 2 min 5 s,
    /// shows only "1 h". 90061 s, which is 1 d 1 h 1 min 1 s, shows "1 d".
    /// </summary>
    [Theory]
    [InlineData(125, "2:05")]
    [InlineData(0.2f, "0:01")]
    [InlineData(3725, "1 h")]
    [InlineData(90061, "1 d")]
    public void theCountdownRoundsUpAndShowsTheLargestUnit(float seconds, string text) {
      var game = new Game();
      worlds(game)[3].unlockTimed(seconds);
      game.run("click start");
      Assert.Equal("  text time: " + text, countdown(game.show()));
    }
  }
}
