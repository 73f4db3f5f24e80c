// Replacement for the base library's main-thread helper (com.beltelor.TLPLib.Threads): the
// stand-in engine runs every callback on the one thread, so there is nothing to set up.
namespace com.beltelor.TLPLib.Threads {
  public static class OnMainThread {
    public static void init() { }
  }
}
