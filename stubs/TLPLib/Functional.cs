// Replacement for the base library's functional types (com.beltelor.TLPLib.Functional): a small
// working Option, Either, Try, tuples and delegates.
using System;

namespace com.beltelor.TLPLib.Functional {
  public delegate void Act();
  public delegate void Act<in A>(A a);

  public struct Unit {
    public static readonly Unit _ = new Unit();
  }

  public struct None {
    public static readonly None _ = new None();
  }

  public struct Option<A> {
    public readonly bool isSome;
    readonly A value;

    public Option(A value) {
      this.value = value;
      isSome = true;
    }

    public static implicit operator Option<A>(None _) => new Option<A>();

    public bool isEmpty => !isSome;
    public A get => isSome ? value : throw new InvalidOperationException("Option is empty");
    public A getOrElse(A orElse) => isSome ? value : orElse;
    public void each(Action<A> f) { if (isSome) f(value); }
    public Option<B> map<B>(Func<A, B> f) => isSome ? new Option<B>(f(value)) : new Option<B>();
    public void voidFold(Action ifEmpty, Action<A> ifSome) {
      if (isSome) ifSome(value); else ifEmpty();
    }
  }

  public struct Either<A, B> {
    readonly bool isLeft;
    readonly A left;
    readonly B right;

    internal Either(bool isLeft, A left, B right) {
      this.isLeft = isLeft;
      this.left = left;
      this.right = right;
    }

    public void voidFold(Action<A> onLeft, Action<B> onRight) {
      if (isLeft) onLeft(left); else onRight(right);
    }
  }

  public struct Try<A> {
    public readonly Option<A> value;
    public readonly Option<Exception> exception;

    public Try(Option<A> value, Option<Exception> exception) {
      this.value = value;
      this.exception = exception;
    }
  }

  public class Tpl<A, B> {
    public readonly A _1; public readonly B _2;
    public Tpl(A a, B b) { _1 = a; _2 = b; }
  }
  public class Tpl<A, B, C> {
    public readonly A _1; public readonly B _2; public readonly C _3;
    public Tpl(A a, B b, C c) { _1 = a; _2 = b; _3 = c; }
  }
  public class Tpl<A, B, C, D> {
    public readonly A _1; public readonly B _2; public readonly C _3; public readonly D _4;
    public Tpl(A a, B b, C c, D d) { _1 = a; _2 = b; _3 = c; _4 = d; }
    /// <summary>Unpacks the tuple into the arguments of f.</summary>
    public void ua(Action<A, B, C, D> f) => f(_1, _2, _3, _4);
  }

  public static class F {
    public static Option<A> some<A>(A a) => new Option<A>(a);
    public static Option<A> none<A>() => new Option<A>();
    /// <summary>None for null, and for a destroyed Unity object.</summary>
    public static Option<A> opt<A>(A a) where A : class =>
      a == null || a is UnityEngine.Object o && o == null ? none<A>() : some(a);
    public static Either<A, B> left<A, B>(A a) => new Either<A, B>(true, a, default);
    public static Either<A, B> right<A, B>(B b) => new Either<A, B>(false, default, b);
    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);
    public static Tpl<A, B, C> t<A, B, C>(A a, B b, C c) => new Tpl<A, B, C>(a, b, c);
    public static Tpl<A, B, C, D> t<A, B, C, D>(A a, B b, C c, D d) => new Tpl<A, B, C, D>(a, b, c, d);

    public static Try<Unit> doTry(Action a) {
      try {
        a();
        return new Try<Unit>(some(Unit._), none<Exception>());
      }
      catch (Exception e) {
        return new Try<Unit>(none<Unit>(), some(e));
      }
    }
  }
}
