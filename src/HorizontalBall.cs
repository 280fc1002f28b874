/*
 * A 64x64 ball that moves along the X axis at a fixed speed with gravity off. Its texture is
 * chosen per world by appending the current world index to "Sprites/ball".
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Hyperbolic
{
    public class HorizontalBall : BasicSprite
    {
        public HorizontalBall(Vector2 position, int speed, int direction, Level level)
            : base(position, 64, 64, new Animation(level.LoadTexture("Sprites/ball"+level.game.CurrentWorldIndex),new Point(0,0),64,64), level)
        {
            MovingDirection = new Vector2(direction, 0);
            MovingHorizontally = true;
            MovingSpeed = speed;
            Gravity = false;

        }
    }
}
