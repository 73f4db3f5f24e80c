/*
 * Main is the game's central controller. It loads the world data, builds one WorldModel per world
 * and wires every screen's button and event streams into a single ScreenController. It also
 * handles navigation, purchases, ads, analytics and level loading. Unlock state comes from two
 * persisted flags and from redeemed offers, and is folded into the one unlockedAll value that
 * drives ads and world availability. Level loading moves through MENU, LOADING and PLAYING states
 * and hands control to the next scene through the Level.onLoad callback. Start must run after
 * Awake has initialised settings and the game services, because almost every subscription reads
 * LORVARELGame.instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using OnePF;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Threads;
using com.beltelor.LORVARELGame;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code {
public class Main : MonoBehaviour {
  public static string allPacksSku = "all_levels";
  /// <summary>
  /// Combined "everything unlocked" flag, fed by the two persisted flags in initPurchasedAll; it
  /// only ever moves from false to true.
  /// </summary>
  private readonly RxRef<bool> unlockedAll = new RxRef<bool>(false);
  /// <summary>
  /// One-shot static callback run at the end of Start and then cleared, so it fires once per
  /// assignment.
  /// </summary>
  public static Action onLoad;

  public const bool useInterpolation = true;

  enum LoadState {
    MENU, LOADING, PLAYING
  }

  /// <summary>
  /// Guards loadLevel against re-entry: it is set to LOADING before a scene load, to PLAYING once
  /// the level reports loaded, and back to MENU whenever a non-play screen becomes active.
  /// </summary>
  LoadState loadState = LoadState.MENU;

  public ScreensBinding screens;
  public BaseCar car;
  public SpriteRenderer background;
  public AudioBinding audioBinding;
  public AudioSource backgroundAudio;
  public RxRef<WorldModel> selectedWorld;

  public UIClickForwarder noAds, settings;
  public OfferwallButton offerwall;
  public Ferr2DT_PathTerrain menuTerrain;
  public GameObject splashGO, mudSplashGo, smokeGo;

  public Dialog dialogGO;
  public RateUs rateUs;
  public RectTransform canvasForeground;
  public DataForGameType gameData;

  private ScreenController sc;
  private WorldModel[] wModels;

  private string testLevelName;

  [UsedImplicitly]
  void Awake() {
    // Settings and the game services are set up before the main-thread helper, and all of it
    // happens in Awake so that Start can rely on them.
    Settings.init();
    initLORVARELGame();
    OnMainThread.init();
  }

  private void initLORVARELGame() {
    // Billing is only initialised when an Android public key is present. A second store is
    // registered with its own key only when that key is also present; otherwise the plain
    // single-key init is used.
    if (!string.IsNullOrEmpty(GeneratedBuildInfo.androidPublicKey)) {
      if (!string.IsNullOrEmpty(GeneratedBuildInfo.aptoidePublicKey)) {
        TLPIAB.init(
          GeneratedBuildInfo.androidPublicKey,
          (Options options) => {
            var stores = options.availableStoreNames.ToList();
            stores.Add(OpenIAB_Android.STORE_APTOIDE);
            options.availableStoreNames = stores.ToArray();

            options.storeKeys.Add(OpenIAB_Android.STORE_APTOIDE, GeneratedBuildInfo.aptoidePublicKey);
          }
        );
      }
      else {
        TLPIAB.init(GeneratedBuildInfo.androidPublicKey);
      }
    }

    // Setup runs only once across scene loads, because the static initialized flag is checked
    // first.
    if (!LORVARELGame.initialized) LORVARELGame.setup(BatchCfg.SetupCallbacks.empty);
  }

  private void batchRedeemFeatures(List<Batch.Feature> features) {
    // Only the "PRO_VERSION" feature is recognised, and it sets the persisted batch unlock flag,
    // which flows into unlockedAll; any other reference is logged and ignored.
    foreach (var feature in features) {
      if (feature.Reference == "PRO_VERSION") {
        batchUnlockedAll.value = true;
      }
      else {
        Log.error($"[Batch] unknown feature reference: '{feature.Reference}'");
      }
    }
  }

  /// <summary>
  /// Turns a failed code-redemption result into a user-facing message. Network failures get their
  /// own text, plugin errors are matched by info type, and any other combination falls back to the
  /// generic message at the end.
  /// </summary>
  private string batchFailReasonString(Batch.FailReason reason, Batch.CodeErrorInfo infos) {
    if (reason == Batch.FailReason.NETWORK_FAIL) {
      return "Error connecting to the internet.";
    }
    if (reason == Batch.FailReason.BATCH_ERROR) {
      switch (infos.Type) {
        case Batch.CodeErrorInfoType.Duplicate:
          return "This code was already acquired.";
        case Batch.CodeErrorInfoType.Consumed:
          return "You have already consumed this offer.";
        case Batch.CodeErrorInfoType.CapReached:
          return "Offer cap was already reached. Be quicker next time!";
        case Batch.CodeErrorInfoType.Expired:
          return "This code has expired.";
        case Batch.CodeErrorInfoType.Invalid:
          return "The code you entered is invalid.";
        case Batch.CodeErrorInfoType.NotAcquired:
          return "Not all conditions were met for this offer.";
        case Batch.CodeErrorInfoType.NotStarted:
          return "This promotion has not been started yet.";
        case Batch.CodeErrorInfoType.NotTargeted:
          return "You are not eligible for this offer.";
        case Batch.CodeErrorInfoType.Unsupported:
          return "Offer unsupported.";
        case Batch.CodeErrorInfoType.SubscriptionRequired:
          return "Server error.";
        case Batch.CodeErrorInfoType.Paused:
          return "This offer was paused.";
      }
    }
    return "Unknown error while redeeming code.";
  }

  RxRef<bool> purchasedAll, batchUnlockedAll;
  Batch.BatchPlugin batch;

  void initPurchasedAll() {
    // Both flags are backed by persistent preferences, so a purchase or redeemed feature survives
    // restarts.
    purchasedAll = PrefValue.boolean("purchased-all", false).toRxRef();
    batchUnlockedAll = PrefValue.boolean("batch-unlocked-all", false).toRxRef();

    // The |= makes the combined flag sticky: once either source reports true, a later false from
    // either one cannot clear it.
    purchasedAll.subscribe(b => unlockedAll.value |= b);
    batchUnlockedAll.subscribe(b => unlockedAll.value |= b);

    // This reacts to every value of unlockedAll. It depends on wModels already being built,
    // because refreshPurchase iterates over it, which is why Start calls this only after creating
    // the models.
    unlockedAll.subscribe(b => {
      if (b) { // unlockedAll
        // Force ads off for people who have bought the all pack.
        LORVARELGame.instance.ads.onSuccess(ads => ads.suicide());
      }

      refreshPurchase();
    });
  }

  void refreshPurchase() {
    if (unlockedAll.value) {
      // Every world gets a temporary unlock and the world list is redrawn; when the flag is false
      // nothing changes.
      foreach (var wm in wModels) wm.unlockTemporary();
      screens.worldSelect.refresh();
    }
  }

  [UsedImplicitly]
  void Start() {
    var gameData = getGameData();
    var worlds = gameData.worlds;
    // With a single world, the start button skips world selection and goes straight to car
    // selection.
    var singleLevelPack = worlds.Length == 1;

    wModels = worlds.Select(w => new WorldModel(w)).ToArray();
    // The first world is always playable, whether or not anything has been bought.
    wModels[0].unlockTemporary();

    initPurchasedAll();

    Application.targetFrameRate = 60;

    WaterSplash.init(splashGO, mudSplashGo, smokeGo);
    AudioPlayer.init(new AudioPlayer(audioBinding));

    Dialog.init(dialogGO, canvasForeground);
    rateUs.init();

    // When a Level object already exists in the opened scene, the game runs in level test mode:
    // the start screen coroutine is skipped, and restart and next reload the tested scene.
    var isLevelTestMode = FindObjectOfType<Level>() != null;
    Option<LORVARELAds> adsOpt = None._;
    selectedWorld = new RxRef<WorldModel>(wModels[0]);

    screens.start.init(rateUs);

    foreach (var screen in screens.allScreens) screen.init(selectedWorld);

    sc = new ScreenController(screens);

    screens.worldSelect.init(wModels);

    screens.parentalGate.firstInit(sc);
    screens.worldUnlock.init(LORVARELGame.instance.incentivizedAdShower);

    screens.start.startImage.sprite = worlds[0].playIcon;
    screens.start.start.onClick.subscribe(_ => {
      buttonEvent("Start");
      if(!singleLevelPack)
        sc.changeScreen(screens.worldSelect);
      else
        sc.changeScreen(screens.carSelect);
    });

    selectedWorld.subscribe(w => {
      background.sprite = w.binding.background;
    });

    // Captured by the car-click handler and read later when a level loads, so a car must be chosen
    // before levelSelect is reached.
    CarSprites selectedCar = null;
    screens.carSelect.carClick.subscribe(car => {
      LORVARELGame.instance.analytics.Event(
        category: "Car", action: "Selected", label: car.name
      );
      selectedCar = car;
      sc.changeScreen(screens.levelSelect);
    });

    var worldEvent = new Action<string>(action => LORVARELGame.instance.analytics.Event(
      category: "World", action: action, label: selectedWorld.value.binding.prefix
    ));

    screens.worldSelect.worldClick.subscribe(w => {
      // Clicks are ignored unless the world list is the active screen, so a stray click during a
      // transition cannot change the selection.
      if (sc.active.value != screens.worldSelect) return;

      selectedWorld.value = w;
      // Locked worlds go to the unlock screen only if it has something to offer; otherwise a
      // no-connection message is shown.
      if (w.isUnlocked || w.isUnlockedTimed) {
        worldEvent("Selected");
        sc.changeScreen(screens.carSelect);
      }
      else {
        worldEvent("Selected Locked");
        if (screens.worldUnlock.hasActiveButtons()) {
          sc.changeScreen(screens.worldUnlock);
        } else {
          Dialog.createShortInfo("No connection to the Internet", 200f);
        }
      }
    });

    screens.worldUnlock.buyPack.onClick.subscribe(_ => {
      if (sc.active.value == screens.parentalGate) return;

      worldEvent("Buy World clicked");
      // Every purchase goes through the parental gate first; the purchase callback runs only after
      // the gate passes.
      sc.changeScreen(screens.parentalGate.init(() => {
        var sku = selectedWorld.value.binding.androidSKU;
        if (sku == string.Empty) return;

        purchaseItem(sku, productId => {
          worldEvent("Buy World success");
          // The world is looked up by the product id returned from the store rather than by the
          // current selection. If no world has that SKU, nothing further happens.
          var w = wModels.Where(_w => _w.binding.androidSKU == productId).ToArray();
          if (w.Length == 0) return;

          selectedWorld.value = w[0];
          sc.backTo(screens.worldSelect);
          sc.changeScreen(screens.carSelect);
        },
        () => {
          Dialog.createShortInfo("Purchase failed\nPlease try again later.", 200f);
          worldEvent("Buy World failed");
        });
      }));
    });

    buyAllSetActive(false);

    var billing = TLPIAB.billingSupported;
    // Nothing here runs when billing is unsupported, so the buy-pack button and the buy-all prices
    // stay hidden in that case.
    billing.onSuccess(supported => {
      if (!supported) return;
      // The buy-all offer is only wired up when there are more than two worlds.
      if (worlds.Length > 2) {
        unlockedAll.subscribe(purchased => {
          // Buy-all is also hidden once every world except the first is unlocked individually,
          // even if the all-pack itself was never bought.
          if (isEveryWorldBought()) {
            purchased = true;
          }

          buyAllSetActive(!purchased);
        });

        TLPIAB.purchaseState(allPacksSku).subscribe(purchased => {
          if (purchased) purchasedAll.value = true;
        });

        TLPIAB.getPurchase(allPacksSku).details.subscribe(skuOpt => skuOpt.each(sku => {
          screens.worldUnlock.allPrice.text = sku.Price;
          screens.noAds.allPrice.text = sku.Price;
        }));
      }

      screens.worldUnlock.buyPack.gameObject.SetActive(true);
    });

    // The three buy-all buttons are merged into one stream. The active screen's analytics name is
    // captured at click time so the success and failure events report where the purchase started.
    screens.worldUnlock.buyAll.onClick.join(screens.worldSelect.buyAll.onClick).join(screens.noAds.buyAll.onClick)
    .subscribe(_ => {
      if (sc.active.value == screens.parentalGate) return;
      var sn = " " + sc.active.value.analyticsScreenName;

      worldEvent("Buy All clicked" + sn);
      sc.changeScreen(screens.parentalGate.init(() => {
        purchaseItem(allPacksSku, sku => {
          worldEvent("Buy All success" + sn);
          purchasedAll.value = true;
          sc.backTo(screens.worldSelect);
        },
        () => {
          Dialog.createShortInfo("Purchase failed.\nPlease try again later.", 200f);
          worldEvent("Buy All failed" + sn);
        });
      }));
    });

    screens.worldUnlock.watchAds.onClick.subscribe(_ => {
      worldEvent("Watch Ad clicked");
    });

    // The default is 300 seconds and can be replaced by configuration. The handler below reads the
    // variable when an ad completes, so a config value that arrives later still applies.
    var unlockTime = 300f;
    LORVARELGame.instance.configuration.onSuccess(cfg => {
      var s = cfg.underlying.optFloat("game.world-unlock-duration-seconds");
      s.each(f => { unlockTime = f; });
    });

    screens.worldUnlock.watchedIncentivized.subscribe(_ => {
      worldEvent("Watch Ad completed");
      selectedWorld.value.unlockTimed(unlockTime);
      sc.backTo(screens.worldSelect);
      sc.changeScreen(screens.carSelect);
    });

    // Zero means no level has been picked yet, and levelEvent sends nothing while it stays zero.
    var selectedLevel = 0;
    var levelEvent = new Action<string>(s => {
      if (selectedLevel == 0) return;
      LORVARELGame.instance.analytics.Event(
          category: "Level-v2", action: s,
          label: selectedWorld.value.getLevelLabel(selectedLevel)
      );
    });

    sc.active.changes().subscribe(t => {
      if (t._1 is PlayScreen && t._2 is LevelFinishedScreen) {
        levelEvent("Back");
      }
    });

    var loadSelectedLevel = new Act(() => {
      if (loadLevel(selectedLevel, selectedWorld.value, getCarPhysics(), selectedCar)) {
        levelEvent("Started");
      }
    });

    screens.levelSelect.levelClick.subscribe(level => {
      // Clicks on levels that the selected world does not allow are dropped without changing
      // selectedLevel.
      if (!selectedWorld.value.canPlayLevel(level)) return;

      selectedLevel = level;
      loadSelectedLevel();
    });

    screens.play.finished.subscribe(t => t.ua((won, time, coins, clickedGoTimes) => {
      var result = won ? "Won" : "Lost";
      levelEvent(result);
      LORVARELGame.instance.analytics.Event(
          category: "Level-v2-go-clicks", action: selectedWorld.value.getLevelLabel(selectedLevel),
          label: result + " " + clickedGoTimes
      );

      if (won) {
        selectedWorld.value.levelCompleted(selectedLevel);
      }

      // The world's timed unlock can expire during play. In that case the player is sent back
      // through world select to the unlock screen instead of to the results.
      if (!selectedWorld.value.isUnlocked && !selectedWorld.value.isUnlockedTimed) {
        levelEvent("Time Over");
        sc.backTo(screens.worldSelect);
        sc.changeScreen(screens.worldUnlock);
        Dialog.createShortInfo("Time over", 200f);
      }
      else {
        screens.levelFinished.refresh(won, time, coins);
        sc.changeScreen(screens.levelFinished);
      }
    }));

    screens.levelFinished.restartClick.subscribe(_ => {
      if (isLevelTestMode) {
        reloadTest();
      }
      else {
        buttonEvent("Restart level");
        loadSelectedLevel();
      }
    });

    screens.levelFinished.nextClick.subscribe(_ => {
      if (isLevelTestMode) {
        reloadTest();
      }
      else {
        buttonEvent("Next level");
        // After the world's last level, Next returns to the previous screen instead of
        // incrementing past WorldModel.levels.
        if(selectedLevel >= WorldModel.levels) {
          sc.back();
          return;
        }

        selectedLevel++;
        loadSelectedLevel();
      }
    });

    // Until ads resolve, adsOpt is None and the banner logic in screenChanged does nothing.
    LORVARELGame.instance.ads.onSuccess(ads => {adsOpt = new Option<LORVARELAds>(ads);});

    var alwaysRefreshBanner = false;
    IList<string> showNoAdsScreens = new List<string> {
      screens.play.baseScreenName, screens.levelFinished.baseScreenName, screens.carSelect.baseScreenName,
      screens.levelSelect.baseScreenName
    };
    IList<string> showBannerScreens = new List<string> {
      screens.play.baseScreenName, screens.levelFinished.baseScreenName, screens.carSelect.baseScreenName,
    };

    // Set by screenChanged and combined below with the no-ads purchase state and billing support,
    // so the corner button shows only when no-ads is unbought, the screen allows it and billing is
    // supported.
    var canShowNoAds = RxRef.a(false);
    noAds.gameObject.SetActive(false);
    LORVARELGame.instance.configuration.onSuccess(cfg => {
      // These config values replace the defaults above. The lists are read again on each screen
      // change, so updates take effect from the next change.
      alwaysRefreshBanner = cfg.underlying.optBool("game.always-refresh-banner").getOrElse(false);
      if (cfg.underlying.optBool("game.day-unlocks").getOrElse(false)) {
        doDayUnlocks();
      }

      var s = cfg.underlying.optStringList("game.show-banner-screens");
      s.each(l => {showBannerScreens = l;});
      s = cfg.underlying.optStringList("game.show-no-ads-screens");
      s.each(l => {showNoAdsScreens = l;});

      cfg.iapData.noAdsPurchased.zip(canShowNoAds, TLPIAB.billingSupported.toRxVal()).subscribe(t =>
        noAds.gameObject.SetActive(!t._1 && t._2 && t._3.getOrElse(false))
      );

      TLPIAB.getPurchase(cfg.iapData.noAdsSku).details.subscribe(skuOpt =>
        skuOpt.each(sku => screens.noAds.adsPrice.text = sku.Price)
      );
    });

    LORVARELGame.instance.ads.onSuccess(ads => ads.showStartInterstitial());

    var defaultCullingMask = screens.play.camera.cullingMask;

    // Tracks whether a banner is on screen so it is not requested again on every screen change
    // unless alwaysRefreshBanner is set.
    var bannerIsShowing = false;
    var screenChanged = new Act<Screen>(s => {
      if (s is StartScreen) {
        selectedWorld.value = wModels[0];
      }

      adsOpt.each(ads => {
        var bannerShow = isScreenNameInList(s, showBannerScreens);
        if (!bannerShow) {
          ads.hideBanner();
          bannerIsShowing = false;
        }
        else {
          // The non-short-circuit | evaluates both sides. The flag then takes whatever showBanner
          // reports, so a failed show is retried on the next change.
          if (!bannerIsShowing | alwaysRefreshBanner) bannerIsShowing = ads.showBanner();
        }

        if (s is LevelFinishedScreen) {
          ads.showInterstitial();
        }
      });

      if(s is LevelFinishedScreen) {
        rateUs.show();
      }
      else {
        rateUs.hide();
      }

      var noAdsShow = isScreenNameInList(s, showNoAdsScreens);
      // Ads are switched off for all-pack buyers, and in that case the no-ads button is never
      // offered.
      var adsSuicided = adsOpt.map(ads => ads.suicided).getOrElse(false);
      canShowNoAds.value = noAdsShow && !adsSuicided && sc.active.value != screens.parentalGate;

      offerwall.gameObject.SetActive(s is StartScreen || s is LevelFinishedScreen);
      settings.gameObject.SetActive(s is StartScreen);

      menuTerrain.gameObject.SetActive(s.useBackground);

      if (s.useBackground) {
        screens.play.camera.transform.position = new Vector3(0f, 0f, -20f);
      }
      // Background screens use a mask with only bit 10 set, and the camera is moved to a fixed
      // position; other screens restore the mask captured before any screen change.
      screens.play.camera.cullingMask = s.useBackground ? (1 << 10) : defaultCullingMask;

      if (!(s is PlayScreen)) loadState = LoadState.MENU;
    });

    selectedWorld.subscribe(w => {
      menuTerrain.TerrainMaterial = w.binding.terrain;
    });

    noAds.onClick.subscribe(_ => {
      if (sc.active.value == screens.parentalGate) return;

      buttonEvent("No-ads-corner");
      // When buy-all is still on offer, the no-ads screen is shown so both choices appear;
      // otherwise the no-ads purchase starts directly.
      if (buyAllGetActive()) {
        sc.changeScreen(screens.noAds);
      } else {
        buyNoAds();
      }
    });

    screens.noAds.buyAds.onClick.subscribe(_ => {
      buttonEvent("No-ads-buy");
      sc.back();
      buyNoAds();
    });

    settings.onClick.subscribe(_ => {
      buttonEvent("Settings");
      sc.changeScreen(screens.settings);
    });

    Settings.musicEnabled.subscribe(on => {
      if (on) {
        backgroundAudio.Play();
      } else {
        backgroundAudio.Stop();
      }
    });

    // The first notification is skipped so the coin sound plays only when the player switches
    // sounds on, not when the setting is first read.
    bool first = true;
    Settings.soundsEnabled.subscribe(on => {
      if (!first && on) {
        AudioPlayer.play(screens.play.coinAudio);
      }

      first = false;
    });

    screens.settings.redeemCode.onClick.subscribe(_ => {
      buttonEvent("Batch redeem");
      // The plugin field is checked here because a redeem click can arrive while it is still null.
      if (batch == null) { Log.error("Batch not initialized"); return; }

      batch.Unlock.RedeemCode(screens.settings.redeemField.text);
    });

    sc.active.subscribe(screenChanged);

    var tlpg = LORVARELGame.instance;
    // Once both ads and configuration have resolved, the current screen is handled again. Earlier
    // changes may have run with no ads and the default screen lists.
    tlpg.ads.zip(tlpg.configuration).onSuccess(_ => screenChanged(sc.active.value));

    if (!isLevelTestMode) {
      StartCoroutine(startRoutine());
    }

    LORVARELGame.instance.analytics.Event(category: "Platform", action: "ANDROID_ARM");

    StartCoroutine(tickRoutine());

    if (onLoad != null) {
      onLoad();
      onLoad = null;
    }
  }

  void buyNoAds() {
    sc.changeScreen(screens.parentalGate.init(() => {
      LORVARELGame.instance.purchaseNoAds(screenName());
    }));
  }

  void buyAllSetActive(bool active) {
    screens.worldUnlock.buyAll.gameObject.SetActive(active);
    screens.worldSelect.buyAll.gameObject.SetActive(active);
    screens.noAds.buyAll.gameObject.SetActive(active);
  }

  bool buyAllGetActive() {
    return screens.worldUnlock.buyAll.gameObject.activeSelf;
  }

  public void purchaseItem(string sku, Action<string> onSuccess, Action onFailure) {
    // In the editor, every purchase succeeds at once with the requested SKU and never reaches the
    // store.
    bool debug = Application.isEditor;
    if (debug) {
      onSuccess(sku);
    }
    else {
      TLPIAB.purchased(TLPIAB.purchaseProduct(sku)).onSuccess(opt => {
        // An empty result counts as failure. Success passes the SKU reported by the store, which
        // may differ from the one requested.
        opt.voidFold(
          onFailure,
          gp => onSuccess(gp.Sku));
      });
    }
  }

  bool isEveryWorldBought() {
    // The loop starts at index 1 because world 0 is always unlocked. With a single world it
    // returns true.
    for (var i = 1; i < wModels.Length; i++) {
      if (!wModels[i].isUnlocked) return false;
    }
    return true;
  }

  bool isScreenNameInList(Screen s, IList<string> list) {
    var sname = s.baseScreenName;
    for (var i = 0; i < list.Count; i++) {
      // Names from config are compared without regard to case against the screen's base name.
      if (String.Equals(list[i], sname, StringComparison.OrdinalIgnoreCase)) {
        return true;
      }
    }
    return false;
  }

  DataForGameType getGameData() {
    return gameData;
  }

  void batchRedeem(Batch.Offer offer) {
    // Any exception inside an offer is caught and logged. For example, a quantity of exactly 100
    // gives an empty substring, int.Parse throws, and the remaining resources and features of that
    // offer are skipped.
    try {
      if (Log.isDebug) Log.rdebug("[Batch] redeem offer: " + offer.Reference);

      foreach (var res in offer.Resources) {
        WorldModel wm = null;
        // Underscores in a resource reference become spaces before a case-insensitive match
        // against world prefixes, so "a_b" matches the prefix "a b".
        var code = res.Reference.Replace('_', ' ');
        foreach (var w in wModels) {
          if (string.Equals(w.binding.prefix, code, StringComparison.OrdinalIgnoreCase)) {
            wm = w;
            break;
          }
        }

        if (wm == null) {
          if (Log.isDebug) Log.rdebug("[Batch] Unknown resource: " + code);
          continue;
        }

        var val = res.Quantity;
        var valStr = val.ToString();
        var unlockTime = DateTime.Now;
        // A quantity whose digits start with "100" adds the remaining digits as hours from now;
        // for example, 10024 unlocks the world for 24 hours.
        if (valStr.StartsWith("100")) {
          var h = int.Parse(valStr.Substring(3));
          unlockTime = unlockTime.AddHours(h);
        }
        else if (val >= 1000000000) {
          var sec = val % 100;
          val /= 100;
          var min = val % 100;
          val /= 100;
          var hour = val % 100;
          val = val/100;
          var d = val;
          unlockTime = new DateTime(d, hour, min, sec, 0, 0);
        }
        else if (val == -1) {
          wm.unlockPermanently();
          if (Log.isDebug) Log.rdebug("[Batch] unlocked world " + wm.binding.name + " PERMANENTLY");
        }
        else {
          Log.error($"[Batch] wrong date format: '{valStr}'");
        }

        if (val != -1) {
          if (Log.isDebug) Log.rdebug("[Batch] unlocked world " + wm.binding.name + " for " + unlockTime);

          wm.unlockTimed(unlockTime);
        }
      }

      batchRedeemFeatures(offer.Features);
    } catch (Exception e) {
      Log.error("[Batch] redeem error: ");
      Log.error(e);
    }
  }

  void doDayUnlocks() {
    var now = DateTime.Now;
    var day = now.DayOfYear;

    // The day of the year picks one world in rotation. With 4 worlds, day 37 unlocks world 1.
    var index = day % wModels.Length;
    var unlock = wModels[index];

    // Counts the seconds left until midnight. At 10:15:00 this gives 60 + 44·60 + 13·3600 = 49500,
    // which is 13h45m.
    var seconds = 60 - now.Second;
    seconds += (59 - now.Minute) * 60;
    seconds += (23 - now.Hour) * 60 * 60;

    unlock.unlockTimed(seconds);
  }

  IEnumerator tickRoutine() {
    while (true) {
      tick();
      // Ticks the active screen once a second for as long as this object exists.
      yield return new WaitForSeconds(1);
    }
    // ReSharper disable once FunctionNeverReturns
  }

  void tick() {
    sc.active.value.tick();
  }

  IEnumerator startRoutine() {
    // Showing the start screen is deferred by three frames after Start.
    yield return null;
    yield return null;
    yield return null;
    sc.changeScreen(screens.start);
  }

  /// <summary>
  /// The screen label passed to the no-ads purchase: "level" during play, "lose-win" on the results
  /// screen, "menu" otherwise.
  /// </summary>
  string screenName() {
    if (sc.active.value is PlayScreen) return "level";
    if (sc.active.value is LevelFinishedScreen) return "lose-win";
    return "menu";
  }

  bool loadLevel(int level, WorldModel world, BaseCar car, CarSprites carSprites) {
    // A load requested while a level is loading or playing is refused and returns false, so no
    // "Started" event is sent.
    if (loadState != LoadState.MENU) {
      if (Log.isInfo) Log.info("Load level called in wrong state: " + loadState);
      return false;
    }

    loadState = LoadState.LOADING;

    world.levelStarted(level);
    Physics2D.gravity = new Vector2(0, world.binding.gravity);

    // The level scene calls this once it is loaded. It activates the play screen and switches to
    // it, and only then marks the state PLAYING.
    Level.onLoad = () => {
      screens.play.gameObject.SetActive(true);
      sc.changeScreen(screens.play.init(car, carSprites, world.binding, world.getLevelLabel(level)));
      loadState = LoadState.PLAYING;
    };
    Application.LoadLevel(world.getLevelLabel(level));

    return true;
  }

  public void testMode() {
    // Plays the already-loaded scene with the first world and its first car, labelled "Testing".
    // The scene name is stored so reloadTest can load it again.
    var w = getGameData().worlds[0];

    Physics2D.gravity = new Vector2(0, w.gravity);
    testLevelName = Application.loadedLevelName;

    selectedWorld.value = new WorldModel(w);
    selectedWorld.value.unlockTemporary();

    sc.changeScreen(screens.play.init(getCarPhysics(), w.cars[0], w, "Testing"));
  }

  BaseCar getCarPhysics() {
    var specialCar = selectedWorld.value.binding.customCar;
    // A world's custom car takes priority over the default car field.
    return specialCar ?? car;
  }

  void reloadTest() {
    // Registers testMode as the load callback, so the reloaded test scene starts play again
    // without going through the menu.
    Level.onLoad = testMode;
    Application.LoadLevel(testLevelName);
  }

  public static void buttonEvent(string buttonName) {
    LORVARELGame.instance.analytics.Event(
      category: "Button", action: "Click", label: buttonName
    );
  }
}
}
