using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;
using Xunit;

// The engine and GM are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the start program's scene as the host does, from a clean engine.</summary>
static class Game
{
    public static Keyboard Keyboard => InputSystem.GetDevice<Keyboard>();

    /// <summary>Clears the engine, lets GM prepare again, keeps highscores in a new folder.</summary>
    public static void Clear()
    {
        EngineLoop.Clear();
        typeof(GM).GetField("s_prepared", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Application.persistentDataPath = Directory.CreateTempSubdirectory("steak").FullName;
    }

    public static void Load()
    {
        Clear();
        SteakScene.Load();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            EngineLoop.RunFrame(1f / 60f);
        }
    }

    /// <summary>Holds the buttons down together for one frame.</summary>
    public static void Press(params ButtonControl[] buttons)
    {
        Array.ForEach(buttons, b => b.Press());
        Frames(1);
        Array.ForEach(buttons, b => b.Release());
    }

    /// <summary>Runs frames until the condition holds, failing after the given count.</summary>
    public static void Until(Func<bool> condition, int maxFrames = 3600)
    {
        for (int i = 0; !condition(); ++i)
        {
            Assert.True(i < maxFrames, "condition not reached");
            Frames(1);
        }
    }

    public static string[] Texts(string name) =>
        UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.name.StartsWith(name)).Select(t => t.text).ToArray();

    public static T Screen<T>() where T : BaseUIScreen => GM.Get<UIScreenManager>().GetComponentInChildren<T>(true);

    /// <summary>The keyboard joins, watches the video and the fade in, and presses start.</summary>
    public static void ToTitleMenu()
    {
        Load();
        Press(Keyboard.enterKey);
        Until(() => Texts("PressStart").Length > 0);
        Press(Keyboard.enterKey);
        Until(() => Texts("menuitem").Length > 0);
    }

    /// <summary>Plays from the title menu, and starts the round with the character shown.</summary>
    public static void ToRound(bool bots = true)
    {
        ToTitleMenu();
        if (!bots)
        {
            // Options, Gameplay, Bots edited to Disabled, then back to the title menu.
            Keyboard k = Keyboard;
            foreach (ButtonControl key in new[] { k.downArrowKey, k.enterKey, k.downArrowKey, k.downArrowKey, k.enterKey,
                k.enterKey, k.rightArrowKey, k.enterKey, k.backspaceKey, k.backspaceKey })
            {
                Press(key);
            }
        }
        Press(Keyboard.enterKey);
        Until(() => Screen<CharacterSelectScreen>().IsVisible);
        Frames(1);
        Press(Keyboard.enterKey);
        Until(() => Screen<HUDScreen>().IsVisible);
    }
}
