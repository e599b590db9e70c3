/// <summary>
/// Lists the four game modes: CLASSIC, REVERSED, FIND and BATTLE.
/// </summary>
public enum GameMode
{
    CLASSIC,
    REVERSED,
    FIND,
    BATTLE
}
