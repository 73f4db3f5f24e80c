/*
 * Moves the screen controller along a path of screens and checks which screen is active and
 * whether the back button shows after each forward, back and back-to step. It also checks the
 * display and analytics names each screen reports.
 */
using Assets.Code.Screens;
using Xunit;

namespace Tests {
  public class ScreenTests {
    [Fact]
    public void historyGoesBackAlongThePathAndSkipsScreensKeptOutOfIt() {
      var game = new Game();
      var sc = game.sc;
      var s = game.screens;
      Assert.Same(s.start, game.active);
      Assert.False(s.backButton.gameObject.activeSelf);

      sc.changeScreen(s.worldSelect);
      sc.changeScreen(s.carSelect);
      sc.changeScreen(s.play);
      sc.changeScreen(s.levelFinished);
      Assert.True(s.backButton.gameObject.activeSelf);
      // Going back from the finished-level screen lands on car select rather than play, so play is
      // skipped in the history.
      sc.back();
      Assert.Same(s.carSelect, game.active);

      sc.changeScreen(s.levelSelect);
      sc.backTo(s.worldSelect);
      Assert.Same(s.worldSelect, game.active);
      // Settings was never on the path, so backing to it unwinds all the way to start, where the
      // back button hides again.
      sc.backTo(s.settings);
      Assert.Same(s.start, game.active);
      Assert.False(s.backButton.gameObject.activeSelf);
      // Back at the start screen has nowhere to go and leaves start active.
      sc.back();
      Assert.Same(s.start, game.active);
    }

    [Fact]
    public void screenNamesComeFromTheTypeName() {
      var s = new Game().screens;
      // Each name is expected as separate capitalised words.
      Assert.Equal("Level Select", s.levelSelect.baseScreenName);
      Assert.Equal("Parental Gate", s.parentalGate.analyticsScreenName);
      Assert.Equal("Start", s.start.baseScreenName);
    }
  }
}
