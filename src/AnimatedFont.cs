/*
 * Animates text letter by letter. Each character starts at one point after a 0.05 s delay per
 * index, grows toward a target scale and flies toward its own slot near the target, then jitters
 * in rotation. When disappear is non-zero, each letter is flung off diagonally that many seconds
 * after its own start.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hyperbolic
{
    public class AnimatedFont : Sprite
    {
        private SpriteFont font;

        private char[] letters;
        private float[] scaleValues;
        private Vector2[] positionValues;
        private float[] rotationValues;
        private float[] startTimers;

        private Vector2[] directions;

        private Color color;

        private Vector2 initPosition;

        private Vector2 targetPosition;
        private float targetScale;

        private float disappear;

        public AnimatedFont (SpriteFont font, string text, Color color, Vector2 initPosition, Vector2 targetPosition, float targetScale, float disappear, Level level) : base (initPosition, 0, 0, level)
        {
            this.font = font;
            this.color = color;
            this.initPosition = initPosition;
            this.targetPosition = targetPosition;
            this.targetScale = targetScale;
            this.disappear = disappear;

            letters = text.ToCharArray();
            scaleValues = new float[letters.Length];
            positionValues = new Vector2[letters.Length];
            rotationValues = new float[letters.Length];
            startTimers = new float[letters.Length];

            directions = new Vector2[letters.Length];

            for (int i = 0; i < letters.Length; i++)
            {
                positionValues[i] = initPosition;

                // Letter i aims at a point 50 pixels per index right of targetPosition. Update
                // uses the normalized heading as a per-second direction.
                directions[i] = new Vector2(targetPosition.X + (i * 50), targetPosition.Y) - initPosition;
                directions[i].Normalize();
            }
        }

        public override void Update(GameTime gameTime)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < letters.Length; i++)
            {
                startTimers[i] += delta;
                // Letter i waits i * 0.05 s, so letter 3 starts 0.15 s after letter 0.
                if (startTimers[i] > i * 0.05)
                {
                    if (scaleValues[i] < targetScale)
                    {
                        scaleValues[i] += delta * 10;
                    }

                    // A letter travels only while its Y is greater (lower on screen) than the
                    // target's. A letter that starts at or above that height never moves and only
                    // rotates.
                    if (positionValues[i].Y > targetPosition.Y)
                    {
                        positionValues[i] += 700 * directions[i] * delta;
                    }
                    else
                    {
                        rotationValues[i] += level.Random.Next(-1, 2) * delta;
                    }

                    if (disappear != 0 && startTimers[i] > i * 0.05 + disappear)
                    {
                        // j runs from -1 toward 1 across the text. For 4 letters it is -1, -0.5, 0
                        // and 0.5, so early letters leave up-left, later ones leave down-right,
                        // and a zero heading becomes straight up.
                        float j = (float)(i / (letters.Length / 2.0)) - 1;
                        directions[i] = new Vector2(j, j);
                        if (directions[i] == Vector2.Zero)
                            directions[i] = new Vector2(0, -1);

                        positionValues[i] += 1000 * directions[i] * delta;
                    }
                }

            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < letters.Length; i++)
            {
                // Each character is drawn on its own so it keeps its own position, rotation and
                // scale. A zero origin rotates it about its top-left corner.
                FontHelper.DrawStringWithOutline(spriteBatch, font, letters[i].ToString(), positionValues[i], Color.Black, color, rotationValues[i], Vector2.Zero, scaleValues[i], SpriteEffects.None, 3f);
            }
        }
    }
}
