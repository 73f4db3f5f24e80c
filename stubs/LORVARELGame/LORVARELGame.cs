// Stand-in for the maker's game library (com.beltelor.LORVARELGame): analytics, ads, offerwall and
// billing only print what they are asked; the configuration is the game's own src/config.json.
// Billing answers unpaid: without init (no key is built in) it is unsupported, nothing is owned
// and a purchase fails. Only a test's own call may init it or mark a product owned.
using System;
using System.Collections.Generic;
using System.IO;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELGame.Offerwalls;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using OnePF;
using TLPConfig = com.beltelor.TLPLib.Configuration.Config;

namespace com.beltelor.LORVARELGame {
  public class LORVARELGame {
    public static LORVARELGame instance;
    public static bool initialized => instance != null;
    public static string analyticsClientId = "stand-in-client";
    public static string configFile = Path.Combine(AppContext.BaseDirectory, "config.json");

    public readonly Analytics analytics = new Analytics();
    public readonly Future<LORVARELAds> ads = Future.successful(new LORVARELAds());
    public readonly Future<LORVARELConfig> configuration = new Future<LORVARELConfig>();
    public readonly Future<TLPOfferwall> offerwall = Future.successful(new TLPOfferwall());
    public readonly IncentivizedAdShower incentivizedAdShower = new IncentivizedAdShower();

    public static void setup(BatchCfg.SetupCallbacks callbacks) {
      instance = new LORVARELGame();
      instance.configuration.complete(new LORVARELConfig(TLPConfig.parse(File.ReadAllText(configFile))));
    }

    public void purchaseNoAds(string placement) {
      Console.WriteLine("[billing] no-ads purchase from " + placement);
      configuration.onSuccess(cfg => TLPIAB.purchased(TLPIAB.purchaseProduct(cfg.iapData.noAdsSku)).onSuccess(p =>
        p.voidFold(() => Console.WriteLine("[billing] no-ads purchase failed"), _ => ads.onSuccess(a => a.suicide()))
      ));
    }
  }

  public class Analytics {
    public void Event(string category, string action, string label = "") =>
      Console.WriteLine($"[analytics] Event {category} / {action} / {label}");
    public void AppView(string screen) => Console.WriteLine("[analytics] AppView " + screen);
  }

  public class LORVARELAds {
    public bool suicided { get; private set; }

    void print(string s) { if (!suicided) Console.WriteLine("[ads] " + s); }
    public bool showBanner() { print("banner shown"); return !suicided; }
    public void hideBanner() => print("banner hidden");
    public void showInterstitial() => print("interstitial shown");
    public void showStartInterstitial() => print("start interstitial shown");
    public void suicide() {
      print("ads switched off");
      suicided = true;
    }
  }

  /// <summary>The rewarded ad: always ready, and reports the ad watched once shown, a frame later.</summary>
  public class IncentivizedAdShower {
    public bool ready = true;
    public Future<bool> show() {
      Console.WriteLine("[ads] rewarded ad shown and watched");
      var watched = new Future<bool>();
      ASync.WithDelay(0, () => watched.complete(true));
      return watched;
    }
  }

  public class LORVARELConfig {
    public readonly TLPConfig underlying;
    public readonly Links links;
    public readonly IapData iapData;

    public LORVARELConfig(TLPConfig underlying) {
      this.underlying = underlying;
      links = new Links { rate = underlying.optString("links.rate"), moreGames = underlying.optString("links.more-games") };
      var sku = underlying.getString("iap.no-ads-sku");
      iapData = new IapData { noAdsSku = sku, noAdsPurchased = TLPIAB.purchaseState(sku) };
    }

    public class Links { public Option<string> rate, moreGames; }
    public class IapData {
      public string noAdsSku;
      public IRxVal<bool> noAdsPurchased;
    }
  }

  public static class LORVARELSettings {
    public static string appName = "Cars for kids";
  }

  /// <summary>
  /// An A/B test: picks one of the sub-config's "variants" once, keeps it in prefs, and sends
  /// views and actions as analytics events.
  /// </summary>
  public class ABTestWithGA {
    public class Variant { public string name; }
    readonly string testName;
    public readonly Variant variant;

    ABTestWithGA(string testName, string variant) {
      this.testName = testName;
      this.variant = new Variant { name = variant };
    }

    public static ABTestWithGA a(string name, TLPConfig config) {
      var variants = config.optStringList("variants").getOrElse(new List<string>());
      var stored = PrefValue.str("ab-test-" + name, "");
      if (!variants.Contains(stored.read)) stored.write(variants[UnityEngine.Random.Range(0, variants.Count)]);
      return new ABTestWithGA(name, stored.read);
    }

    public void registerView() => LORVARELGame.instance.analytics.Event("AB " + testName, "View", variant.name);
    public void registerAcion(string action) => LORVARELGame.instance.analytics.Event("AB " + testName, action, variant.name);
  }

  public static class TLPIAB {
    static string key;
    static readonly HashSet<string> owned = new HashSet<string>();
    static readonly Dictionary<string, RxRef<bool>> states = new Dictionary<string, RxRef<bool>>();

    public class SkuDetails { public string Price; }
    public class Purchase { public string Sku; public bool paid; }
    public class PurchaseInfo { public IRxVal<Option<SkuDetails>> details = RxRef.a(F.none<SkuDetails>()); }

    public static void init(string publicKey, Action<Options> configure = null) {
      var options = new Options();
      configure?.Invoke(options);
      key = publicKey;
      Console.WriteLine("[billing] set up for " + string.Join(", ", options.availableStoreNames));
    }

    /// <summary>For tests only: forgets the key and what was marked owned.</summary>
    public static void reset() {
      key = null;
      owned.Clear();
      states.Clear();
    }

    /// <summary>For tests only: the store reports the product bought.</summary>
    public static void markOwned(string sku) {
      owned.Add(sku);
      purchaseState(sku);
      states[sku].value = true;
    }

    public static Future<bool> billingSupported => Future.successful(key != null);

    public static IRxVal<bool> purchaseState(string sku) {
      if (!states.ContainsKey(sku)) states[sku] = RxRef.a(key != null && owned.Contains(sku));
      return states[sku];
    }

    public static PurchaseInfo getPurchase(string sku) => new PurchaseInfo();

    public static Future<Purchase> purchaseProduct(string sku) {
      Console.WriteLine("[billing] purchase " + sku);
      return Future.successful(new Purchase { Sku = sku, paid = key != null && owned.Contains(sku) });
    }

    public static Future<Option<Purchase>> purchased(Future<Purchase> request) {
      var f = new Future<Option<Purchase>>();
      request.onSuccess(p => f.complete(p.paid ? F.some(p) : F.none<Purchase>()));
      return f;
    }
  }
}

namespace com.beltelor.LORVARELGame.Config {
  public static class BatchCfg {
    public class SetupCallbacks {
      public static readonly SetupCallbacks empty = new SetupCallbacks();
    }
  }
}

namespace com.beltelor.LORVARELGame.Offerwalls {
  public class TLPOfferwall {
    public bool isReady => true;
    public void show() => System.Console.WriteLine("[offerwall] shown");
  }
}

namespace com.beltelor.LORVARELGame.Extensions {
  public static class UIExts {
    /// <summary>Clicks on the object, through a click forwarder added where it has none.</summary>
    public static com.beltelor.TLPLib.Reactive.IObservable<Unit> uiClick(this UnityEngine.GameObject go) =>
      com.beltelor.TLPLib.Extensions.Exts.EnsureComponent<com.beltelor.TLPLib.Components.UIClickForwarder>(go).onClick;
  }
}
