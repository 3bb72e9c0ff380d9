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
