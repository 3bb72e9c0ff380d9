// Stand-in for the Unity engine, which is not rebuilt here: this file stands in for the Input System
// package (devices, their buttons, PlayerInput and PlayerInputManager's join on a button press). The
// host adds the devices and presses and releases their buttons.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        private bool m_wentDown;

        internal ButtonControl(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public bool isPressed { get; private set; }
        /// <summary>True only in the frame in which the button went down.</summary>
        public bool wasPressedThisFrame { get; private set; }

        /// <summary>Holds the button down from the next frame on.</summary>
        public void Press()
        {
            m_wentDown |= !isPressed;
            isPressed = true;
        }

        public void Release() => isPressed = false;

        internal void Update()
        {
            wasPressedThisFrame = m_wentDown;
            m_wentDown = false;
        }
    }

    /// <summary>Four directions, each a button.</summary>
    public class DpadControl
    {
        internal DpadControl(InputDevice device, string name)
        {
            up = device.Add(name + "/up");
            down = device.Add(name + "/down");
            left = device.Add(name + "/left");
            right = device.Add(name + "/right");
        }

        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }
    }

    /// <summary>
    /// A stick here is only its four direction buttons, where Unity's StickControl is a
    /// Vector2Control that also has x and y axes.
    /// </summary>
    public class StickControl : DpadControl
    {
        internal StickControl(InputDevice device, string name) : base(device, name) { }
    }
}

namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
        internal readonly List<ButtonControl> m_controls = new List<ButtonControl>();

        /// <summary>
        /// Gives the class name, such as "Gamepad", where Unity gives a name taken from the
        /// device's description or layout.
        /// </summary>
        public string displayName => GetType().Name;

        internal ButtonControl Add(string name)
        {
            var control = new ButtonControl(name);
            m_controls.Add(control);
            return control;
        }

        /// <summary>The button of that path, such as "enter" or "dpad/left"; null if there is none.</summary>
        public ButtonControl TryGetChildControl(string path) => m_controls.FirstOrDefault(c => c.name == path);
    }

    public class Keyboard : InputDevice
    {
        /// <summary>
        /// Only these fifteen keys exist in this stub, where Unity's Keyboard has a control for
        /// every key.
        /// </summary>
        public Keyboard()
        {
            enterKey = Add("enter");
            spaceKey = Add("space");
            backspaceKey = Add("backspace");
            escapeKey = Add("escape");
            leftCtrlKey = Add("leftCtrl");
            upArrowKey = Add("upArrow");
            downArrowKey = Add("downArrow");
            leftArrowKey = Add("leftArrow");
            rightArrowKey = Add("rightArrow");
            wKey = Add("w");
            aKey = Add("a");
            sKey = Add("s");
            dKey = Add("d");
            pKey = Add("p");
            f11Key = Add("f11");
        }

        public ButtonControl enterKey { get; }
        public ButtonControl spaceKey { get; }
        public ButtonControl backspaceKey { get; }
        public ButtonControl escapeKey { get; }
        public ButtonControl leftCtrlKey { get; }
        public ButtonControl upArrowKey { get; }
        public ButtonControl downArrowKey { get; }
        public ButtonControl leftArrowKey { get; }
        public ButtonControl rightArrowKey { get; }
        public ButtonControl wKey { get; }
        public ButtonControl aKey { get; }
        public ButtonControl sKey { get; }
        public ButtonControl dKey { get; }
        public ButtonControl pKey { get; }
        public ButtonControl f11Key { get; }
    }

    public class Gamepad : InputDevice
    {
        /// <summary>
        /// Only these buttons exist in this stub, where Unity's Gamepad also has buttonNorth,
        /// shoulder buttons and triggers.
        /// </summary>
        public Gamepad()
        {
            buttonSouth = Add("buttonSouth");
            buttonEast = Add("buttonEast");
            buttonWest = Add("buttonWest");
            startButton = Add("startButton");
            selectButton = Add("selectButton");
            rightStickButton = Add("rightStickButton");
            dpad = new DpadControl(this, "dpad");
            leftStick = new StickControl(this, "leftStick");
            rightStick = new StickControl(this, "rightStick");
        }

        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public ButtonControl rightStickButton { get; }
        public DpadControl dpad { get; }
        public StickControl leftStick { get; }
        public StickControl rightStick { get; }
    }

    public static class InputSystem
    {
        private static readonly List<InputDevice> s_devices = new List<InputDevice>();

        public static IReadOnlyList<InputDevice> devices => s_devices;

        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            s_devices.Add(device);
            return device;
        }

        public static T GetDevice<T>() where T : InputDevice => s_devices.OfType<T>().FirstOrDefault();

        /// <summary>Marks the buttons that went down since the last frame.</summary>
        internal static void Update()
        {
            foreach (ButtonControl control in s_devices.SelectMany(d => d.m_controls))
            {
                control.Update();
            }
        }

        internal static void Clear() => s_devices.Clear();
    }

    public class PlayerInput : MonoBehaviour
    {
        internal PlayerInputManager m_manager;

        public InputDevice[] devices { get; internal set; }

        /// <summary>Announces OnPlayerLeft on the manager's object.</summary>
        private void OnDestroy()
        {
            m_manager.m_players.Remove(this);
            if (m_manager)
            {
                m_manager.gameObject.SendMessage("OnPlayerLeft", this);
            }
        }
    }

    /// <summary>
    /// Joins a player when a button of a device that no player holds goes down: a new PlayerInput
    /// paired with that device, announced with OnPlayerJoined on this object.
    /// </summary>
    public class PlayerInputManager : MonoBehaviour
    {
        internal readonly List<PlayerInput> m_players = new List<PlayerInput>();

        private void Update()
        {
            foreach (InputDevice device in InputSystem.devices)
            {
                if (!m_players.Any(p => p.devices.Contains(device)) && device.m_controls.Any(c => c.wasPressedThisFrame))
                {
                    // The joined player here is a bare object holding only a PlayerInput, where
                    // Unity instantiates the manager's player prefab.
                    var input = new GameObject("Player" + (m_players.Count + 1)).AddComponent<PlayerInput>();
                    input.devices = new[] { device };
                    input.m_manager = this;
                    m_players.Add(input);
                    gameObject.SendMessage("OnPlayerJoined", input);
                }
            }
        }
    }
}
