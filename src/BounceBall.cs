/*
 * Makes a ball that hops in place: it waits one second after landing, then calls Jump with no
 * horizontal speed. The base physics runs first in Update, so landing is read from this frame's
 * collision result.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hyperbolic
{
    public class BounceBall : BasicSprite
    {
        private float JUMP_COOLDOWN = 1.0f;

        private int bounceHeight;
        private float delay;

        public BounceBall(Vector2 position, Level level)
            : base(position, 64, 64, new Animation(level.LoadTexture("Sprites/ball" + level.game.CurrentWorldIndex), new Point(0, 0), 64, 64), level)
        {
            Gravity = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Landing counts only while falling (velocity.Y > 0), so the ground contact at the
            // start of a jump does not end it.
            if (isOnGround && isJumping && velocity.Y > 0)
            {
                isJumping = false;
                jumpCooldown = 0;
            }

            if (!isJumping)
            {
                if (jumpCooldown < JUMP_COOLDOWN)
                {
                    jumpCooldown += delta;
                }
                else
                {
                    isJumping = true;
                    Jump(0, -3000, 0.6f);
                }
            }
        }
    }
}
