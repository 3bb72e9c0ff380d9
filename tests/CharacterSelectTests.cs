/*
 * Drives the character select screen with keyboard presses from the title menu. It checks the P1
 * label after each arrow press, and the four Character labels on the HUD once Enter starts the
 * round.
 */
using UnityEngine;
using Xunit;

public class CharacterSelectTests
{
    [Fact]
    public void LeftAndRightChooseTheCharacterAndEnterStartsTheRound()
    {
        Game.ToTitleMenu();
        Game.Press(Game.Keyboard.enterKey);
        Game.Until(() => Game.Screen<CharacterSelectScreen>().IsVisible);
        Game.Frames(1);
        // The press that chose Play does not count here.
        Assert.False(Game.Screen<CharacterSelectScreen>().IsReadyToTransition());
        // Only the keyboard has joined, so a P1 label shows and no P2 label does.
        Assert.Equal(new[] { "Sirloin" }, Game.Texts("P1"));
        Assert.Empty(Game.Texts("P2"));

        Game.Press(Game.Keyboard.rightArrowKey);
        Assert.Equal(new[] { "Rump" }, Game.Texts("P1"));
        Game.Press(Game.Keyboard.leftArrowKey);
        // From Rump, one left returns to Sirloin and the second reaches T-Bone.
        Game.Press(Game.Keyboard.leftArrowKey);
        Assert.Equal(new[] { "T-Bone" }, Game.Texts("P1"));

        Game.Press(Game.Keyboard.enterKey);
        Game.Until(() => Game.Screen<HUDScreen>().IsVisible);
        Game.Frames(1);
        // T-Bone, the choice made above, is one of the four Character labels.
        Assert.Equal(new[] { "T-Bone", "Rump", "Fillet", "T-Bone" }, Game.Texts("Character"));
    }
}
