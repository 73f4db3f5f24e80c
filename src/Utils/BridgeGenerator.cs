/*
 * Builds a hinged chain from startPoint to endPoint at Start, using the assigned body as the last
 * segment and clones of it for the others. Each segment hinges at its local -anchor onto the
 * previous one's +anchor; the first also pins to startPoint and the last to endPoint.
 */
using com.beltelor.TLPLib.Logger;
using UnityEngine;

namespace Assets.Code.Utils {
  public class BridgeGenerator : MonoBehaviour {
    public int segments;

    public Transform startPoint;
    public Transform endPoint;

    public Rigidbody2D body;

    public Vector2 anchor = new Vector2(1, 0);

    void Start() {

      if (body == null) {
        if (Log.isInfo) Log.info("Body not assigned to bridge: " + name);
        return;
      }

      Rigidbody2D lastSegment = null;

      var connection = new Vector2(-anchor.x, -anchor.y);

      for (int i = 1; i <= segments; i++) {
        var segment = body;
        // body only gets joints on the last pass, so earlier clones copy it bare; segments 3 means
        // two clones then body, and 1 means body takes both end joints.
        if(i != segments) segment = Instantiate(body);

        if(i == 1) {
          var startJoint = segment.gameObject.AddComponent<HingeJoint2D>();
          startJoint.anchor = connection;
          startJoint.connectedAnchor = startPoint.position;
        }else{
          var joint = segment.gameObject.AddComponent<HingeJoint2D>();
          joint.connectedBody = lastSegment;
          joint.anchor = connection;
          joint.connectedAnchor = anchor;
        }

        if (i == segments) {
          var endJoint = segment.gameObject.AddComponent<HingeJoint2D>();
          endJoint.anchor = anchor;
          endJoint.connectedAnchor = endPoint.position;
        }

        segment.transform.SetParent(body.transform.parent, false);

        lastSegment = segment;
      }
    }
  }
}
