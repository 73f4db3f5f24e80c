// Stand-in for the Ferr2D terrain renderer: holds the terrain material; nothing is drawn.
public class Ferr2DT_TerrainMaterial : UnityEngine.ScriptableObject { }

public class Ferr2DT_PathTerrain : UnityEngine.MonoBehaviour {
  public Ferr2DT_TerrainMaterial TerrainMaterial;
}
