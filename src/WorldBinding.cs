/*
 * Inspector-set configuration for one world: menu art and colors, camera and gravity values,
 * terrain material, Android SKU and cars. Three derived colors fall back to levelButtonColor
 * unless their custom flag is set.
 */
using com.beltelor.TLPLib.Extensions;
using UnityEngine;

namespace Assets.Code {
  public class WorldBinding : MonoBehaviour {
    public string label;

    public Sprite background;
    public Sprite levelButtonImage;
    public Color levelButtonColor;
    public Color worldTextColor;
    public Color worldTextOutline;
    public bool useCustomOutlineColor = false;
    public bool useCustomLockColor = false;
    public bool useCustomLBTextColor = false;

    public Color customOutlineColor = Color.white;
    public Color customLockColor = Color.white;
    public Color customLBTextColor = Color.white;

    public Color finishColor = Color.white;

    public Sprite worldButton;

    public Sprite lockIcon;
    public Sprite playIcon;

    public float cameraY = 0;
    public float carZ = 0;

    public float gravity = -15;
    public bool advancedMode = false;
    public float initialCameraZoom = -28.3f;
    public float cameraSpeedZoom = 0.3f;
    public float cameraZoomChangeSpeed = 5;
    public float cameraMoveChangeSpeed = 100000;

    public Ferr2DT_TerrainMaterial terrain;

    public string androidSKU;

    public CarSprites[] cars;
    public BaseCar customCar;

    /// <summary>
    /// Returns the game object's name, so renaming the object changes the prefix.
    /// </summary>
    public string prefix {
      get { return name; }
    }

    public Color levelButtonOulineColor {
      // Without the custom flag, the outline is levelButtonColor with its brightness multiplied by
      // 0.3 through modifyBrightness.
      get { return useCustomOutlineColor ? customOutlineColor : levelButtonColor.modifyBrightness(f => f * 0.3f); }
    }

    /// <summary>
    /// Lock and level-button text colors use levelButtonColor itself unless overridden.
    /// </summary>
    public Color lockColor {
      get { return useCustomLockColor ? customLockColor : levelButtonColor; }
    }

    public Color LBTextColor {
      get { return useCustomLBTextColor ? customLBTextColor : levelButtonColor; }
    }
  }
}
