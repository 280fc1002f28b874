/*
 * Checks what finishing a level does. LevelInfos records the finish, best time and medal, and
 * CurrentLevelID moves on to the next level and survives into a second game that uses the same
 * save folder. The completed screen offers next, retry and quit, and finishing space03 shows the
 * game-finished screen instead. Most tests touch the goal through the real game; others call
 * Level.Finish directly.
 */
using System;
using System.Linq;
using Hyperbolic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Hyperbolic.Tests
{
    public class LevelCompletedTests
    {
        /// <summary>
        /// Puts the player on the level's first goal and runs one frame.
        /// </summary>
        static void TouchGoal(HyperbolicGame game)
        {
            game.Touch(game.Level.Sprites.OfType<GoalPoint>().First());
        }

        /// <summary>
        /// Draws one sprite alone into a transparent offscreen target of the game's size and reads
        /// its pixels back. It then switches back to the default target so that later frames draw
        /// normally; two calls can be compared to see whether the drawing changed.
        /// </summary>
        static Color[] Picture(HyperbolicGame game, Sprite sprite)
        {
            using (RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, HyperbolicGame.Width, HyperbolicGame.Height))
            using (SpriteBatch batch = new SpriteBatch(game.GraphicsDevice))
            {
                game.GraphicsDevice.SetRenderTarget(target);
                game.GraphicsDevice.Clear(Color.Transparent);
                batch.Begin();
                sprite.Draw(batch);
                batch.End();
                game.GraphicsDevice.SetRenderTarget(null);
                Color[] pixels = new Color[target.Width * target.Height];
                target.GetData(pixels);
                return pixels;
            }
        }

        [Fact]
        public void TouchingTheGoalRecordsTheLevelAndNextGoesOn()
        {
            // Both games share this folder, so the second one reads what the first one saved.
            string dir = GameDriver.NewSaveDir();
            using (HyperbolicGame game = GameDriver.StartLevel("intro01", dir))
            {
                game.Hold(30, Keys.Right);
                TouchGoal(game);
                Assert.True(game.Level.LevelEnding);
                // On a fresh save the finish becomes the best time, earns medal 3 and makes city02
                // the current level.
                LevelInfo info = game.LevelInfos["intro01"];
                Assert.True(info.Finished);
                Assert.Equal(game.Level.EndTime, info.BestTime);
                Assert.Equal(3, info.AchievedMedal);
                Assert.Equal("city02", game.CurrentLevelID);

                game.Frames(130);
                // The placed letters of LEVEL COMPLETED wobble.
                AnimatedFont title = GameDriver.Field<AnimatedFont>(game.Level, "levelCompletedAnimatedFont");
                Color[] wobbling = Picture(game, title);
                // Zeroing the letters' rotations must change the picture, which shows that the
                // wobble comes from those rotations.
                Array.Clear(GameDriver.Field<float[]>(title, "rotationValues"));
                Assert.False(wobbling.SequenceEqual(Picture(game, title)));

                game.Tap(Keys.Enter);
                Assert.Equal("city02", game.Level.LevelID);
            }
            // A new game on the same folder reloads the progress from the savegame.
            using (HyperbolicGame game = GameDriver.Start(dir))
            {
                Assert.Equal("city02", game.CurrentLevelID);
                Assert.True(game.LevelInfos["intro01"].Finished);
            }
        }

        [Fact]
        public void CompletedScreenRetryPlaysAgainAndQuitReturnsToTheSelection()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("intro01"))
            {
                TouchGoal(game);
                game.Frames(130);
                // Right then Enter on the completed screen retries, clearing LevelEnding and
                // counting a second attempt; the same two taps after the next finish quit to the
                // level selection and its music.
                game.Tap(Keys.Right);
                game.Tap(Keys.Enter);
                Assert.False(game.Level.LevelEnding);
                Assert.Equal(2, GameDriver.Field<int>(game.Level, "attempts"));

                game.Frames(10);
                TouchGoal(game);
                game.Frames(130);
                game.Tap(Keys.Right);
                game.Tap(Keys.Enter);
                Assert.Equal(HyperbolicGame.State.LevelSelection, game.GameState);
                Assert.Equal("Menu Melancholy", game.currentSongName);
            }
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(3600000, false)]
        public void FinishKeepsTheBetterBestTime(int bestMilliseconds, bool kept)
        {
            // A stored best of 1 ms beats any real run and stays; a stored hour loses to the new
            // EndTime, which replaces it.
            using (HyperbolicGame game = GameDriver.Start())
            {
                TimeSpan best = TimeSpan.FromMilliseconds(bestMilliseconds);
                game.LevelInfos["city02"].BestTime = best;
                game.Open("city02");
                game.Frames(100);
                game.Level.Finish();
                Assert.Equal(kept ? best : game.Level.EndTime, game.LevelInfos["city02"].BestTime);
            }
        }

        [Theory]
        [InlineData("city02", "city03", 0)]
        [InlineData("city12", "factory01", 1)]
        [InlineData("hell12", "space01", 3)]
        [InlineData("space01", "", 3)]
        public void FinishSavesTheNextLevel(string levelID, string next, int world)
        {
            // The last level of a world leads to the first level of the next and updates
            // CurrentWorldIndex; after space01 the next ID is empty and the world stays 3.
            using (HyperbolicGame game = GameDriver.Start())
            {
                game.Open(levelID);
                // The level's clock starts after the title card; a finish needs a time for its medal.
                game.Frames(92);
                game.Level.Finish();
                Assert.Equal(next, game.CurrentLevelID);
                Assert.Equal(world, game.CurrentWorldIndex);
            }
        }

        [Theory]
        [InlineData(Keys.Enter)]
        [InlineData(Keys.Escape)]
        public void CompletingSpace03ShowsTheFinishedScreenUntilEnterOrEscape(Keys key)
        {
            // Finishing space03 goes straight to the game-finished screen, which stays through
            // idle frames until Enter or Escape returns to the main menu.
            using (HyperbolicGame game = GameDriver.StartLevel("space03"))
            {
                TouchGoal(game);
                Assert.Equal(HyperbolicGame.State.GameFinishedScreen, game.GameState);
                Assert.True(game.TotalAttemps > 0);
                Assert.True(game.TotalPlayTime > TimeSpan.Zero);
                game.Frames(10);
                Assert.Equal(HyperbolicGame.State.GameFinishedScreen, game.GameState);
                game.Tap(key);
                Assert.Equal(HyperbolicGame.State.MainMenu, game.GameState);
            }
        }
    }
}
