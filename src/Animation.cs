/*
 * Steps through frames of a sprite-sheet texture and draws the current frame's source rectangle,
 * optionally with a second texture layered on the same rectangle. A frame number maps to a column
 * and row of equally sized cells. Update first builds the rectangle for the current frame, then
 * advances or rewinds the counter, wrapping to startFrame and setting repeated. With PlayOnce, the
 * first wrap freezes playback until Reset, and the single-cell constructor never advances.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hyperbolic
{
    public class Animation
    {
        private Texture2D texture;
        private Texture2D texture2;
        private Rectangle rect;
        private int currentFrame;
        private int frameCount;
        private int rowCount;
        private int rowIndex;
        private int startFrame;
        private int frameWidth;
        private int frameHeight;
        private bool repeated;
        private bool singleFrame;
        private bool multiRow;

        public Texture2D SecondaryTexture { get { return texture2; } set { texture2 = value; } }

        public int CurrentFrame
        {
            get { return currentFrame; }
            set
            {
                currentFrame = value;

                // In the multi-row mapping the column is frame % frameCount and the row is frame /
                // frameCount. With frameCount 4, frame 6 selects column 2, row 1.
                rect = new Rectangle(currentFrame % frameCount * frameWidth, currentFrame / frameCount * frameHeight, frameWidth, frameHeight);
            }
        }

        public bool Repeated { get { return repeated; } set { repeated = value; } }
        public bool PlayOnce { get; set; }
        public bool Reverse { get; set; }
        public bool ManualLoop { set { singleFrame = value; } }

        public Animation(Texture2D texture, int frameCount, int startFrame, int frameWidth, int frameHeight)
            : this(texture, 0, frameCount, startFrame, frameWidth, frameHeight) { }

        /// <summary>
        /// A single-row strip holds frames startFrame through startFrame + frameCount - 1 on row
        /// rowIndex. The column is frame % (frameCount + startFrame), which leaves those frames
        /// unchanged: startFrame 2 and frameCount 3 use columns 2, 3 and 4.
        /// </summary>
        public Animation(Texture2D texture, int rowIndex, int frameCount, int startFrame, int frameWidth, int frameHeight)
        {
            this.texture = texture;
            this.frameHeight = frameHeight;
            this.frameWidth = frameWidth;
            this.frameCount = frameCount;
            this.startFrame = startFrame;
            this.rowIndex = rowIndex;

            currentFrame = startFrame;
            rowCount = 1;

            rect = new Rectangle(currentFrame % (frameCount + startFrame) * frameWidth, rowIndex * frameHeight, frameWidth, frameHeight);
        }

        public Animation(Texture2D texture, int frameCount, int rowCount, int startFrame, int frameWidth, int frameHeight, bool multiRow)
        {
            this.texture = texture;
            this.frameHeight = frameHeight;
            this.frameWidth = frameWidth;
            this.frameCount = frameCount;
            this.rowCount = rowCount;
            this.startFrame = startFrame;

            currentFrame = startFrame;

            rect = new Rectangle(currentFrame % frameCount * frameWidth, currentFrame / frameCount * frameHeight, frameWidth, frameHeight);

            this.multiRow = true;
        }

        /// <summary>
        /// Shows one fixed cell at framePos, counted in cells. repeated starts true, and
        /// singleFrame keeps Update from moving the frame.
        /// </summary>
        public Animation(Texture2D texture, Point framePos, int frameWidth, int frameHeight)
        {
            this.texture = texture;

            rect = new Rectangle(framePos.X * frameWidth, framePos.Y * frameHeight, frameWidth, frameHeight);
            singleFrame = true;
            repeated = true;
        }

        /// <summary>
        /// Clearing repeated lets a PlayOnce animation run again. The rectangle keeps the old frame
        /// until the next Update.
        /// </summary>
        public void Reset()
        {
            currentFrame = startFrame;
            repeated = false;
        }

        public void Update()
        {
            // singleFrame, which ManualLoop also sets, halts playback. Otherwise the animation
            // runs unless it has already wrapped while PlayOnce is set.
            if (!singleFrame && (!repeated || !PlayOnce))
            {
                // The rectangle is built before the counter moves, so each Update shows the frame
                // that was current when it was called.
                if (multiRow)
                {
                    rect = new Rectangle(currentFrame % frameCount * frameWidth, currentFrame / frameCount * frameHeight, frameWidth, frameHeight);
                }
                else
                {
                    rect = new Rectangle(currentFrame % (frameCount + startFrame) * frameWidth, rowIndex * frameHeight, frameWidth, frameHeight);
                }

                if (Reverse)
                {
                    currentFrame--;
                    // Reverse wraps once past the last of frameCount * rowCount frames down from
                    // startFrame, which needs frames below startFrame to exist.
                    if (currentFrame < startFrame - (frameCount * rowCount - 1))
                    {
                        currentFrame = startFrame;
                        repeated = true;
                    }
                }
                else
                {
                    currentFrame++;
                    // With startFrame 0, frameCount 4 and rowCount 1, the counter goes 0, 1, 2, 3.
                    // The return to 0 marks one full pass by setting repeated.
                    if (currentFrame > startFrame + (frameCount * rowCount - 1))
                    {
                        currentFrame = startFrame;
                        repeated = true;
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position)
        {
            Draw(spriteBatch, position, Color.White, false);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, bool flip)
        {
            spriteBatch.Draw(texture, position, rect, color, 0, Vector2.Zero, 1.0f, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);

            if (SecondaryTexture != null)
                spriteBatch.Draw(SecondaryTexture, position, rect, color, 0, Vector2.Zero, 1.0f, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
        }

        /// <summary>
        /// Unlike the other overloads, this one draws only the main texture and never
        /// SecondaryTexture.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            spriteBatch.Draw(texture, position, rect, color, rotation, origin, 1.0f, effects, layerDepth);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            spriteBatch.Draw(texture, position, rect, color, rotation, origin, scale, effects, layerDepth);

            if (SecondaryTexture != null)
                spriteBatch.Draw(SecondaryTexture, position, rect, color, rotation, origin, scale, effects, layerDepth);
        }
    }
}
