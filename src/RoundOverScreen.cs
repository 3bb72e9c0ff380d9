/*
 * Shows the round's results. Each refresh loads the highscore table, adds every active player's
 * score and draws ten rows under the highscores heading. It then labels the winner or the single
 * player's place and saves the table. Rows from this round pulse in Update. A menu offers retry,
 * character select or options. Picking either of the first two makes the screen ready to
 * transition, and GetNextScreen uses that choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoundOverScreen : BaseUIScreen {
	private const int ScoresToDisplay = 10;

	public GameObject ScorePrefab;
	public float ScoreHeight = 40f;
	public float ScoreXOffset;
	public float ScoreOffset = 60f;
	public GameObject WinnerText, HighscoresText;
	public UIMenuComponent Menu;

	private List<GameObject> m_scores = new List<GameObject>();
	/// <summary>
	/// The subset of m_scores whose entries are marked WasThisRound; only these pulse.
	/// </summary>
	private List<GameObject> m_localscores = new List<GameObject>();
	private UIMenuNavigator m_menuNavigator = new UIMenuNavigator();
	private SimpleTimer m_pulseTimer = new SimpleTimer(1.0f);
	private bool m_playerPressedStart, m_playerPressedBack;
	private HighscoreTable m_hstable;

	public RoundOverScreen() : base(ScreenId.RoundOverScreen) {
	}

	public override ScreenId? GetNextScreen() {
		return m_playerPressedBack ? ScreenId.CharacterSelectScreen : ScreenId.HUD;
	}

	public override void Prepare() {
		base.Prepare();

		// Rebuilds the rows when the table is cleared, but only while the screen is visible.
		m_messageHandler.AddHandler<HighscoresCleared>(_ => { if (IsVisible) RefreshHighscores(); });
	}

	public override void Show() {
		base.Show();

		m_playerPressedStart = false;
		m_playerPressedBack = false;
		RefreshHighscores();
		m_menuNavigator = new UIMenuNavigator();
		m_menuNavigator.RootMenu.AddCustomMenu("Retry",
				() => m_playerPressedStart = true);

        m_menuNavigator.RootMenu.AddCustomMenu("Character Select",
				() => m_playerPressedBack = true);

		UIOptionsMenu optionsMenu = new UIOptionsMenu(m_menuNavigator);
		m_menuNavigator.RootMenu.AddCustomSubMenu(m_menuNavigator, "Options", optionsMenu);
		optionsMenu.AddBackMenu(m_menuNavigator);
		Menu.Prepare();
		Menu.SetMenu(m_menuNavigator);
	}

	private void RefreshHighscores() {
		// Create highscores
		foreach (GameObject go in m_scores) {
			Destroy(go);
		}
		m_scores.Clear();
		m_localscores.Clear();

		HighscoreManager hsm = GM.Get<HighscoreManager>();
		HighscoreTable hstable = hsm.LoadHighscores();
		m_hstable = hstable;
		int winnerPlace = 0, winnerIndex = 0, winnerScore = 0;
		string[] characterNames = GM.Get<GameplayLoopManager>().CharactersNames;


		var players = GM.Get<PlayerManager>().ActivePlayers;
		foreach (Player player in players) {
			// winnerPlace ends as Add's result for the last active player, and the single-player
			// label reads it as a zero-based place.
			winnerPlace = hstable.Add(player.Index, player.SelectedCharacter, player.Score, true);
			// The strict comparison keeps the earlier player on a tie, and if every score is 0
			// winnerIndex stays 0.
			if (player.Score > winnerScore) {
				winnerIndex = player.Index;
				winnerScore = player.Score;
			}
		}

		Vector3 scorePosition = HighscoresText.transform.localPosition;
		scorePosition.y -= ScoreOffset;
		scorePosition.x += ScoreXOffset;
		for (int i = 0; i < RoundOverScreen.ScoresToDisplay; ++i) {
			// The modulo repeats entries when the table holds fewer than ten, so ten rows are
			// drawn every time.
			HighscoreEntry entry = hstable.m_entries[i % hstable.m_entries.Count];
			GameObject go = Object.Instantiate(ScorePrefab, transform);
			Vector3 pos = scorePosition;
			pos.y -= i * ScoreHeight;
			go.transform.localPosition = pos;

			string name = characterNames[entry.CharacterIndex % characterNames.Length];

			// Pad the number
			string text = entry.Score.ToString();
			// Left-pads to five characters, so 42 becomes three spaces then "42"; scores of five
			// or more digits are left as they are.
			if (text.Length < 5) {
				text = "     ".Substring(0, 5 - text.Length) + text;
			}

			Text component = go.GetComponent<Text>();
			component.color = Player.PlayerColours[entry.PlayerIndex % Player.PlayerColours.Length];
			component.text = string.Format("{0} : {1}", name, text);
			m_scores.Add(go);

			if (entry.WasThisRound) {
				m_localscores.Add(go);
			}
		}

		Text winnerText = WinnerText.GetComponent<Text>();
		if (winnerText != null) {
			// With several players the top scorer is named one-based; with one player the place is
			// shown instead, so a winnerPlace of 1 reads "You placed 2nd".
			if (players.Count > 1) {
				winnerText.text = "Player " + (winnerIndex + 1) + " Wins";
				winnerText.color = Player.PlayerColours[winnerIndex];
			} else {
				string place = (winnerPlace + 1).ToString();
				switch (winnerPlace) {
				case 0:
					place += "st";
					break;
				case 1:
					place += "nd";
					break;
				case 2:
					place += "rd";
					break;
				default:
					place += "th";
					break;
				}
				winnerText.text = string.Format("You placed {0}", place);
				winnerText.color = Player.PlayerColours[winnerIndex];
			}
		}

		hsm.SaveHighscores();
	}

	public override void Hide() {
		base.Hide();

		// Destroy scores
		foreach (GameObject go in m_scores) {
			Destroy(go);
		}
		m_scores.Clear();
		m_localscores.Clear();
		// Clears the round markers on the table last loaded, so these entries are no longer
		// flagged as this round's.
		foreach (HighscoreEntry entry in m_hstable.m_entries) {
			entry.WasThisRound = false;
		}
	}

	private void Update() {
		// Maps the timer's normalised time t to |2t − 1|: t of 0 gives 1 and t of 0.5 gives 0, so
		// rows scale from 1.2 down to 1 and back, with z held at 1.
		float pulse = Mathf.Abs(m_pulseTimer.NormalisedTime * 2 - 1);
		Vector3 min = new Vector3(1, 1, 1);
		Vector3 max = new Vector3(1.2f, 1.2f, 1);
		foreach (GameObject go in m_localscores) {
			go.transform.localScale = Vector3.Lerp(min, max, pulse);
		}

		m_pulseTimer.Update();
        m_pulseTimer.Loop();
		Menu.UpdateMenu();
	}

	public override bool IsReadyToTransition() {
		return m_playerPressedStart || m_playerPressedBack;
	}
}
