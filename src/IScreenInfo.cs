/// <summary>
/// Read-only view of a screen for deciding when and where to transition.
/// </summary>
public interface IScreenInfo
{
    ScreenId Id { get; }

    bool IsActive();

    bool IsReadyToTransition();

    /// <summary>
    /// Null means no following screen.
    /// </summary>
    ScreenId? GetNextScreen();
}
