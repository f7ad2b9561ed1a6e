/*
 * Spawns particles into a particle system at a fixed rate while the emitter moves, spreading them
 * evenly along the path from the previous position to the new one. Update should be called once
 * per frame with the current position. It carries the unspent fraction of an interval between
 * frames, so the emission rate stays steady whatever the frame length.
 */
using System;
using Microsoft.Xna.Framework;

namespace Orbitroid
{
    public class ParticleEmitter
    {
        ParticleSystem particleSystem;
        /// <summary>
        /// Seconds per particle; for example, 100 particles per second gives 0.01.
        /// </summary>
        float timeBetweenParticles;
        Vector3 previousPosition;
        /// <summary>
        /// Time already spent toward the next particle, carried over into the next Update.
        /// </summary>
        float timeLeftOver;


        public ParticleEmitter(ParticleSystem particleSystem,
                               float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;

            this.timeBetweenParticles = 1.0f / particlesPerSecond;
            this.previousPosition = initialPosition;
        }


        public void Update(GameTime gameTime, Vector3 newPosition, Matrix newRotation)
        {
            float t, amount;
            Vector3 particlePosition;

            if (gameTime == null)
            {
                throw new ArgumentNullException("gameTime");
            }

            float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A zero-length frame emits nothing and avoids dividing by zero below, but the new
            // position is still recorded.
            if (timeDelta > 0.0f)
            {
                // Every particle emitted in this frame gets the same average velocity.
                Vector3 velocity = (newPosition - previousPosition) / timeDelta;

                float timeToSpend = timeLeftOver + timeDelta;

                // Starts negative so the first particle lands one full interval after the previous
                // frame's last one. With an interval of 0.01, a leftover of 0.004 and a timeDelta
                // of 0.025, timeToSpend is 0.029, particles come at currentTime 0.006 (t 0.24) and
                // 0.016 (t 0.64), and 0.009 carries over.
                float currentTime = -timeLeftOver;

                // The comparison is strict, so remaining time exactly equal to one interval waits
                // for the next frame.
                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    t = currentTime / timeDelta;
                    particlePosition = Vector3.Lerp(previousPosition, newPosition, t);

                    particleSystem.AddParticle(particlePosition, velocity, newRotation);
                }

                timeLeftOver = timeToSpend;
            }

            previousPosition = newPosition;
        }
    }
}
