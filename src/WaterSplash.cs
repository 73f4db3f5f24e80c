/*
 * Emits pooled particle effects for water splashes, mud splashes and smoke. init builds one pool
 * per prefab and must run before any emission; each emission borrows an object, moves it to the
 * position, emits a burst from its child particle system and releases the borrow five seconds
 * later.
 */
using System;
using UnityEngine;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using Random = UnityEngine.Random;
using com.beltelor.TLPLib.Concurrent;
using Smooth.Dispose;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Logger;
using UnityEngine.UI;


namespace Assets.Code
{
  public static class WaterSplash
  {
    private static GameObjectPool<GameObject>[] pools;

    public static void init(GameObject prefabWater, GameObject prefabMud, GameObject prefabSmoke)
    {
      pools = new GameObjectPool<GameObject>[3];
      pools[0] = createPool(prefabWater, "Splash pool");
      pools[1] = createPool(prefabMud, "Splash mud pool");
      pools[2] = createPool(prefabSmoke, "Smoke pool");
    }

    /// <summary>
    /// Pooled objects survive scene loads, and the borrow and return hooks do nothing, so objects
    /// stay active between uses.
    /// </summary>
    private static GameObjectPool<GameObject> createPool(GameObject prefab, string poolName) => new GameObjectPool<GameObject>(
        poolName,
        () =>
        {
          var go = GameObject.Instantiate(prefab);
          GameObject.DontDestroyOnLoad(go);
          return go;
        },
        go => { },
        go => { }
    );

    public static void smoke(Vector3 position)
    {
      emitParticles(position, 3, 5);
    }

    public static void splash(Vector3 position, float strength, int type = 1)
    {
      // Strength 1.2 gives 12 particles; strength 0.3 gives 3, under the minimum of 5, so nothing
      // is emitted.
      var particleCount = Mathf.RoundToInt(strength * 10);
      if (particleCount < 5) return;
      emitParticles(position, type, particleCount);
    }

    private static void emitParticles(Vector3 position, int type, int count)
    {
      Disposable<GameObject> go;

      // Types 1, 2 and 3 map to the water, mud and smoke pools; any other type logs a warning and
      // emits nothing.
      if (type == 1) {
        go = pools[0].BorrowDisposable();
      }
      else if (type == 2)
      {
        go = pools[1].BorrowDisposable();
      }
      else if (type == 3)
      {
        go = pools[2].BorrowDisposable();
      }
      else
      {
        Log.warn("WaterSplash particle not found");
        return;
      }

      go.value.transform.position = position;

      var ps = go.value.GetComponentInChildren<ParticleSystem>();

      ps.Emit(count);

      ASync.WithDelay(5, () => go.Dispose());
    }
  }
}
