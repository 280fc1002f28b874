/*
 * Gives level sprites tile-based physics. Each Update runs either normal physics (patrol movement,
 * gravity, a timed jump curve, pixel rounding and push-out from tiles) or, once dying, a fixed arc
 * that ignores tiles, and then advances the animation. HandleCollisions sets isOnGround, which
 * DoJump reads on the next frame to start a jump's timer. HandleCollisions also flips the
 * horizontal direction at walls and, with StayOnLedge, at drops. Touching the player kills it
 * unless this sprite is dying.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hyperbolic
{
    public class BasicSprite : Sprite
    {
        private const float MAX_FALL_SPEED = 900;
        private const float GRAVITY_ACCELERATION = 3500;

        public bool Gravity { get; set; }

        public bool MovingHorizontally { get; set; }
        public bool MovingVertically { get; set; }

        public bool StayOnLedge { get; set; }
        public bool IgnoreSolidObjects { get; set; }

        public float MovingSpeed { get; set; }
        protected Vector2 direction = new Vector2(-1, 0);
        public Vector2 MovingDirection { get { return direction; } set { direction = value; } }

        public bool FaceDirection { get; set; }

        protected bool isJumping;
        protected float jumpTime;
        protected float jumpCooldown;
        private float jumpWidth;
        private float maxJumpTime;
        private float jumpLaunchVelocity;

        private int hp;
        public string DyingSoundEffect { get; set; }
        private float dyingTime;
        private bool hitFlashing;

        /// <summary>
        /// Any assignment starts a one-frame black flash, even one that raises HP. Reaching zero or
        /// less calls Destroy.
        /// </summary>
        public int HP { 
            get { return hp; }

            set
            {
                hp = value;
                hitFlashing = true;
                if (hp <= 0)
                    Destroy();
            }
        }

        public BasicSprite(Vector2 position, int width, int height, Animation animation, Level level)
            : this(position, width, height, 0, 0, animation, level) { }

        public BasicSprite(Vector2 position, int width, int height, int collisionOffsetX, int collisionOffsetY, Animation animation, Level level)
            : base(position, width, height, collisionOffsetX, collisionOffsetY, level)
        {
            this.animation = animation;
        }

        public override void Update(GameTime gameTime)
        {
            if (!isDying)
            {
                ApplyPhysics(gameTime);
            }
            else
            {
                ApplyDyingPhysics(gameTime);
            }

            if (animation != null)
                UpdateAnimation(gameTime);
        }

        public void ApplyPhysics(GameTime gameTime)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Kept so that any axis where collisions left the position unchanged can have its
            // velocity cleared at the end.
            Vector2 previousPosition = position;

            // Move first sets velocity from the patrol direction. Gravity then adds to Y, and
            // DoJump last may overwrite both axes while a jump runs.
            Move(gameTime);

            if (Gravity)
            {
                // Gravity adds 3500 px/s², capped at 900 px/s. At 60 frames per second that is
                // about 58 per frame, so full fall speed arrives after roughly 16 frames.
                velocity.Y = MathHelper.Clamp(velocity.Y + GRAVITY_ACCELERATION * delta, -MAX_FALL_SPEED, MAX_FALL_SPEED);
            }

            velocity = DoJump(gameTime);

            position += velocity * delta;
            // Whole-pixel positions make the equality tests below reliable: if the push-out
            // returned the sprite to its previous coordinate, that axis was blocked.
            position = new Vector2((float)Math.Round(position.X), (float)Math.Round(position.Y));

            if (!IgnoreSolidObjects)
                HandleCollisions();

            if (position.X == previousPosition.X)
                velocity.X = 0;

            if (position.Y == previousPosition.Y)
                velocity.Y = 0;
        }

        public void ApplyDyingPhysics(GameTime gameTime)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            dyingTime += delta;

            velocity.X = 20;
            // In the dying arc the Y velocity starts at -480 (upward), passes zero near t = 0.54 s
            // and then turns downward, while X drifts right at 20 px/s.
            velocity.Y = -600 * (0.8f - (float)Math.Pow(dyingTime / 0.6f, 2));

            position += velocity * delta;
        }

        public void Move(GameTime gameTime)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (MovingHorizontally)
            {
                // Speed scales with elapsed milliseconds: direction.X -1, 16 ms and MovingSpeed 10
                // give velocity.X -160.
                velocity.X = direction.X * delta * MovingSpeed;
            }

            if (MovingVertically)
            {
                velocity.Y = direction.Y * delta * MovingSpeed;
            }
        }

        public virtual void HandleCollisions()
        {
            Rectangle rect = Rect;

            // Only tiles the rectangle overlaps are tested. Ceiling minus one keeps an edge lying
            // exactly on a tile boundary out of the next tile: with 64-pixel tiles, a right edge
            // at 128 stops at tile 1 while one at 134 reaches tile 2.
            int leftTile = (int)Math.Floor((float)rect.Left / HyperbolicGame.Tilesize);
            int rightTile = (int)Math.Ceiling(((float)rect.Right / HyperbolicGame.Tilesize)) - 1;
            int topTile = (int)Math.Floor((float)rect.Top / HyperbolicGame.Tilesize);
            int bottomTile = (int)Math.Ceiling(((float)rect.Bottom / HyperbolicGame.Tilesize)) - 1;

            bool collidedWall = false;
            // Cleared before the loop, so it is true only if a non-passable tile touched the
            // sprite's underside this frame.
            isOnGround = false;

            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    int collision = level.GetCollision(x, y);

                    if (collision == Blocks.Passable)
                        continue;

                    Rectangle blockRect = new Rectangle(x * HyperbolicGame.Tilesize, y * HyperbolicGame.Tilesize, HyperbolicGame.Tilesize, HyperbolicGame.Tilesize);
                    Vector2 depth = rect.GetIntersectionDepth(blockRect);
                    int sideCollision = Collides(blockRect);

                    if (depth != Vector2.Zero)
                    {
                        float absDepthX = Math.Abs(depth.X);
                        float absDepthY = Math.Abs(depth.Y);

                        if (sideCollision == Collision.BOTTOM && collision != Blocks.Passable)
                        {
                            isOnGround = true;
                        }

                        // Only Solid tiles block from below, so Ledge tiles can be jumped up
                        // through. Zeroing jumpTime ends the rising part of the jump.
                        if (sideCollision == Collision.TOP && collision == Blocks.Solid)
                        {
                            position = new Vector2(position.X, position.Y + depth.Y);
                            rect = Rect;

                            jumpTime = 0;
                        }

                        // Only the tile underneath pushes the sprite up; a tile beside it only
                        // pushes sideways below.
                        if (sideCollision == Collision.BOTTOM)
                        {
                            position = new Vector2(position.X, position.Y + depth.Y);
                            rect = Rect;
                        }

                        if (collision != Blocks.Passable)
                        {
                            // Hitting a wall pushes the sprite out sideways and reverses its
                            // patrol direction.
                            if (sideCollision == Collision.LEFT || sideCollision == Collision.RIGHT)
                            {
                                position = new Vector2(position.X + depth.X, position.Y);
                                rect = Rect;

                                direction.X *= -1;
                                collidedWall = true;
                            }
                        }
                    }
                }
            }

            // The two bottom corner cells come from the rectangle before any push-out, so while
            // gravity sinks the sprite into the ground they are the ground row. If either is
            // neither Solid nor Ledge the sprite turns. Returning after one flip keeps the two
            // checks from cancelling each other.
            if (StayOnLedge && !collidedWall)
            {
                int leftBottomCollision = level.GetCollision(leftTile, bottomTile);
                int rightBottomCollision = level.GetCollision(rightTile, bottomTile);

                switch (leftBottomCollision)
                {
                    case Blocks.Solid:
                    case Blocks.Ledge:
                        break;
                    default:
                        direction.X *= -1;
                        return;
                }

                switch (rightBottomCollision)
                {
                    case Blocks.Solid:
                    case Blocks.Ledge:
                        break;
                    default:
                        direction.X *= -1;
                        return;
                }
            }
        }

        /// <summary>
        /// Only arms the jump. The timer starts counting on the next frame the sprite is on the
        /// ground.
        /// </summary>
        public void Jump(float width, float launchVelocity, float maxJumpTime)
        {
            jumpLaunchVelocity = launchVelocity;
            jumpWidth = width;
            this.maxJumpTime = maxJumpTime;
            isJumping = true;
            jumpTime = 0;
        }

        private Vector2 DoJump(GameTime gameTime)
        {
            Vector2 velocity = this.velocity;

            if (isJumping)
            {
                if (isOnGround || jumpTime > 0)
                {
                    jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                }

                if (0 < jumpTime && jumpTime <= maxJumpTime)
                {
                    velocity.X = direction.X * jumpWidth;
                    // The curve starts near the launch velocity and decays to zero at maxJumpTime.
                    // With launch -3000 and maxJumpTime 0.6, at t = 0.0375 (a sixteenth of it) the
                    // factor is 0.5, giving -1500.
                    velocity.Y = jumpLaunchVelocity * (1 - (float)Math.Pow(jumpTime / maxJumpTime, 0.25));
                }
                else
                {
                    // isJumping stays set after the curve ends, so landing again restarts the
                    // timer unless a subclass clears it.
                    jumpTime = 0;
                }
            }

            return velocity;
        }

        public override void OnPlayerCollision(int collision, Player player)
        {
            if (!isDying)
            {
                player.Kill();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Flipped when moving right (direction.X > 0), so the unflipped art faces left. The
            // flash lasts one drawn frame.
            animation.Draw(spriteBatch, position, hitFlashing ? Color.Black : Color.White, direction.X > 0);
            hitFlashing = false;
        }
    }
}
