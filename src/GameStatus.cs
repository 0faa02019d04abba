/// <summary>
/// State kept across scenes: fromBack tells the splash scene that a level has just ended.
/// </summary>
public static class GameStatus
{
    public static bool fromBack;
}
