/*
 * Drives whole rounds through simulated key presses and frame steps, then checks the round-over
 * screen, its on-screen highscore rows and the highscore file together. The first test ends a
 * bot-free round early, checks the placement and stored score, and follows the retry and
 * character-select choices. The second test finishes a round with bots, turns bots off in the
 * options and clears the highscores.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class RoundOverTests
{
    /// <summary>
    /// Read on each use, so both tests check the same file under the persistent data path.
    /// </summary>
    static string HighscoreFile => Path.Combine(Application.persistentDataPath, "hs.txt");

    [Fact]
    public void RoundOverKeepsTheHighscoreAndRetryOrCharacterSelectFollow()
    {
        Game.ToRound(bots: false);
        // A trick started just before landing is still in its first half at the landing: a crash.
        Game.Frames(10);
        Game.Press(Game.Keyboard.spaceKey);
        Game.Frames(70);
        Game.Press(Game.Keyboard.leftCtrlKey);
        Game.Until(() => Game.Screen<RoundOverScreen>().IsVisible, 20);
        Game.Frames(1);
        Assert.Equal(new[] { "You placed 10th" }, Game.Texts("Winner"));
        // Row index 9 is the tenth row, which matches the "10th" placement asserted above.
        Assert.Equal("Sirloin :    10", Game.Texts("Highscore(Clone)")[9]);
        Assert.Equal("0:0:10", File.ReadAllLines(HighscoreFile)[9]);

        Game.Press(Game.Keyboard.enterKey);
        // Seeing the HUD again shows that Enter on the first option started a new round.
        Game.Until(() => Game.Screen<HUDScreen>().IsVisible, 2);
        Game.Until(() => Game.Screen<RoundOverScreen>().IsVisible);
        Game.Frames(1);
        Game.Press(Game.Keyboard.downArrowKey);
        Game.Press(Game.Keyboard.enterKey);
        Game.Until(() => Game.Screen<CharacterSelectScreen>().IsVisible, 2);
    }

    [Fact]
    public void RoundOverOptionsTurnBotsOffAndClearHighscores()
    {
        Game.ToRound();
        Game.Until(() => Game.Screen<RoundOverScreen>().IsVisible);
        Game.Frames(1);
        string[] defaults = { "1:9:90", "0:8:80", "3:7:70", "2:6:60", "1:5:50", "0:4:40", "3:3:30", "2:2:20", "1:1:10", "0:0:0" };
        // Unless the finished round changed the file, the later equality check could not show that
        // clearing worked.
        Assert.NotEqual(defaults, File.ReadAllLines(HighscoreFile));
        Keyboard k = Game.Keyboard;
        // Options, Gameplay, Bots edited to Disabled, then Clear Highscores pushed.
        foreach (var key in new[] { k.upArrowKey, k.enterKey, k.upArrowKey, k.upArrowKey, k.enterKey, k.enterKey, k.rightArrowKey })
        {
            Game.Press(key);
        }
        // The bots setting has not taken effect yet, so all four players are still active.
        Assert.Equal(4, GM.Get<PlayerManager>().ActivePlayerCount);
        Game.Press(k.enterKey);
        Assert.Equal(1, GM.Get<PlayerManager>().ActivePlayerCount);

        // The table starts again from its defaults, with this round's remaining player below them.
        Game.Press(k.downArrowKey);
        Game.Press(k.enterKey);
        Assert.Equal(defaults, File.ReadAllLines(HighscoreFile));
        Assert.Equal("Rump :    90", Game.Texts("Highscore(Clone)")[0]);
    }
}
