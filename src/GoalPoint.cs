/*
 * A stationary 64x64 goal tile: a collision with the player from any side calls level.Finish.
 * Update is empty, so the sprite never moves or animates, and Draw shows the single frame at (0,0)
 * of the texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Hyperbolic
{
    public class GoalPoint : Sprite
    {
        public GoalPoint(Vector2 position, Level level)
            : base(position, 64, 64, level)
        {
            animation = new Animation(level.LoadTexture("Sprites/goal_point"),new Point(0,0),64,64);
        }
        public override void OnPlayerCollision(int collision, Player player)
        {
            level.Finish();
        }
        public override void Update(GameTime gameTime)
        {

        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, position);
        }
    }
}
