using UnityEngine;

/// <summary>
/// This scriptable object describes tiles that will be put in the level.
/// </summary>
public class TileSet : ScriptableObject
{
    /// <summary>
    /// type of the surface when the player is on a given block.
    /// </summary>
    public enum TileTag
    {
        Basic,
        NoPaint,
        Grid,
        Sticky,
        Bouncy,
        Speedy,
    };

    /// <summary>
    /// Label of the tile as previously defined (Basic, NoPaint, Grid, etc...)
    /// </summary>
    public string Tag
    {
        // Any value not listed above falls through to "Speedy".
        get { return (tag == TileTag.Basic) ? "Basic" : (tag == TileTag.NoPaint) ? "NoPaint" : (tag == TileTag.Grid) ? "Grid" : (tag == TileTag.Sticky) ? "Sticky" : (tag == TileTag.Bouncy) ? "Bouncy" : "Speedy"; }
    }
    public TileTag tag;
    public int sortingOrder;
    public Sprite[] sprites;
    public Texture2D baseTexture;
    /// <summary>
    /// Other tile sets that this set is paired with. How they are matched up is handled outside
    /// this class.
    /// </summary>
    public TileSet[] friends;
}
