/*
 * A star collectible. Each player contact marks it collected, adds one star to the player, and
 * spawns a flash effect and a sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Hyperbolic
{
    public class Star : Sprite, ICollectable
    {
        bool collected;
        public bool Collected
        {
            get { return collected; }
        }

        public Star(Vector2 position, Level level)
            : base(position, 64, 64, level)
        {
            animation = new Animation(level.LoadTexture("Sprites/star"), 4, 0, 64, 64);
        }

        public override void OnPlayerCollision(int collision, Player player)
        {
            collected = true;
            // Going through the Stars setter applies its wrap at 100 and the bonus life.
            player.Stars += 1;
            level.GFXEffects.Add(new GFXEffect(position, level.LoadTexture("Sprites/star_flash"), 4, 64, 64));
            level.SoundEffects["collect_star"].Play(0.4f, 0, 0.8f);
        }

        public override void Update(GameTime gameTime)
        {
            UpdateAnimation(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, position);
        }
    }
}
