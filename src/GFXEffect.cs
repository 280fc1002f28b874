/*
 * A visual effect that plays a sprite-sheet animation, optionally after a delay. The four
 * constructors choose between two Animation constructors, one of which takes rowIndex and
 * startFrame, and decide whether a delay is set. Without a delay, delay stays 0 and the animation
 * advances from the first update. Done mirrors the animation's Repeated flag, so an owner can poll
 * it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Hyperbolic
{
    public class GFXEffect : Sprite
    {
        float delay;
        float delayTimer;
        public bool Done
        {
            get
            {
                return animation.Repeated;
            }
        }

        public GFXEffect(Vector2 position, Texture2D texture, int frameCount, int frameWidth, int frameHeight)
            : base(position, texture.Width, texture.Height, null)
        {
            animation = new Animation(texture, frameCount, 0, frameWidth, frameHeight);           
        }
        public GFXEffect(Vector2 position, Texture2D texture, int rowIndex, int frameCount,int startFrame, int frameWidth, int frameHeight)
            : base(position, texture.Width, texture.Height, null)
        {
            animation = new Animation(texture, rowIndex, frameCount, startFrame, frameWidth, frameHeight);
        }

        public GFXEffect(Vector2 position, Texture2D texture, int frameCount, int frameWidth, int frameHeight, float delay)
            : base(position, texture.Width, texture.Height, null)
        {
            animation = new Animation(texture, frameCount, 0, frameWidth, frameHeight);
            this.delay = delay;
        }
        public GFXEffect(Vector2 position, Texture2D texture, int rowIndex, int frameCount, int startFrame, int frameWidth, int frameHeight, float delay)
            : base(position, texture.Width, texture.Height, null)
        {
            animation = new Animation(texture, rowIndex, frameCount, startFrame, frameWidth, frameHeight);
            this.delay = delay;
        }
        public override void Update(GameTime gameTime)
        {
            if (delayTimer < delay)
            {
                // Milliseconds is the integer millisecond component, so fractions are dropped: a
                // 16.67 ms frame adds only 16.
                delayTimer += gameTime.ElapsedGameTime.Milliseconds;
            }
            else
            {
                UpdateAnimation(gameTime);
            }

        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, position, Color.White, false);

        }
    }
}
