using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Hyperbolic
{
    /// <summary>
    /// Each pair is drawn with Random.Next(min, max): max itself is never drawn unless min equals
    /// max. Lives and round times are in milliseconds.
    /// </summary>
    public abstract class ParticleSettings 
    {
   

        // min & max lifetime of particle effect
        public int minLife;
        public int maxLife;

        // Particle creation:
        // min & max for how many particles should be created in each round
        public int minParticlesPerRound;
        public int maxParticlesPerRound;

        // time between rounds
        public int minRoundTime;
        public int maxRoundTime;

        // Max # of particels supported
        public int minParticles;
        public int maxParticles;

    }

    public class ExplosionParticleSettings : ParticleSettings
    {
        public ExplosionParticleSettings()
        {
            minLife = 500;
            maxLife = 2000;

            // Round time 0 makes every update with elapsed milliseconds a round. For example, 1000
            // particles at 100 per round are all alive after 10 updates.
            minParticlesPerRound = 100;
            maxParticlesPerRound = 300;

            minRoundTime = 0;
            maxRoundTime = 0;

            // Drawn as 500..999 slots.
            minParticles = 500;
            maxParticles = 1000;
        }
    }
}
