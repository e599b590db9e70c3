/// <summary>
/// Names seven tile sets, from BAMBOO through FLOWERS, as enum values.
/// </summary>
public enum TileSet {
    BAMBOO,
    COINS,
    CHARACTERS,
    WINDS,
    SEASONS,
    DRAGONS,
    FLOWERS
}
