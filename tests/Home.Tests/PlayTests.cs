/*
 * Plays rounds on the shared game and checks the play screen: sinking before and after the first
 * move, replacement of sunk platforms, spikes past a score of 1000, game over with highscore
 * storage, pause and resume, restart and return, and the landing and jump rules. Private state of
 * Play and Player is read and set by reflection inside On and Until callbacks, so every change
 * lands on the game thread between two Updates.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Home.Tests.GameDriver;

namespace Home.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// These reach the private play, player and entities fields, and are called only inside On
        /// or Until callbacks.
        /// </summary>
        static Play P(Home g) => Get<Play>(g, "play");
        static Player Pl(Home g) => Get<Player>(P(g), "player");
        static List<Entity> Entities(Home g) => Get<List<Entity>>(P(g), "entities");

        /// <summary>Clicks Start, waits for the player to stand on the ground, then walks right.</summary>
        static GameDriver StartRound(string stored = null)
        {
            var d = Fresh(stored);
            d.Click(300, 275);
            // Waiting for the landing first means the d press comes while the player stands; that
            // first move is what sets gameStarted.
            d.Until(g => Pl(g).GetIsOnPlatform());
            d.Key("d");
            return d;
        }

        static void Fall(GameDriver d)
        {
            // Taken off its platform and moved to y 900, below the 800-pixel-high window, the
            // player falls out and the round ends.
            d.On(g => { Pl(g).SetIsOnPlatform(false); Pl(g).SetY(900); return 0; });
            d.Until(g => P(g).GetGameOver());
        }

        [Fact]
        public void RoundShowsHintsUntilTheFirstMoveThenSinksAndCounts()
        {
            var d = Fresh("42");
            d.Click(300, 275);
            Assert.Equal("play", d.Get<string>("gameState"));
            Assert.Equal("42", d.Get<string>("play.highscoreToBeat"));
            d.Until(g => Pl(g).GetIsOnPlatform());
            int x = d.On(g => Pl(g).GetX());
            Assert.False(d.Get<bool>("play.gameStarted"));
            // Before the first move nothing sinks, so the first entity stays at y 700.
            Assert.Equal(700, d.On(g => Entities(g)[0].GetY()));
            d.Key("d");
            Assert.True(d.On(g => Pl(g).GetX()) > x);
            Assert.True(d.Get<bool>("play.gameStarted"));
            // With d and w held together, the jump's horizontal velocity reaches 0.3; the keys are
            // released only after Until has seen that.
            d.Key("d+w", release: false);
            d.Until(g => Pl(g).GetIsJumping() && Get<double>(Pl(g), "velocity_x") == 0.3);
            Xdo("keyup d+w sleep 0.2");
            d.Until(g => Entities(g)[0].GetY() > 700 && Get<long>(P(g), "currentScore") > 0);
        }

        [Fact]
        public void SunkPlatformsAreReplacedAboveAndSpikesComeAfter1000()
        {
            var d = StartRound();
            // Entities 1 and 2 are moved to y 900, below the window, so that they are removed. top
            // is the smallest y before the move, which is the highest platform.
            var (gone, kept, top) = d.On(g =>
            {
                var e = Entities(g);
                int highest = e.Min(p => p.GetY());
                e[1].SetY(900);
                e[2].SetY(900);
                return (new[] { e[1], e[2] }, e.Where((p, i) => i != 1 && i != 2).ToList(), highest);
            });
            d.On(g =>
            {
                var e = Entities(g);
                Assert.Equal(6, e.Count);
                Assert.DoesNotContain(gone[0], e);
                Assert.DoesNotContain(gone[1], e);
                Assert.All(kept, p => Assert.Contains(p, e));
                // Screen y grows downward, so replacements with a y below top were placed above
                // every old platform.
                Assert.All(e.Except(kept), p => Assert.True(p.GetY() < top));
                return 0;
            });
            // Sets the score, adds 40 platforms and counts the spikes on them, the last 40 of the
            // list; a score of 1000 must give none and 1001 some.
            int Spiked(long score) => d.On(g =>
            {
                Set(P(g), "currentScore", score);
                for (int i = 0; i < 40; i++) P(g).CreatePlatform();
                return Entities(g).Skip(Entities(g).Count - 40).Count(p => p.GetSpike() != null);
            });
            Assert.Equal(0, Spiked(1000));
            Assert.True(Spiked(1001) > 0);
        }

        [Fact]
        public void FallingOutEndsTheRoundAndStoresABetterScore()
        {
            var d = StartRound("1");
            // A score above 1 beats the stored 1, so the fall must write the new score to
            // highscore.txt as decimal text.
            d.Until(g => Get<long>(P(g), "currentScore") > 1);
            Fall(d);
            long score = d.Get<long>("play.currentScore");
            Assert.True(d.Get<bool>("play.newHighscore"));
            Assert.Equal(score.ToString(), File.ReadAllText(Path.Combine(d.Dir, "highscore.txt")));
        }

        [Fact]
        public void PauseButtonAndPFreezeAndResumeTheRound()
        {
            var d = StartRound();
            // The pause button sits at (35,35) in the window. Pausing also pauses the music and
            // swaps the button's texture for the continue texture.
            d.Click(35, 35);
            Assert.True(d.Get<bool>("play.paused"));
            Assert.Equal(MediaState.Paused, d.On(g => MediaPlayer.State));
            Assert.Same(d.Get<Texture2D>("play.continueButtonTexture"), d.Get<Texture2D>("play.pauseButton.texture"));
            long score = d.Get<long>("play.currentScore");
            d.Until(g => true);
            Assert.Equal(score, d.Get<long>("play.currentScore"));
            d.Key("p");
            Assert.False(d.Get<bool>("play.paused"));
            Assert.Equal(MediaState.Playing, d.On(g => MediaPlayer.State));
            Assert.Same(d.Get<Texture2D>("play.pauseButtonTexture"), d.Get<Texture2D>("play.pauseButton.texture"));
            d.Until(g => Get<long>(P(g), "currentScore") > score);
        }

        [Fact]
        public void AfterTheRoundRestartBeginsAgainAndReturnGoesToTheMenu()
        {
            var d = StartRound();
            Fall(d);
            // Three ways out of game over are tried in turn: the r key and the button at height
            // 500 start a new round, and the button at 575 goes to the menu and its calm song.
            d.Key("r");
            Assert.False(d.Get<bool>("play.gameOver"));
            Assert.Equal(0, d.Get<long>("play.currentScore"));
            Fall(d);
            d.Click(300, 500);
            Assert.False(d.Get<bool>("play.gameOver"));
            Fall(d);
            d.Click(300, 575);
            Assert.Equal("menu", d.Get<string>("gameState"));
            Assert.Same(d.Get<Song>("menu.calmMusic"), d.On(g => MediaPlayer.Queue.ActiveSong));
            Assert.Equal(MediaState.Playing, d.On(g => MediaPlayer.State));
        }

        [Fact]
        public void PlayerLandsFromAboveAndAHitFromBelowCancelsTheJump()
        {
            var d = Fresh();
            d.Click(300, 275);
            d.Until(g => Pl(g).GetIsOnPlatform());
            var platform = d.On(g =>
            {
                var p = Entities(g)[1];
                // Placed at entity 1's x, 10 pixels below its top, the player overlaps it from
                // beneath; the next Update must leave the player falling, not standing.
                Pl(g).SetIsOnPlatform(false);
                Pl(g).SetX(p.GetX());
                Pl(g).SetY(p.GetY() + 10);
                return p;
            });
            d.On(g =>
            {
                Assert.True(Pl(g).GetIsFalling());
                Assert.False(Pl(g).GetIsOnPlatform());
                // Moved 40 above the platform, the player lands on it and is set to 35 above the
                // platform's y.
                Pl(g).SetY(platform.GetY() - 40);
                return 0;
            });
            d.Until(g => Pl(g).GetIsOnPlatform());
            d.On(g =>
            {
                Assert.Same(platform, Get<Entity>(Pl(g), "platform"));
                Assert.False(Pl(g).GetIsFalling());
                Assert.Equal(platform.GetY() - 35, Pl(g).GetY());
                return 0;
            });
        }

        [Fact]
        public void WalkingOffAPlatformLeavesNoJumpUntilTheLanding()
        {
            var d = Fresh();
            d.Click(300, 275);
            d.Until(g => Pl(g).GetIsOnPlatform());
            var platform = d.On(g =>
            {
                var p = Entities(g)[4];
                Pl(g).SetIsOnPlatform(false);
                Pl(g).SetX(p.GetX());
                Pl(g).SetY(p.GetY() - 40);
                return p;
            });
            // Entity 4 is the landing place, and the wait ends only once the player stands on that
            // very platform.
            d.Until(g => Pl(g).GetIsOnPlatform() && Get<Entity>(Pl(g), "platform") == platform);
            d.Key("a", release: false);
            d.Until(g => !Pl(g).GetIsOnPlatform());
            bool rose = false;
            d.Key("w", release: false);
            // rose records whether velocity_y ever went negative, an upward move, while w is held
            // in the air. The loop stops on landing or on game over.
            d.Until(g => { rose |= Get<double>(Pl(g), "velocity_y") < 0; return Pl(g).GetIsOnPlatform() || P(g).GetGameOver(); });
            Xdo("keyup a+w sleep 0.2");
            Assert.False(rose);
        }

        [Fact]
        public void LandingOnASpikeEndsTheRoundWithoutBeatingAnEqualScore()
        {
            var d = Fresh("0");
            d.Click(300, 275);
            d.Until(g => Pl(g).GetIsOnPlatform());
            d.On(g =>
            {
                Platform platform;
                // The constructor does not always add a spike, so platforms with the spike flag
                // are built until one has a spike. At (100,300) and 150 wide, its spike sits at
                // (160,270).
                do platform = new Platform(100, 300, 150, 30, Get<Texture2D>(P(g), "platformTexture"), Get<Texture2D>(P(g), "spikeTexture"), true);
                while (platform.GetSpike() == null);
                Entities(g).Add(platform);
                Spike spike = platform.GetSpike();
                Assert.Equal((160, 270), (spike.GetX(), spike.GetY()));
                Pl(g).SetIsOnPlatform(false);
                Pl(g).SetX(spike.GetX());
                Pl(g).SetY(spike.GetY() - 36);
                return 0;
            });
            d.Until(g => P(g).GetGameOver());
            // A score equal to the stored 0 is not a new highscore, so the file keeps its 0.
            Assert.False(d.Get<bool>("play.newHighscore"));
            Assert.Equal("0", File.ReadAllText(Path.Combine(d.Dir, "highscore.txt")));
        }
    }
}
