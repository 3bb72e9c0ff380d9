using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each active player steps through the characters and sees the chosen name in their colour; the
/// screen is ready once a player presses ready.
/// </summary>
public class CharacterSelectScreen : BaseUIScreen {
	/// <summary>
	/// One text per player slot, indexed by player index.
	/// </summary>
	public Text[] PlayerTexts;

	private bool m_ready;

	public CharacterSelectScreen() : base(ScreenId.CharacterSelectScreen) {
	}

	public override void Show() {
		base.Show();

		m_ready = false;
	}

	private void Update() {
		string[] names = GM.Get<GameplayLoopManager>().CharactersNames;
		foreach (Text text in PlayerTexts) {
			text.enabled = false;
		}

		foreach (Player player in GM.Get<PlayerManager>().ActivePlayers) {
			player.SelectedCharacter = (player.SelectedCharacter + player.RequestedCharacterChange() + names.Length) % names.Length;
			m_ready |= player.PressedReadyToPlay();

			Text text = PlayerTexts[player.Index];
			text.enabled = true;
			text.color = player.Colour;
			text.text = names[player.SelectedCharacter];
		}
	}

	public override bool IsReadyToTransition() {
		return m_ready;
	}
}
