/// <summary>
/// Builds one submenu per options category on the given navigator, with an item for each option and
/// a back entry at the end.
/// </summary>
public class UIOptionsMenu : UIMenu
{
    public UIOptionsMenu(UIMenuNavigator nav)
    {
        OptionsManager optionsManager = GM.Get<OptionsManager>();
        foreach(OptionsCategory cat in optionsManager.Categories)
        {
            var menu = AddSubMenu(nav, cat.Name);
            foreach(GameOption option in cat.Options)
            {
                menu.Items.Add(new UIOptionMenuItem(option));
            }
            menu.AddBackMenu(nav);
        }
    }
}
