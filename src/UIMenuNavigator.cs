using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseUIMenuItem {
	public virtual string Value {
		get { return string.Empty; }
	}
	public abstract string Name { get; }

	/// <summary>
	/// Plain items cannot take focus unless a subclass says otherwise.
	/// </summary>
	public virtual bool CanFocus() {
		return false;
	}

	public virtual void Push() {}

	public virtual void StartEditing() {}

	public virtual void FinishEditing() {}

	public virtual void Toggle(int delta) {}
}

public class UISubMenuItem : BaseUIMenuItem {
	public override string Name { get; }
	public UIMenuNavigator Navigator;
	public UIMenu Menu;

	public UISubMenuItem(UIMenuNavigator nav, string name) {
		Navigator = nav;
		Name = name;
	}

	/// <summary>
	/// Navigation only swaps the active menu; the navigator resets the selection when it sees the
	/// change.
	/// </summary>
	public override void Push() {
		Navigator.ActiveMenu = Menu;
	}
}

public class UICustomMenuItem : BaseUIMenuItem {
	public override string Name { get; }
	private System.Action m_action;

	public UICustomMenuItem(string name, System.Action action) {
		Name = name;
		m_action = action;
	}

	public override void Push() {
		m_action.Invoke();
	}
}

/// <summary>
/// Filled during a navigator update so the UI knows what to redraw.
/// </summary>
public class UIMenuUpdateArgs {
	public bool MenuRequiresRebuild;
	public List<int> ItemsChanged = new List<int>();
	public List<int> ItemsInteracted = new List<int>();
}

public class UIMenuNavigator {
	public UIMenu RootMenu;
	public UIMenu ActiveMenu;

	public UIMenuNavigator() {
		RootMenu = new UIMenu();
		ActiveMenu = RootMenu;
	}

	/// <summary>
	/// Resets the selection and asks for a rebuild whenever the active menu changed during this
	/// update.
	/// </summary>
	public void Update(UIMenuUpdateArgs args, Player p) {
		UIMenu prevMenu = ActiveMenu;
		ActiveMenu.Update(args, this, p);
		if (prevMenu != ActiveMenu) {
			ActiveMenu.SelectedItem = 0;
			args.MenuRequiresRebuild = true;
		}
	}
}

/// <summary>
/// One page of rows; a sub menu remembers the menu it was added under, which its back row and the
/// back button open.
/// </summary>
public class UIMenu {
	public List<BaseUIMenuItem> Items = new List<BaseUIMenuItem>();
	public int SelectedItem;
	public bool IsFocussed;
	public float PaddingHeight;

	private UIMenu m_parent;

	public void AddCustomMenu(string name, System.Action action) {
		Items.Add(new UICustomMenuItem(name, action));
	}

	public UIMenu AddSubMenu(UIMenuNavigator nav, string name) {
		UIMenu menu = new UIMenu();
		AddCustomSubMenu(nav, name, menu);
		return menu;
	}

	public void AddCustomSubMenu(UIMenuNavigator nav, string name, UIMenu menu) {
		menu.m_parent = this;
		Items.Add(new UISubMenuItem(nav, name) { Menu = menu });
	}

	public void AddBackMenu(UIMenuNavigator nav) {
		Items.Add(new UISubMenuItem(nav, "Back") { Menu = m_parent });
	}

	/// <summary>
	/// Applies one player's input: while a row is edited, left and right toggle it and forward or
	/// back finish it; otherwise up and down move the selection, wrapping, forward edits a row that
	/// can take focus or pushes any other, and back opens the parent menu.
	/// </summary>
	public void Update(UIMenuUpdateArgs args, UIMenuNavigator nav, Player player) {
		if (IsFocussed) {
			int delta = player.MenuLeftRightChange();
			if (delta != 0) {
				Items[SelectedItem].Toggle(delta);
				args.ItemsChanged.Add(SelectedItem);
			}
			if (player.PressedMenuForward() || player.PressedBack()) {
				Items[SelectedItem].FinishEditing();
				IsFocussed = false;
				args.ItemsChanged.Add(SelectedItem);
			}
			return;
		}

		int move = player.MenuUpDownChange();
		if (move != 0) {
			args.ItemsChanged.Add(SelectedItem);
			SelectedItem = (SelectedItem + move + Items.Count) % Items.Count;
			args.ItemsChanged.Add(SelectedItem);
		}

		BaseUIMenuItem item = Items[SelectedItem];
		if (player.PressedMenuForward()) {
			if (item.CanFocus()) {
				item.StartEditing();
				IsFocussed = true;
				args.ItemsChanged.Add(SelectedItem);
			} else {
				item.Push();
				args.ItemsInteracted.Add(SelectedItem);
			}
		} else if (player.PressedBack() && m_parent != null) {
			nav.ActiveMenu = m_parent;
		}
	}
}
