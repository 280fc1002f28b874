/*
 * Checks the level objects in play: stars and scant coins, lives from stars, the speed powerup,
 * moving platforms, falling blocks, hazards and the two kinds of ball. Most tests start a level
 * with StartLevel, then place the player or run right, advance frames and read back positions and
 * flags.
 */
using System.Linq;
using Hyperbolic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Hyperbolic.Tests
{
    public class LevelObjectTests
    {
        /// <summary>
        /// Returns the first sprite of type T in the level; First throws when the level has none.
        /// </summary>
        static T Find<T>(HyperbolicGame game) where T : Sprite
        {
            return game.Level.Sprites.OfType<T>().First();
        }

        [Fact]
        public void StarAndScantCoinAreCollectedOnTheWay()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("intro01"))
            {
                // Ninety frames of running right in intro01 collect one star, and the collected
                // star leaves the sprite list.
                game.Hold(90, Keys.Right);
                Assert.Equal(1, game.Player.Stars);
                Assert.DoesNotContain(game.Level.Sprites, sprite => sprite is Star);

                Assert.False(game.Level.ScantCoinsCollected[0]);
                // The coin's flag is checked only after 90 more frames, by which time the coin has
                // also left the sprites.
                game.Touch(Find<ScantCoin>(game));
                game.Frames(90);
                Assert.True(game.Level.ScantCoinsCollected[0]);
                Assert.DoesNotContain(game.Level.Sprites, sprite => sprite is ScantCoin);
            }
        }

        [Fact]
        public void HundredStarsMakeALife()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                // Going from 99 to 100 stars wraps the count to 0 and adds a life, taking the
                // lives from 5 to 6.
                game.Player.Stars = 99;
                Assert.Equal(5, game.Player.Lives);
                game.Player.Stars += 1;
                Assert.Equal(0, game.Player.Stars);
                Assert.Equal(6, game.Player.Lives);
            }
        }

        [Fact]
        public void SpeedBoostPowerupRaisesTheRunSpeed()
        {
            float plainRun;
            // intro01 gives the distance of a plain 60-frame run; the run in city02, which picks
            // up its powerup, must beat it by over 100 pixels.
            using (HyperbolicGame game = GameDriver.StartLevel("intro01"))
            {
                game.Hold(60, Keys.Right);
                plainRun = game.Player.Position.X;
            }
            using (HyperbolicGame game = GameDriver.StartLevel("city02"))
            {
                game.Hold(60, Keys.Right);
                Assert.DoesNotContain(game.Level.Sprites, sprite => sprite is Powerup);
                Assert.NotNull(game.Level.powerupAnimatedFont);
                Assert.True(game.Player.Position.X > plainRun + 100, game.Player.Position.X + " against " + plainRun);
            }
        }

        [Fact]
        public void MovingPlatformCarriesThePlayerOverThePit()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("city04"))
            {
                MovingPlatform platform = Find<MovingPlatform>(game);
                // The player starts 60 pixels right of and 140 above the platform. After 10 frames
                // to settle, 30 more must carry it over 20 pixels right while it stays alive and
                // above the platform.
                game.Player.Position = new Vector2(platform.Position.X + 60, platform.Position.Y - 140);
                game.Frames(10);
                float x = game.Player.Position.X;
                game.Frames(30);
                Assert.False(game.Player.Dead);
                Assert.True(game.Player.Position.X > x + 20, game.Player.Position.X + " from " + x);
                Assert.True(game.Player.Position.Y < platform.Position.Y);
            }
        }

        [Fact]
        public void FallingBlockFallsAfterThePlayerLandsOnIt()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("city04"))
            {
                FallingBlock block = Find<FallingBlock>(game);
                // The block holds its height through 20 idle frames, and within 30 frames of the
                // player landing on it, it has moved down (Y grows downward).
                float y = block.Position.Y;
                game.Frames(20);
                Assert.Equal(y, block.Position.Y);
                game.Player.Position = new Vector2(block.Position.X - 20, block.Position.Y - 140);
                game.Frames(30);
                Assert.True(block.Position.Y > y);
            }
        }

        [Theory]
        [InlineData("city06", "DeathCircle")]
        [InlineData("city06", "FireBlast")]
        [InlineData("city05", "HorizontalBall")]
        public void HazardsKillThePlayer(string levelID, string hazard)
        {
            using (HyperbolicGame game = GameDriver.StartLevel(levelID))
            {
                // Hazards are found by their type name, and one frame on one of them kills the
                // player.
                game.Touch(game.Level.Sprites.First(sprite => sprite.GetType().Name == hazard));
                Assert.True(game.Player.Dead);
            }
        }

        [Fact]
        public void BallsBounceAndRoll()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("city05"))
            {
                BounceBall bounceBall = Find<BounceBall>(game);
                HorizontalBall horizontalBall = Find<HorizontalBall>(game);
                float x = horizontalBall.Position.X;
                // Smaller Y is higher on screen, so the minimum is the peak of the jump.
                float highest = bounceBall.Position.Y, lowest = highest;
                for (int i = 0; i < 90; i++)
                {
                    game.RunOneFrame();
                    highest = System.Math.Min(highest, bounceBall.Position.Y);
                    lowest = System.Math.Max(lowest, bounceBall.Position.Y);
                }
                // The ball stands on the floor (its top at 960) between jumps of over two tiles.
                Assert.Equal(960, lowest);
                // The peak is above 960 - 128 = 832, two 64-pixel tiles up; the horizontal ball
                // has rolled over a tile to the left and stays on the floor.
                Assert.True(highest < 960 - 128);
                Assert.True(horizontalBall.Position.X < x - 64);
                Assert.Equal(960, horizontalBall.Rect.Y);

                // Back on the floor, the bounce ball waits a second before it jumps again.
                int resting = 0;
                for (int i = 0; i < 90; i++)
                {
                    game.RunOneFrame();
                    if (bounceBall.Position.Y == 960)
                        resting++;
                }
                // About 60 of the 90 frames are spent resting on the floor, with five either way
                // allowed.
                Assert.InRange(resting, 55, 65);
            }
        }
    }
}
