/*
 * Exercises the rate-us mascot and its dialogs, the complaint form and short info boxes through
 * host commands and printed output. withConfig rewrites a temporary copy of the shipped config
 * before start, and finishAfter plays Meadow level 1 for the given seconds before finishing;
 * passing a prefs path carries stored choices and play time into a new game.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Assets.Code;
using com.beltelor.LORVARELGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
  public class DialogTests {
    /// <summary>The shipped config changed by edit, for this game only.</summary>
    static Game withConfig(Func<string, string> edit, string prefs = null) => new Game(prefs: prefs, beforeStart: () => {
      var file = Path.GetTempFileName();
      File.WriteAllText(file, edit(File.ReadAllText(LORVARELGame.configFile)));
      LORVARELGame.configFile = file;
    });

    static Game finishAfter(float seconds, string prefs = null) {
      var game = new Game(prefs: prefs);
      game.run("click start", "click Meadow", "click Red car", "click level 1", "wait " + seconds, "trigger finish");
      return game;
    }

    static bool mascot => Game.get<Assets.Code.Screens.RateUs>() != null;

    [Fact]
    public void theMascotComesOnTheResultScreenOnceThePlayTimeHasPassed() {
      // Ten seconds of play are not enough for the mascot, 121 are; each call starts with its own
      // prefs file unless one is passed.
      finishAfter(10);
      Assert.False(mascot);
      var game = finishAfter(121);
      Assert.True(mascot);
      Assert.Contains("Hi! Tap me!", game.show());
      game.run("wait 61");
      // The 121 seconds played plus the 61 waited on the result screen add up to about 182.
      Assert.InRange(PlayerPrefs.GetFloat("total-time"), 181, 183);
      game.run("click restart");
      Assert.False(mascot);
    }

    [Fact]
    public async Task theFormIsPostedToTheConfiguredAddressAndSentAsAComplaint() {
      // Binding to port 0 lets the system pick a free port, which is released again for the HTTP
      // listener to take.
      var free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      var port = ((IPEndPoint) free.LocalEndpoint).Port;
      free.Stop();
      using var listener = new HttpListener();
      listener.Prefixes.Add($"http://127.0.0.1:{port}/");
      listener.Start();
      var request = listener.GetContextAsync();
      var game = withConfig(c => c.Replace("http://127.0.0.1:8765/rate-us", $"http://127.0.0.1:{port}/form"));
      game.run("click rate", "click mascot small");
      Assert.Contains("Do you like playing this game?", game.show());
      game.run("click button 2");
      Assert.Contains("placeholder: Write here...", game.show());
      var printed = game.run("type input The car is too slow", "click button 1");
      Assert.Contains("Event Complaint / The car is too slow /", printed);
      // Waits at most five seconds; if the delay wins, the request never arrived and the assertion
      // fails.
      Assert.Same(request, await Task.WhenAny(request, Task.Delay(5000)));
      var context = await request;
      // The form body is URL-encoded, with the typed text prefixed by a bracketed tag.
      Assert.Contains("data=%5BCars+for+kids%5D+The+car+is+too+slow", await new StreamReader(context.Request.InputStream).ReadToEndAsync());
      // Closing the response lets the game's pending post finish.
      context.Response.Close();
      Assert.Contains("Thank you! We read every message.", game.show());
    }

    [Fact]
    public void rateOpensTheStoreThenThanks() {
      var game = new Game();
      game.run("click rate", "click mascot small");
      Assert.Contains("[OpenURL] market://details?id=com.example.kidscars", game.run("click button 1"));
      game.run("wait 1");
      Assert.Contains("Thank you for rating us!", game.show());
      game.run("click button 1", "wait 1");
      Assert.False(mascot);
    }

    [Fact]
    public void closeForeverIsKeptAcrossStarts() {
      var game = new Game();
      game.run("click rate", "click mascot small", "click button 2", "click button 2", "wait 1");
      Assert.False(mascot);
      // The same prefs file makes the stored close choice hold in a new game, even past the play
      // time that brings the mascot.
      finishAfter(121, game.prefs);
      Assert.False(mascot);
    }

    [Fact]
    public void moreGamesOpensItsLink() {
      var printed = new Game().run("click more games");
      Assert.Contains("[OpenURL] market://search?q=pub:Example", printed);
      Assert.Contains("Event Link clicked / market://search?q=pub:Example", printed);
    }

    [Fact]
    public void actionsParseByNameOrNumberAndOnlyGreenIsGreen() {
      // Button 1 gets its action as the number 3 and a capitalised colour name; button 2 loses its
      // colour, so equal colours show that only lower-case green is taken.
      var game = withConfig(c => c.Replace("\"button-1-action\": \"rate\", \"button-1-color\": \"green\"", "\"button-1-action\": \"3\", \"button-1-color\": \"Green\"")
        .Replace("\"button-2-action\": \"form\", \"button-2-color\": \"orange\"", "\"button-2-action\": \"rating-result\""));
      game.run("click rate", "click mascot small");
      var dialog = Game.get<Dialog>();
      Assert.Equal(dialog.button1.GetComponent<Image>().color, dialog.button2.GetComponent<Image>().color);
      // The numbered action still opens the store, as rate does.
      Assert.Contains("[OpenURL]", game.run("click button 1"));
      game.run("wait 1", "click button 1", "wait 1", "click rate", "click mascot small", "click button 2");
      Assert.Contains("Thank you for rating us!", game.show());
    }

    [Fact]
    public void aLongFormIsSplitForAnalyticsAndAnEmptyOneIsNotPosted() {
      var game = new Game();
      game.run("click rate", "click mascot small", "click button 2", "type input " + new string('a', 500) + new string('b', 700));
      var printed = game.run("click button 1");
      // Of 1200 typed characters the event carries the first 500 and the next 500 as two fields
      // and ends the line there, so the last 200 are left out.
      Assert.Contains($"Complaint / {new string('a', 500)} / {new string('b', 500)}\n", printed);
      game.run("wait 1", "click button 1", "wait 1", "click rate", "click mascot small", "click button 2", "type input   ");
      printed = game.run("click button 1");
      // Input of spaces only is logged as empty and not posted.
      Assert.Contains("Complaint / [Empty field] /", printed);
      Assert.DoesNotContain("[WWW]", printed);
    }

    [Fact]
    public void escapeClosesTheOpenDialogBeforeGoingBackAndShortInfoClosesItself() {
      var game = new Game();
      game.run("click start");
      Dialog.createShortInfo("Hello", 200);
      // The first escape closes only the open dialog; the screen stays where it was.
      game.run("key escape");
      Assert.DoesNotContain("Hello", game.show());
      Assert.StartsWith("screen: World Select", game.show());
      game.run("key escape");
      Assert.StartsWith("screen: Start", game.show());
      Dialog.createShortInfo("Bye", 200);
      // The short info is still shown after 1.9 seconds and gone after 2.1.
      game.run("wait 1.9");
      Assert.Contains("Bye", game.show());
      game.run("wait 0.2");
      Assert.DoesNotContain("Bye", game.show());
    }
  }
}
