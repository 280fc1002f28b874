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
            float ground = game.Player.Position.Y;
            GameDriver.Press(Keys.Space);
            int frames = 0;
            game.RunOneFrame();
            while (game.Player.Position.Y < ground && frames < 300)
            {
                game.RunOneFrame();
                frames++;
            }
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
                Assert.InRange(JumpFrames(game), 40, 80);
                Assert.Equal(887, player.Position.Y);

                GameDriver.Press(Keys.Down);
                game.RunOneFrame();
                Assert.Equal(62, player.Rect.Height);
                GameDriver.Press();

                game.Hold(150, Keys.Right);
                Assert.True(player.Position.X > 1000, player.Position.ToString());
                Assert.True(game.Level.Camera.Position.X < 0);
                Assert.Equal(1, GameDriver.Field<int>(game.Level, "attempts"));
                Assert.True(GameDriver.Field<float>(game.Level, "levelTimer") > 2000);
            }
        }
    }
}
