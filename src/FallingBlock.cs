/*
 * A 64x64 platform that the player can land on and that starts to fall shortly after being stood
 * on. OnPlayerCollision snaps a player who is coming down from above onto its top and sets
 * playerStanding. Update then runs down fallingTimer and afterwards turns on BasicSprite gravity.
 * playerStanding is only ever set to true, so once triggered the block keeps falling.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Hyperbolic
{
    public class FallingBlock : BasicSprite
    {
        bool playerStanding;
        /// <summary>
        /// Delay in seconds between the first landing and the block starting to fall.
        /// </summary>
        float fallingTimer = 0.1f;

        public FallingBlock(Vector2 position, Level level)
            : base(position, 64, 64, new Animation(level.game.Content.Load<Texture2D>("Textures/Sprites/falling_block"), 1, 0, 64, 64), level)
        {
            IgnoreSolidObjects = true;
        }
        
        public override void OnPlayerCollision(int collision, Player player)
        {
            // Only a landing counts: the collision must be on the block's top and the player must
            // be moving downward (positive Y).
            if (collision == Collision.TOP && player.velocity.Y > 0)
            {
                // Puts the player's bottom edge exactly on the block's top edge.
                player.Position = new Vector2(player.Position.X, position.Y - player.Rect.Height);
                player.Standing = true;
                player.isOnGround = true;
                playerStanding = true;
                player.isOnPlatform = true;
            }
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (playerStanding)
            {
                // At 60 frames per second (about 0.0167 s each), the countdown reaches zero after
                // roughly six frames, and gravity is switched on the frame after that.
                if (fallingTimer > 0)
                {
                    fallingTimer -= elapsed;
                }
                else
                {
                    Gravity = true;
                }
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, position);
        }
    }
}
