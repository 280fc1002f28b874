/*
 * Models a platform of whole 64 px tiles that shuttles between its start position and a point
 * movingInterval tiles away. It moves horizontally at a varying speed or vertically at a fixed 200
 * px/s. A top contact reported through OnPlayerCollision marks the player as standing. In
 * horizontal mode, the next Update then shifts the player by the same step as the platform before
 * clearing the mark.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Hyperbolic
{
    public class MovingPlatform : Sprite
    {
        public const int VERTICAL = 0;
        public const int HORIZONTAL = 1;
        private int movingDirection;
        private int movingInterval;
        private bool playerStanding;
        private Vector2 startPos;
        private int tileWidth;

        /// <summary>
        /// Unit axis of motion whose sign flips at each end of the track.
        /// </summary>
        private Vector2 direction;

        public MovingPlatform(Vector2 position, int movingDirection,
                    int movingInterval, Texture2D texture, int width, Level level) 
          : base(position, width * 64, 64, level)
        {
            this.texture = texture;

            tileWidth = width;
            this.movingDirection = movingDirection;
            this.movingInterval = movingInterval;

            startPos = position;

            if (movingDirection == VERTICAL)
            {
                direction = new Vector2(0, 1);
            }
            else
            {
                direction = new Vector2(1, 0);
            }
        }

        /// <summary>
        /// Only a Collision.TOP contact is handled: the player is set so its bottom rests on the
        /// platform top, and it is carried on the next Update.
        /// </summary>
        public override void OnPlayerCollision(int collision, Player player)
        {
  
                if (collision == Collision.TOP)
                {
                player.Position = new Vector2(player.Position.X,
                            position.Y - player.Rect.Height );
                player.Standing = true;

                    player.isOnGround = true;
                // Read and cleared at the end of Update, so the player is carried only while a
                // collision is reported between updates.
                playerStanding = true;

                }
         
           
        }


        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (movingDirection == HORIZONTAL)
            {
                float maxX = startPos.X + movingInterval * HyperbolicGame.Tilesize;
                // Half the track length; the speed depends on how far the platform's offset is
                // from this point.
                float mitte = (maxX - startPos.X) / 2;
                //relativ konst. v, bis x=mitte
                float v = MathHelper.Clamp(10000.0f / Math.Abs(mitte - (position.X - startPos.X)),30.0f, 250.0f);
                if (position.X > maxX ||
                            position.X < startPos.X)
                {
                    // The flip happens once the platform is already past an end, so it can
                    // overshoot by up to one frame's step before turning back.
                    direction.X *= -1;
                }

                position.X += v * elapsed * direction.X;

                if (playerStanding)
                {
                    level.player.Position = new Vector2(
                                level.player.Position.X +
                                    v * elapsed * direction.X,
                              level.player.Position.Y);
                }
            }
            else
            {

                if (position.Y > startPos.Y + movingInterval * HyperbolicGame.Tilesize ||
                            position.Y < startPos.Y)
                {
                    direction.Y *= -1;

                }

                position.Y += 200.0f * elapsed * direction.Y;
            }
            playerStanding = false;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < tileWidth; i++)
            {
                spriteBatch.Draw(texture, new Rectangle(
                        (int)position.X + i * 64,
                        (int)position.Y,
                        64,
                        64), Color.White);
            }
        }
    }
}
