/*
 * Checks that the sounds and music toggles change their labels and the audio output, and that
 * their state is carried in prefs into a new game. It also checks that nothing sounds at start and
 * that opening settings empties the redeem field. Each game is driven by text commands, and its
 * printed output and shown screen are searched.
 */
using Xunit;

namespace Tests {
  public class SettingsTests {
    [Fact]
    public void soundsAndMusicToggleAndAreKeptForTheNextStart() {
      var game = new Game();
      Assert.Contains("Event Button / Click / Settings", game.run("click settings"));
      Assert.Contains("text sounds label: Sounds ON", game.show());
      Assert.Contains("Background music stops", game.run("click music"));
      // With sounds switched off, this click's own feedback sound plays nothing.
      Assert.DoesNotContain("plays", game.run("click sounds"));
      var shown = game.show();
      Assert.Contains("text music label: Music OFF", shown);
      Assert.Contains("text sounds label: Sounds OFF", shown);
      // Neither a redeem nor a restore entry is on the shown settings screen in this setup.
      Assert.DoesNotContain("redeem", shown);
      Assert.DoesNotContain("restore", shown);
      // Escape leaves settings, then a full route into a level reaches a jump pad, whose whoosh
      // stays silent while sounds are off.
      Assert.DoesNotContain("plays whoosh", game.run("key escape", "click start", "click Meadow", "click Red car", "click level 1", "trigger jump pad"));

      // Reusing the first game's prefs stands for the next start, so music being off means no
      // background music at startup.
      var again = new Game(prefs: game.prefs);
      Assert.DoesNotContain("Background music plays", again.started);
      again.run("click settings");
      Assert.Contains("text music label: Music OFF", again.show());
      // Switching sounds back on plays the coin sample as click feedback.
      Assert.Contains("plays coin", again.run("click sounds"));
      Assert.Contains("Background music plays", again.run("click music"));
    }

    [Fact]
    public void theSampleSoundIsNotPlayedAtStartAndTheRedeemFieldIsEmptiedOnOpen() {
      var game = new Game();
      Assert.DoesNotContain("plays coin", game.started);
      var settings = game.screens.settings;
      // Text is placed before opening so that the test can see opening clear it.
      settings.redeemField.text = "CODE";
      game.run("click settings");
      Assert.Equal("", settings.redeemField.text);
    }
  }
}
