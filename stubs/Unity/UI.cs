// Stand-in for Unity's UI (UnityEngine.UI) and its pointer events (UnityEngine.EventSystems):
// the widgets hold their text, colours and sprites; the host delivers clicks.
namespace UnityEngine.EventSystems {
  public class PointerEventData { }
  public interface IEventSystemHandler { }
  public interface IPointerClickHandler : IEventSystemHandler {
    void OnPointerClick(PointerEventData eventData);
  }
  public interface IPointerDownHandler : IEventSystemHandler {
    void OnPointerDown(PointerEventData eventData);
  }
  public interface IPointerUpHandler : IEventSystemHandler {
    void OnPointerUp(PointerEventData eventData);
  }
}

namespace UnityEngine.UI {
  public class Graphic : MonoBehaviour {
    public Color color = Color.white;
  }
  public class Text : Graphic {
    public string text = "";
  }
  public class Image : Graphic {
    public Sprite sprite;
  }
  public class InputField : MonoBehaviour {
    public string text = "";
    public Graphic placeholder;
  }
  public class Shadow : MonoBehaviour {
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;
    public bool useGraphicAlpha = true;
  }
  public class Outline : Shadow { }
}
