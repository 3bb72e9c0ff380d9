/*
 * Turns input devices into players and keeps the active roster. Player is a neutral input
 * interface: LocalPlayer answers from one gamepad or keyboard, AIPlayer from flags its Update sets
 * and its getters consume. PlayerManager admits a PlayerInput as a LocalPlayer at the lowest free
 * index while fewer than MaxPlayers are active and parks it as pending otherwise; each frame it
 * lets local players leave and pending inputs join. Every roster change is announced through
 * GM.Post as a PlayerJoinedMessage or PlayerLeftMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

public class Player
{
    /// <summary>
    /// Indexed by player index, so valid indices are 0..3, matching PlayerManager.MaxPlayers.
    /// </summary>
    public readonly static Color[] PlayerColours = new Color[] { Color.red, Color.blue, Color.green, Color.yellow };
    public Player(int index) 
    {
        Index = index;
        Colour = PlayerColours[index];
        // Each player starts on the character matching its index.
        SelectedCharacter = index;
    }
    public int Index { get; private set; }
    public int Score { get; set; }
    public Color Colour { get; set; }
    public int SelectedCharacter { get; set; }

    /// <summary>
    /// Base answers mean no input; subclasses override what they support.
    /// </summary>
    public virtual bool IsJumping() { return false; }
    public virtual bool RequestedTrick() { return false; }
    public virtual int GetRequestedTrick() { return 0; }
    public virtual int RequestedLaneChange() { return 0; }
    public virtual int RequestedLanePositionChange() { return 0; }
    public virtual int RequestedCharacterChange() { return 0; }
    public virtual bool PressedReadyToPlay() { return false; }
    public virtual bool PressedBack() { return false; }
    public virtual bool PressedMenuForward() { return false; }
    public virtual int MenuUpDownChange() { return 0; }
    public virtual int MenuLeftRightChange() { return 0; }
    public virtual bool PressedPause() { return false; }
}

public class LocalPlayer : Player
{
    public LocalPlayer( int index, PlayerInput input ) : base(index)
    {
        Input = input;

        // Only the first gamepad and first keyboard on this input are used.
        Gamepad foundGamePad = Input.devices.FirstOrDefault(d => d is Gamepad) as Gamepad;
        Keyboard foundKeyboard = Input.devices.FirstOrDefault(d => d is Keyboard) as Keyboard;
        GamePad = foundGamePad;
        Keyboard = foundKeyboard;
        // A gamepad takes precedence; keyboard keys are bound only when no gamepad is present.
        // With neither, every button field stays null.
        if (foundGamePad != null)
        {
            m_trickButton = foundGamePad.buttonWest; // match tricks to PlayStation buttons
            m_jumpButton = foundGamePad.buttonSouth;
            m_leftButton = foundGamePad.dpad.left;
            m_rightButton = foundGamePad.dpad.right;
            m_upButton = foundGamePad.dpad.up;
            m_downButton = foundGamePad.dpad.down;
            m_startButton = foundGamePad.startButton;
            m_backButton = foundGamePad.buttonEast;
            // Left stick directions act as a second set of direction buttons next to the d-pad.
            m_secondaryUpButton = foundGamePad.leftStick.up;
            m_secondaryDownButton = foundGamePad.leftStick.down;
            m_secondaryLeftButton = foundGamePad.leftStick.left;
            m_secondaryRightButton = foundGamePad.leftStick.right;
        }
        else if (foundKeyboard != null)
        {
            m_trickButton = foundKeyboard.leftCtrlKey;
            m_jumpButton = foundKeyboard.spaceKey;
            m_leftButton = foundKeyboard.leftArrowKey;
            m_rightButton = foundKeyboard.rightArrowKey;
            m_upButton = foundKeyboard.upArrowKey;
            m_downButton = foundKeyboard.downArrowKey;
            m_startButton = foundKeyboard.enterKey;
            m_backButton = foundKeyboard.backspaceKey;
            // WASD mirrors the arrow keys as the secondary direction set.
            m_secondaryUpButton = foundKeyboard.wKey;
            m_secondaryDownButton = foundKeyboard.sKey;
            m_secondaryLeftButton = foundKeyboard.aKey;
            m_secondaryRightButton = foundKeyboard.dKey;
        }
    }

    public PlayerInput Input { get; private set; }
    public Gamepad GamePad { get; private set; }
    public Keyboard Keyboard { get; private set; }

    /// <summary>
    /// AddPlayer builds LocalPlayers only for inputs with a gamepad or keyboard, so there these are
    /// set; the methods below that read them unchecked throw NullReferenceException otherwise.
    /// </summary>
    UnityEngine.InputSystem.Controls.ButtonControl m_trickButton;
    UnityEngine.InputSystem.Controls.ButtonControl m_jumpButton;
    UnityEngine.InputSystem.Controls.ButtonControl m_leftButton;
    UnityEngine.InputSystem.Controls.ButtonControl m_rightButton;
    UnityEngine.InputSystem.Controls.ButtonControl m_upButton;
    UnityEngine.InputSystem.Controls.ButtonControl m_downButton;
    UnityEngine.InputSystem.Controls.ButtonControl m_startButton;
    UnityEngine.InputSystem.Controls.ButtonControl m_backButton;

    UnityEngine.InputSystem.Controls.ButtonControl m_secondaryUpButton;
    UnityEngine.InputSystem.Controls.ButtonControl m_secondaryDownButton;
    UnityEngine.InputSystem.Controls.ButtonControl m_secondaryLeftButton;
    UnityEngine.InputSystem.Controls.ButtonControl m_secondaryRightButton;

    public override bool RequestedTrick()
    {
        if (GamePad != null)
        {
            // Right-stick checks use isPressed, so they report a trick on every frame the stick is
            // held, while the trick button counts only on its press frame.
            if (GamePad.rightStickButton.isPressed) return true;
            if (GamePad.rightStick.up.isPressed) return true;
            if (GamePad.rightStick.right.isPressed) return true;
            if (GamePad.rightStick.down.isPressed) return true;
            if (GamePad.rightStick.left.isPressed) return true;  
        }
        return m_trickButton != null && m_trickButton.wasPressedThisFrame;
    }

    public override int GetRequestedTrick()
    {
        if (GamePad != null)
        {
            // Codes: 0 stick click, 1 up, 2 right, 3 down, 4 left; the first match wins, so the
            // stick held up and right gives 1.
            if (GamePad.rightStickButton.isPressed) return 0;
            if (GamePad.rightStick.up.isPressed) return 1;
            if (GamePad.rightStick.right.isPressed) return 2;
            if (GamePad.rightStick.down.isPressed) return 3;
            if (GamePad.rightStick.left.isPressed) return 4;
        }

        if (m_trickButton != null && m_trickButton.wasPressedThisFrame)
        {
            // On the button path the direction held on the press frame picks the trick, e.g. trick
            // button with right held gives 2; no direction gives 0.
            if (m_upButton.isPressed || m_secondaryUpButton.isPressed) return 1;
            if (m_rightButton.isPressed || m_secondaryRightButton.isPressed) return 2;
            if (m_downButton.isPressed || m_secondaryDownButton.isPressed) return 3;
            if (m_leftButton.isPressed || m_secondaryLeftButton.isPressed) return 4;
            return 0;
        }

        // No request also returns 0, the same as the neutral trick; RequestedTrick tells the two
        // apart.
        return 0;
    }

    public override bool IsJumping()
    {
        return m_jumpButton != null && m_jumpButton.wasPressedThisFrame;
    }

    public override int RequestedLaneChange()
    {
        // Held state, not a press: returns on every frame while held, and up wins over down.
        if (m_upButton.isPressed || m_secondaryUpButton.isPressed) return 1;
        if (m_downButton.isPressed || m_secondaryDownButton.isPressed) return -1;
        return 0;
    }

    public override int RequestedLanePositionChange()
    {
        if (m_rightButton.isPressed || m_secondaryRightButton.isPressed) return 1;
        if (m_leftButton.isPressed || m_secondaryLeftButton.isPressed) return -1;
        return 0;
    }

    public override int RequestedCharacterChange()
    {
        // Only the primary left/right (d-pad or arrow keys) counts here, once per press.
        if (m_rightButton.wasPressedThisFrame) return 1;
        if (m_leftButton.wasPressedThisFrame) return -1;
        return 0;
    }

    public override bool PressedReadyToPlay()
    {
        return m_startButton.wasPressedThisFrame;
    }

    public override bool PressedBack()
    {
        return m_backButton.wasPressedThisFrame;
    }

    public override bool PressedMenuForward()
    {
        return m_jumpButton.wasPressedThisFrame || m_startButton.wasPressedThisFrame;
    }
    public override int MenuUpDownChange()
    {
        // Menu direction: up gives -1 and down +1, the reverse sign of RequestedLaneChange.
        if (m_upButton.wasPressedThisFrame || m_secondaryUpButton.wasPressedThisFrame) return -1;
        if (m_downButton.wasPressedThisFrame || m_secondaryDownButton.wasPressedThisFrame) return 1;
        return 0;
    }

    public override int MenuLeftRightChange()
    {
        if (m_rightButton.wasPressedThisFrame || m_secondaryRightButton.wasPressedThisFrame) return 1;
        if (m_leftButton.wasPressedThisFrame || m_secondaryLeftButton.wasPressedThisFrame) return -1;
        return 0;
    }

    public override bool PressedPause()
    {
        // With a gamepad present, P is never checked.
        if (GamePad != null)
            return GamePad.startButton.wasPressedThisFrame;
        return Keyboard != null && Keyboard.pKey.wasPressedThisFrame;
    }
}

public class AIPlayer : Player 
{
    /// <summary>
    /// Seconds between random lane decisions, drawn from this range.
    /// </summary>
    const float MinLaneChangeTime = 2f;
    const float MaxLaneChangeTime = 5f;

    public AIPlayer(int index) : base(index) 
    {
        m_laneChangeTimer = new SimpleTimer( UnityEngine.Random.Range(MinLaneChangeTime, MaxLaneChangeTime) );
        m_hasBeenOnGround = false;
    }

    /// <summary>
    /// Clears ground tracking and pending lane, position and trick requests; the next Update waits
    /// for ground again, and the timer is left running.
    /// </summary>
    public void Reset()
    {
        m_inAir = false;
        m_hasBeenOnGround = false;
        m_deltaLane = 0;
        m_deltaLanePosition = 0;
        m_shouldTrick = false;
    }

    /// <summary>
    /// Called per frame: shouldJump is stored for IsJumping, and inAir drives takeoff detection.
    /// </summary>
    public void Update(bool shouldJump, bool inAir)
    {
        if (!m_hasBeenOnGround)
        {
            // Until first seen on the ground nothing is recorded and the lane timer does not
            // advance.
            m_hasBeenOnGround = !inAir;
            return;
        }
        if (m_inAir != inAir)
        {
            // Only the ground-to-air transition queues a trick, once per takeoff.
            if (inAir)
            {
                m_shouldTrick = true;
            }
            m_inAir = inAir;
        }
        // Overwritten on every Update, so a jump not read before the next Update is lost.
        m_shouldJump = shouldJump;
        if (m_laneChangeTimer.Update() )
        {
            // One draw picks the direction and a second picks lane versus lane position; the other
            // delta is zeroed, so at most one move is pending.
            int delta = UnityEngine.Random.value > 0.5f ? 1 : -1;
            if (UnityEngine.Random.value > 0.5f)
            {
                m_deltaLane = delta;
                m_deltaLanePosition = 0;
            }
            else
            {
                m_deltaLanePosition = delta;
                m_deltaLane = 0;
            }
            // Restarts the countdown with a fresh 2 to 5 second interval.
            m_laneChangeTimer.Reset(UnityEngine.Random.Range(MinLaneChangeTime, MaxLaneChangeTime));
        }
    }
 
    /// <summary>
    /// The getters here consume their flag: a request is returned once, then cleared.
    /// </summary>
    public override bool IsJumping()
    {
        bool jump = m_shouldJump;
        m_shouldJump = false;
        return jump;
    }

    public override bool PressedReadyToPlay()
    {
        return false;
    }

    public override bool RequestedTrick()
    {
        bool trick = m_shouldTrick;
        m_shouldTrick = false;
        return trick;
    }

    public override int GetRequestedTrick()
    {
        // The integer Range excludes its maximum, giving 0..4, the same codes LocalPlayer uses.
        return UnityEngine.Random.Range(0, 5);
    }

    public override int RequestedLaneChange()
    {
        int changed = m_deltaLane;
        m_deltaLane = 0;
        return changed;
    }

    public override int RequestedLanePositionChange()
    {
        int changed = m_deltaLanePosition;
        m_deltaLanePosition = 0;
        return changed;
    }

    bool m_inAir = false;
    bool m_shouldTrick = false;
    bool m_shouldJump = false;
    bool m_hasBeenOnGround = false;
    int m_deltaLane = 0;
    int m_deltaLanePosition = 0;
    SimpleTimer m_laneChangeTimer;
}

public class PlayerManager : BaseManager
{
    public const int MaxPlayers = 4;

    public PlayerInputManager InputManager { get; private set; }
    public int ActivePlayerCount { get { return m_activePlayers.Count; } }
    public IList<Player> ActivePlayers { get { return m_activePlayers; } }

    List<Player> m_activePlayers = new List<Player>();
    /// <summary>
    /// PlayerInputs waiting for a free slot and a Start or Enter press.
    /// </summary>
    List<PlayerInput> m_inActivePlayers = new List<PlayerInput>();

    public override void Prepare()
    {
        base.Prepare();
        // Found on this object or its children; null before Prepare or when none exists.
        InputManager = GetComponentInChildren<PlayerInputManager>();
    }

    /// <summary>
    /// Fills with AI up to targetCount at the lowest free index: with indices 0 and 2 taken, it
    /// adds 1, then 3. A target above MaxPlayers runs out of indices, reaches 4, and the Player
    /// constructor's colour lookup throws.
    /// </summary>
    public void AddAIPlayers(int targetCount)
    {
        while (m_activePlayers.Count < targetCount)
        {
            int index = 0;
            while (index < MaxPlayers)
            {
                if (!m_activePlayers.Any(a => a.Index == index ))
                {
                    break;
                }
                ++index;
            }
            AIPlayer newPlayer = new AIPlayer(index);
            m_activePlayers.Add(newPlayer);
            GM.Post(new PlayerJoinedMessage(newPlayer));
        }
    }

    public void RemoveAllAIPlayers()
    {
        for (int i = 0; i < m_activePlayers.Count; ++i)
        {
            if (m_activePlayers[i] is AIPlayer)
            {
                var player = m_activePlayers[i];
                // Stepping i back after RemoveAt keeps the next element from being skipped.
                m_activePlayers.RemoveAt(i);
                --i;
                GM.Post(new PlayerLeftMessage(player));
            }
        }
    }

    void OnPlayerJoined(PlayerInput input)
    {
        AddPlayer(input);
    }

    void OnPlayerLeft(PlayerInput input)
    {
        RemovePlayer(input);
    }

    void Update()
    {
        // NOTE: Look through registered players and check if anyone wants to leave
        if (m_activePlayers.Where(a => a is LocalPlayer).Count() > 1)
        {
            for (int i = 0; i < m_activePlayers.Count; ++i)
            {
                if (m_activePlayers[i] is LocalPlayer player)
                {
                    // Select on a gamepad or Escape on a keyboard leaves; the input moves to the
                    // pending list so it can rejoin below.
                    if ((player.GamePad != null && player.GamePad.selectButton.wasPressedThisFrame) ||
                        (player.Keyboard != null && player.Keyboard.escapeKey.wasPressedThisFrame))
                    {
                        // The message goes out before removal, so handlers still find the player
                        // in ActivePlayers.
                        GM.Post(new PlayerLeftMessage(player));
                        m_inActivePlayers.Add(player.Input);
                        m_activePlayers.RemoveAt(i);
                        --i;
                    }
                }
            }
        }

        // NOTE: Look through registered inputs for people waiting to be added
        for (int i = 0; i < m_inActivePlayers.Count; ++i)
        {
            PlayerInput input = m_inActivePlayers[i];
            Gamepad foundGamePad = input.devices.FirstOrDefault(a => a is Gamepad) as Gamepad;
            Keyboard foundKeyboard = input.devices.FirstOrDefault(a => a is Keyboard) as Keyboard;
            // AI players count toward MaxPlayers, so a full roster of AI blocks joining.
            if (m_activePlayers.Count < MaxPlayers &&
                ((foundGamePad != null && foundGamePad.startButton.wasPressedThisFrame) ||
                (foundKeyboard != null && foundKeyboard.enterKey.wasPressedThisFrame)))
            {
                m_inActivePlayers.RemoveAt(i);
                --i;
                // Capacity was just checked, so AddPlayer adds rather than re-queues, at the
                // lowest free index.
                AddPlayer(input);
            }
        }
    }

    void AddPlayer(PlayerInput input)
    {
        // Inputs with neither a gamepad nor a keyboard are dropped, not queued.
        if (!input.devices.Any(dev => dev is Gamepad || dev is Keyboard))
        {
            return;
        }

        Debug.LogFormat("{0} has joined with the following devices:", input.name);
        foreach (InputDevice dev in input.devices)
        {
            Debug.LogFormat("\t{0}", dev.displayName);
        }

        // NOTE: Manually assigning a player to a device uses this method, and we need
        //       to respect this in terms of the player admission policy. If we are
        //       already at capacity, put the device in a pending list then wait
        //       until a slot is free.
        if (m_activePlayers.Count < MaxPlayers)
        {
            // Indices stay distinct within 0..3, so with fewer than MaxPlayers active this search
            // stops below MaxPlayers.
            int playerIndex = 0;
            while (playerIndex < MaxPlayers)
            {
                if (!m_activePlayers.Any(a => a.Index == playerIndex))
                {
                    break;
                }
                ++playerIndex;
            }

            Player newPlayer = new LocalPlayer(playerIndex, input);
            m_activePlayers.Add(newPlayer);
            GM.Post(new PlayerJoinedMessage(newPlayer));
        }
        else
        {
            m_inActivePlayers.Add(input);
        }
    }

    void RemovePlayer(PlayerInput input)
    {
        Debug.LogFormat("{0} has left", input.name);

        // Only a LocalPlayer bound to this exact PlayerInput matches; AI players are never removed
        // here.
        Player player = m_activePlayers.Where(a=>a is LocalPlayer).Cast<LocalPlayer>().FirstOrDefault(a => a.Input == input);
        if (player != null)
        {
            m_activePlayers.Remove(player);
            GM.Post(new PlayerLeftMessage(player));
        }
        // Also drops a pending entry; List.Remove returns false when it is absent.
        m_inActivePlayers.Remove(input);
    }
}
