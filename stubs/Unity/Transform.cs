// Stand-in for Unity's Transform and RectTransform: a parent/child tree holding positions.
// World position is the parents' positions added up; rotation and scale are only held.
using System.Collections.Generic;

namespace UnityEngine {
  public class Transform : Component {
    internal Transform parentT;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent { get => parentT; set => SetParent(value); }
    public Transform root => parentT == null ? this : parentT.root;
    /// <summary>
    /// Unity's Find also takes a slash-separated path to a deeper child; this stub only matches a
    /// direct child's exact name and gives null when none matches.
    /// </summary>
    public Transform Find(string n) => children.Find(c => c.name == n);

    public Vector3 position {
      get => parentT == null ? localPosition : parentT.position + localPosition;
      set => localPosition = parentT == null ? value : value - parentT.position;
    }
    public Quaternion rotation => parentT == null ? localRotation : parentT.rotation * localRotation;

    public void SetParent(Transform p, bool worldPositionStays = true) {
      var world = position;
      var wasActive = gameObject.activeInHierarchy;
      parentT?.children.Remove(this);
      parentT = p;
      p?.children.Add(this);
      if (worldPositionStays) position = world;
      gameObject.propagate(wasActive);
    }

    internal IEnumerable<Transform> tree() {
      yield return this;
      foreach (var c in children.ToArray())
        foreach (var t in c.tree()) yield return t;
    }
  }

  public class RectTransform : Transform {
    public Vector2 anchorMin, anchorMax, anchoredPosition, sizeDelta;
  }
}
