/*
 * Runs an explosion particle effect after an optional delay in milliseconds. After that, each
 * frame ages the live particles, shifts their tint away from white as they age, and moves them by
 * their velocity in pixels per second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Hyperbolic
{
    public class ParticleExplosion : ParticleEffect
    {
        private float time;
        private float delay;
        private float delayTimer;

        public ParticleExplosion(Vector2 position, float delay, Level level) 
          : base(position, new ExplosionParticleSettings(), null, level.LoadTexture("explosion00"), null, level)
        {
            this.delay = delay;

        }

        public ParticleExplosion(Vector2 position, Level level)
          : this(position, 0, level)
        {

        }

        public override void Update(GameTime gameTime)
        {
            if (delayTimer < delay)
            {
                // The frame that uses up the delay still returns, so the effect starts on the next
                // frame.
                delayTimer += gameTime.ElapsedGameTime.Milliseconds;
                return;
            }

            base.Update(gameTime);

            time += (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = endOfDeadParticlesIndex; i < endOfLiveParticlesIndex; i++)
            {

                lives[i] += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // At 0.5 s of age the tint is (1, 0.75, 0.6, 0.5); past 1 s the alpha argument
                // drops below zero, and Color clamps it to 0.
                colors[i] = new Color(1f, 1f - lives[i] * 0.5f, 1f-lives[i]*0.8f, 1f-lives[i]);

                points[i] += velocities[i] *
                               (float)gameTime.ElapsedGameTime.TotalSeconds;


            }
        }
    }
}
