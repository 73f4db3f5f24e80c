// Stand-in for Unity's value types and static services (UnityEngine), defined as Unity defines them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public static Vector2 zero => new Vector2(0, 0);
    public static Vector2 one => new Vector2(1, 1);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float f) => new Vector2(a.x * f, a.y * f);
    public static Vector2 operator *(float f, Vector2 a) => a * f;
    /// <summary>
    /// Exact comparison, unlike Unity, whose vector equality treats vectors within a tiny distance
    /// of each other as equal; the same holds for the Vector3 operator below.
    /// </summary>
    public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) => a + (b - a) * t;
    public override bool Equals(object o) => o is Vector2 v && v == this;
    public override int GetHashCode() => (x, y).GetHashCode();
    public override string ToString() => $"({x:0.##}, {y:0.##})";
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
    public static Vector3 operator *(float f, Vector3 a) => a * f;
    public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    public override bool Equals(object o) => o is Vector3 v && v == this;
    public override int GetHashCode() => (x, y, z).GetHashCode();
    public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
  }

  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    /// <summary>Rotates z degrees around z, then x around x, then y around y, as Unity does.</summary>
    public static Quaternion Euler(float x, float y, float z) {
      Quaternion axis(float deg, int i) {
        var h = deg * MathF.PI / 360;
        var s = MathF.Sin(h);
        return new Quaternion(i == 0 ? s : 0, i == 1 ? s : 0, i == 2 ? s : 0, MathF.Cos(h));
      }
      return axis(y, 1) * axis(x, 0) * axis(z, 2);
    }
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
      a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
  }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new Color(1, 1, 1);
    public static Color black => new Color(0, 0, 0);
    public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
    public static bool operator !=(Color x, Color y) => !(x == y);
    public override bool Equals(object o) => o is Color c && c == this;
    public override int GetHashCode() => (r, g, b, a).GetHashCode();
    public override string ToString() => $"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
  }

  public struct LayerMask {
    public int value;
    public static implicit operator int(LayerMask m) => m.value;
    public static implicit operator LayerMask(int v) => new LayerMask { value = v };
  }

  public static class Mathf {
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Pow(float a, float p) => MathF.Pow(a, p);
    public static float Clamp01(float v) => Math.Clamp(v, 0f, 1f);
    public static float MoveTowards(float a, float b, float step) => Math.Abs(b - a) <= step ? b : a + Math.Sign(b - a) * step;
    // Unity rounds halves to the even number, as .NET does by default.
    public static int RoundToInt(float f) => (int) Math.Round(f);
    public static int CeilToInt(float f) => (int) Math.Ceiling(f);
  }

  public static class Time {
    public static float time, deltaTime, unscaledTime, timeScale = 1, fixedDeltaTime = 0.02f;
    public static int frameCount;
  }

  public static class Random {
    public static System.Random generator = new System.Random();
    /// <summary>
    /// NextDouble never gives 1, while Unity's Random.value may return both 0 and 1.
    /// </summary>
    public static float value => (float) generator.NextDouble();
    public static int Range(int min, int max) => generator.Next(min, max);
  }

  public static class Debug {
    public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
  }

  public enum KeyCode { None, Escape }

  public static class Input {
    internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
    /// <summary>The host reports a key pressed during the next frame.</summary>
    public static void press(KeyCode k) => down.Add(k);
    public static bool GetKeyDown(KeyCode k) => down.Contains(k);
  }

  public static class Application {
    /// <summary>
    /// Fixed at false here; Unity gives true while running inside the editor.
    /// </summary>
    public static bool isEditor => false;
    public static int targetFrameRate;
    public static string loadedLevelName = "";
    public static void LoadLevel(string name) => Engine.loadLevel(name);
    /// <summary>
    /// Only prints the address, where Unity hands it to the system to open.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
  }

  public static class Physics2D {
    public static Vector2 gravity = new Vector2(0, -9.81f);
  }

  /// <summary>Kept in a JSON file, so a second start sees what the first stored.</summary>
  public static class PlayerPrefs {
    public static string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
      ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in", "playerprefs.json");
    static Dictionary<string, string> values;
    static string loadedFrom;

    static Dictionary<string, string> all() {
      if (values == null || loadedFrom != file) {
        loadedFrom = file;
        values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
      }
      return values;
    }
    static void set(string key, string v) {
      all()[key] = v;
      Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
      // The whole file is rewritten on every set, whereas Unity keeps changes in memory until Save
      // is called or the application quits.
      File.WriteAllText(file, JsonSerializer.Serialize(values));
    }
    static string get(string key) => all().TryGetValue(key, out var v) ? v : null;

    public static int GetInt(string key, int d = 0) => get(key) is string s ? int.Parse(s) : d;
    public static float GetFloat(string key, float d = 0) => get(key) is string s ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : d;
    public static string GetString(string key, string d = "") => get(key) ?? d;
    public static void SetInt(string key, int v) => set(key, v.ToString());
    public static void SetFloat(string key, float v) => set(key, v.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
    public static void SetString(string key, string v) => set(key, v);
  }

  public class WWWForm {
    internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
    public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
  }

  /// <summary>Posts the form with HttpClient; the request runs in the background.</summary>
  public class WWW {
    static readonly HttpClient client = new HttpClient();
    /// <summary>Every request made, with its answer printed; the host waits for them before it ends.</summary>
    public static readonly List<System.Threading.Tasks.Task> requests = new List<System.Threading.Tasks.Task>();
    public WWW(string url, WWWForm form) {
      Console.WriteLine("[WWW] POST " + url);
      // Only the status code or error of the answer is printed; unlike Unity's WWW, the object
      // exposes no text, bytes or progress of the reply.
      requests.Add(client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ContinueWith(t =>
        Console.WriteLine("[WWW] " + url + ": " + (t.IsFaulted ? t.Exception.InnerException.Message : "" + (int) t.Result.StatusCode))));
    }
  }
}
