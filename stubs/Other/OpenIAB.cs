// Stand-in for OpenIAB's store options (OnePF): the store names and keys billing is set up with.
using System.Collections.Generic;

namespace OnePF {
  public class Options {
    public string[] availableStoreNames = { OpenIAB_Android.STORE_GOOGLE };
    public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
  }

  public static class OpenIAB_Android {
    public const string STORE_GOOGLE = "com.google.play";
    public const string STORE_APTOIDE = "cm.aptoide.pt";
  }
}
