/// <summary>
/// <para>Describes the various bit flags used by the high level API</para>
/// </summary>
[System.Flags]
public enum tk2dTileFlags : int 
{
    None  = 0,
    /// <summary>
    /// Flags use bits 24 to 26, leaving the lower 24 bits clear.
    /// </summary>
    FlipX = 0x01000000, //!< Mirrors the tile horizontally.
    FlipY = 0x02000000, //!< Mirrors the tile vertically.
    Rot90 = 0x04000000, //!< Rotates the tile by 90 degrees (clockwise)
}
