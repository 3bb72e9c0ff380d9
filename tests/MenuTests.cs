/*
 * Tests menu navigation without the keyboard. A Player subclass returns fixed menu inputs, and
 * Step feeds one set of them to a UIMenuNavigator for a single update and returns the args it
 * filled in. The first test builds the title screen's Play and Options tree by hand, edits Music
 * in Audio and backs out to Play. The second toggles each graphics option directly and checks that
 * Screen and QualitySettings change only when editing stops.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Each field feeds the matching override, so a step sees only the input it was given.
    /// </summary>
    class MenuPlayer : Player
    {
        public int UpDown, LeftRight;
        public bool Forward, Back;
        public MenuPlayer() : base(0) { }
        public override int MenuUpDownChange() => UpDown;
        public override int MenuLeftRightChange() => LeftRight;
        public override bool PressedMenuForward() => Forward;
        public override bool PressedBack() => Back;
    }

    /// <summary>
    /// A new MenuPlayer is built for each call, so no input carries over from one step to the next.
    /// </summary>
    static UIMenuUpdateArgs Step(UIMenuNavigator nav, int upDown = 0, int leftRight = 0, bool forward = false, bool back = false)
    {
        var args = new UIMenuUpdateArgs();
        nav.Update(args, new MenuPlayer { UpDown = upDown, LeftRight = leftRight, Forward = forward, Back = back });
        return args;
    }

    [Fact]
    public void OptionsMenuOpensCategoriesEditsAnOptionAndGoesBack()
    {
        Game.Load();
        Game.Frames(1);
        bool played = false;
        // As TitleScreen builds it.
        var nav = new UIMenuNavigator();
        nav.RootMenu.AddCustomMenu("Play", () => played = true);
        var options = new UIOptionsMenu(nav);
        nav.RootMenu.AddCustomSubMenu(nav, "Options", options);
        options.AddBackMenu(nav);

        // From item 0 of two, -1 selects item 1; ItemsChanged lists both the old and the new
        // selection.
        Assert.Equal(new[] { 0, 1 }, Step(nav, upDown: -1).ItemsChanged);
        Assert.Equal(1, nav.RootMenu.SelectedItem);
        // Entering a submenu asks for a rebuild, because another menu's items must be shown.
        Assert.True(Step(nav, forward: true).MenuRequiresRebuild);
        Assert.Equal(new[] { "Audio", "Graphics", "Gameplay", "Back" }, options.Items.Select(i => i.Name));

        Step(nav, forward: true);
        UIMenu audio = nav.ActiveMenu;
        Assert.Equal(new[] { "Music", "Sound FX", "Back" }, audio.Items.Select(i => i.Name));
        // While the item is not focussed, left and right leave Music at 100.
        Step(nav, leftRight: -1);
        Assert.Equal("100", audio.Items[0].Value);
        Step(nav, forward: true);
        Assert.True(audio.IsFocussed);
        // Once focussed, one step left lowers Music by 5 and reports item 0 as changed.
        Assert.Equal(new[] { 0 }, Step(nav, leftRight: -1).ItemsChanged);
        Assert.Equal("95", audio.Items[0].Value);
        GM.Get<OptionsManager>().MusicMixer.GetFloat("UserVolume", out float volume);
        // The mixer takes decibels: 95 becomes 0.95, and 20·log10(0.95) is about -0.446 dB.
        Assert.Equal(20 * System.Math.Log10(0.95), volume, 3);

        Step(nav, back: true);
        Assert.False(audio.IsFocussed);
        // Toggled after editing has finished, the option still applies the new value.
        GM.Get<OptionsManager>().Audio.Options[0].Toggle(-1);
        GM.Get<OptionsManager>().MusicMixer.GetFloat("UserVolume", out volume);
        // A second step of -1 gives 90, which is 20·log10(0.9), about -0.915 dB.
        Assert.Equal(20 * System.Math.Log10(0.9), volume, 3);
        Assert.Same(audio, nav.ActiveMenu);
        // The first back only ended editing; this second back leaves Audio.
        Step(nav, back: true);
        Assert.Same(options, nav.ActiveMenu);
        Step(nav, upDown: -1);
        Step(nav, forward: true);
        // Back in the root menu, so the -1 step moved the options selection from Audio to Back,
        // its last item.
        Assert.Same(nav.RootMenu, nav.ActiveMenu);
        // The root menu is on item 0 again, so Forward runs Play's action.
        Assert.Equal(new[] { 0 }, Step(nav, forward: true).ItemsInteracted);
        Assert.True(played);
    }

    [Fact]
    public void GraphicsOptionsReachTheScreenAndQualitySettings()
    {
        Game.Load();
        Game.Frames(1);
        var graphics = GM.Get<OptionsManager>().Graphics.Options;
        // Quality High is level 2, and one step down gives level 1, as checked below.
        Assert.Equal(new[] { "Quality : High", "Resolution : 1920x1080", "Fullscreen : Yes" },
            graphics.Select(o => o.Name + " : " + o.Values[o.SelectedValueIndex]));
        // These apply when editing finishes, not on each toggle.
        foreach (GameOption option in graphics)
        {
            option.StartEditing();
            option.Toggle(-1);
        }
        // Toggling alone changes nothing: the defaults still hold.
        Assert.Equal((2, 1920, 1080, true), (QualitySettings.GetQualityLevel(), Screen.width, Screen.height, Screen.fullScreen));
        foreach (GameOption option in graphics)
        {
            option.StopEditing();
        }
        // Each option has moved one value back: quality 1, 720x480 and windowed.
        Assert.Equal((1, 720, 480, false), (QualitySettings.GetQualityLevel(), Screen.width, Screen.height, Screen.fullScreen));
    }
}
