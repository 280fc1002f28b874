/*
 * A coin with its own HUD slot. On first contact it spawns a flash and flies up and left each
 * frame. Once its screen Y rises above the slot's, it records itself in level.ScantCoinsCollected
 * at its index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Hyperbolic
{
    public class ScantCoin : Sprite, ICollectable
    {
        int index;
        bool collecting;
        Vector2 iconPosition;
        Vector2 direction;
        bool collected;
        public bool Collected
        {
            get { return collected; }
        }

        public ScantCoin(Vector2 position, int index, Level level) : base (position, 64, 64, level)
        {
            animation = new Animation(level.LoadTexture("Sprites/s_coin"), 12, 0, 64, 64);
            this.index = index;
            // Slots are 30 pixels apart, e.g. index 2 gives (68, 30); only the Y is compared.
            iconPosition = new Vector2(index * 30 + 8, 30);
        }

        public override void OnPlayerCollision(int collision, Player player)
        {
            // The guard stops repeated overlaps from restarting the flight or adding flashes.
            if (!collecting)
            {
                collecting = true;
                direction = new Vector2(-0.5f, -0.6f);
                level.GFXEffects.Add(new GFXEffect(position, level.LoadTexture("Sprites/star_flash"), 4, 64, 64));
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (collecting)
            {
                // Moves a fixed (−10, −12) pixels per update, independent of frame time.
                position += direction * 20;
                if (position.Y + level.Camera.Position.Y < iconPosition.Y)
                {
                    collected = true;
                    level.ScantCoinsCollected[index] = true;
                }
            }
            UpdateAnimation(gameTime);

        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, position);
        }
    }
}
