using System;
using System.IO;
using System.Reflection;
using Assets.Code;
using Assets.Code.Screens;
using com.beltelor.LORVARELGame;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
  /// <summary>
  /// The game started as the example starts it, with its own prefs file and a fresh game library;
  /// run() gives back what was printed.
  /// </summary>
  public class Game {
    public readonly string prefs;
    readonly StringWriter output = new StringWriter();
    readonly Host host = new Host();
    public readonly string started;

    static readonly string shippedConfig = Path.Combine(AppContext.BaseDirectory, "config.json");
    static readonly string noDailyConfig = Path.GetTempFileName();

    /// <summary>The daily world is left out unless asked for, so that no test depends on the date.</summary>
    public Game(string level = null, string prefs = null, Action beforeStart = null, bool dailyWorld = false) {
      File.WriteAllText(noDailyConfig, File.ReadAllText(shippedConfig).Replace("\"day-unlocks\": true", "\"day-unlocks\": false"));
      LORVARELGame.configFile = dailyWorld ? shippedConfig : noDailyConfig;
      this.prefs = prefs ?? Path.GetTempFileName();
      if (prefs == null) File.Delete(this.prefs);
      PlayerPrefs.file = this.prefs;
      LORVARELGame.instance = null;
      TLPIAB.reset();
      Level.onLoad = null;
      Main.onLoad = null;
      Console.SetOut(output);
      beforeStart?.Invoke();
      host.start(level);
      started = run();
    }

    int mark;

    /// <summary>Runs the commands and gives back all that was printed since the last run.</summary>
    public string run(params string[] lines) {
      foreach (var line in lines) host.run(line);
      var all = output.ToString();
      var printed = all.Substring(mark);
      mark = all.Length;
      return printed;
    }

    public string show() => Host.show();

    public static T get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public static object member(object o, string name) {
      for (var t = o.GetType(); t != null; t = t.BaseType) {
        var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        if (f != null) return f.GetValue(o);
      }
      throw new ArgumentException(name);
    }

    public ScreenController sc => (ScreenController) member(get<Main>(), "sc");
    public Assets.Code.Screens.Screen active => sc.active.value;
    public ScreensBinding screens => get<Main>().screens;
  }
}
