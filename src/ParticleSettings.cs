using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace Orbitroid
{
    // Settings class controls the appearance and animation of a particle system.
    public class ParticleSettings
    {
        public Effect ParticleEffect;
        public string TechniqueName;

        // If you set this to less than MaxParticles, the newest particles will override the oldest ones.
        // Otherwise, the Emit method will throw an exception if you try to create too many particles.
        public int MaxParticles = 3500;

        public TimeSpan Duration = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Each min/max pair here and below defaults to zero until set.
        /// </summary>
        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;

        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        // How fast do particles accelerate towards the emitter?
        public float EmitterVelocitySensitivity = 1;

        // Blend states used when drawing the particles.
        public Blend SourceBlend = Blend.SourceAlpha; //Alpha blend mode
        /// <summary>
        /// Paired with SourceBlend, this gives ordinary alpha blending: each result is source times
        /// source alpha plus destination times one minus source alpha.
        /// </summary>
        public Blend DestinationBlend = Blend.InverseSourceAlpha; //Alpha blend mode
    }
}
