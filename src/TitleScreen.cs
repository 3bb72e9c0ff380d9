/*
 * Runs the title sequence as a state machine stepped in Update. It plays the intro video, fades
 * the background in from black, and waits for a joined player to press start. It then fades out
 * the prompt and runs the main menu. Choosing Play sets the Playing state, which is the only thing
 * IsReadyToTransition checks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class TitleScreen : BaseUIScreen {
	private enum State {
		Video,
		FadeIn,
		PressStart,
		Menu,
		Playing
	}

	public Image Background;
	public VideoPlayer Video;
	public Text PressStartText;
	public UIMenuComponent Menu;
	public GameObject ControlsUI, CreditsUI;
	public AudioSource PressStartClip;
	public AudioClip[] CowsClips;

	private UIMenuNavigator m_menuNavigator = new UIMenuNavigator();
	private SimpleTimer m_fadeInTimer = new SimpleTimer(2.0f);
	private SimpleTimer m_fadeOutTimer = new SimpleTimer(0.5f);
	private static readonly Color Transparent = new Color(0f, 0f, 0f, 0f);
	private bool m_videoHasStarted;
	private bool m_playerJoined;
	private bool m_pressedStart;
	/// <summary>
	/// Starts at Video, the enum's zero value, which Prepare tests before setting playOnAwake.
	/// </summary>
	private State m_state;
	private UIMenu m_creditsMenu, m_controlsMenu;

	public TitleScreen() : base(ScreenId.TitleScreen) {
	}

	public override void Prepare() {
		base.Prepare();
		m_messageHandler.AddHandler<PlayerJoinedMessage>(OnPlayerJoined);

		if (m_state == State.Video) {
            Video.playOnAwake = true;
        }

        PressStartText.enabled = false;

		// The integer overload of Random.Range excludes its upper bound, so any index from 0 to
		// Length − 1 can be picked.
		PressStartClip.clip = CowsClips[Random.Range (0, CowsClips.Length)];

		ControlsUI.SetActive(false);
		CreditsUI.SetActive(false);
	}

	private void Update() {
		switch (m_state) {
		case State.Video:
            // Requires a time inside (0, clip length], so frames before playback reports progress
            // do not count as playing.
            bool videoIsPlaying = Video.isPlaying && Video.time > 0 && Video.time <= Video.clip.length;
			// Latches once playback has been seen. Only after that can a stop end this state, so a
			// video that has not begun is not taken for one that finished.
			if (!m_videoHasStarted) {
				m_videoHasStarted = videoIsPlaying;
			} else {
				Background.enabled = false;
				if (!videoIsPlaying) {
                    Video.enabled = false;
                    Background.enabled = true;
					m_state = State.FadeIn;
                }
            }

			break;
		case State.FadeIn:
			Background.color = Color.Lerp(Color.black, TitleScreen.Transparent, m_fadeInTimer.NormalisedTime);
			if (m_fadeInTimer.Update()) {
				GM.Post(new StartMusicMessage());
				PressStartText.enabled = true;
				m_fadeInTimer.Reset();
				Background.gameObject.SetActive(false);
				m_state = State.PressStart;
			}
			break;
		case State.PressStart:
			bool pressed = false;
			// Presses count only after a PlayerJoinedMessage has arrived through the handler
			// registered in Prepare.
			if (m_playerJoined) {
				foreach (Player player in GM.Get<PlayerManager>().ActivePlayers) {
					pressed |= player.PressedReadyToPlay();
				}
			}

			// m_pressedStart makes the sound play once, starting 0.2 seconds into the clip.
			if (!m_pressedStart && pressed) {
				PressStartClip.time = 0.2f;
				PressStartClip.Play();
				m_pressedStart = true;
			}

			if (m_playerJoined && m_pressedStart) {
				PressStartText.color = Color.Lerp(Color.black, TitleScreen.Transparent, m_fadeOutTimer.NormalisedTime);
				if (m_fadeOutTimer.Update()) {
					PressStartText.enabled = false;
					BuildMenu();
					m_state = State.Menu;
				}
			}
			break;
		case State.Menu:
			Menu.UpdateMenu();

			// Each panel shows only while its own submenu is the navigator's active menu.
			ControlsUI.SetActive(m_controlsMenu == m_menuNavigator.ActiveMenu);
			CreditsUI.SetActive(m_creditsMenu == m_menuNavigator.ActiveMenu);
			break;
		}
	}

	private void BuildMenu() {
		m_menuNavigator = new UIMenuNavigator();
		m_menuNavigator.RootMenu.AddCustomMenu("Play",
				() => m_state = State.Playing);

		UIOptionsMenu optionsMenu = new UIOptionsMenu(m_menuNavigator);
		m_menuNavigator.RootMenu.AddCustomSubMenu(m_menuNavigator, "Options", optionsMenu);
		optionsMenu.AddBackMenu(m_menuNavigator);

		m_controlsMenu = m_menuNavigator.RootMenu.AddSubMenu(m_menuNavigator, "Controls");
		// Both info submenus hold only a back row, padded so the panels shown in Update have room.
		m_controlsMenu.PaddingHeight = 400;
		m_controlsMenu.AddBackMenu(m_menuNavigator);

		m_creditsMenu = m_menuNavigator.RootMenu.AddSubMenu(m_menuNavigator, "Credits");
		m_creditsMenu.PaddingHeight = 400;
		m_creditsMenu.AddBackMenu(m_menuNavigator);

		Menu.SetMenu(m_menuNavigator);
	}

	private void OnPlayerJoined(PlayerJoinedMessage message) {
		m_playerJoined = true;
	}

	public override bool IsReadyToTransition() {
		return m_state == State.Playing;
	}
}
