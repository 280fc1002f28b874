/*
 * Follows the player with a dead zone. The camera holds a translation, the negative of the view's
 * top-left. When the player's screen position leaves a band, it sets a target that puts the player
 * back on the band edge, clamped to the level bounds. Each Update eases position toward that
 * target and shifts scrolling background layers for parallax, and GetMatrix turns position into
 * the drawing transform.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hyperbolic
{
    public class Camera
    {
        private float timeElapsed;
        private Vector2 position;
        private Vector2 targetPosition;
        private Level level;

        public Vector2 Position { get { return position; } set { position = value; } }

        public bool VerticalScrolling { get; set; }
        public float ScrollingSpeed { get; set; }

        /// <summary>
        /// The band runs horizontally from about 37% to 50% of the screen width, and vertically
        /// from about 22% to 56% of the height.
        /// </summary>
        private int ScrollPosXLeft = (int)(HyperbolicGame.Width / 2.67);
        private int ScrollPosXRight = HyperbolicGame.Width / 2;
        private int ScrollPosYUp = (int)(HyperbolicGame.Height / 4.5);
        private int ScrollPosYDown = (int)(HyperbolicGame.Height / 1.8);

        public Camera(Level level)
        {
            this.level = level;
            // Reset runs here while VerticalScrolling is still false, so only later Reset calls
            // apply the vertical start.
            Reset();
        }

        public void Reset()
        {
            timeElapsed = 0;
            position.X = 0;

            if (VerticalScrolling)
            {
                position.Y = -level.sizeY * HyperbolicGame.Tilesize;
            }
        }

        public void Update(GameTime gameTime)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector2 playerRecPos = level.player.Position + position;

            float xPos = position.X;

            if (playerRecPos.X > ScrollPosXRight)
            {
                // Clamped between -(level width - screen width) and 0, so the view never shows
                // space beyond either end of the level.
                targetPosition.X = MathHelper.Clamp(-level.player.Position.X + ScrollPosXRight, -level.sizeX * HyperbolicGame.DrawingTilesize + HyperbolicGame.Width, 0);
            }
            else if (playerRecPos.X < ScrollPosXLeft)
            {
                targetPosition.X = MathHelper.Clamp(-level.player.Position.X + ScrollPosXLeft, -level.sizeX * HyperbolicGame.DrawingTilesize + HyperbolicGame.Width, 0);
            }

            if (playerRecPos.Y > ScrollPosYDown)
            {
                targetPosition.Y = MathHelper.Clamp(-level.player.Position.Y + ScrollPosYDown, -level.sizeY * HyperbolicGame.DrawingTilesize + HyperbolicGame.Height, 0);
            }
            else if (playerRecPos.Y < ScrollPosYUp)
            {
                targetPosition.Y = MathHelper.Clamp(-level.player.Position.Y + ScrollPosYUp, -level.sizeY * HyperbolicGame.DrawingTilesize + HyperbolicGame.Height, 0);
            }


            // Closes four times the remaining gap per second. A 100 px gap at 60 frames per second
            // closes about 6.7 px this frame, and the step slows as the gap shrinks.
            Vector2 move = new Vector2(targetPosition.X - position.X, targetPosition.Y - position.Y) * 4;

            position += move * (float)gameTime.ElapsedGameTime.TotalSeconds;
            position = new Vector2((float)Math.Round(position.X), (float)Math.Round(position.Y));

            for (int i = 0; i < level.BackgroundLayers.Length; i++)
            {
                // layer is a copy of the struct, so changes are written through the array index.
                BackgroundLayer layer = level.BackgroundLayers[i];
                if (layer.Scrolling)
                {
                    float scrollSpeed = layer.ScrollingSpeed;
                    if (layer.AutoScroll)
                        level.BackgroundLayers[i].OffsetX -= scrollSpeed;
                    else
                        level.BackgroundLayers[i].OffsetX -= (xPos - position.X) * scrollSpeed;

                    // Wraps back to 0 once a full texture width has scrolled past.
                    if (level.BackgroundLayers[i].OffsetX < -layer.Texture.Width)
                        level.BackgroundLayers[i].OffsetX = 0;
                }
            }
        }

        public Matrix GetMatrix()
        {
            return Matrix.CreateTranslation(new Vector3(position, 0));
        }
    }
}
