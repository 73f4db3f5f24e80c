/*
 * Drives level pieces, triggers and sounds through host commands, then reads printed lines, the
 * shown scene, physics bodies and audio sources. Most tests begin from playing(), which enters
 * Meadow level 1 with the red car.
 */
using System.Linq;
using Assets.Code.Utils;
using UnityEngine;
using Xunit;

namespace Tests {
  public class ComponentTests {
    static Game playing() {
      var game = new Game();
      game.run("click start", "click Meadow", "click Red car", "click level 1");
      return game;
    }

    /// <summary>
    /// Takes the last matching object in Engine.objects, which is the newest clone if older ones
    /// remain.
    /// </summary>
    static Rigidbody2D body(string name) => Engine.objects.Last(g => g.name == name).GetComponent<Rigidbody2D>();

    [Fact]
    public void levelComponentsActWhenTheCarOrTheBallEntersTheirTriggers() {
      var game = playing();
      Assert.Contains("Custom trigger / Flag reached / Meadow 1", game.run("trigger flag"));
      var printed = game.run("trigger jump pad", "trigger ball booster 8", "trigger speed pad");
      Assert.Contains("[physics] Car(Clone) force (0, 10)", printed);
      Assert.Contains("[physics] ball force (8, 4)", printed);
      Assert.Contains("Smoke(Clone) emits 5", printed);
      Assert.Contains("plays whoosh", printed);
      Assert.Equal(new Vector2(15, 0), body("Car(Clone)").velocity);

      game.run("trigger platform switch", "trigger windmill switch", "trigger gate switch", "trigger slow motion switch");
      var shown = game.show();
      Assert.Contains("time scale: 0.5", shown);
      Assert.Contains("level gate: inactive", shown);
      Assert.DoesNotContain("Body2DMove off", shown);
      // Two seconds later slow motion has ended and the switched platform, windmill and cloud have
      // moved.
      game.run("wait 2");
      Assert.Equal(1, Time.timeScale);
      Assert.True(body("platform").position.x > 32);
      Assert.True(body("windmill").rotation > 90);
      Assert.True(body("cloud").position.x < 39);
      Assert.Contains("velocity (0, 0) spin -1200", shown);
      Assert.Contains("level river: texture offset", game.show());
      Assert.Equal(new[] { 1, 1, 1, 2 }, Engine.objects.Where(g => g.name.StartsWith("plank")).Select(g => g.GetComponents<HingeJoint2D>().Length).OrderBy(n => n));

      game.run("trigger finish", "click restart");
      Assert.Contains(Engine.objects, g => g.name == "broken crate(Clone)");
      // Slow motion left running through a finish and a restart is still reset after six seconds.
      game.run("trigger slow motion switch", "trigger finish", "click restart", "trigger slow motion switch", "wait 6");
      Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void triggersKeepTheirCooldownAndLayerAndTagRules() {
      var game = playing();
      // The number after a trigger's name decides whether it fires: with 0 the flag does nothing,
      // with 8 it does.
      Assert.DoesNotContain("Custom trigger", game.run("trigger flag 0"));
      Assert.Contains("Custom trigger", game.run("trigger flag 8"));
      // A second touch half a second after the first is ignored; one second after the first, it
      // fires again.
      Assert.DoesNotContain("Custom trigger", game.run("trigger flag", "wait 0.5", "trigger flag"));
      Assert.Contains("Custom trigger", game.run("wait 0.5", "trigger flag"));

      // The jump pad ignores 8, the ball booster needs a number, and the tag booster gives nothing
      // without 8.
      Assert.DoesNotContain("force", game.run("trigger jump pad 8", "trigger ball booster", "trigger tag booster"));
      Assert.Contains("[physics] ball force (-8, 4)", game.run("trigger tag booster 8"));
      Assert.Contains("[physics] ball torque 2", game.run("trigger jump pad", "wait 1", "trigger tag booster 8"));
    }

    [Fact]
    public void aSplashNeedsSpeedAndItsTypeNamesTheEffect() {
      var game = playing();
      // Moving at 4.4 makes no splash while falling at 5 does, so the needed speed lies between
      // them.
      body("Car(Clone)").velocity = new Vector2(4.4f, 0);
      Assert.DoesNotContain("emits", game.run("trigger mud"));
      game.run("click restart");
      body("Car(Clone)").velocity = new Vector2(0, -5);
      Assert.Contains("Mud splash(Clone) emits 5", game.run("trigger mud"));
    }

    [Fact]
    public void soundsFadeInAndOutAndTheirPlayersAreReused() {
      var game = new Game();
      var fade = new AudioWithFade { clip = new AudioClip { name = "engine", length = 1 }, fadeInDuration = 1, fadeOutDuration = 1 };
      AudioPlayer.play(fade, 4);
      var source = Engine.objects.Last(g => g.name == "Audio(Clone)").GetComponent<AudioSource>();
      Assert.Equal(0, source.volume);
      game.run("wait 0.5");
      Assert.InRange(source.volume, 0.3f, 0.35f);
      game.run("wait 1");
      Assert.True(source.volume > 0.95f);
      // At 3.5 seconds of a 4-second sound the one-second fade-out is halfway, and the volume is
      // below half.
      game.run("wait 2");
      Assert.True(source.volume < 0.5f);

      // At 4.5 seconds the first sound has ended, so playing again reuses its player; a play while
      // that one runs makes a second.
      game.run("wait 1");
      AudioPlayer.play(fade, 1);
      Assert.Single(Engine.objects, g => g.name == "Audio(Clone)");
      AudioPlayer.play(fade, 1);
      Assert.Equal(2, Engine.objects.Count(g => g.name == "Audio(Clone)"));
    }
  }
}
