/*
 * Rebuilds a ParticleSettings instance from compiled content when the content pipeline loads a
 * particle asset. Read ignores any existing instance and creates a fresh one. It then reads the
 * effect, technique name, particle count, duration, five velocity floats and two blend modes in a
 * fixed order, which must match the order the data was written in.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace Orbitroid
{
    class ParticleSettingsReader : ContentTypeReader<ParticleSettings>
    {
        #region Implementation of ContentTypeReader<ParticleSettings>

        protected override ParticleSettings Read(ContentReader input, ParticleSettings existingInstance)
        {
            ParticleSettings ps = new ParticleSettings();
            ps.ParticleEffect = input.ReadObject<Effect>();
            ps.TechniqueName = input.ReadString();
            ps.MaxParticles = input.ReadInt32();
            ps.Duration = input.ReadObject<TimeSpan>();
            ps.EmitterVelocitySensitivity = input.ReadSingle();
            ps.MinHorizontalVelocity = input.ReadSingle();
            ps.MaxHorizontalVelocity = input.ReadSingle();
            ps.MinVerticalVelocity = input.ReadSingle();
            ps.MaxVerticalVelocity = input.ReadSingle();
            ps.SourceBlend = input.ReadObject<Blend>();
            ps.DestinationBlend = input.ReadObject<Blend>();

            return ps;
        }

        #endregion
    }
}
