/*
 * Plays levels through host commands: choosing a car, playing from go to the result, moving on
 * with next and restart, and refusing a second load. Progress is checked on the level select text,
 * in a new game sharing the prefs file, and through WorldModel marking levels complete directly.
 */
using System.Linq;
using Assets.Code;
using Assets.Code.Models;
using Example;
using Xunit;

namespace Tests {
  public class PlayTests {
    static Game toLevelSelect(string world = "Meadow") {
      var game = new Game();
      game.run("click start", "click " + world, "click Blue car");
      return game;
    }

    [Fact]
    public void choosingACarGoesToLevelSelectWithTwelveLevels() {
      var game = new Game();
      Assert.Contains("Event Car / Selected / Blue car", game.run("click start", "click Meadow", "click Blue car"));
      var shown = game.show();
      Assert.StartsWith("screen: Level Select", shown);
      Assert.Contains("level 1 (1), level 2 (2, lock),", shown);
      Assert.Contains("level 12 (12, lock)", shown);
    }

    [Fact]
    public void aLevelIsPlayedFromGoToTheResultAndTheNextLevelOpens() {
      var game = toLevelSelect();
      // Level 2 is locked at first, so clicking it prints nothing.
      Assert.Equal("", game.run("click level 2"));
      Assert.Contains("Level-v2 / Started / Meadow 1", game.run("click level 1"));
      Assert.StartsWith("screen: Play", game.show());
      // Holding and releasing Play twice is counted as two go clicks in the win event.
      game.run("hold Play", "wait 1", "release Play", "hold Play", "release Play");
      Assert.Contains("plays coin", game.run("trigger coin 2"));
      var printed = game.run("wait 1", "trigger finish");
      Assert.Contains("Level-v2 / Won / Meadow 1", printed);
      Assert.Contains("Level-v2-go-clicks / Meadow 1 / Won 2", printed);
      var shown = game.show();
      Assert.Contains("text title: Well done!", shown);
      Assert.Contains("text time: 2.1 s", shown);
      Assert.Contains("text coins: 1", shown);

      Assert.Contains("Level-v2 / Started / Meadow 2", game.run("click next"));
      Assert.Contains("text level: Meadow 2", game.show());
      game.run("key escape");
      Assert.Contains("level 1 (1, done), level 2 (2), level 3 (3, lock)", game.show());
      // A new game reading the same prefs file still shows level 1 done and level 2 open, with a
      // different car chosen.
      Assert.Contains("level 1 (1, done), level 2 (2),", new Game(prefs: game.prefs).run("click start", "click Meadow", "click Red car") + Host.show());
    }

    [Fact]
    public void losingShowsNoNextAndRestartPlaysTheLevelAgain() {
      var game = toLevelSelect();
      game.run("click level 1");
      // Hitting water after the speed pad splashes and ends the level lost.
      Assert.Contains("Splash(Clone) emits", game.run("trigger speed pad", "trigger water"));
      var shown = game.show();
      Assert.Contains("text title: Try again!", shown);
      Assert.DoesNotContain("next", shown);
      Assert.Contains("Level-v2 / Started / Meadow 1", game.run("click restart"));
      Assert.StartsWith("screen: Play", game.show());
      Assert.DoesNotContain("level coin 1: inactive", game.show());
    }

    [Fact]
    public void nextAfterTheTwelfthLevelGoesBack() {
      var game = toLevelSelect();
      var world = new WorldModel(Game.get<Main>().gameData.worlds[0]);
      // Completing levels 1 to 11 through WorldModel unlocks level 12 without playing them; next
      // after it has no level to go to.
      foreach (var level in Enumerable.Range(1, 11)) world.levelCompleted(level);
      game.run("key escape", "click Blue car", "click level 12", "trigger finish", "click next");
      Assert.StartsWith("screen: Level Select", game.show());
    }

    [Fact]
    public void aLoadIsRefusedWhileALevelLoads() {
      var game = toLevelSelect();
      var level1 = Game.get<Main>().screens.levelSelect.GetComponentInChildren<com.beltelor.TLPLib.Components.UIClickForwarder>();
      // Two clicks in the same frame: the first starts loading, and the second is refused because
      // a load is under way.
      level1.OnPointerClick(null);
      level1.OnPointerClick(null);
      var printed = game.run("wait 0.1");
      Assert.Contains("Load level called in wrong state: LOADING", printed);
      Assert.Single(printed.Split('\n'), l => l.Contains("Started"));
      Assert.StartsWith("screen: Play", game.show());
    }

    [Fact]
    public void aTimedUnlockThatEndsDuringPlaySendsTimeOver() {
      var game = toLevelSelect("Desert");
      // Desert is unlocked for a limited time by watching an ad; waiting 301 seconds in play
      // outlasts it, so finishing reports Time Over and leads to the unlock screen.
      game.run("click watch ad", "click Red car", "click level 1", "wait 301");
      Assert.Contains("Level-v2 / Time Over / Desert 1", game.run("trigger finish"));
      var shown = game.show();
      Assert.StartsWith("screen: World Unlock", shown);
      Assert.Contains("Time over", shown);
    }

    [Fact]
    public void aLevelOpenedDirectlyPlaysInTestModeAndRestartReloadsIt() {
      // Opening a level by name skips the menus and plays it in test mode; restart reloads that
      // same scene.
      var game = new Game(level: "Desert 3");
      Assert.Contains("text level: Testing", game.show());
      game.run("trigger finish", "click restart");
      Assert.StartsWith("screen: Play", game.show());
      Assert.Contains("Desert 3", UnityEngine.Application.loadedLevelName);
      Assert.NotNull(Game.get<Level>());
    }
  }
}
