/*
 * Checks the first screen after loading, and the back button and escape moving back along the
 * screens.
 */
using Xunit;

namespace Tests {
  public class FlowTests {
    [Fact]
    public void startShowsTheStartScreenAfterLoadingWithItsEventsAndMusic() {
      var game = new Game();
      Assert.StartsWith("screen: Start", game.show());
      // The line ending makes sure the view is named Loading and nothing longer.
      Assert.Contains("[analytics] AppView Loading\n", game.started);
      Assert.Contains("[analytics] AppView Start", game.started);
      Assert.Contains("[analytics] Event Platform / ANDROID_ARM", game.started);
      Assert.Contains("[ads] start interstitial shown", game.started);
      Assert.Contains("Background music plays", game.started);
    }

    [Fact]
    public void backButtonAndEscapeGoBackAlongThePath() {
      var game = new Game();
      Assert.Contains("[analytics] Event Button / Click / Start", game.run("click start"));
      Assert.StartsWith("screen: World Select", game.show());
      Assert.Contains("Meadow (play), Desert (lock), Snow (lock), Ocean (lock)", game.show());
      // Escape from car select returns to world select, as the back button does.
      game.run("click Meadow", "key escape");
      Assert.StartsWith("screen: World Select", game.show());
      Assert.Contains("Event Button / Click / Back", game.run("click back"));
      Assert.StartsWith("screen: Start", game.show());
      // Escape on the start screen leaves it showing.
      game.run("key escape");
      Assert.StartsWith("screen: Start", game.show());
    }
  }
}
