namespace Assets.Code.Screens {
  /// <summary>Shown while the game starts; back never returns to it.</summary>
  public class LoadingScreen : Screen {
    public override bool recordInHistory {
      get { return false; }
    }
  }
}
