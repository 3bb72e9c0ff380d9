/*
 * Builds the options menu model. OptionsManager.Prepare creates the Audio, Graphics and Gameplay
 * categories and fills the first two with GameOptions, each a list of display names paired with
 * values plus a selected index. Toggle moves that index, and the option hands the old and new
 * values to its callback. The callback runs either at once or, after DisableChangedCallback, only
 * when StopEditing closes an edit. Callbacks push values into the audio mixers, quality settings
 * and screen; assigning SelectedValueIndex directly applies nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class GameOption
{
    /// <summary>
    /// When true, Toggle skips the callback and the change is reported only by StopEditing.
    /// </summary>
    bool m_callbackOnCommit;
    OnOptionChanged m_callback;
    /// <summary>
    /// Parallel to m_values: name i labels value i, and SelectedValueIndex indexes both lists.
    /// </summary>
    List<string> m_valueNames = new List<string>();
    List<object> m_values = new List<object>();
    /// <summary>
    /// Index a pending change is measured from; -1 means no edit is open.
    /// </summary>
    int m_previousSelection = -1;

    public GameOption(string name, OnOptionChanged changedCallback)
    {
        Name = name;
        m_callback = changedCallback;
    }

    public string Name { get; private set; }
    public IList<string> Values => m_valueNames;
    public int SelectedValueIndex { get; set; }

    public delegate void OnOptionChanged(object oldValue, object newValue);

    /// <summary>
    /// Defers rather than removes the callback: Toggle skips it, but StopEditing still calls it
    /// with the pre-edit and current values.
    /// </summary>
    public void DisableChangedCallback()
    {
        m_callbackOnCommit = true;
    }

    public void AddValue(string name, object value)
    {
        m_valueNames.Add(name);
        m_values.Add(value);
    }

    public void Toggle(int delta)
    {
        if (delta == 0)
        {
            return;
        }

        // Outside editing, the value this toggle starts from is the previous one.
        if (m_previousSelection < 0)
        {
            m_previousSelection = SelectedValueIndex;
        }

        // Wraps both ways for a delta up to Count in size: with 21 values, 20 + 1 gives
        // (20+1+21)%21 = 0, and 0 - 1 gives 20. With no values, Count is zero and the modulo
        // throws DivideByZeroException.
        SelectedValueIndex = (SelectedValueIndex + delta + Values.Count) % Values.Count;
        if (m_previousSelection != SelectedValueIndex && m_callback != null && !m_callbackOnCommit)
        {
            m_callback(m_values[m_previousSelection], m_values[SelectedValueIndex]);
            // Moving the baseline makes the next step report from this value, so each step is
            // reported once.
            m_previousSelection = SelectedValueIndex;
        }
    }

    public void StartEditing()
    {
        m_previousSelection = SelectedValueIndex;
    }

    public void StopEditing()
    {
        // Needs a baseline from StartEditing or Toggle; with -1 and a different selection,
        // m_values[-1] throws. Runs even when the callback was deferred.
        if (m_previousSelection != SelectedValueIndex && m_callback != null)
        {
            m_callback(m_values[m_previousSelection], m_values[SelectedValueIndex]);
        }
        // Closes the edit so the next Toggle takes a fresh baseline.
        m_previousSelection = -1;
    }

    public void FireEvent()
    {
        // Calls back with null as both old and new value, outside any edit.
        if (m_callback != null)
        {
            m_callback(null, null);
        }
    }
}

public class OptionsCategory
{
    List<GameOption> m_options = new List<GameOption>();

    public OptionsCategory(string name)
    {
        Name = name;
    }

    public string Name { get; private set; }
    public IList<GameOption> Options => m_options;

    public GameOption AddOption(string name, GameOption.OnOptionChanged changedCallback)
    {
        GameOption newEntry = new GameOption(name, changedCallback);
        m_options.Add(newEntry);
        return newEntry;
    }
}

public class OptionsManager : BaseManager
{
    /// <summary>
    /// Resolution option values are indices into this array, in this order.
    /// </summary>
    private static readonly Tuple<int, int>[] s_supportedResolutions = new Tuple<int, int>[]
    {
        new Tuple<int, int>(1920, 1080),
        new Tuple<int, int>(1280, 720),
        new Tuple<int, int>(720, 480)
    };

    List<OptionsCategory> m_categories = new List<OptionsCategory>();

    public OptionsCategory Audio { get; private set; }
    public OptionsCategory Graphics { get; private set; }
    public OptionsCategory Gameplay { get; private set; }

    public IList<OptionsCategory> Categories => m_categories;

    public AudioMixer MusicMixer;
    public AudioMixer SoundFxMixer;

    public override void Prepare()
    {
        base.Prepare();

        // Reached once through GM.Start; categories enter Categories in this order, and Gameplay
        // gets no options here.
        Audio = new OptionsCategory("Audio");
        Graphics = new OptionsCategory("Graphics");
        Gameplay = new OptionsCategory("Gameplay");

        m_categories.Add(Audio);
        m_categories.Add(Graphics);
        m_categories.Add(Gameplay);

        AddAudioOptions();
        AddGraphicsOptions();
    }

    private void AddAudioOptions()
    {
        GameOption audioMusicOption = Audio.AddOption("Music", (oldValue, newValue) =>
        {
            // Unboxes the float dB value stored by AddValue below into the mixer's UserVolume
            // parameter.
            MusicMixer.SetFloat("UserVolume", (float)newValue);
        });

        GameOption audioFxOption = Audio.AddOption("Sound FX", (oldValue, newValue) =>
        {
            SoundFxMixer.SetFloat("UserVolume", (float)newValue);
        });

        // NOTE: Loudness in dB is Y = 20 * log10( X ),
        //       where X = 0.0 .. 1.0 (0% .. 100%),
        //       and Y = -80.0 .. 0.0
        for (int i = 0; i <= 20; ++i)
        {
            string displayName = (i * 5).ToString();
            // Step i maps to dB: i = 10 gives log10(0.5)*20 ≈ -6.02; i = 0 is floored to 0.0001,
            // giving log10(0.0001)*20 = -80; i = 20 gives 0.
            float loudnessInDb = Mathf.Log10(Mathf.Max(i / 20.0f, 0.0001f)) * 20.0f;
            audioFxOption.AddValue(displayName, loudnessInDb);
            audioMusicOption.AddValue(displayName, loudnessInDb);
        }

        // NOTE: Start the option at 100% volume
        audioMusicOption.SelectedValueIndex = 20;
        // Index 20 is the "100" entry at 0 dB; the mixers are not set here because assigning the
        // index runs no callback.
        audioFxOption.SelectedValueIndex = 20;
    }

    private void AddGraphicsOptions()
    {
        GameOption graphicsQualityOption = Graphics.AddOption(
            "Quality",
            delegate (object oldValue, object newValue)
            {
                // Values are quality indices, so newValue unboxes to int; expensive changes are
                // applied as well.
                QualitySettings.SetQualityLevel((int)newValue, applyExpensiveChanges:true);
            }
        );
        // NOTE: Initially setting the quality level should NOT cause the
        //       underlying option to change.
        graphicsQualityOption.DisableChangedCallback();

        for (int i = 0; i < QualitySettings.names.Length; ++i)
        {
            graphicsQualityOption.AddValue(QualitySettings.names[i], i);
        }

        // Values were added in name order, so the active quality level is also the matching option
        // index.
        graphicsQualityOption.SelectedValueIndex = QualitySettings.GetQualityLevel();

        GameOption graphicsResolutionOption = Graphics.AddOption(
            "Resolution",
            delegate (object oldValue, object newValue)
            {
                // newValue is the array index stored by AddValue, not a size; the current
                // full-screen mode is kept.
                Tuple<int, int> selectedDimensions = s_supportedResolutions[(int)newValue];
                Screen.SetResolution(selectedDimensions.Item1, selectedDimensions.Item2, Screen.fullScreen);
            }
        );
        // Starts at the first entry, 1920x1080, without reading the current screen size.
        graphicsResolutionOption.SelectedValueIndex = 0;
        graphicsResolutionOption.DisableChangedCallback();

        for (int i = 0; i < s_supportedResolutions.Length; ++i)
        {
            Tuple<int, int> dimensions = s_supportedResolutions[i];
            graphicsResolutionOption.AddValue(string.Format("{0}x{1}", dimensions.Item1, dimensions.Item2), i);
        }

        GameOption graphicsFullscreenOption = Graphics.AddOption(
            "Fullscreen",
            delegate (object oldValue, object newValue)
            {
                Screen.fullScreen = (bool)newValue;
            }
        );
        // Index 0 is "Yes" (true) and 1 is "No" (false), following the AddValue order below; the
        // values can come after the index because nothing reads them yet.
        graphicsFullscreenOption.SelectedValueIndex = Screen.fullScreen ? 0 : 1;
        graphicsFullscreenOption.DisableChangedCallback();
        graphicsFullscreenOption.AddValue("Yes", true);
        graphicsFullscreenOption.AddValue("No", false);
    }
}
