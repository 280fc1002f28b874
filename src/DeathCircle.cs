/*
 * Moves a fireball around a fixed center at a radius given in tiles, turning 3 radians per second
 * (one lap in about 2.1 s). It kills the player on any contact.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hyperbolic
{
    public class DeathCircle : Sprite
    {
        private Vector2 center;
        private float distance;
        private bool ccw;

        private float speed;
        private float angle;

        public DeathCircle(Vector2 center, int distanceBlocks, bool ccw, Level level) : base(center, 64, 64, level)
        {
            this.center = center;
            this.ccw = ccw;
            distance = distanceBlocks * HyperbolicGame.Tilesize;
            speed = 3;
            angle = 0;

            texture = level.LoadTexture("Sprites/fire_ball");
        }

        public override void OnPlayerCollision(int collision, Player player)
        {
            player.Kill();
        }

        public override void Update(GameTime gameTime)
        {
            // Angle 0 starts right of the center. Since screen Y points down, growing angles turn
            // clockwise on screen, so ccw makes the angle decrease.
            if (ccw)
                angle -= speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            else
                angle += speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            position = new Vector2((float)(distance * Math.Cos(angle)), (float)(distance * Math.Sin(angle))) + center;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Drawn from its top-left corner, so that corner traces the circle.
            spriteBatch.Draw(texture, position, Color.White);
        }
    }
}
