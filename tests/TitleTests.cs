using UnityEngine;
using Xunit;

public class TitleTests
{
    [Fact]
    public void VideoThenFadeThenStartOpensTheTitleMenu()
    {
        Game.Load();
        Game.Press(Game.Keyboard.enterKey);
        // Three seconds of video and two of fading in come before the prompt and the music.
        Game.Frames(290);
        Assert.Empty(Game.Texts("PressStart"));
        Game.Until(() => Game.Texts("PressStart").Length > 0, 30);
        Assert.True(GM.Get<GameplayLoopManager>().Music.isPlaying);

        Game.Press(Game.Keyboard.enterKey);
        Game.Until(() => Game.Texts("menuitem").Length > 0);
        Assert.Equal(new[] { "Play", "Options", "Controls", "Credits" }, Game.Texts("menuitem"));
        Assert.True(Game.Screen<TitleScreen>().PressStartClip.isPlaying);
    }
}
