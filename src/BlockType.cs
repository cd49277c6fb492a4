/// <summary>
/// Two block kinds; Normal is zero, so an unset BlockType reads as Normal.
/// </summary>
public enum BlockType { Normal, Rubic }
