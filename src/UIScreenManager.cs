/*
 * Keeps one screen per ScreenId, found among its child components, and switches which one is
 * shown, starting with the title screen. A message reaches only screens that accept it and are
 * currently active. TransitionTo hides the current screen before showing the target.
 */
using System.Linq;

public class UIScreenManager : BaseManager
{
    private ScreenId m_activeScreen;

    private BaseUIScreen[] m_screens;

    public override void Prepare()
    {
        base.Prepare();

        var allScreens = System.Enum.GetValues(typeof(ScreenId));
        m_screens = new BaseUIScreen[allScreens.Length];

        foreach (var screen in GetComponentsInChildren<BaseUIScreen>(true))
        {
            // Screens are indexed by enum value; a ScreenId with no screen leaves a null slot, and
            // a duplicate Id replaces the earlier screen.
            m_screens[(int)screen.Id] = screen;
            screen.Prepare();
        }

        m_activeScreen = ScreenId.TitleScreen;
        m_screens[(int)m_activeScreen].Show();
    }

    public override bool CanHandle(IMessage message)
    {
        return m_screens.Any(a => a.CanHandleMessage(message));
    }

    public override void Handle(IMessage message)
    {
        foreach (var screen in m_screens.Where(a => a.CanHandleMessage(message)))
        {
            if (screen.IsActive())
            {
                screen.Handle(message);
            }
        }
    }

    public IScreenInfo GetScreenInfo(ScreenId id)
    {
        return m_screens[(int)id];
    }

    public void TransitionTo(ScreenId id)
    {
        m_screens[(int)m_activeScreen].Hide();
        m_activeScreen = id;
        m_screens[(int)m_activeScreen].Show();
    }
}
