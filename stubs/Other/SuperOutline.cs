// Stand-in for SuperOutline, a UI outline effect drawn around a text: it only holds its settings.
public class SuperOutline : UnityEngine.UI.Shadow {
  public int count;
}
