/*
 * Drives the game's top-level flow as a state machine polled from Update: title screen, then
 * character select, then a round, then the round-over screen, which leads back to character select
 * or straight into another round. Screen changes go through UIScreenManager, and each menu state
 * waits for its screen's IsReadyToTransition before moving on. A round ends once SteakTrackManager
 * reports every character crashed. Each frame it also toggles fullscreen on F11 and picks the
 * active post-processing volume from the quality level and the state.
 */
using UnityEngine;

using UnityEngine.InputSystem;


using UnityEngine.Rendering.PostProcessing;

public class GameplayLoopManager : BaseManager
{
    private enum State
    {
        None,
        TitleScreen,
        CharacterSelectScreen,
        PlayingGame,
        RoundOverScreen
    }

    private State m_state = State.None;

    private UIScreenManager m_screenManager;
    private SteakTrackManager m_trackManager;
    public AudioSource Music;

    private bool m_enableAI = true;

    public Animator CoreAnimator;
    public GameObject[] CharacterModels;
    public string[] CharactersNames;
    public PostProcessVolume MenuPostFX;
    public PostProcessVolume InGamePostFX;

    public override void Prepare()
    {
        base.Prepare();
        m_screenManager = GM.Get<UIScreenManager>();
        m_trackManager = GM.Get<SteakTrackManager>();

        // Music starts only when a StartMusicMessage arrives, not during Prepare.
        m_messageHandler.AddHandler<StartMusicMessage>((StartMusicMessage _) =>
        {
            Music.Play();
        });

        // Both volumes start off; Update sets them from the first frame on.
        MenuPostFX.enabled = false;
        InGamePostFX.enabled = false;
    }

    private void ChangeState(State newState)
    {
        Debug.LogFormat("{0} -> {1}", m_state, newState);
        m_state = newState;
    }

    public void Update()
    {
        Keyboard keyboard = InputSystem.GetDevice<Keyboard>();
        if (keyboard != null && keyboard.f11Key.wasPressedThisFrame)
        {
            Screen.fullScreen = !Screen.fullScreen;
        }

        // At quality level 0 both volumes stay off; above it exactly one is on: the in-game volume
        // during a round or its results, the menu volume otherwise.
        if (QualitySettings.GetQualityLevel() > 0)
        {
            InGamePostFX.enabled = m_state == State.PlayingGame || m_state == State.RoundOverScreen;
            MenuPostFX.enabled = !InGamePostFX.enabled;
        }
        else
        {
            InGamePostFX.enabled = false;
            MenuPostFX.enabled = false;
        }

        switch (m_state)
        {
            // None is left after a single frame, so the options are bound only once.
            case State.None:
                {
                    BindGameplayOptions();
                    ChangeState(State.TitleScreen);
                }
                break;

            case State.TitleScreen:
                if (m_screenManager.GetScreenInfo(ScreenId.TitleScreen).IsReadyToTransition())
                {
                    GotoCharacterSelect();
                }
                break;

            case State.CharacterSelectScreen:
                if (m_screenManager.GetScreenInfo(ScreenId.CharacterSelectScreen).IsReadyToTransition())
                {
                    RestartGameLoop();

                }
                break;

            case State.PlayingGame:
                // UpdateGameLoop turns false once every spawned character has crashed, and the HUD
                // is then replaced by the round-over screen.
                if (!UpdateGameLoop())
                {
                    m_screenManager.TransitionTo(ScreenId.RoundOverScreen);
                    ChangeState(State.RoundOverScreen);
                }
                break;

            case State.RoundOverScreen:
                {
                    IScreenInfo screenInfo = m_screenManager.GetScreenInfo(ScreenId.RoundOverScreen);
                    if (screenInfo.IsReadyToTransition())
                    {
                        ScreenId? nextScreen = screenInfo.GetNextScreen();
                        // Returns to character select when that screen was chosen or no active
                        // players remain; any other choice, including no next screen, starts a new
                        // round.
                        if (nextScreen == ScreenId.CharacterSelectScreen
                        || GM.Get<PlayerManager>().ActivePlayerCount == 0)
                        {
                            GotoCharacterSelect();
                        }
                        else
                        {
                            RestartGameLoop();
                        }
                    }
                }
                break;
        }
    }

    private void BindGameplayOptions()
    {
        // Turning bots off removes AI players at once; turning them on only takes effect at the
        // next RestartGameLoop, which adds them.
        var OptionEnableAI =
        GM.Get<OptionsManager>().Gameplay.AddOption("Bots", (oldValue, newValue) =>
        {
            m_enableAI = (bool)newValue;
            if (!m_enableAI)
            {
                GM.Get<PlayerManager>().RemoveAllAIPlayers();
            }
        });

        OptionEnableAI.DisableChangedCallback();
        OptionEnableAI.AddValue("Enabled", true);
        OptionEnableAI.AddValue("Disabled", false);

        // The callback clears the stored highscores whatever value is chosen.
        GM.Get<OptionsManager>().Gameplay.AddOption("Clear Highscores",
        (oldValue, newValue) =>
        {
            GM.Get<HighscoreManager>().Clear();
        });
    }

    private void GotoCharacterSelect()
    {
        // AI players are removed on each entry to character select and added back by
        // RestartGameLoop when bots are enabled.
        GM.Get<PlayerManager>().RemoveAllAIPlayers();
        CoreAnimator.SetTrigger("EnterCharacterSelect");
        m_screenManager.TransitionTo(ScreenId.CharacterSelectScreen);
        ChangeState(State.CharacterSelectScreen);
    }

    private void RestartGameLoop()
    {
        if (m_enableAI)
        {
            GM.Get<PlayerManager>().AddAIPlayers(PlayerManager.MaxPlayers);
        }
        CoreAnimator.SetBool("InGameplay", true);
        m_screenManager.TransitionTo(ScreenId.HUD);
        ChangeState(State.PlayingGame);
        // Restart runs last because it spawns one character per active player, so AI players must
        // already be added.
        m_trackManager.Restart();
    }

    private bool UpdateGameLoop()
    {
        return !GM.Get<SteakTrackManager>().HaveAllPlayersCrashed();
    }
}
