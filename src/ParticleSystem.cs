/*
 * Keeps particles in a fixed-size ring that matches a dynamic vertex buffer slot for slot.
 * AddParticle writes at the free end. Draw uploads new slots and draws the active span as point
 * sprites. Update retires particles older than Duration, then frees them only after three more
 * Draw calls, so the buffer is not rewritten while the GPU may still read it. currentTime and
 * drawCounter are the two clocks that the stored Time values are compared against. LoadContent
 * must run before any other member is used.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// A particle system whose appearance comes from a ParticleSettings asset. Particles live in a
    /// circular queue of ParticleVertex: active ones are drawn, and those older than the settings'
    /// Duration are retired, then freed for reuse.
    /// </summary>
    public class ParticleSystem : DrawableGameComponent
    {
        #region Fields

        string settingsName;
        ParticleSettings settings;
        ContentManager content;

        /// <summary>
        /// Cloned so that setting this system's parameters does not change the effect held by the
        /// shared settings asset.
        /// </summary>
        Effect particleEffect;
        EffectParameter effectViewParameter;
        EffectParameter effectProjectionParameter;
        EffectParameter effectViewportHeightParameter;
        EffectParameter effectTimeParameter;

        /// <summary>
        /// AddParticle keeps one slot empty so that a full ring and an empty ring look different.
        /// With MaxParticles 4, at most 3 particles are held.
        /// </summary>
        ParticleVertex[] particles;
        /// <summary>
        /// Sized like the array, so a particle's slot index is also its vertex index and byte
        /// offset divided by the stride.
        /// </summary>
        DynamicVertexBuffer vertexBuffer;
        VertexDeclaration vertexDeclaration;

        // The queue: [firstActive, firstNew) are drawn, [firstNew, firstFree) are waiting to be
        // uploaded, [firstFree, firstRetired) are free, [firstRetired, firstActive) are retired.
        int firstActiveParticle;
        int firstNewParticle;
        int firstFreeParticle;
        int firstRetiredParticle;

        /// <summary>
        /// Seconds since the last reset. Each particle's Time is stamped from it.
        /// </summary>
        float currentTime;
        /// <summary>
        /// Counts Draw calls. While a particle is retired, its Time field holds this count instead
        /// of a time.
        /// </summary>
        int drawCounter;

        static Random random = new Random();

        #endregion

        #region Initialization

        public ParticleSystem(Game game, ContentManager content, string settingsName)
            : base(game)
        {
            this.content = content;
            this.settingsName = settingsName;
        }

        protected override void LoadContent()
        {
            settings = content.Load<ParticleSettings>(settingsName);

            particles = new ParticleVertex[settings.MaxParticles];

            particleEffect = settings.ParticleEffect.Clone(GraphicsDevice);
            particleEffect.CurrentTechnique = particleEffect.Techniques[settings.TechniqueName];

            effectViewParameter = particleEffect.Parameters["View"];
            effectProjectionParameter = particleEffect.Parameters["Projection"];
            effectViewportHeightParameter = particleEffect.Parameters["ViewportHeight"];
            effectTimeParameter = particleEffect.Parameters["CurrentTime"];

            vertexDeclaration = new VertexDeclaration(GraphicsDevice, ParticleVertex.VertexElements);
            vertexBuffer = new DynamicVertexBuffer(GraphicsDevice, ParticleVertex.SizeInBytes * particles.Length,
                                                   BufferUsage.WriteOnly | BufferUsage.Points);
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Retiring runs first, so particles retired this frame get their draw stamp before the
            // free check, which then holds them.
            RetireActiveParticles();
            FreeRetiredParticles();

            // Reset the time when nothing is active, so that it never grows too large.
            if (firstActiveParticle == firstFreeParticle)
                currentTime = 0;

            // With no retired particle left, no stored stamp refers to the counter, so it can
            // start over.
            if (firstRetiredParticle == firstActiveParticle)
                drawCounter = 0;
        }

        /// <summary>
        /// Retires the active particles older than the settings' Duration.
        /// </summary>
        void RetireActiveParticles()
        {
            float particleDuration = (float)settings.Duration.TotalSeconds;

            while (firstActiveParticle != firstNewParticle)
            {
                // The ring is in add order and currentTime resets only when nothing is active, so
                // the first particle still young enough ends the scan.
                float particleAge = currentTime - particles[firstActiveParticle].Time;

                if (particleAge < particleDuration)
                    break;

                // Remember when it was retired, so it is freed once the GPU is done with it.
                particles[firstActiveParticle].Time = drawCounter;

                firstActiveParticle = (firstActiveParticle + 1) % particles.Length;
            }
        }

        /// <summary>
        /// Frees the retired particles once three frames have been drawn since they were retired.
        /// </summary>
        void FreeRetiredParticles()
        {
            while (firstRetiredParticle != firstActiveParticle)
            {
                // Reads back the drawCounter stamp stored in the float Time field.
                int age = drawCounter - (int)particles[firstRetiredParticle].Time;

                // A particle retired at drawCounter 10 is freed once the counter reaches 13.
                if (age < 3)
                    break;

                firstRetiredParticle = (firstRetiredParticle + 1) % particles.Length;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice device = GraphicsDevice;

            // New particles are uploaded before drawing, after which firstNew equals firstFree and
            // the drawn span includes them.
            if (firstNewParticle != firstFreeParticle)
                AddNewParticlesToVertexBuffer();

            if (firstActiveParticle != firstFreeParticle)
            {
                SetParticleRenderStates(device.RenderState);

                effectViewportHeightParameter.SetValue(device.Viewport.Height);
                effectTimeParameter.SetValue(currentTime);

                // Stream 0 reads one ParticleVertex per point.
                device.Vertices[0].SetSource(vertexBuffer, 0, ParticleVertex.SizeInBytes);
                device.VertexDeclaration = vertexDeclaration;

                particleEffect.Begin();
                foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();

                    // Contiguous case: firstActive 2 and firstFree 7 draw the 5 points from slot
                    // 2.
                    if (firstActiveParticle < firstFreeParticle)
                    {
                        device.DrawPrimitives(PrimitiveType.PointList, firstActiveParticle,
                                              firstFreeParticle - firstActiveParticle);
                    }
                    else
                    {
                        // The active particles wrap around the end of the queue.
                        device.DrawPrimitives(PrimitiveType.PointList, firstActiveParticle,
                                              particles.Length - firstActiveParticle);

                        // Wrapped case: with length 10, firstActive 7 and firstFree 3, slots 7 to
                        // 9 are drawn and then slots 0 to 2.
                        if (firstFreeParticle > 0)
                            device.DrawPrimitives(PrimitiveType.PointList, 0, firstFreeParticle);
                    }

                    pass.End();
                }
                particleEffect.End();

                // Only point sprites and depth writing are undone; the blend and alpha-test states
                // stay as SetParticleRenderStates left them.
                device.RenderState.PointSpriteEnable = false;
                device.RenderState.DepthBufferWriteEnable = true;
            }

            // Counts every call, even when nothing was drawn, so retired particles still age
            // toward being freed.
            drawCounter++;
        }

        void AddNewParticlesToVertexBuffer()
        {
            int stride = ParticleVertex.SizeInBytes;

            if (firstNewParticle < firstFreeParticle)
            {
                // NoOverwrite tells the driver that these writes touch no vertex in use. Only new
                // slots are written, and slots are freed three draws after retiring.
                vertexBuffer.SetData(firstNewParticle * stride, particles, firstNewParticle,
                                     firstFreeParticle - firstNewParticle, stride, SetDataOptions.NoOverwrite);
            }
            else
            {
                vertexBuffer.SetData(firstNewParticle * stride, particles, firstNewParticle,
                                     particles.Length - firstNewParticle, stride, SetDataOptions.NoOverwrite);

                if (firstFreeParticle > 0)
                    vertexBuffer.SetData(0, particles, 0, firstFreeParticle, stride, SetDataOptions.NoOverwrite);
            }

            // Everything up to firstFree is now in the buffer.
            firstNewParticle = firstFreeParticle;
        }

        void SetParticleRenderStates(RenderState renderState)
        {
            renderState.PointSpriteEnable = true;
            renderState.PointSizeMax = 256;

            renderState.AlphaBlendEnable = true;
            renderState.SourceBlend = settings.SourceBlend;
            renderState.DestinationBlend = settings.DestinationBlend;

            renderState.AlphaTestEnable = true;
            // Fragments with alpha 0 are discarded.
            renderState.AlphaFunction = CompareFunction.Greater;
            renderState.ReferenceAlpha = 0;

            renderState.DepthBufferEnable = true;
            // Depth is tested but not written, so scene geometry can hide particles, while
            // particles never hide one another through depth.
            renderState.DepthBufferWriteEnable = false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the view and projection for this system's own cloned effect.
        /// </summary>
        public void SetCamera(Matrix view, Matrix projection)
        {
            effectViewParameter.SetValue(view);
            effectProjectionParameter.SetValue(projection);
        }

        /// <summary>
        /// Number of particles alive: new and drawn ones, not retired or free.
        /// </summary>
        public int ActiveParticles
        {
            // Adding the length keeps the difference positive when the span wraps: length 10,
            // firstActive 8 and firstFree 2 give (2-8+10)%10 = 4.
            get { return (firstFreeParticle - firstActiveParticle + particles.Length) % particles.Length; }
        }

        /// <summary>
        /// Adds a particle at the position: its velocity, rotated by the rotation, gets the settings'
        /// random horizontal and vertical velocities. When the queue is full the particle is dropped.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity, Matrix rotation)
        {
            int nextFreeParticle = (firstFreeParticle + 1) % particles.Length;

            // The ring counts as full against firstRetired, not firstActive, so retired slots
            // still waiting out their three draws are never overwritten.
            if (nextFreeParticle == firstRetiredParticle)
                return;

            velocity *= settings.EmitterVelocitySensitivity;

            float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity,
                                                       settings.MaxHorizontalVelocity,
                                                       (float)random.NextDouble());

            // A random direction in the XZ plane scales the random horizontal speed.
            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;

            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);

            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity,
                                          settings.MaxVerticalVelocity,
                                          (float)random.NextDouble());

            particles[firstFreeParticle].Position = position;
            // TransformNormal rotates the whole velocity, emitter part included, without applying
            // the matrix's translation.
            particles[firstFreeParticle].Velocity = Vector3.TransformNormal(velocity, rotation);
            // Next(255) yields 0 to 254, so no channel of the random colour reaches 255.
            particles[firstFreeParticle].Random = new Color((byte)random.Next(255), (byte)random.Next(255),
                                                            (byte)random.Next(255), (byte)random.Next(255));
            particles[firstFreeParticle].Time = currentTime;

            // Publishing the slot last keeps the particle out of the new span until all its fields
            // are written.
            firstFreeParticle = nextFreeParticle;
        }

        #endregion
    }
}
