/*
 * Checks collision at three levels: tile lookups by grid cell in a loaded level, how special
 * blocks react to the side the player hits them from, and the rectangle helpers Collides and
 * GetIntersectionDepth. The level tests start a real game through GameDriver, while the geometry
 * tests need no game. Private player flags such as isBouncing and boostValue are read by
 * reflection through GameDriver.Field.
 */
using Hyperbolic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Hyperbolic.Tests
{
    public class CollisionTests
    {
        /// <summary>
        /// A do-nothing 64 by 64 sprite at the given position, so Collides can be tried on bare
        /// rectangles without a level.
        /// </summary>
        class Box : Sprite
        {
            public Box(int x, int y) : base(new Vector2(x, y), 64, 64, null) { }
            public override void Update(GameTime gameTime) { }
            public override void Draw(SpriteBatch spriteBatch) { }
        }

        [Fact]
        public void GetCollisionAroundAndInsideTheLevel()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                Level level = game.Open("intro01");
                // Column -1 and column 32, one past the last column of the 32-wide intro01, both
                // read as solid, while a row above the top reads as passable.
                Assert.Equal(Blocks.Solid, level.GetCollision(-1, 5));
                Assert.Equal(Blocks.Solid, level.GetCollision(32, 5));
                Assert.Equal(Blocks.Passable, level.GetCollision(5, -1));
                Assert.Equal(Blocks.Passable, level.GetCollision(5, 5));
                Assert.Equal(Blocks.Solid, level.GetCollision(5, 16));

                // The lookup has a side effect: asking for row 20 returns Death and sets
                // isFallingIntoDeath, which was still false after the row 19 lookup.
                Assert.Equal(Blocks.Passable, level.GetCollision(5, 19));
                Assert.False(game.Player.isFallingIntoDeath);
                Assert.Equal(Blocks.Death, level.GetCollision(5, 20));
                Assert.True(game.Player.isFallingIntoDeath);

                // Layer 0 answers first unless it is empty or passable; then the later layers do.
                level.ForegroundLayers[0].objects[5, 16] = new GameObject(0, Blocks.Passable);
                // A Death tile in layer 0 decides the result at (6, 16), and a Bounce tile placed
                // only in layer 3 decides it at (7, 5).
                level.ForegroundLayers[0].objects[6, 16] = new GameObject(0, Blocks.Death);
                level.ForegroundLayers[3].objects[7, 5] = new GameObject(0, Blocks.Bounce);
                Assert.Equal(Blocks.Solid, level.GetCollision(5, 16));
                Assert.Equal(Blocks.Death, level.GetCollision(6, 16));
                Assert.Equal(Blocks.Bounce, level.GetCollision(7, 5));
            }
        }

        [Fact]
        public void SpecialBlocksActFromAboveAndAreSolidFromTheSide()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                game.Open("intro01");
                Player player = game.Player;
                Vector2 depth = new Vector2(10, 5);

                // Every side test uses depth (10, 5). A Bounce block hit from the side is Solid
                // and leaves isBouncing false; hit from BOTTOM it returns Bounce and sets the
                // flag.
                Assert.Equal(Blocks.Solid, Blocks.OnPlayerCollision(0, 0, Blocks.Bounce, Collision.LEFT, depth, player));
                Assert.False(GameDriver.Field<bool>(player, "isBouncing"));
                Assert.Equal(Blocks.Bounce, Blocks.OnPlayerCollision(0, 0, Blocks.Bounce, Collision.BOTTOM, depth, player));
                Assert.True(GameDriver.Field<bool>(player, "isBouncing"));

                // Boost blocks also act only on BOTTOM hits, setting boostValue to -5000 for
                // BoostLeft and 5000 for BoostRight; RIGHT and TOP hits return Solid.
                Assert.Equal(Blocks.Solid, Blocks.OnPlayerCollision(0, 0, Blocks.BoostLeft, Collision.RIGHT, depth, player));
                Assert.False(GameDriver.Field<bool>(player, "isBoosting"));
                Assert.Equal(Blocks.BoostLeft, Blocks.OnPlayerCollision(0, 0, Blocks.BoostLeft, Collision.BOTTOM, depth, player));
                Assert.Equal(-5000, GameDriver.Field<float>(player, "boostValue"));
                Assert.Equal(Blocks.Solid, Blocks.OnPlayerCollision(0, 0, Blocks.BoostRight, Collision.TOP, depth, player));
                Assert.Equal(Blocks.BoostRight, Blocks.OnPlayerCollision(0, 0, Blocks.BoostRight, Collision.BOTTOM, depth, player));
                Assert.Equal(5000, GameDriver.Field<float>(player, "boostValue"));

                // A side hit on Sticky returns Solid and zeroes horizontal velocity and
                // acceleration, here starting from 300 and 5000.
                player.velocity.X = 300;
                player.acceleration = 5000;
                Assert.Equal(Blocks.Solid, Blocks.OnPlayerCollision(0, 0, Blocks.Sticky, Collision.LEFT, depth, player));
                Assert.Equal(0, player.velocity.X);
                Assert.Equal(0, player.acceleration);

                // A Death block hit from BOTTOM with depth (3, 20) is reported as Death but does
                // not kill; the LEFT hit with depth (10, 5) does.
                Assert.Equal(Blocks.Death, Blocks.OnPlayerCollision(0, 0, Blocks.Death, Collision.BOTTOM, new Vector2(3, 20), player));
                Assert.False(player.Dead);
                Blocks.OnPlayerCollision(0, 0, Blocks.Death, Collision.LEFT, depth, player);
                Assert.True(player.Dead);
            }
        }

        [Fact]
        public void RunningIntoTheDeathPitKills()
        {
            using (HyperbolicGame game = GameDriver.StartLevel("city03"))
            {
                // Running right for 100 frames must end in death with x between 768 (13 * 64 - 64)
                // and 1024 (16 * 64).
                game.Hold(100, Keys.Right);
                Assert.True(game.Player.Dead);
                Assert.InRange(game.Player.Position.X, 13 * 64 - 64, 16 * 64);
            }
        }

        /// <summary>
        /// Box sits at (100, 100) and the other rectangle is offset by (dx, dy). At an offset of 64
        /// the edges just touch and still count as LEFT; at 65 a one-pixel gap gives NONE.
        /// </summary>
        [Theory]
        [InlineData(0, -60, Collision.TOP)]
        [InlineData(0, 60, Collision.BOTTOM)]
        [InlineData(-60, 0, Collision.RIGHT)]
        [InlineData(64, 0, Collision.LEFT)]
        [InlineData(65, 0, Collision.NONE)]
        public void CollidesNamesTheSideOfTheOtherRectangle(int dx, int dy, int side)
        {
            Assert.Equal(side, new Box(100, 100).Collides(new Rectangle(100 + dx, 100 + dy, 64, 64)));
        }

        [Fact]
        public void IntersectionDepthPushesApartAndIsZeroWhenOnlyTouching()
        {
            // Against (50, 10) the overlap is 64 - 50 = 14 across and 64 - 10 = 54 down, so a is
            // pushed left and up; swapping the rectangles flips both signs, and edges that merely
            // touch give zero.
            Rectangle a = new Rectangle(0, 0, 64, 64);
            Assert.Equal(new Vector2(-14, -54), a.GetIntersectionDepth(new Rectangle(50, 10, 64, 64)));
            Assert.Equal(new Vector2(14, 54), new Rectangle(50, 10, 64, 64).GetIntersectionDepth(a));
            Assert.Equal(Vector2.Zero, a.GetIntersectionDepth(new Rectangle(64, 0, 64, 64)));
        }
    }
}
