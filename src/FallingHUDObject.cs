/*
 * A HUD icon that drops under gravity and bounces off a fixed floor Y for three seconds, then
 * freezes in place until LeaveScreen sends it away in a straight line. The constructor starts it
 * falling with isJumping set, so the first descent is treated as airborne. Update keeps it
 * bouncing by relaunching it with the negated landing speed each time it reaches the floor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Hyperbolic
{
    public class FallingHUDObject : BasicSprite
    {
        /// <summary>
        /// Y coordinate at which a downward-moving icon counts as landed.
        /// </summary>
        float floor;
        /// <summary>
        /// Seconds counted only during the bouncing phase.
        /// </summary>
        float time = 0;
        public FallingHUDObject(Vector2 position,float floor, Texture2D texture, int width, int height, Level level)
            : base(position, width, height, null, level)
        {
            this.texture = texture;
            this.floor = floor;
            Gravity = true;
            IgnoreSolidObjects = true;
            isJumping = true;
            
        }

        public void LeaveScreen(Vector2 direction)
        {
            MovingHorizontally = true;
            MovingVertically = true;
            MovingSpeed = 50;
            MovingDirection = direction;
            // Turning gravity off is what lets Update's else branch call base.Update after three
            // seconds; while Gravity is still true, the frozen icon never moves.
            Gravity = false;
        }

        public override void Update(GameTime gameTime)
        {
            // After three seconds the icon stops bouncing and stays put until LeaveScreen sends it off.
            if (time < 3)
            {
                base.Update(gameTime);
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                time += elapsed;
                // Cleared every frame, so isOnGround is true only on the frame a landing is
                // detected.
                isOnGround = false;
                if (position.Y >= floor && isJumping && velocity.Y > 0)
                {
                    isJumping = false;
                    isOnGround = true;
                }
                if (!isJumping)
                {
                    // For example, landing with velocity.Y = 500 calls Jump(0, -500, 0.2).
                    Jump(0, -velocity.Y, 0.0004f * velocity.Y);
                }
            }
            else if (!Gravity)
            {
                base.Update(gameTime);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, new Rectangle((int)position.X, (int)position.Y, width, height), Color.White);
        }
    }
}
