using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Code.Screens {
  /// <summary>
  /// Stands before every purchase: a sum that a grown-up answers with one of the buttons. The
  /// right answer goes back and runs the action; a wrong one only goes back.
  /// </summary>
  public class ParentalGateScreen : Screen {
    public Text question;
    [SerializeField] ParentalButton[] buttons;

    ScreenController sc;
    Action action;
    int answer;

    public void firstInit(ScreenController sc) {
      this.sc = sc;
      foreach (var button in buttons) {
        button.onClick.subscribe(number => {
          var a = action;
          action = null;
          sc.back();
          if (number == answer && a != null) a();
        });
      }
    }

    public ParentalGateScreen init(Action action) {
      this.action = action;
      var x = Random.Range(2, 10);
      var y = Random.Range(2, 10);
      answer = x * y;
      question.text = "Ask your parents: " + x + " × " + y + " = ?";
      var wrong = Enumerable.Range(4, 78).Where(n => n != answer).OrderBy(_ => Random.value).ToArray();
      var right = Random.Range(0, buttons.Length);
      for (var i = 0; i < buttons.Length; i++) {
        var number = i == right ? answer : wrong[i];
        buttons[i].name = number.ToString();
        buttons[i].init(number);
      }
      return this;
    }
  }
}
