using UnityEngine;

/// <summary>
/// This class pairs a tile prefab with the tile set it is painted with.
/// </summary>
public class Tile
{
    /// <summary>
    /// A plain class with no Serializable attribute.
    /// </summary>
    public GameObject prefabTile;
    public TileSet tileSet;
}
