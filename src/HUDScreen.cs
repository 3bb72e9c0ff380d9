/*
 * Builds one score widget per active player when shown and keeps each widget's score text current
 * every frame. Any player can toggle a pause overlay that also freezes Time.timeScale. Widgets
 * live in a list indexed by player index. Show appends a null for every possible player before
 * filling it, so Hide must clear the list before the next Show.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HUDScoreComponent : MonoBehaviour {
    public Text PlayerText;
	public Text CharacterText;
    public Text ScoreText;
}

public class HUDScreen : BaseUIScreen {
	public const float OffsetY = -100;
	public const float Offset = 360;
	public const float Width = 400;
	public GameObject ScorePrefab;
	public GameObject PausedOverlay;

	private PlayerManager m_playerManager;
	private bool m_paused = false;
	/// <summary>
	/// Indexed by player index, with null for each slot whose player is not active.
	/// </summary>
	private List<HUDScoreComponent> m_scores = new List<HUDScoreComponent>();

	public HUDScreen() : base(ScreenId.HUD) {
	}

	public override void Show() {
		base.Show();

		m_paused = false;
		PausedOverlay.SetActive(false);
		GameplayLoopManager glm = GM.Get<GameplayLoopManager>();
		m_playerManager = GM.Get<PlayerManager>();

		for (int i = 0; i < PlayerManager.MaxPlayers; ++i) {
			m_scores.Add(null);
		}

		foreach (Player player in m_playerManager.ActivePlayers) {
			int playerIndex = player.Index;
			GameObject instance = Object.Instantiate(ScorePrefab, transform);
			HUDScoreComponent component = instance.GetComponent<HUDScoreComponent>();
			component.PlayerText.color = Player.PlayerColours[playerIndex];
			component.ScoreText.color = Player.PlayerColours[playerIndex];
            component.CharacterText.color = Player.PlayerColours[playerIndex];
			component.CharacterText.text = glm.CharactersNames[player.SelectedCharacter];
			component.PlayerText.text = string.Format("P{0}", playerIndex + 1);
			// Widgets sit in a row, so player index 2 lands at x = 360 + 400 × 2 = 1160, y = -100.
			instance.GetComponent<RectTransform>().anchoredPosition
				= new Vector2(HUDScreen.Offset + HUDScreen.Width * playerIndex, HUDScreen.OffsetY);
			m_scores[playerIndex] = component;
		}
	}

	public override void Hide() {
		base.Hide();

        foreach (HUDScoreComponent score in m_scores) {
            if (score != null) {
                Destroy(score.gameObject);
            }
        }

		m_scores.Clear();
	}

	private void Update() {
		bool pausePressed = false;
		for (int i = 0; i < m_scores.Count; ++i) {
			HUDScoreComponent score = m_scores[i];
			if (score != null) {
				Text scoreText = score.ScoreText;
				int playerIndex = i;
				// The player is looked up by index each frame because the list holds only widgets;
				// a slot whose player is no longer active keeps its last text.
				Player player = m_playerManager.ActivePlayers.FirstOrDefault(pl => pl.Index == playerIndex);
				if (player != null) {
					pausePressed |= player.PressedPause();
					scoreText.text = player.Score.ToString();
				}
			}
		}

		// Presses are OR-ed across players, so two players pressing pause in the same frame toggle
		// it once, not twice.
		if (pausePressed) {
			m_paused = !m_paused;
			PausedOverlay.SetActive(m_paused);
			Time.timeScale = m_paused ? 0.0f : 1.0f;
		}
	}
}
