// Stand-in for the Batch promo-code service types that Main names. The game never starts Batch.
using System.Collections.Generic;

namespace Batch {
  public enum FailReason { NETWORK_FAIL, BATCH_ERROR, UNEXPECTED_ERROR }
  public enum CodeErrorInfoType {
    Duplicate, Consumed, CapReached, Expired, Invalid, NotAcquired, NotStarted, NotTargeted, Unsupported,
    SubscriptionRequired, Paused
  }
  public class CodeErrorInfo { public CodeErrorInfoType Type; }
  public class Feature { public string Reference; }
  public class Resource { public string Reference; public int Quantity; }
  public class Offer {
    public string Reference;
    public List<Resource> Resources = new List<Resource>();
    public List<Feature> Features = new List<Feature>();
  }
  /// <summary>
  /// RedeemCode does nothing here, while Batch's own sends the code to its service.
  /// </summary>
  public class UnlockModule { public void RedeemCode(string code) { } }
  public class BatchPlugin { public UnlockModule Unlock = new UnlockModule(); }
}
