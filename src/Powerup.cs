/*
 * A collectible powerup that spins in place. On player contact it marks itself collected, triggers
 * its effect and plays a sound. Only the speed boost type gets an animation and an effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hyperbolic
{
    public class Powerup : Sprite, ICollectable
    {
        public const int TYPE_SPEED_BOOST = 0;
        int type;
        float rotation;
        bool collected;
        public bool Collected
        {
            get { return collected; }
        }

        public Powerup(int type, Vector2 position, Level level) : base(position, 64, 64, level)
        {
            this.type = type;

            if (type == TYPE_SPEED_BOOST)
            {
                animation = new Animation(level.LoadTexture("Sprites/powerup_speed_boost"), 1, 0, 64, 64);
            }
        }

        public override void OnPlayerCollision(int collision, Player player)
        {
            collected = true;
            if (this.type == TYPE_SPEED_BOOST)
            {
                player.SpeedBoost();
            }
            level.SoundEffects["powerup_collected"].Play(0.7f, 0, 0);
        }

        public override void Update(GameTime gameTime)
        {
            UpdateAnimation(gameTime);

            // Spins at 10 radians per second; Draw rotates around (32, 32), the middle of a 64 by
            // 64 frame.
            rotation += (float)gameTime.ElapsedGameTime.TotalSeconds * 10;


        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, position, Color.White, rotation, new Vector2(32, 32), SpriteEffects.None, 1.0f);
        }
    }
}
