using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  /// <summary>
  /// A message box made from one prefab: text, up to two coloured buttons, a close button and an
  /// input field. The last dialog opened on its own is the one the back key closes.
  /// </summary>
  public class Dialog : MonoBehaviour {
    public enum Button { CLOSE, BUTTON1, BUTTON2 }
    public enum ButtonColor { GREEN, ORANGE }

    static readonly Color green = new Color(0.3f, 0.75f, 0.2f), orange = new Color(1f, 0.55f, 0.1f);
    const float shortInfoSeconds = 2;

    static Dialog prefab;
    static Transform parent;
    static Dialog current;

    public Text text;
    public GameObject button1, button2, closeButton;
    public Text button1Label, button2Label;
    public InputField input;
    public Text placeHolder;

    readonly Subject<Button> buttons = new Subject<Button>();
    public IObservable<Button> onButton {
      get { return buttons; }
    }

    bool closeOnAnyButton;

    public static void init(Dialog prefab, Transform parent) {
      Dialog.prefab = prefab;
      Dialog.parent = parent;
    }

    void Awake() {
      button1.EnsureComponent<UIClickForwarder>().onClick.subscribe(_ => press(Button.BUTTON1));
      button2.EnsureComponent<UIClickForwarder>().onClick.subscribe(_ => press(Button.BUTTON2));
      closeButton.EnsureComponent<UIClickForwarder>().onClick.subscribe(_ => press(Button.CLOSE));
    }

    void press(Button b) {
      buttons.push(b);
      if (closeOnAnyButton) close();
    }

    /// <summary>
    /// A button shows only when it has a label. A dialog made separately stays out of the back
    /// key's way and is shown and hidden by its owner.
    /// </summary>
    public static Dialog create(
      string text, string button1, ButtonColor button1Color, string button2, ButtonColor button2Color, bool canClose,
      bool instantiateSeparately, bool useInput, float width, float height, bool closeOnAnyButton
    ) {
      var d = Instantiate(prefab);
      d.transform.SetParent(parent, false);
      d.text.text = text;
      setButton(d.button1, d.button1Label, button1, button1Color);
      setButton(d.button2, d.button2Label, button2, button2Color);
      d.closeButton.SetActive(canClose);
      d.input.gameObject.SetActive(useInput);
      d.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
      d.closeOnAnyButton = closeOnAnyButton;
      if (!instantiateSeparately) {
        if (current != null) current.close();
        current = d;
      }
      d.gameObject.SetActive(true);
      return d;
    }

    static void setButton(GameObject button, Text label, string text, ButtonColor color) {
      button.SetActive(text != null);
      label.text = text ?? "";
      button.GetComponent<Image>().color = color == ButtonColor.GREEN ? green : orange;
    }

    /// <summary>A message without buttons that closes itself after a moment.</summary>
    public static Dialog createShortInfo(string text, float width) {
      var d = create(text, null, ButtonColor.GREEN, null, ButtonColor.ORANGE, false, false, false, width, 150, false);
      ASync.WithDelay(shortInfoSeconds, () => { if (d != null) d.close(); });
      return d;
    }

    /// <summary>Closes the open dialog, telling its owner as the close button would; false when there is none.</summary>
    public static bool handleBack() {
      if (current == null || !current.gameObject.activeInHierarchy) return false;
      var d = current;
      d.buttons.push(Button.CLOSE);
      if (d != null) d.close();
      return true;
    }

    public void close() {
      if (current == this) current = null;
      Destroy(gameObject);
    }
  }
}
