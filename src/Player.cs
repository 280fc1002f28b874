/*
 * Simulates and draws the player. Each Update reads keyboard or gamepad input into per-frame
 * flags, then integrates velocity with gravity, drag and a ramping run acceleration. It then
 * resolves tile collisions, then sprite collisions, applies powerups and picks an animation.
 * xDirection, isJumping and isBoosting are cleared at the end of every Update, so input and boost
 * calls last one frame. Jump tuning has upper-case defaults and lower-case active copies; Init, a
 * finished jump or a head bump restores them, with softer values on the space01 level. Kill sets
 * isDying, which halts Update and Draw until Init clears it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Hyperbolic
{
    public class Player : Sprite
    {
        public Texture2D Texture { get { return texture; } }
        public Color Color { get; set; }
        /// <summary>
        /// Target is on platform?
        /// </summary>
        public bool Standing { get; set; }
        /// <summary>
        /// The collision box is offset from the drawn position. Ducked, it is half as tall, lowered
        /// by half the height and starts 10 pixels further left. With an odd height the two integer
        /// halves lose one pixel at the bottom.
        /// </summary>
        public override Rectangle Rect
        {
            get
            {
                if (isDucked)
                {
                    return new Rectangle((int)position.X + 30, (int)position.Y + 12 + height / 2, width, height / 2);
                }
                return new Rectangle((int)position.X + 40, (int)position.Y + 12, width, height);
            }
        }
        int xDirection;
        /// <summary>
        /// Last non-zero horizontal input (1 or -1); unlike xDirection it survives frames with no
        /// input and chooses sprite mirroring.
        /// </summary>
        public int facingDirection;
        /// <summary>
        /// Current horizontal acceleration; ApplyPhysics ramps it by 2800 per second between
        /// STANDARD_ACCELERATION and MAX_ACCELERATION, and walls, turns, standing still and speed
        /// boosts change it.
        /// </summary>
        public float acceleration;
        const float STANDARD_ACCELERATION = 4800;
        public const float MAX_ACCELERATION = 7500;
        bool isAccelerating;
        float MAX_SPEED = 1800;
        int previousXDirection;
        bool isDucked;
        bool wasDucked;
        bool isPressingDown;
        bool isPressingUp;
        bool isBoosting;
        float boostValue;
        public bool isFallingIntoDeath;
        float footStepsTimer;
        public bool isJumping;
        bool wasJumping;
        float jumpTime;
        float MAX_FALL_SPEED = 1200;
        /// <summary>
        /// MAX_JUMP_TIME, JUMP_LAUNCH_VELOCITY, GRAVITY_ACCELERATION and JUMP_POWER hold defaults;
        /// the lower-case copies are what DoJump and ApplyPhysics read, and are replaced on space01
        /// and while bouncing.
        /// </summary>
        float GRAVITY_ACCELERATION = 4500;
        float CLIMBING_SPEED = 250;
        float MAX_JUMP_TIME = 0.64f;
        float JUMP_LAUNCH_VELOCITY = -2200;
        float jumpLaunchVelocity = -2200;
        float maxJumpTime = 0.64f;
        float gravityAcceleration = 4500;
        float jumpPower = 0.25f;
        float JUMP_POWER = 0.25f;
        /// <summary>
        /// Multipliers on horizontal speed applied once per ApplyPhysics call, not per second.
        /// </summary>
        float AIR_DRAG = 0.85f, GROUND_DRAG = 0.82f;
        bool isBouncing;

        public bool isOnSpringBoard;
        public float springBoardDepth;
        float onSpringBoardTime;
        /// <summary>
        /// Suppresses the landing sound; ApplyPhysics clears it right after that check, so it only
        /// counts for the frame in which it was set.
        /// </summary>
        public bool isOnPlatform;

        /// <summary>
        /// Seconds the X position has stayed unchanged; above 0.5 the run acceleration drops back
        /// to STANDARD_ACCELERATION.
        /// </summary>
        float standingTime;
        KeyboardState prevKbState;
        Animation idleAnimation;
        Animation runAnimation;
        Animation jumpAnimation;
        Animation duckAnimation;
        Animation fallAnimation;
        /// <summary>
        /// Seconds left of a speed boost; while positive, HandlePowerups forces acceleration to
        /// 11500.
        /// </summary>
        float speedBoostTimer;
        HyperbolicGame game;
        public Level Level
        {
            get { return level; }
            set { level = value; }
        }
        public int Stars
        {
            get { return stars; }
            // Any total of 100 or more becomes 0 and grants one life, e.g. 99 + 1 gives 0 stars
            // and one more life; an excess above 100 is dropped.
            set
            {
                stars = value;
                if (stars >= 100)
                {
                    stars = 0;
                    Lives += 1;
                }
            }
        }
        int stars;
        public int Lives
        {
            get { return lives; }
            set
            {
                lives = value;
            }
        }
        int lives;
        public bool Controllable { get; set; }

        public Player(Level level, HyperbolicGame game)
            : base(Vector2.Zero, 25, 125, level)
        {
            this.game = game;
            texture = game.Content.Load<Texture2D>("Textures/Character/hyper_runner");


            prevKbState = Keyboard.GetState();

            //Animations
            idleAnimation = new Animation(texture, new Point(0, 1), 109, 150);
            runAnimation = new Animation(texture, 0, 12, 0, 109, 150);
            jumpAnimation = new Animation(texture, new Point(2, 1), 109, 150);
            fallAnimation = new Animation(texture, new Point(3, 1), 109, 150);
            duckAnimation = new Animation(texture, new Point(1, 1), 109, 150);

            animation = idleAnimation;

            // Lives start at 5 here and not in Init, so a restart through Init keeps the remaining
            // count.
            this.Lives = 5;
        }

        /// <summary>
        /// Resets per-attempt state before play and must run after Level is set, since it reads
        /// level.LevelID. space01 gets a slower launch, a 1.2 s jump, a larger jumpPower and under
        /// half the gravity.
        /// </summary>
        public void Init()
        {
            this.velocity = Vector2.Zero;
            facingDirection = 1;
            Controllable = true;
            isDying = false;
            isBouncing = false;

            jumpLaunchVelocity = JUMP_LAUNCH_VELOCITY;
            maxJumpTime = MAX_JUMP_TIME;
            gravityAcceleration = GRAVITY_ACCELERATION;
            jumpPower = JUMP_POWER;

            if (level.LevelID == "space01")
            {
                jumpLaunchVelocity = -1600;
                maxJumpTime = 1.2f;
                gravityAcceleration = 2000;
                jumpPower = 0.55f;
            }
            isBoosting = false;
        }

        public override void Update(GameTime gameTime)
        {
            // A dying player is frozen; only Init clears isDying.
            if (isDying)
                return;
            wasDucked = isDucked;
            // Without control no input is read, so xDirection stays 0 and isJumping stays false
            // from the previous clear, and the player only coasts and falls.
            if (Controllable)
            {
                GetInput(Keyboard.GetState(), GamePad.GetState(PlayerIndex.One));
            }
            ApplyPhysics(gameTime);

            HandleScreenBoundaries();
            HandlePowerups(gameTime);
            //Update animation
            UpdateAnimations(gameTime);

            // previousXDirection lets ApplyPhysics detect a change of direction next frame; the
            // flags are then cleared so held keys are read afresh and boosts last one frame.
            previousXDirection = xDirection;
            xDirection = 0;
            isJumping = false;
            isBoosting = false;
        }

        void GetInput(KeyboardState kbState, GamePadState gamePadState)
        {
            //Horizontal Movement
            if (kbState.IsKeyDown(Keys.Left) || gamePadState.IsButtonDown(Buttons.DPadLeft))
            {
                xDirection = -1;
            }
            if (kbState.IsKeyDown(Keys.Right) || gamePadState.IsButtonDown(Buttons.DPadRight))
            {
                // If Left and Right are both held, Right wins because it is checked second.
                xDirection = 1;
            }
            if (xDirection != 0)
                facingDirection = xDirection;

            //Up down movement
            isJumping = kbState.IsKeyDown(Keys.Space) || gamePadState.IsButtonDown(Buttons.A);
            isPressingDown = kbState.IsKeyDown(Keys.Down) || gamePadState.IsButtonDown(Buttons.DPadDown);

        }

        /// <summary>
        /// Integrates one frame: input times acceleration, gravity clamped to ±MAX_FALL_SPEED, then
        /// DoJump may replace vertical speed. The position is rounded to whole pixels before tile
        /// and sprite collisions. The movement actually achieved after them decides whether speeds
        /// are zeroed.
        /// </summary>
        void ApplyPhysics(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector2 prevPosition = position;
            velocity.X += xDirection * acceleration * elapsed;
            velocity.Y = MathHelper.Clamp(velocity.Y + gravityAcceleration * elapsed, -MAX_FALL_SPEED, MAX_FALL_SPEED);

            if (isBouncing)
            {
                // A bounce overrides the active launch velocity and jump length; DoJump restores
                // the defaults when the bounce ends.
                jumpLaunchVelocity = -3000;
                maxJumpTime = 0.8f;
            }

            // DoJump starts from the gravity-updated velocity.Y and returns it unchanged unless a
            // jump or bounce is in progress.
            velocity.Y = DoJump(gameTime);

            // Grows 2800 per second within 4800..7500, so from 4800 it reaches the cap in about
            // 0.96 s. A boosted 11500 is used by the horizontal step above before this clamp pulls
            // it back.
            acceleration = MathHelper.Clamp(acceleration + 2800 * elapsed, STANDARD_ACCELERATION, MAX_ACCELERATION);
            if (isOnGround)
                velocity.X *= GROUND_DRAG;
            else
                velocity.X *= AIR_DRAG;
            // With no input, ground drag alone cuts speed by 18% per frame, e.g. 1800 → 1476 →
            // 1210.
            velocity.X = MathHelper.Clamp(velocity.X, -MAX_SPEED, MAX_SPEED);
            position += velocity * elapsed;

            // Whole pixels make the unchanged-position tests below exact, so an axis blocked by
            // collisions reads as no movement.
            position = new Vector2((float)Math.Round(position.X), (float)Math.Round(position.Y));
            HandleCollisions();
            HandleSpriteCollisions();
            
            //If player is not moving, no accel
            if (position.X == prevPosition.X)
            {
                // No horizontal progress, including a wall push cancelling the move, zeroes
                // horizontal speed and counts toward standing time.
                velocity.X = 0;
                standingTime += elapsed;
            }
            else
                standingTime = 0;

            if (position.Y == prevPosition.Y)
            {
                // Zeroing here stops gravity from piling up while resting on ground or pressed
                // against a ceiling.
                velocity.Y = 0;
            }

            //If player just changed direction then decrease accel.
            if (xDirection != previousXDirection)
            {
                // Any change, including releasing the key (1 to 0), cuts acceleration by 20%, e.g.
                // 7500 to 6000; the next frame's clamp keeps it at least 4800.
                acceleration *= 0.8f;
            }

            //If player has been standing still then reset accel
            if (standingTime > 0.5f)
            {
                acceleration = STANDARD_ACCELERATION;
            }

            // Ducking needs the down input, ground contact and a horizontal speed under 200 either
            // way.
            if (isPressingDown && isOnGround && velocity.X > -200 && velocity.X < 200)
            {
                isDucked = true;
            }
            else
                isDucked = false;

            // Plays only while still moving down on ground in this frame, since an unchanged Y
            // already zeroed velocity.Y.
            if (isOnGround && velocity.Y > 0 && !isOnPlatform)
            {
                game.PlaySound("player_landing", 0.3f);
            }
            isOnPlatform = false;
        }
        
        /// <summary>
        /// Handles jump velocity.
        /// </summary>
        /// <param name="gameTime">Elapsed Game Time</param>
        float DoJump(GameTime gameTime)
        {
            return DoJump(gameTime, 1);
        }
        /// <summary>
        /// Scales the computed vertical velocity by speed; while a jump is active the velocity
        /// eases from near the launch value to 0 at maxJumpTime. Releasing the button zeroes
        /// jumpTime, so gravity's velocity is kept and the ascent ends early.
        /// </summary>
        float DoJump(GameTime gameTime, int speed)
        {
            float jVelocity = velocity.Y;
            if (isJumping || isBouncing)
            {
                isDucked = false;
                // Begin or continue a jump
                if ((!wasJumping && isOnGround) || jumpTime > 0.0f || isBouncing)
                {
                    // A new jump needs a fresh press on ground, so a held button does not relaunch
                    // on landing; an active jumpTime or a bounce continues mid-air.
                    if (!wasJumping && isOnGround)
                        game.PlaySound("player_jump", 0.5f);
                    jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                }

                if (0.0f < jumpTime && jumpTime <= maxJumpTime)
                {
                    // Still jumping
                    jVelocity = jumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / maxJumpTime, jumpPower));
                }
                else
                {
                    // Past maxJumpTime, or when held without a jump started, the active tuning
                    // returns to defaults or space01 values and any bounce ends.
                    jumpTime = 0;
                    jumpLaunchVelocity = JUMP_LAUNCH_VELOCITY;
                    maxJumpTime = MAX_JUMP_TIME;
                    if (level.LevelID == "space01")
                    {
                        jumpLaunchVelocity = -1600;
                        maxJumpTime = 1.2f;
                    }
                    isBouncing = false;
                }
            }
            else
            {
                // Reached the apex of the jump
                jumpTime = 0.0f;
            }

            // Stored so the next call can tell a fresh press from a held button.
            wasJumping = isJumping;

            return jVelocity * speed;
        }

        /// <summary>
        /// Checks every tile the collision box overlaps. Solid tiles push the player out. Other
        /// non-passable tiles go to Blocks.OnPlayerCollision, whose returned type decides how they
        /// are resolved. isOnGround starts from Standing and is set by a non-passable tile reported
        /// as COLLISION_BOTTOM.
        /// </summary>
        void HandleCollisions()
        {
            // Get the player's bounding rectangle and find neighboring tiles.
            Rectangle bounds = Rect;
            int leftTile = (int)Math.Floor((float)bounds.Left / HyperbolicGame.Tilesize);
            // Right and Bottom are exclusive edges, so ceiling minus one drops a tile the box only
            // touches: with 64-pixel tiles a Right of 128 gives column 1, not 2.
            int rightTile = (int)Math.Ceiling(((float)bounds.Right / HyperbolicGame.Tilesize)) - 1;
            int topTile = (int)Math.Floor((float)bounds.Top / HyperbolicGame.Tilesize);
            int bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / HyperbolicGame.Tilesize)) - 1;

            // For each potentially colliding tile,
            isOnGround = Standing;
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // If this tile is collidable,
                    int collision = level.GetCollision(x, y);

                    // A Passable tile is skipped entirely and is never resolved.
                    if (collision != Blocks.Passable)
                    {
                        // Determine the tile's bounds and the collision depth of both rectangles.
                        Rectangle tileBounds = new Rectangle(x * HyperbolicGame.Tilesize,
                            y * HyperbolicGame.Tilesize,
                            HyperbolicGame.Tilesize, HyperbolicGame.Tilesize);

                        Vector2 intersectionDepth = bounds.GetIntersectionDepth(tileBounds);

                        // Side code compared with Level.COLLISION_* below.
                        int tileCollision = Collides(tileBounds);

                        if (collision != Blocks.Solid)
                        {
                            // A non-solid tile may return another type; if it returns Passable,
                            // the ground and snap steps are skipped, and only Solid gets top and
                            // side pushes.
                            collision = Blocks.OnPlayerCollision(x, y, collision, tileCollision, intersectionDepth, this);
                        }

                        // Do not resolve collision with triangles unless we are colliding
                        if (intersectionDepth != Vector2.Zero)
                        {
                            float absDepthX = Math.Abs(intersectionDepth.X);

                            // Resolve the collision along the shallow axis.
                            
                            if (collision != Blocks.Passable && tileCollision == Level.COLLISION_BOTTOM)
                                isOnGround = true;
                            // A head bump needs more than 9 pixels of horizontal overlap, so
                            // clipping a tile corner does not end the jump; when it counts, the
                            // player moves down and the jump and bounce end.
                            if (tileCollision == Level.COLLISION_TOP && collision == Blocks.Solid && absDepthX > 9)
                            {
                                position = new Vector2(position.X, position.Y + intersectionDepth.Y);
                                // Refreshing bounds makes later tiles in the loop measure depth
                                // against the moved box.
                                bounds = this.Rect;
                                jumpTime = 0;
                                jumpLaunchVelocity = JUMP_LAUNCH_VELOCITY;
                                maxJumpTime = MAX_JUMP_TIME;
                                if (level.LevelID == "space01")
                                {
                                    jumpLaunchVelocity = -1600;
                                    maxJumpTime = 1.2f;
                                }
                                isBouncing = false;
                            }
                            if (collision != Blocks.Passable && tileCollision == Level.COLLISION_BOTTOM)
                            {
                                // Snaps the player up by the vertical overlap of the tile underneath.
                                position = new Vector2(position.X, position.Y + intersectionDepth.Y);
                                bounds = this.Rect;
                            }
                            // Side pushes only apply to Solid tiles; a wall hit also resets the
                            // built-up acceleration.
                            if (collision == Blocks.Solid)
                            {
                                if (tileCollision == Level.COLLISION_LEFT || tileCollision == Level.COLLISION_RIGHT)
                                {
                                    position = new Vector2(position.X + intersectionDepth.X, position.Y);
                                    // Hitting a wall drops any built-up run acceleration.
                                    acceleration = STANDARD_ACCELERATION;
                                    bounds = Rect;
                                }
                                
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests the box, taken once before the loop, against each level sprite in list order and
        /// lets it react; after touching a GoalPoint the rest are skipped this frame.
        /// </summary>
        void HandleSpriteCollisions()
        {
            Rectangle player = Rect;

            for (int i = 0; i < level.Sprites.Count; i++)
            {
                Sprite s = level.Sprites[i];
                int collision = s.Collides(player);
                if(collision != Level.COLLISION_EMPTY)
                {
                    s.OnPlayerCollision(collision, this);
                    if (s is GoalPoint)
                        return;
                }
                
            }
        }

        void HandleScreenBoundaries()
        {
            // Adds the camera offset for a screen position; vertical levels kill more than two
            // tiles below the screen bottom, others more than two tiles past the left edge.
            Vector2 absolutePosition = position + level.Camera.Position;

            if (level.Camera.VerticalScrolling)
            {
                if (absolutePosition.Y > HyperbolicGame.Height + HyperbolicGame.Tilesize * 2)
                {
                    //Kill
                    Kill();
                }
            }
            else
            {
                if (absolutePosition.X < -HyperbolicGame.Tilesize * 2)
                {
                    //Kill
                    Kill();
                }
            }
        }

        void HandlePowerups(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (speedBoostTimer > 0)
            {
                speedBoostTimer -= elapsed;
                // Reapplied every frame of the boost because ApplyPhysics clamps acceleration back
                // to 7500.
                acceleration = 11500;
            }
            if (isBoosting)
            {
                // Each frame adds boostValue × elapsed, e.g. 5000 / 60 ≈ 83 px/s, before the next
                // step's drag and speed clamp.
                velocity.X += boostValue * elapsed;
            }
        }

        public void SpeedBoost()
        {
            // Starts or restarts a 2 second boost and shows a banner on the level.
            speedBoostTimer = 2;
            level.powerupAnimatedFont = new AnimatedFont(level.fontHUD,
                "SPEED BOOST!", Color.White,
                new Vector2(800, 1200),
                new Vector2(960, 600), 2.0f, 0, level);
        }
        public void BoostLeft()
        {
            boostValue = -5000;
            isBoosting = true;
        }
        public void BoostRight()
        {
            boostValue = 5000;
            isBoosting = true;
        }

        /// <summary>
        /// Priority from low to high: jump while rising, fall while airborne, run while moving
        /// horizontally on ground, and duck over all. At rest, idle replaces the current animation
        /// only once its Repeated flag is set.
        /// </summary>
        void UpdateAnimations(GameTime gameTime)
        {
            if (velocity.X != 0.0f || velocity.Y != 0.0f)
            {
                if (velocity.Y < 0)
                {
                    animation = jumpAnimation;
                }
                else if (!isOnGround)
                {
                    animation = fallAnimation;
                }
                if (velocity.X != 0.0f && isOnGround)
                {
                    animation = runAnimation;
                }
            }
            else if (animation.Repeated)
            {
                animation = idleAnimation;
            }

            if (isDucked)
            {
                animation = duckAnimation;
            }
            UpdateAnimation(gameTime);
        }

        /// <summary>
        /// Forces a jump on the next ApplyPhysics with launch −3000 and 0.8 s length, whatever the
        /// jump button or ground state.
        /// </summary>
        public void Bounce()
        {
            isBouncing = true;
            jumpTime = 0;
        }

        /// <summary>
        /// Kills the player
        /// </summary>
        public void Kill()
        {
            // The guard makes repeated calls during one death cost one life and play one sound.
            if (!isDying)
            {
                game.PlaySound("player_death", 0.6f);
                isDying = true;
                Controllable = false;
                Lives -= 1;

                level.Cancel();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!isDying)
            {
                // Mirrors the sprite when facing left.
                bool dir = facingDirection < 0;
                animation.Draw(spriteBatch, position, Color.LightBlue, dir);
            }
        }
    }
}
