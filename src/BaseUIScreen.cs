/*
 * Shows and hides a screen by toggling its GameObject, tracks whether it is visible, and forwards
 * messages to a handler that subclasses fill in. By default a screen names no next screen and is
 * always ready to transition.
 */
using UnityEngine;

public class BaseUIScreen : MonoBehaviour, IScreenInfo {
	public ScreenId Id { get; private set; }
	public bool IsVisible { get; private set; }

	protected SimpleMessageHandler m_messageHandler = new SimpleMessageHandler();

	public BaseUIScreen(ScreenId id) {
		Id = id;
	}

	public virtual ScreenId? GetNextScreen() {
		return null;
	}

	/// <summary>
	/// Leaves IsVisible false, so it agrees with the inactive GameObject until Show runs.
	/// </summary>
	public virtual void Prepare() {
		gameObject.SetActive(false);
	}

	public virtual void Show() {
		gameObject.SetActive(true);
		IsVisible = true;
	}

	public virtual void Hide() {
		gameObject.SetActive(false);
		IsVisible = false;
	}

	public bool IsActive() {
		return gameObject.activeSelf;
	}

	public virtual bool IsReadyToTransition() {
		return true;
	}

	public bool CanHandleMessage(IMessage message) {
		return m_messageHandler.CanHandleMessage(message);
	}

	public void Handle(IMessage message) {
		m_messageHandler.Handle(message);
	}
}
