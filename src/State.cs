/// <summary>
/// Game flow states; Play is zero, so an unset State reads as Play, not Null.
/// </summary>
public enum State { Play, Pause, Menu, GameOver, PreGameover, PrepareToPlay, PrepareToPlay2, Null, CharacterSelect }
