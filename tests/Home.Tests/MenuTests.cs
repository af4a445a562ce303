/*
 * Checks the menu of the shared game through GameDriver: its window size and song, the hover and
 * release behaviour of its buttons, and the highscore and credits screens with their return
 * buttons. Every click point is relative to the window's top left corner.
 */
using System.IO;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Home.Tests.GameDriver;

namespace Home.Tests
{
    public class MenuTests
    {
        [Fact]
        public void GameShowsTheMenuInA600x800WindowWithItsSong()
        {
            var d = Fresh();
            Assert.Equal("menu", d.Get<string>("gameState"));
            Assert.Equal((600, 800), d.On(g => (g.GraphicsDevice.PresentationParameters.BackBufferWidth, g.GraphicsDevice.PresentationParameters.BackBufferHeight)));
            Assert.Equal(MediaState.Playing, d.On(g => MediaPlayer.State));
            Assert.Same(d.Get<Song>("menu.calmMusic"), d.On(g => MediaPlayer.Queue.ActiveSong));
            d.AssertFramesMakeNoResources();
        }

        [Fact]
        public void EscapeFromAnyScreenAndTheExitButtonQuit()
        {
            // Quitting ends the process, so this test starts separate game processes rather than
            // using the shared game.
            var (game, window) = StartProcess();
            // The click at height 475 opens the credits screen, so Escape is pressed away from the
            // menu.
            window.Click(300, 475, "mouseup 1 sleep 0.5");
            window.Key("Escape");
            Assert.True(game.WaitForExit(10000));
            (game, window) = StartProcess();
            // A press on the exit button that is not yet released must not quit; the process ends
            // only after the mouseup at the same point.
            window.Click(300, 575, "");
            Assert.False(game.WaitForExit(500));
            Xdo("mouseup 1 sleep 0.2");
            Assert.True(game.WaitForExit(10000));
        }

        [Fact]
        public void StartButtonHoversAndFiresOnRelease()
        {
            var d = Fresh();
            // While held down, the press only hovers, and the state stays menu until the release.
            d.Click(300, 275, release: false);
            Assert.True(d.Get<bool>("menu.switchToPlayButton.isHovering"));
            Assert.False(d.Get<bool>("menu.exitButton.isHovering"));
            Assert.Equal("menu", d.Get<string>("gameState"));
            Xdo("mouseup 1 sleep 0.2");
            Assert.Equal("play", d.Get<string>("gameState"));
        }

        [Fact]
        public void HighscoreScreenReadsTheFileOnEachVisitAndReturns()
        {
            var d = Fresh();
            // Fresh deleted highscore.txt, so the screen shows no_highscore; the file written
            // afterwards must be read on the next visit.
            d.Click(300, 375);
            Assert.Equal("highscore", d.Get<string>("gameState"));
            Assert.Equal("no_highscore", d.Get<string>("highscore.highscore"));
            d.AssertFramesMakeNoResources();
            d.Click(300, 580);
            Assert.Equal("menu", d.Get<string>("gameState"));
            File.WriteAllText(Path.Combine(d.Dir, "highscore.txt"), "77");
            d.Click(300, 375);
            Assert.Equal("77", d.Get<string>("highscore.highscore"));
        }

        [Fact]
        public void CreditsScreenShowsAndReturns()
        {
            var d = Fresh();
            d.Click(300, 475);
            Assert.Equal("credits", d.Get<string>("gameState"));
            d.AssertFramesMakeNoResources();
            d.Click(300, 600);
            Assert.Equal("menu", d.Get<string>("gameState"));
        }
    }
}
