/// <summary>
/// Empty static class with no members.
/// </summary>
public static class GameGlobals {}
