// Replacement for the base library's config reader (com.beltelor.TLPLib.Configuration): reads
// values from JSON by dotted paths such as "game.dialog-ab.corner".
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Configuration {
  public class Config {
    readonly JsonElement root;

    public Config(JsonElement root) { this.root = root; }

    public static Config parse(string json) => new Config(JsonDocument.Parse(json).RootElement.Clone());

    Option<JsonElement> find(string path, JsonValueKind kind) {
      var e = root;
      foreach (var part in path.Split('.')) {
        if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(part, out e)) return F.none<JsonElement>();
      }
      return kind == JsonValueKind.Undefined || e.ValueKind == kind ? F.some(e) : F.none<JsonElement>();
    }

    public Option<string> optString(string path) => find(path, JsonValueKind.String).map(e => e.GetString());
    public Option<float> optFloat(string path) => find(path, JsonValueKind.Number).map(e => e.GetSingle());
    public Option<bool> optBool(string path) {
      var e = find(path, JsonValueKind.Undefined);
      return e.isSome && (e.get.ValueKind == JsonValueKind.True || e.get.ValueKind == JsonValueKind.False)
        ? F.some(e.get.GetBoolean()) : F.none<bool>();
    }
    public Option<IList<string>> optStringList(string path) =>
      find(path, JsonValueKind.Array).map(e => (IList<string>) e.EnumerateArray().Select(x => x.GetString()).ToList());

    public string getString(string path) => optString(path).get;
    public Config getSubConfig(string path) => new Config(find(path, JsonValueKind.Object).get);
  }
}
