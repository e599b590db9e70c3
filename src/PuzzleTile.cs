/*
 * Describes one tile by column, row and layer, with a type, an optional text value and a lock
 * group; the constructors differ only in which of these they set.
 */
using System;

[Serializable]
public class PuzzleTile
{
    public TileType type;
    /// <summary>
    /// Stays empty unless the constructor taking a value is used.
    /// </summary>
    public string tileValue = string.Empty;
    public int row;
    public int column;
    public int layer;
    /// <summary>
    /// Is -1 when no group is given.
    /// </summary>
    public int lockGroup;

    internal PuzzleTile()
    {
    }

    public PuzzleTile(int column,  int row,
        int layer, TileType type, int lockGroup = -1)
    {
        this.column = column;
        this.row = row;
        this.layer = layer;
        this.lockGroup = lockGroup;
        this.type = type;
    }

    /// <summary>
    /// Type is fixed to STANDARD here.
    /// </summary>
    public PuzzleTile(int column, int row,
       int layer,  int lockGroup = -1)
    {
        this.column = column;
        this.row = row;
        this.layer = layer;
        this.lockGroup = lockGroup;
        this.type = TileType.STANDARD;
    }

    public PuzzleTile(int column, int row,
       int layer, string value,
        TileType type,  int lockGroup = -1)
    {
        this.column = column;
        this.row = row;
        this.layer = layer;
        this.tileValue = value;
        this.lockGroup = lockGroup;
        this.type = type;
    }
}
