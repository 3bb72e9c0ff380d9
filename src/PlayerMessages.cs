/// <summary>
/// Base for messages that carry the Player they concern; the joined and left subclasses add only
/// their type, which handlers dispatch on.
/// </summary>
public abstract class PlayerMessage : IMessage
{
    public PlayerMessage(Player p)
    {
        Player = p;
    }
    public Player Player { get; private set; }
}

public class PlayerJoinedMessage : PlayerMessage
{
    public PlayerJoinedMessage(Player p)
        : base(p)
    {
    }
}

public class PlayerLeftMessage : PlayerMessage
{
    public PlayerLeftMessage(Player p)
        : base(p)
    {
    }
}
