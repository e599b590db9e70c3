/* Enum for types of tiles in level (every level object) */
[System.Serializable]
public enum TileType {
    /// <summary>
    /// Serializable so Unity can keep these values in serialized fields.
    /// </summary>
    STANDARD,
    REVERSED,
    LOCKED,
    UNLOCKING,
    IMMOBILE,
    FIND
}
