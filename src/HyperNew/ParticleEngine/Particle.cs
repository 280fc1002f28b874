/*
 * Holds one sprite particle that moves and spins by a fixed step per Update call and fades out as
 * its TTL counts down. The engine calls Update each frame and removes the particle once TTL
 * reaches zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HyperNew.ParticleEngine
{
    public class Particle
    {
        public Texture2D Texture { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
        public float Angle { get; set; }
        public float AngularVelocity { get; set; }
        public Color Color { get; set; }
        public float Size { get; set; }
        public int TTL { get; set; }
        /// <summary>
        /// Initial TTL, kept so Draw can work out the fraction of life that remains.
        /// </summary>
        private int startTime;

        public Particle(Texture2D texture, Vector2 position, Vector2 velocity, float angle, float angularVelocity, Color color, float size, int ttl)
        {

            Texture = texture;
            Position = position;
            Velocity = velocity;
            Angle = angle;
            AngularVelocity = angularVelocity;
            Color = color;
            Size = size;
            TTL = ttl;
            startTime = ttl;
            
        }

        public void Update()
        {

            TTL--;
            Position += Velocity;
            Angle += AngularVelocity;

        }

        public void Draw(SpriteBatch spriteBatch)
        {

            var sourceRectangle = new Rectangle(0, 0, Texture.Width, Texture.Height);
            var origin = new Vector2(Texture.Width / 2, Texture.Height / 2);

            // Alpha falls with remaining life and is capped at 0.3. With ttl 80, after 40 updates
            // the tint is Color × 0.5 × 0.3 = 0.15.
            spriteBatch.Draw(Texture, Position, sourceRectangle, Color*((float)TTL/startTime)*0.3f,
                Angle, origin, Size, SpriteEffects.None, 0f);

        }

    }

}
