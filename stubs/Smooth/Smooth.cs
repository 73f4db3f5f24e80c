// Replacement for Smooth.Pools and Smooth.Dispose: a working object pool and a disposable
// handle that gives its value back to its owner.
using System;
using System.Collections.Generic;

namespace Smooth.Pools {
  public class Pool<T> {
    readonly Stack<T> free = new Stack<T>();
    readonly Func<T> create;
    readonly Action<T> reset;

    public Pool(Func<T> create, Action<T> reset) {
      this.create = create;
      this.reset = reset;
    }

    public T Borrow() => free.Count > 0 ? free.Pop() : create();

    public void Release(T value) {
      reset(value);
      free.Push(value);
    }
  }
}

namespace Smooth.Dispose {
  public class Disposable<T> : IDisposable {
    public readonly T value;
    readonly Action<T> release;
    bool disposed;

    public Disposable(T value, Action<T> release) {
      this.value = value;
      this.release = release;
    }

    public void Dispose() {
      if (disposed) return;
      disposed = true;
      release(value);
    }
  }
}
