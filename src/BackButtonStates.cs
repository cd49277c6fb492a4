/// <summary>
/// Names the back-button screens; unnumbered, so HOME is zero and CharacterSelect seven.
/// </summary>
public enum BackButtonStates
{
    HOME,
    PRESTORE,
    STORE,
    BOOSTER,
    INGAME,
    GAMEOVER1,
    GameOVER2,
    CharacterSelect,
}
