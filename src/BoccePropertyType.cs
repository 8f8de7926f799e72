/// <summary>
/// Kinds of bocce look property; the value indexes the player's looks list.
/// </summary>
public enum BoccePropertyType { BocceBall }
