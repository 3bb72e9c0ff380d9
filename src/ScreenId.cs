/// <summary>
/// Values double as array indices in the screen manager.
/// </summary>
public enum ScreenId
{
    TitleScreen,
    CharacterSelectScreen,
    HUD,
    RoundOverScreen
}
