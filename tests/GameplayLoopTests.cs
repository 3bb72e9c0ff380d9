/*
 * Plays into a round and then back to the title menu. It checks which of the two post-processing
 * volumes is enabled in each, that F11 flips fullscreen, and that setting Quality to Low through
 * the options menu turns both volumes off.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using Xunit;

public class GameplayLoopTests
{
    [Fact]
    public void F11TogglesFullscreenAndQualityPicksThePostEffects()
    {
        Game.ToRound();
        Game.Frames(1);
        GameplayLoopManager loop = GM.Get<GameplayLoopManager>();
        // In a round only the in-game effects are on.
        Assert.Equal((false, true), (loop.MenuPostFX.enabled, loop.InGamePostFX.enabled));

        Game.ToTitleMenu();
        loop = GM.Get<GameplayLoopManager>();
        Game.Press(Game.Keyboard.f11Key);
        // The screen starts fullscreen, so the first F11 makes it windowed.
        Assert.False(Screen.fullScreen);
        Game.Press(Game.Keyboard.f11Key);
        Assert.True(Screen.fullScreen);
        Assert.Equal((true, false), (loop.MenuPostFX.enabled, loop.InGamePostFX.enabled));

        // Options, Graphics, Quality edited from High round to Low.
        Keyboard k = Game.Keyboard;
        // The second Enter on Quality starts editing and the last one ends it; the menu tests show
        // that graphics options apply when editing ends.
        foreach (ButtonControl key in new[] { k.downArrowKey, k.enterKey, k.downArrowKey, k.enterKey, k.enterKey, k.rightArrowKey, k.enterKey })
        {
            Game.Press(key);
        }
        Game.Frames(1);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        // At quality level 0 neither volume is enabled, even in the menu.
        Assert.Equal((false, false), (loop.MenuPostFX.enabled, loop.InGamePostFX.enabled));
    }
}
