// The start: loads the scene, then runs frames of 1/60 s from standard input, a line at a time:
// a number runs that many frames with nothing pressed, "dump" prints what a player would see and
// hear, any other line names controls held down together for one frame ("enter", "leftCtrl
// upArrow", "pad1.startButton", "pad2.dpad.left").
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;
using Object = UnityEngine.Object;

const float FrameTime = 1f / 60f;

SteakScene.Load();
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0)
    {
        continue;
    }
    if (int.TryParse(line, out int frames))
    {
        for (int i = 0; i < frames; ++i)
        {
            EngineLoop.RunFrame(FrameTime);
        }
        continue;
    }
    if (line == "dump")
    {
        Dump();
        continue;
    }

    var controls = new List<ButtonControl>();
    foreach (string name in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
    {
        ButtonControl control = FindControl(name);
        if (control == null)
        {
            Console.WriteLine($"unknown control '{name}': line skipped");
            controls = null;
            break;
        }
        controls.Add(control);
    }
    if (controls != null)
    {
        controls.ForEach(c => c.Press());
        EngineLoop.RunFrame(FrameTime);
        controls.ForEach(c => c.Release());
    }
}
return 0;

// "pad2.dpad.left" is the second gamepad's "dpad/left"; a name without "padN." is a keyboard key.
static ButtonControl FindControl(string name)
{
    string[] parts = name.Split('.', 2);
    InputDevice device = InputSystem.GetDevice<Keyboard>();
    if (parts.Length == 2 && parts[0].StartsWith("pad") && int.TryParse(parts[0].Substring(3), out int pad))
    {
        device = InputSystem.devices.OfType<Gamepad>().ElementAtOrDefault(pad - 1);
        name = parts[1].Replace('.', '/');
    }
    return device?.TryGetChildControl(name);
}

static void Dump()
{
    Console.WriteLine("--- dump");
    foreach (Text text in Object.FindObjectsOfType<Text>().Where(t => t.enabled))
    {
        UIMenuItemComponent row = text.GetComponent<UIMenuItemComponent>();
        Console.WriteLine($"{(row != null && row.Selected.activeSelf ? "> " : "  ")}{text.name}: {text.text}");
    }
    OptionsManager options = GM.Get<OptionsManager>();
    options.MusicMixer.GetFloat("UserVolume", out float music);
    options.SoundFxMixer.GetFloat("UserVolume", out float soundFx);
    Console.WriteLine($"screen {Screen.width}x{Screen.height}, fullscreen {Screen.fullScreen}, quality {QualitySettings.names[QualitySettings.GetQualityLevel()]}");
    Console.WriteLine($"music volume {music:0.#} dB, sound fx volume {soundFx:0.#} dB, time scale {Time.timeScale}");
    Console.WriteLine("playing: " + string.Join(", ", Object.FindObjectsOfType<AudioSource>()
        .Where(a => a.enabled && a.isPlaying).Select(a => $"{a.name} ({a.clip?.name})")));
}
