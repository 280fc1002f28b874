/*
 * Emits bursts of ten particles from EmitterLocation once more than 25 ms of game time have built
 * up, advances every particle once per Update, and drops those whose TTL has run out. Draw renders
 * whatever particles remain, so particles only appear and expire while Update keeps running.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HyperNew.ParticleEngine
{
    public class ParticleEngine
    {
        private Random random;
        public Vector2 EmitterLocation { get; set; }
        private List<Particle> particles;
        private List<Texture2D> textures;
        private float spawnTimer = 0.0f;
        private float spawnInterval = 25.0f; //milliseconds

        public ParticleEngine(List<Texture2D> textures, Vector2 location)
        {
            EmitterLocation = location;
            this.textures = textures;
            this.particles = new List<Particle>();
            random = new Random();
        }

        public void Update(GameTime gameTime)
        {
            int total = 10;

            // Time builds up only on frames that do not spawn. At about 16.7 ms per frame the
            // timer reads 16.7, then 33.3, so a burst comes every third frame.
            if (spawnTimer > spawnInterval)
            {
                spawnTimer = 0.0f;

                for (int i = 0; i < total; i++)
                {
                    particles.Add(GenerateNewParticle());
                }


            } else
            {
                spawnTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            }

            for (int particle = 0; particle < particles.Count; particle++)
            {
                particles[particle].Update();
                if (particles[particle].TTL <= 0)
                {
                    particles.RemoveAt(particle);
                    // Steps back after RemoveAt so the particle shifted into this slot is not
                    // skipped.
                    particle--;
                }
            }
        }

        private Particle GenerateNewParticle()
        {         
                // textures must not be empty: Next(0) returns 0, and indexing an empty list
                // throws.
                Texture2D texture = textures[random.Next(textures.Count)];
                Vector2 position = EmitterLocation;
                // X drift is one of -0.5 to 0.5 in steps of 0.1, and Y is -2 to -7, which is
                // upward on screen, per update.
                Vector2 velocity = new Vector2(
                    (float)(random.Next(-5, 6) / 10.0), -1f * random.Next(2, 8));
                float angle = 0;
                float angularVelocity =  0.01f * (float)(random.NextDouble() * 2 - 1);
                Color color = Color.White;
                float size = (float)random.NextDouble();
                // Lives for 50 to 89 updates.
                int ttl = 50 + random.Next(40);

                return new Particle(texture, position, velocity, angle, angularVelocity, color, size, ttl);            
        }


        public void Draw(SpriteBatch spriteBatch)
        {
            for (int particle = 0; particle < particles.Count; particle++)
            {
                particles[particle].Draw(spriteBatch);
            }
        }
    }
}
