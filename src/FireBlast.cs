/*
 * A fire-column hazard fixed at an apex point that repeatedly shrinks to nothing and grows back to
 * 128 pixels in 32-pixel steps. Update uses two millisecond timers. fireTimer holds the column at
 * either extreme for fireInterval ms, and moveTimer spaces each step MOVE_INTERVAL ms apart. Each
 * step also shifts the animation frame by one. When the column is not upside down, each step also
 * moves position, so the top edge moves while the bottom stays put. OnPlayerCollision kills the
 * player only while the column has any height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Hyperbolic
{
    public class FireBlast : Sprite
    {
        /// <summary>
        /// Milliseconds between successive 32-pixel steps.
        /// </summary>
        const int MOVE_INTERVAL = 50;

        int fireInterval;
        Vector2 apex;
        bool upsideDown;
        float fireTimer;
        float moveTimer;
        bool rising;

        public FireBlast(Vector2 apex, int delay, bool upsideDown, int fireInterval, Level level)
            : base(apex, 64, 128, level)
        {
            this.apex = apex;
            this.upsideDown = upsideDown;
            this.fireInterval = fireInterval;
            position = apex;
            // A negative start adds the initial delay to the first hold: with delay 1000 and
            // fireInterval 2000, the first step comes after about 3000 ms.
            fireTimer = -delay;
           
            texture = level.LoadTexture("Sprites/fire_blast");

            // Because rising starts false, the first movement after the hold is a shrinking step.
            animation = new Animation(texture, 5, 0, 64, 128);
        }
        public override void OnPlayerCollision(int collision, Player player)
        {
            if(height > 0)
                player.Kill();
        }
        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (fireTimer > fireInterval)
            {
                if (moveTimer > MOVE_INTERVAL)
                {
                    moveTimer = 0;
                    if (rising)
                    {
                        if (!upsideDown)
                            position.Y -= 32;
                        height += 32;
                        animation.CurrentFrame--;
                        if (height >= 128)
                        {
                            rising = false;
                            // Resetting here starts a new hold at full height before the column
                            // shrinks again.
                            fireTimer = 0;
                        }
                    }
                    else
                    {
                        if (!upsideDown)
                            position.Y += 32;
                        height -= 32;
                        animation.CurrentFrame++;
                        if (height <= 0)
                        {
                            rising = true;
                            // Resetting here starts a new hold at zero height before the column
                            // grows again.
                            fireTimer = 0;
                        }
                    }
                }
                else
                {
                    moveTimer += elapsed;
                }
            }
            else
            {
                fireTimer += elapsed;
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            // The image is always drawn at apex rather than at position; the changing frame is
            // what shows the column's size.
            animation.Draw(spriteBatch, apex, Color.White, 0f, Vector2.Zero, upsideDown ? SpriteEffects.FlipVertically : SpriteEffects.None, 0f);

        }
    }
}
