/// <summary>
/// Carries no data; handlers registered for this type react to it.
/// </summary>
public class StartMusicMessage : IMessage
{

}
