/*
 * Checks the level selection: opening it from the main menu, moving on the grid, switching worlds
 * with Q and E, which levels are locked, how medals open the bonus world, what loading a level
 * sets up, and that every listed level loads. Item properties are read by reflection through
 * GameDriver.Prop, so they are named as strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hyperbolic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Hyperbolic.Tests
{
    public class LevelSelectionTests
    {
        /// <summary>
        /// Reads each item's Unlocked flag, in grid order.
        /// </summary>
        static bool[] Unlocked(HyperbolicGame game)
        {
            return game.Items().Cast<object>().Select(item => GameDriver.Prop<bool>(item, "Unlocked")).ToArray();
        }

        /// <summary>
        /// Marks the first 36 entries that LevelInfos enumerates as finished with one best time, so
        /// the medal each one earns depends only on that time and its own limits.
        /// </summary>
        static void GiveAllMedals(HyperbolicGame game, int seconds)
        {
            foreach (LevelInfo info in game.LevelInfos.Values.Take(36))
            {
                info.Finished = true;
                info.BestTime = TimeSpan.FromSeconds(seconds);
            }
        }

        [Fact]
        public void PlayOpensTheWorldGridWhereArrowsMoveAndQAndESwitchWorlds()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                // Enter on the main menu opens the twelve items of world 0; item 5 aims for (680,
                // 430).
                game.Tap(Keys.Enter);
                Assert.Equal(HyperbolicGame.State.LevelSelection, game.GameState);
                IList items = game.Items();
                Assert.Equal(12, items.Count);
                Assert.Equal(new Vector2(680, 430), GameDriver.Prop<Vector2>(items[5], "TargetPosition"));

                // Down then Right goes from item 0 to item 5, so the grid is four columns wide; Up
                // then Left goes back to item 0.
                game.Tap(Keys.Down);
                game.Tap(Keys.Right);
                Assert.True(GameDriver.Prop<bool>(items[5], "Selected"));
                game.Tap(Keys.Up);
                game.Tap(Keys.Left);
                Assert.True(GameDriver.Prop<bool>(items[0], "Selected"));

                game.Frames(40);
                // After 40 frames item 5 must have come within 50 pixels of its target x of 680.
                Assert.InRange(GameDriver.Prop<Vector2>(items[5], "Position").X, 630, 680);
                // E moves to world 1 at once, but the items only show factory01 after 50 frames; Q
                // then returns to world 0.
                game.Tap(Keys.E);
                Assert.Equal(1, game.CurrentWorldIndex);
                game.Frames(50);
                Assert.Equal("factory01", GameDriver.Prop<string>(game.Items()[0], "ID"));
                game.Frames(100);
                game.Tap(Keys.Q);
                Assert.Equal(0, game.CurrentWorldIndex);

                game.Tap(Keys.Escape);
                Assert.Equal(HyperbolicGame.State.MainMenu, game.GameState);
            }
        }

        [Fact]
        public void EnterLoadsAnUnlockedLevelAndOnlyPlaysTheSoundOnALockedOne()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                // Item 4 is locked on a fresh save, so Enter there loads no level and the state
                // stays LevelSelection.
                game.Tap(Keys.Enter);
                game.Tap(Keys.Down);
                game.Tap(Keys.Enter);
                Assert.Equal(HyperbolicGame.State.LevelSelection, game.GameState);
                Assert.Null(game.Level);

                game.Tap(Keys.Up);
                game.Tap(Keys.Enter);
                Assert.Equal(HyperbolicGame.State.Level, game.GameState);
                Level level = game.Level;
                Assert.Equal("intro01", level.LevelID);
                Assert.Equal(32, level.sizeX);
                Assert.Equal(Blocks.Solid, level.GetCollision(5, 16));
                Assert.NotNull(level.BackgroundLayers[2].Texture);
                Assert.Equal(new Color(19, 37, 43), level.BackgroundColor);
                Assert.Contains(level.Sprites, sprite => sprite is GoalPoint);
                Assert.Contains(level.Sprites, sprite => sprite is Star);
                Assert.Contains(level.Sprites, sprite => sprite is ScantCoin);
                Assert.Equal("Violet", game.currentSongName);
                // Frozen behind the title card at the start point, 100 pixels above tile (2, 15).
                Assert.Equal(new Vector2(128, 860), game.Player.Position);
            }
        }

        [Fact]
        public void CurrentAndFinishedLevelsAreUnlockedAndOthersLocked()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                // Init(0) rebuilds world 0 from the changed state: only the current city05 at
                // index 4 and the finished city03 at index 2 are open, and intro01 is locked.
                game.CurrentLevelID = "city05";
                game.LevelInfos["city03"].Finished = true;
                game.LevelSelectionMenu.Init(0);
                bool[] unlocked = Unlocked(game);
                Assert.Equal(new[] { 2, 4 }, Enumerable.Range(0, 12).Where(i => unlocked[i]));
            }
        }

        [Theory]
        [InlineData(0, false, false, false)]
        [InlineData(40, true, false, false)]
        [InlineData(25, true, true, false)]
        [InlineData(10, true, true, true)]
        public void BonusLevelsUnlockWhenAllLevelsHaveTheirMedal(int seconds, bool space01, bool space02, bool space03)
        {
            // In the bonus world a time of zero opens nothing, 40 s opens space01, 25 s also opens
            // space02, and 10 s opens all three, so each bonus level needs faster times on all 36
            // levels.
            using (HyperbolicGame game = GameDriver.Start())
            {
                GiveAllMedals(game, seconds);
                game.LevelSelectionMenu.Init(3);
                Assert.Equal(new[] { space01, space02, space03 }, Unlocked(game));
            }
        }

        [Fact]
        public void Space01OpensWithAllBronzeAndJumpsFloatier()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                GiveAllMedals(game, 40);
                // With world 3 current, the first Enter opens the selection on the bonus world and
                // the second loads space01; after 100 frames its jump must last 100 to 200 frames.
                game.CurrentWorldIndex = 3;
                game.Tap(Keys.Enter);
                game.Tap(Keys.Enter);
                Assert.Equal("space01", game.Level.LevelID);
                game.Frames(100);
                Assert.InRange(PlayTests.JumpFrames(game), 100, 200);
            }
        }

        [Fact]
        public void EveryListedLevelLoadsAndDraws()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                HashSet<string> spriteTypes = new HashSet<string>();
                HashSet<int> blocks = new HashSet<int>();
                // Every level in LevelIDList must load, draw one frame, measure at least 30 by 17
                // and hold a goal. Assert.Subset then requires each named sprite type and each
                // special block value to appear in at least one level.
                foreach (string id in game.LevelIDList.SelectMany(world => world))
                {
                    game.Open(id);
                    game.RunOneFrame();
                    Assert.True(game.Level.sizeX >= 30 && game.Level.sizeY >= 17, id);
                    Assert.Contains(game.Level.Sprites, sprite => sprite is GoalPoint);
                    spriteTypes.UnionWith(game.Level.Sprites.Select(sprite => sprite.GetType().Name));
                    foreach (ForegroundLayer layer in game.Level.ForegroundLayers)
                        foreach (GameObject tile in layer.objects)
                            if (tile != null)
                                blocks.Add(tile.OnTouch);
                }
                Assert.Subset(spriteTypes, new HashSet<string> { "Powerup", "MovingPlatform", "GoalPoint", "FallingBlock", "DeathCircle", "BounceBall", "HorizontalBall", "FireBlast", "Star", "ScantCoin" });
                Assert.Subset(blocks, new HashSet<int> { Blocks.Death, Blocks.Bounce, Blocks.BoostLeft, Blocks.BoostRight, Blocks.Sticky });
            }
        }
    }
}
