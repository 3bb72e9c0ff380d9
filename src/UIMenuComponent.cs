/*
 * Renders the active menu of a UIMenuNavigator as a vertical stack of item prefabs and drives it
 * from player input. SetMenu stores the navigator and rebuilds the stack. UpdateMenu lets each
 * active player update the navigator through one shared args object. It then either rebuilds
 * everything and plays the menu-change sound, or refreshes and pulses only the item indices the
 * args report. Prepare must run before any item is instantiated, because items are parented under
 * the root object it creates.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UIMenuComponent : MonoBehaviour
{
    private List<UIMenuItemComponent> m_menuItems = new List<UIMenuItemComponent>();

    private UIMenuNavigator m_menuNavigator;

    public GameObject MenuItemPrefab;

    public AudioSource ChangeMenuClip;

    public AudioSource ToggleClip;
    
    private GameObject m_rootObject;
    
    private void Start()
    {
        Prepare();
    }

    /// <summary>
    /// Creates the container object only once, so calling it before Start and again from Start
    /// still leaves a single root.
    /// </summary>
    public void Prepare()
    {
        if (m_rootObject != null)
        {
            return;
        }
        m_rootObject = new GameObject("Menu");
        m_rootObject.transform.SetParent(transform, false);
    }

    private void OnDestroy()
    {
        Destroy(m_rootObject);
    }

    public void SetMenu(UIMenuNavigator nav)
    {
        m_menuNavigator = nav;
        RefreshAll();
    }

    /// <summary>
    /// Reuses item components: trims or grows the list to the active menu's item count, which is
    /// zero when there is no navigator or menu. It then resets every item and lays the items out
    /// downward. Each y offset is minus the padding minus the heights above it, e.g. padding 10 and
    /// heights 30, 30 give y = -10 and -40.
    /// </summary>
    public void RefreshAll() 
    {
        UIMenu activeMenu = m_menuNavigator?.ActiveMenu;
        int count = activeMenu?.Items.Count ?? 0;

        // Removing from the end keeps the remaining indices aligned with the menu's items.
        while (m_menuItems.Count > count)
        {
            int index = m_menuItems.Count - 1;
            Destroy(m_menuItems[index].gameObject);
            m_menuItems.RemoveAt(index);
        }

        while (m_menuItems.Count < count)
        {
            var menuItemObject = Instantiate(MenuItemPrefab, m_rootObject.transform);
            var menuItem = menuItemObject.GetComponent<UIMenuItemComponent>();
            menuItem.Prepare();
            m_menuItems.Add(menuItem);

            menuItemObject.name = $"menuitem_{m_menuItems.Count}";
        }
        
        float ypos = -(activeMenu?.PaddingHeight ?? 0.0f);
        for (int i=0; i < m_menuItems.Count; ++i)
        {
            m_menuItems[i].Reset(activeMenu.Items[i], activeMenu.SelectedItem == i, activeMenu.IsFocussed);

            m_menuItems[i].gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, ypos);
            ypos -= m_menuItems[i].GetHeight();
        }
    }

    public void UpdateMenu()
    {
        if (m_menuNavigator == null)
        {
            return;
        }
        var playerManager = GM.Get<PlayerManager>();
        var args = new UIMenuUpdateArgs();
        // Loops over a copy, so the active player list can change during navigation without
        // breaking the loop.
        foreach (Player player in playerManager.ActivePlayers.ToList())
        {
            m_menuNavigator.Update(args, player);
        }

        UIMenu menu = m_menuNavigator.ActiveMenu;

        // A rebuild already resets every item, so the per-item change and interaction lists are
        // not applied in this case.
        if (args.MenuRequiresRebuild)
        {
            RefreshAll();
            ChangeMenuClip.Play();
            return;
        }

        if (args.ItemsChanged.Count > 0 || args.ItemsInteracted.Count > 0)
        {
            ToggleClip.Play();
        }

        foreach (var idx in args.ItemsChanged)
        {
            // Indices beyond the built items are skipped instead of throwing.
            if (idx < m_menuItems.Count)
            {
                m_menuItems[idx].Refresh(menu.Items[idx], menu.SelectedItem == idx, menu.IsFocussed);
            }
        }

        foreach (var idx in args.ItemsInteracted)
        {
            if (idx < m_menuItems.Count)
            {
                m_menuItems[idx].Interact();
            }
        }
    }
}
