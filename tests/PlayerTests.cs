/*
 * Joins a gamepad and the keyboard as players 0 and 1. Escape and the pad's select button then
 * leave only while another local player stays. AI players fill in, and after they are removed,
 * Enter rejoins the keyboard.
 */
using System.Linq;
using UnityEngine.InputSystem;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void DevicesJoinOnAPressLeaveWithEscapeAndRejoinWithEnter()
    {
        Game.Load();
        Gamepad pad = InputSystem.devices.OfType<Gamepad>().First();
        Game.Press(pad.buttonSouth);
        Game.Press(Game.Keyboard.spaceKey);
        PlayerManager players = GM.Get<PlayerManager>();
        // The pad pressed first gets index 0 and a GamePad; the keyboard player has none.
        Assert.Equal(new[] { (0, true), (1, false) }, players.ActivePlayers.Select(p => (p.Index, ((LocalPlayer)p).GamePad != null)));

        // Escape leaves only while another local player stays.
        Game.Press(Game.Keyboard.escapeKey);
        Assert.Equal(new[] { 0 }, players.ActivePlayers.Select(p => p.Index));
        Game.Press(pad.selectButton);
        // Select on the last local player does not remove it.
        Assert.Equal(1, players.ActivePlayerCount);

        players.AddAIPlayers(3);
        // With one local player, AddAIPlayers(3) leaves three active players, indexes 0 to 2.
        Assert.Equal(new[] { 0, 1, 2 }, players.ActivePlayers.Select(p => p.Index));
        players.RemoveAllAIPlayers();
        Game.Press(Game.Keyboard.enterKey);
        // Once the AI players are gone, Enter rejoins the keyboard at index 1.
        Assert.Equal(new[] { 0, 1 }, players.ActivePlayers.Select(p => p.Index));
    }
}
