/*
 * Plays levels frame by frame: StartLevel loads a level, keys pressed through GameDriver stay down
 * across RunOneFrame calls, and assertions read player position, level counters and pause state.
 * The level counters "attempts" and "levelTimer" are read by name, not through public members.
 * After a death the reset is not immediate, so tests advance 40 frames before checking that the
 * player is back at X 128. In intro01 the player stands at Y 887 and starts at X 128, and several
 * checks depend on those values.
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
    public class PlayTests
    {
        /// <summary>Holds Space and counts the frames the player spends above the ground.</summary>
        public static int JumpFrames(HyperbolicGame game)
        {
            // Y grows downward, so the player is airborne while its Y is below this starting
            // value.
            float ground = game.Player.Position.Y;
            GameDriver.Press(Keys.Space);
            int frames = 0;
            // The takeoff frame runs before the loop and is not counted; without it the player
            // would still be on the ground and the loop would end at once with 0.
            game.RunOneFrame();
            // The 300-frame cap ends the loop if the player never comes back down.
            while (game.Player.Position.Y < ground && frames < 300)
            {
                game.RunOneFrame();
                frames++;
            }
            // Pressing no keys releases Space, so later frames do not start another jump.
            GameDriver.Press();
            return frames;
        }

        [Fact]
        public void PlayerRunsJumpsAndDucksWhileTheCameraFollows()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("intro01"))
            {
                Player player = game.Player;
                Assert.Equal(887, player.Position.Y);
                // Landing back exactly on 887 shows the player ends the jump on the same ground.
                Assert.InRange(JumpFrames(game), 40, 80);
                Assert.Equal(887, player.Position.Y);

                GameDriver.Press(Keys.Down);
                game.RunOneFrame();
                // Ducking shrinks the player's rectangle to 62 pixels high.
                Assert.Equal(62, player.Rect.Height);
                GameDriver.Press();

                game.Hold(150, Keys.Right);
                Assert.True(player.Position.X > 1000, player.Position.ToString());
                // The camera position goes negative as it scrolls right to follow the player.
                Assert.True(game.Level.Camera.Position.X < 0);
                Assert.Equal(1, GameDriver.Field<int>(game.Level, "attempts"));
                Assert.True(GameDriver.Field<float>(game.Level, "levelTimer") > 2000);
            }
        }

        [Fact]
        public void DeathRestartsTheAttemptAtTheStartWithTheSpritesBack()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("intro01"))
            {
                // Ninety frames of running are enough to collect the level's star, so no Star
                // sprite is left.
                game.Hold(90, Keys.Right);
                Assert.DoesNotContain(game.Level.Sprites, sprite => sprite is Star);
                game.Player.Kill();
                Assert.True(game.Player.Dead);
                Assert.True(game.Level.levelRestarting);
                game.Frames(40);
                Assert.False(game.Player.Dead);
                Assert.Equal(128, game.Player.Position.X);
                // The restart puts the Star sprite back in the level, yet the player's Stars count
                // stays at 1 rather than being reset.
                Assert.Contains(game.Level.Sprites, sprite => sprite is Star);
                Assert.Equal(2, GameDriver.Field<int>(game.Level, "attempts"));
                Assert.Equal(1, game.Player.Stars);
            }
        }

        [Fact]
        public void TheLevelsLeftEdgeIsAWall()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("intro01"))
            {
                // The player runs left for 120 frames and must end against the left edge, 0 to 10
                // pixels in, without dying or counting a new attempt.
                game.Hold(120, Keys.Left);
                Assert.False(game.Player.Dead);
                Assert.False(game.Level.levelRestarting);
                Assert.InRange(game.Player.Rect.Left, 0, 10);
                Assert.Equal(1, GameDriver.Field<int>(game.Level, "attempts"));

                // Carried into the wall by a platform, the player keeps its height.
                for (int i = 0; i < 3; i++)
                {
                    // Each frame the player is marked standing and pushed 20 pixels further left,
                    // as a moving platform would; its Y must stay at 887 and not be pushed up or
                    // down.
                    game.Player.Standing = true;
                    game.Player.Position -= new Vector2(20, 0);
                    game.RunOneFrame();
                    Assert.Equal(887, game.Player.Position.Y);
                }
            }
        }

        [Fact]
        public void FallingIntoAnOpenPitKillsAndStartsANewAttempt()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("intro01"))
            {
                // Clearing tiles 4 to 8 in row 16 of foreground layer 1 opens a pit five tiles
                // wide under the run path.
                for (int x = 4; x < 9; x++)
                    game.Level.ForegroundLayers[1].objects[x, 16] = null;
                game.Hold(25, Keys.Right);
                // Frames run until the death or a 300-frame cap.
                for (int frames = 0; !game.Player.Dead && frames < 300; frames++)
                    game.RunOneFrame();
                Assert.True(game.Player.Dead);
                // The death happens over the pit, between tiles 4 and 9, after the player has
                // dropped below row 17.
                Assert.InRange(game.Player.Rect.Center.X, 4 * HyperbolicGame.Tilesize, 9 * HyperbolicGame.Tilesize);
                Assert.True(game.Player.Position.Y > 17 * HyperbolicGame.Tilesize);
                game.Frames(40);
                Assert.False(game.Player.Dead);
                Assert.Equal(128, game.Player.Position.X);
                Assert.Equal(2, GameDriver.Field<int>(game.Level, "attempts"));
            }
        }

        [Fact]
        public void EscapePausesAndResumes()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("intro01"))
            {
                game.Tap(Keys.Escape);
                Assert.True(game.Level.Paused);
                Vector2 position = game.Player.Position;
                // While paused, 30 frames of holding Right must not move the player.
                game.Hold(30, Keys.Right);
                Assert.Equal(position, game.Player.Position);
                game.Tap(Keys.Escape);
                Assert.False(game.Level.Paused);
            }
        }

        [Fact]
        public void PauseRetryStartsANewAttempt()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("intro01"))
            {
                game.Hold(30, Keys.Right);
                game.Tap(Keys.Escape);
                // In the pause menu, one held pad Right moves one step to the retry button, and
                // Enter picks it.
                game.HoldPad(game.ConnectPad(), 10, GameDriver.PadRight);
                game.Tap(Keys.Enter);
                Assert.False(game.Level.Paused);
                game.Frames(5);
                Assert.Equal(128, game.Player.Position.X);
                Assert.Equal(2, GameDriver.Field<int>(game.Level, "attempts"));
            }
        }

        [Fact]
        public void PausingAgainAddsNothingMoreToTheTotals()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("intro01"))
            {
                game.Hold(30, Keys.Right);
                game.Player.Kill();
                game.Frames(40);
                // Pausing adds this run to the totals: the first attempt and the one started after
                // the death make 2.
                game.Tap(Keys.Escape);
                Assert.Equal(2, game.TotalAttemps);
                TimeSpan time = game.TotalPlayTime;
                Assert.True(time > TimeSpan.Zero);
                // These taps resume, pause again and resume; neither total may grow, so the same
                // run is not counted twice.
                game.Tap(Keys.Escape);
                game.Tap(Keys.Escape);
                game.Tap(Keys.Escape);
                Assert.Equal(2, game.TotalAttemps);
                Assert.Equal(time, game.TotalPlayTime);
            }
        }

        [Fact]
        public void PauseQuitReturnsToTheLevelSelectionWithTheMenuSong()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("intro01"))
            {
                game.Tap(Keys.Escape);
                // Three Rights in the pause menu reach the quit button.
                game.Tap(Keys.Right);
                game.Tap(Keys.Right);
                game.Tap(Keys.Right);
                game.Tap(Keys.Enter);
                Assert.Equal(HyperbolicGame.State.LevelSelection, game.GameState);
                // Leaving the level switches back to the menu song.
                Assert.Equal("Menu Melancholy", game.currentSongName);
                Assert.True(game.TotalAttemps > 0);
            }
        }

        [Fact]
        public void LevelShaderGetsThePlayerPosition()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("city07"))
            {
                // city07 names the spotlight shader.
                Assert.Equal("spotlight", game.Level.Shader);
                game.Hold(20, Keys.Right);
                Effect shader = game.Content.Load<Effect>("shaders");
                Assert.Equal("spotlight", shader.CurrentTechnique.Name);
                // The shader gets the player's screen position as a fraction of the screen; adding
                // the camera offset turns level coordinates into screen coordinates, so player X
                // 1000 with camera X -400 gives 600 / Width.
                Vector2 expected = (game.Player.Position + game.Level.Camera.Position) / new Vector2(HyperbolicGame.Width, HyperbolicGame.Height);
                Assert.Equal(expected, shader.Parameters["playerPosition"].GetValueVector2());
            }
        }
    }
}
