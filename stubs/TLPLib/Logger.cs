// Replacement for the base library's logger (com.beltelor.TLPLib.Logger): prints to the console.
using System;

namespace com.beltelor.TLPLib.Logger {
  public static class Log {
    public static bool isDebug = true, isInfo = true;
    public static void rdebug(object o) => Console.WriteLine("[Log] debug: " + o);
    public static void info(object o) => Console.WriteLine("[Log] info: " + o);
    public static void warn(object o) => Console.WriteLine("[Log] warn: " + o);
    public static void error(object o) => Console.WriteLine("[Log] error: " + o);
    public static void error(Exception e) => Console.WriteLine("[Log] error: " + e);
  }
}
