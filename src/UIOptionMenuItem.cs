/// <summary>
/// Adapts a GameOption to the menu item interface: the name and current value come from the option,
/// and an out-of-range selection shows an empty value. An option with no values cannot take focus,
/// and push, editing and toggle calls are passed straight to the option.
/// </summary>
public class UIOptionMenuItem : BaseUIMenuItem
{
    public UIOptionMenuItem(GameOption gameoption)
    {
        m_gameOption = gameoption;
    }

    public override string Name => m_gameOption.Name;

    public override string Value => 
        (m_gameOption.SelectedValueIndex < m_gameOption.Values.Count)
        ? m_gameOption.Values[m_gameOption.SelectedValueIndex]
        : string.Empty;

    public override bool CanFocus()
    {
        return m_gameOption.Values.Count > 0;
    }

    public override void Push()
    {
        m_gameOption.FireEvent();
    }

    public override void StartEditing()
    {
        m_gameOption.StartEditing();
    }

    public override void FinishEditing()
    {
        m_gameOption.StopEditing();
    }

    public override void Toggle(int delta)
    {
        m_gameOption.Toggle(delta);
    }

    private GameOption m_gameOption;
}
