/*
 * Base type for moving level objects. It keeps position, size and a collision offset, and builds
 * the collision rectangle from them. It also classifies which side of another rectangle it touches
 * and drives its Animation on a fixed interval. Subclasses supply Update and Draw and may react to
 * collisions with the player or other sprites, while Destroy sets isDying, which Dead exposes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hyperbolic
{
    public abstract class Sprite
    {
        protected const int ANIMATION_INTERVAL = 50;

        protected Texture2D texture;
        protected Animation animation;
        protected float animationTimer;

        protected Vector2 position;

        protected int width;
        protected int height;

        protected int collisionOffsetX;
        protected int collisionOffsetY;

        public bool isOnGround;
        protected bool wasOnGround;

        protected bool carryable;
        protected bool isDying;

        public Vector2 velocity;

        protected Level level;

        public Vector2 Position { get { return position; } set { position = value; } }

        public bool Dead { get { return isDying; } }

        public Level Level { set { level = value; } }

        public Sprite(Vector2 position, int width, int height, Level level)
            : this(position, width, height, 0, 0, level) { }

        public Sprite(Vector2 position, int width, int height, int collisionOffsetX, int collisionOffsetY, Level level)
        {
            this.position = position;
            this.width = width;
            this.height = height;

            this.level = level;

            this.collisionOffsetX = collisionOffsetX;
            this.collisionOffsetY = collisionOffsetY;
        }

        public abstract void Update(GameTime gameTime);
        public abstract void Draw(SpriteBatch spriteBatch);

        public virtual Rectangle Rect
        {
            // Position is truncated to whole pixels and shifted by the collision offset.
            get { return new Rectangle((int)position.X + collisionOffsetX, (int)position.Y + collisionOffsetY, width, height); }
        }

        public bool isOnScreen(int onScreenStartX, int onScreenStartY)
        {
            // Start values are in tiles. The sprite counts as on screen from 2 tiles before the
            // view start to 4 tiles past it plus one screen size.
            return Position.X >= (onScreenStartX - 2) * HyperbolicGame.Tilesize &&
                   Position.X < (onScreenStartX + 4) * HyperbolicGame.Tilesize + HyperbolicGame.Width &&
                   Position.Y >= (onScreenStartY - 2) * HyperbolicGame.Tilesize &&
                   Position.Y < (onScreenStartY + 4) * HyperbolicGame.Tilesize + HyperbolicGame.Height;
        }

        public int Collides(Rectangle otherRect)
        {
            Rectangle myRect = Rect;

            float halfWidths = 0.5f * (myRect.Width + otherRect.Width);
            float halfHeights = 0.5f * (myRect.Height + otherRect.Height);

            float xDist = myRect.Center.X - otherRect.Center.X;
            float yDist = myRect.Center.Y - otherRect.Center.Y;

            // Touching edges count. Center distances are scaled by the other axis's half-sizes, so
            // non-square rectangles split along their diagonals.
            if (Math.Abs(xDist) <= halfWidths && Math.Abs(yDist) <= halfHeights)
            {
                float wy = halfWidths * yDist, xh = halfHeights * xDist;

                // The result tells where this sprite lies relative to the other: TOP when below it
                // (touching with its top), BOTTOM when above, LEFT when to its left, RIGHT when to
                // its right. For two 64x64 rectangles with this one centered 60 px higher, wy =
                // -3840 and xh = 0, giving BOTTOM.
                if (wy > xh)
                {
                    return (wy > -xh) ? Collision.TOP : Collision.LEFT;
                }
                else
                {
                    return (wy > -xh) ? Collision.RIGHT : Collision.BOTTOM;
                }
            }

            return Collision.NONE;
        }

        public virtual void Destroy()
        {
            isDying = true;
        }

        public void Revive()
        {
            isDying = false;
        }

        public virtual void OnPlayerCollision(int collision, Player player) { }
        public virtual void OnSpriteCollision(int collision, Sprite otherSprite) { }

        protected void UpdateAnimation(GameTime gameTime)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            animationTimer += delta;

            if (animationTimer > ANIMATION_INTERVAL)
            {
                // Leftover time is dropped rather than carried over. At 60 frames per second the
                // animation therefore steps every 4 frames, about 67 ms, not every 50 ms.
                animationTimer = 0;
                animation.Update();
            }
        }
    }
}
