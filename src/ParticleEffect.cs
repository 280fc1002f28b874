/*
 * Base for timed particle bursts. Parallel per-particle arrays are filled once at construction,
 * and only particles in the index window from endOfDeadParticlesIndex up to
 * endOfLiveParticlesIndex are drawn. Each round, Update moves the live end forward by
 * numParticlesPerRound, and once lifeLeft has run out it moves the dead end the same way, until
 * both reach maxParticles and IsDead turns true. ParticleExplosion moves and colours the particles
 * in the window after calling base Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Hyperbolic
{
    public abstract class ParticleEffect
    {
        /// <summary>
        /// Parallel arrays with one slot per particle, sized maxParticles in Init; index i in each
        /// refers to the same particle.
        /// </summary>
        protected Vector2[] points;

        protected Vector2[] directions;

        protected Color[] colors;

        protected Vector2[] velocities;

        /// <summary>
        /// Per-particle age; allocated as zeros here and advanced in seconds by ParticleExplosion.
        /// </summary>
        protected float[] lives;

        protected Vector2 position;

        /// <summary>
        /// Milliseconds left before particles start being retired.
        /// </summary>
        protected int lifeLeft;

        // Number of particles which should be killed or added in each round
        private int numParticlesPerRound;

        // number of particles the system can support in total
        private int maxParticles;

        // length of a round
        private int roundTime;

        // total time since last round
        protected int timeSinceLastRound;

        private Color[] possibleColors = { Color.AliceBlue,
                                      Color.BlueViolet,
                                      Color.Blue,
                                      Color.CadetBlue,
                                      Color.CornflowerBlue,
                                      Color.MediumSlateBlue,
                                      Color.DeepSkyBlue };

        private ParticleSettings settings;

        private Effect effect;

        private Texture2D particleTexture;

        private Texture2D particleColorsTexture;

        /// <summary>
        /// Both indices start at 0, only grow, and are capped at maxParticles.
        /// </summary>
        protected int endOfLiveParticlesIndex;

        protected int endOfDeadParticlesIndex;

        private Level level;


        public bool IsDead
        {
            get { return endOfDeadParticlesIndex == maxParticles; }
        }

        public ParticleEffect(Vector2 position,
            ParticleSettings settings, Effect effect,
            Texture2D particleTexture,
            Texture2D particleColorsTexture, Level level) {
            this.position = position;
            this.settings = settings;
            this.effect = effect;
            this.particleTexture = particleTexture;
            this.particleColorsTexture = particleColorsTexture;
            this.level = level;

            // Random.Next excludes its upper bound and returns min when min equals max, so the
            // explosion settings give a round time of 0 and a life of 500 to 1999 ms.
            lifeLeft = level.Random.Next(settings.minLife, settings.maxLife);

            numParticlesPerRound = level.Random.Next(settings.minParticlesPerRound,
                                                     settings.maxParticlesPerRound);

            maxParticles = level.Random.Next(settings.minParticles,
                                             settings.maxParticles);

            roundTime = level.Random.Next(settings.minRoundTime,
                                          settings.maxRoundTime);
            Init();
        }

        private void Init()
        {
            points = new Vector2[maxParticles];

            directions = new Vector2[maxParticles];

            colors = new Color[maxParticles];

            velocities = new Vector2[maxParticles];

            lives = new float[maxParticles];

            for (int i = 0; i < maxParticles; i++)
            {
                points[i] = new Vector2(position.X, position.Y);

                Vector2 secondPoint =
                    new Vector2((float)level.Random.NextDouble() * 2.0f - 1.0f,
                       (float)level.Random.NextDouble() * 2.0f - 1.0f);

                // Normalizing gives a random unit direction. The velocity below scales X and Y by
                // separate random factors of 0 to 100, so it need not point exactly along that
                // direction.
                secondPoint.Normalize();

                directions[i] = secondPoint;

                velocities[i].X = secondPoint.X *
                     (float)level.Random.NextDouble() * 100.0f;
                velocities[i].Y = secondPoint.Y *
                     (float)level.Random.NextDouble() * 100.0f;

                colors[i] = Color.White;
            }
        }

        public virtual void Update(GameTime gameTime) {

            if (lifeLeft > 0) {
                // Milliseconds is the millisecond component of the elapsed time, so a 16.67 ms
                // frame counts as 16.
                lifeLeft -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // update the total time since last round
            timeSinceLastRound += gameTime.ElapsedGameTime.Milliseconds;

            // if more than roundTime milliseconds passed..
            if (timeSinceLastRound > roundTime)
            {
                // substract roundTime from the time counter
                timeSinceLastRound -= roundTime;

                // Let a couple of  particles advance / become alive
                if (endOfLiveParticlesIndex < maxParticles)
                {
                    // increase the counter for live particles (like aging)
                    endOfLiveParticlesIndex +=
                                       numParticlesPerRound;

                    // With 600 particles and 200 per round, the live end reaches 600 after three
                    // rounds; once life runs out, the dead end needs three more rounds before
                    // IsDead turns true.
                    if (endOfLiveParticlesIndex > maxParticles)
                    {
                        endOfLiveParticlesIndex = maxParticles;
                    }
                }
          

                // With roundTime 0, every frame of at least 1 ms is a round, so an explosion
                // retires its particles within a few frames once its life is spent.
                if (lifeLeft <= 0 && endOfDeadParticlesIndex < maxParticles)
                {
                    endOfDeadParticlesIndex +=
                                      numParticlesPerRound;

                    if (endOfDeadParticlesIndex > maxParticles)
                    {
                        endOfDeadParticlesIndex = maxParticles;
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch) {

            if (endOfLiveParticlesIndex - endOfDeadParticlesIndex > 0)
            {

                for (int i = endOfDeadParticlesIndex; i < endOfLiveParticlesIndex; i++)
                {
                    // Each particle is a 50 by 50 rectangle with its top-left corner at its point,
                    // tinted by its colour.
                    spriteBatch.Draw(particleTexture, new Rectangle((int)points[i].X, (int)points[i].Y, 50, 50), colors[i]);

                }
            }

        }

    }

}
