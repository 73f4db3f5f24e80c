/*
 * Base for UI screens, with overridable hooks, an analytics name built from the concrete type
 * name, and a helper that outlines child texts and recolours texts and outlines whenever the
 * selected world changes.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Code.Models;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
    public class Screen : MonoBehaviour {
        public virtual bool useBackground {
            get { return true; }
        }

        public virtual bool recordInHistory {
            get { return true; }
        }

        protected IRxVal<WorldModel> selectedWorld;
        [NonSerialized] public string baseScreenName;

        public virtual void afterAwake() { }

        public virtual void disable() { }

        public virtual void tick() { }

        protected virtual void init() { }

        /// <summary>
        /// Example: SettingsScreen becomes Settings and LevelSelectScreen becomes Level Select; the
        /// world is stored before the protected init hook runs, so overrides can use it.
        /// </summary>
        public void init(IRxVal<WorldModel> selectedWorld) {
            var typeName = GetType().Name.Replace("Screen", "");
            baseScreenName = Regex.Replace(typeName, "([a-z])([A-Z])", "$1 $2");
            this.selectedWorld = selectedWorld;
            init();
        }

        /// <summary>
        /// Appends nameSuffix after a space when a subclass has set one.
        /// </summary>
        public string analyticsScreenName {
            get {
                string n = baseScreenName;
                if (nameSuffix != string.Empty) n += " " + nameSuffix;
                return n;
            }
        }

        protected string nameSuffix = string.Empty;

        /// <summary>
        /// Inactive Texts are included; ToArray fixes one set of outline components, so the
        /// subscription recolours those same instances rather than adding new ones on each
        /// enumeration.
        /// </summary>
        protected void textOutlines(IRxVal<WorldModel> selectedWorld) {
            var texts = GetComponentsInChildren<Text>(true);
            var outlines = texts.Select(t => t.gameObject.AddComponent<SuperOutline>()).ToArray();
            foreach (var o in outlines) {
                o.effectDistance = Vector2.one * 7;
                o.count = 15;
                o.useGraphicAlpha = false;
            }

            selectedWorld.subscribe(w => {
                foreach (var t in texts) {
                    t.color = w.binding.levelButtonColor;
                }
                foreach (var o in outlines) {
                    o.effectColor = w.binding.levelButtonOulineColor;
                }
            });
        }
    }
}
