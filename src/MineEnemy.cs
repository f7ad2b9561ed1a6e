/*
 * Runs a pool of 32 reusable mine slots, each pairing a mine model with an explosion and a warning
 * model. Drop sets the launcher pose and timing and turns emission on. Update then launches a mine
 * into the first free slot whenever the emission timer goes negative. It also moves every active
 * mine through a state machine: launch, idle spin-up with a growing warning and sound, explosion,
 * fade-out and a final countdown before the slot is freed. Hit cuts a mine short into that
 * countdown, Draw renders the slots, and Reset stops emission.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitroid
{
    class MineEnemy
    {
        /// <summary>
        /// Fixed pool size; when every slot is active, launching waits until one is freed.
        /// </summary>
        const int maxMines = 32;

        GraphicsDevice graphicsDevice;
        BoundingSphereRenderer bsr;
        Game gameObj;
        ContentManager contentManager;
        string assetName;
        bool mineEmission;
        /// <summary>
        /// Emission countdown: a launch happens only once it is negative, and each launch reloads
        /// it with mineFrequency milliseconds.
        /// </summary>
        TimeSpan timer;
        /// <summary>
        /// Milliseconds between launches and from the end of fade-in to the explosion; Drop
        /// overwrites both.
        /// </summary>
        double mineFrequency;
        double mineExplosionAfter;
        /// <summary>
        /// Multiplies the launcher direction to give launch velocity in units per millisecond,
        /// since Update scales velocity by elapsed milliseconds.
        /// </summary>
        float mineVelocityFactor;
        Vector3 launcherPosition, launcherDirection;

        /// <summary>
        /// Lighting values passed to the normal-map pass for every mine; SetNormalMapParam replaces
        /// them.
        /// </summary>
        Vector4 lightColor, ambientLightColor;
        float shininess, specularPower;

        SoundBank soundBank;
        /// <summary>
        /// One listener and emitter are shared by all slots and repositioned just before each 3D
        /// cue is applied.
        /// </summary>
        AudioListener audioListener;
        AudioEmitter audioEmitter;

        BaseModel target;
        /// <summary>
        /// A slot is free when its mine's active flag is false.
        /// </summary>
        public MineData[] arrayMineData;

        public MineEnemy(Game game, ContentManager content_manager, GraphicsDevice graphics_device, string asset_name, BoundingSphereRenderer bounding_sphere_renderer,
            BaseModel model_target, SoundBank sound_bank)
        {
            graphicsDevice = graphics_device;
            bsr = bounding_sphere_renderer;
            gameObj = game;
            contentManager = content_manager;
            assetName = asset_name;
            soundBank = sound_bank;

            audioListener = new AudioListener();
            audioEmitter = new AudioEmitter();

            target = model_target;

            mineEmission = false;
            timer = TimeSpan.Zero;
            mineFrequency = 2000;
            mineExplosionAfter = 7000;
            mineVelocityFactor = 0.03f;

            lightColor = new Vector4(1, 1, 1, 1);
            ambientLightColor = new Vector4(0.4f, 0.4f, 0.4f, 1);
            shininess = 0.3f;
            specularPower = 6;

            // All models are created up front, inactive and invisible, so a launch only resets
            // fields; explosion and warning take no part in collisions.
            arrayMineData = new MineData[maxMines];
            for (int i = 0; i < maxMines; i++)
            {
                arrayMineData[i].mine = new BaseModel(gameObj, contentManager, assetName, bsr, null, null);
                arrayMineData[i].mine.active = false;
                arrayMineData[i].mine.visible = false;

                arrayMineData[i].explosion = new BaseModel(gameObj, contentManager, "Mina_explosion", bsr, null, null);
                arrayMineData[i].explosion.active = false;
                arrayMineData[i].explosion.visible = false;
                arrayMineData[i].explosion.CollisionType = CollisionType.None;

                arrayMineData[i].warning = new BaseModel(gameObj, contentManager, "Mina_warning", bsr, null, null);
                arrayMineData[i].warning.active = false;
                arrayMineData[i].warning.visible = false;
                arrayMineData[i].warning.CollisionType = CollisionType.None;
            }
        }

        /// <summary>
        /// After this the slot array is null, so Draw, Update, Active and Hit must not be called
        /// again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                bsr = null;
                assetName = null;
                audioListener = null;
                audioEmitter = null;

                if (arrayMineData != null)
                {
                    for (int i = 0; i < arrayMineData.Length; i++)
                    {
                        if (arrayMineData[i].mine != null)
                        {
                            arrayMineData[i].mine.Dispose();
                            arrayMineData[i].mine = null;
                        }
                        if (arrayMineData[i].explosion != null)
                        {
                            arrayMineData[i].explosion.Dispose();
                            arrayMineData[i].explosion = null;
                        }
                        if (arrayMineData[i].warning != null)
                        {
                            arrayMineData[i].warning.Dispose();
                            arrayMineData[i].warning = null;
                        }
                    }
                    arrayMineData = null;
                }
            }
        }

        public void Draw(Matrix view, Matrix projection, Vector3 light_pos)
        {
            // Every slot's mine goes to the normal-map pass, active or not, with its own alpha;
            // warning and explosion are drawn only when their own active flag is set.
            for (int i = 0; i < arrayMineData.Length; i++)
            {
                Matrix rotationMatrix;
                NormalMapEffectParam param;
                param.view = view;
                param.projection = projection;
                param.lightColor = lightColor;
                param.lightPosition = light_pos;
                param.shininess = shininess;
                param.specularPower = specularPower;
                param.ambientLightColor = ambientLightColor;
                param.outAlpha = arrayMineData[i].mine.alpha;

                NormalMap.Draw(arrayMineData[i].mine, param, out rotationMatrix, graphicsDevice, bsr);

                if (arrayMineData[i].warning.active)
                {
                    // Additive blending (source alpha, one) with depth testing on but depth writes
                    // off lets the glow brighten what lies behind it without hiding later
                    // geometry; blend and depth-write settings go back to opaque values right
                    // after.
                    graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                    graphicsDevice.RenderState.AlphaBlendEnable = true;
                    graphicsDevice.RenderState.AlphaTestEnable = true;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                    graphicsDevice.RenderState.DepthBufferEnable = true;
                    graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                    graphicsDevice.RenderState.DestinationBlend = Blend.One;

                    arrayMineData[i].warning.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

                    graphicsDevice.RenderState.AlphaBlendEnable = false;
                    graphicsDevice.RenderState.AlphaTestEnable = false;
                    graphicsDevice.RenderState.SourceBlend = Blend.One;
                    graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                }
                // Same additive setup as the warning, for the explosion.
                if (arrayMineData[i].explosion.active)
                {
                    graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                    graphicsDevice.RenderState.AlphaBlendEnable = true;
                    graphicsDevice.RenderState.AlphaTestEnable = true;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                    graphicsDevice.RenderState.DepthBufferEnable = true;
                    graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                    graphicsDevice.RenderState.DestinationBlend = Blend.One;

                    arrayMineData[i].explosion.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

                    graphicsDevice.RenderState.AlphaBlendEnable = false;
                    graphicsDevice.RenderState.AlphaTestEnable = false;
                    graphicsDevice.RenderState.SourceBlend = Blend.One;
                    graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                }
            }
        }

        public void Update(GameTime gameTime, BaseModel player)
        {
            // Elapsed milliseconds this frame; every speed and fade rate below is per millisecond
            // of this value.
            float timeEvolution = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The timer starts at zero, so after Drop the first update only decrements it and the
            // first mine leaves on the next one. If every slot is busy, the timer stays negative
            // and a launch is retried each update.
            if (timer < TimeSpan.Zero && mineEmission)
            {
                for (int i = 0; i < arrayMineData.Length; i++)
                {
                    // The break makes this take only the first free slot; all three models are
                    // reset so nothing from the slot's previous use survives.
                    if (!arrayMineData[i].mine.Active)
                    {
                        timer = TimeSpan.FromMilliseconds(mineFrequency);
                        arrayMineData[i].mine.Velocity = launcherDirection * mineVelocityFactor;
                        arrayMineData[i].mine.Position = launcherPosition;
                        arrayMineData[i].mine.RotationMatrix = Matrix.Identity;
                        arrayMineData[i].mine._velocity_rotation.Z = 0.001f;
                        arrayMineData[i].mine.visible = true;
                        arrayMineData[i].mine.active = true;
                        arrayMineData[i].mine.State = 0; //-> Launch
                        arrayMineData[i].mine.Scale = 1;
                        arrayMineData[i].mine.alpha = 1;
                        // Cleared so the warning sound plays once for this launch.
                        arrayMineData[i].cueWarning = null;

                        arrayMineData[i].explosion.visible = false;
                        arrayMineData[i].explosion.active = false;
                        arrayMineData[i].explosion.Scale = .1f;
                        arrayMineData[i].explosion.alpha = 1;
                        arrayMineData[i].explosion.timer = TimeSpan.Zero;

                        arrayMineData[i].warning.visible = false;
                        arrayMineData[i].warning.active = false;
                        arrayMineData[i].warning.Scale = .1f;
                        arrayMineData[i].warning.alpha = 1;

                        break;
                    }
                }
            }
            else
            {
                // Runs even while emission is off, so the timer keeps falling until Reset sets it
                // back to zero.
                timer -= gameTime.ElapsedGameTime;
            }

            for (int i = 0; i < arrayMineData.Length; i++)
            {
                if (arrayMineData[i].mine.active)
                {
                    // Z angle advances by the mine's own spin speed, which rises during idle,
                    // while X turns at a fixed 0.003 radians per millisecond.
                    arrayMineData[i].mine.RotationMatrix = Matrix.CreateRotationZ(arrayMineData[i].mine._rotationZ += timeEvolution * arrayMineData[i].mine._velocity_rotation.Z);
                    arrayMineData[i].mine.RotationMatrix *= Matrix.CreateRotationX(arrayMineData[i].mine._rotationX += timeEvolution * 0.003f);

                    // Position moves by velocity times elapsed time, then velocity is pulled
                    // toward zero by elapsed/600; a 16 ms frame keeps about 97.3% of it.
                    if (arrayMineData[i].mine.Velocity != Vector3.Zero)
                    {
                        arrayMineData[i].mine.Position += timeEvolution * arrayMineData[i].mine.Velocity;
                        arrayMineData[i].mine.Velocity = Vector3.Lerp(arrayMineData[i].mine.Velocity, Vector3.Zero, timeEvolution / 600);
                    }

                    // The explosion follows the mine so it appears wherever the mine has drifted.
                    arrayMineData[i].explosion.Position = arrayMineData[i].mine.Position;

                    switch (arrayMineData[i].mine.State)
                    {
                        case (0): //Fade in
                            // Launch sets Scale to 1, so one frame's growth already reaches 1, the
                            // clamp applies and the mine enters idle with mineExplosionAfter
                            // milliseconds on its timer.
                            arrayMineData[i].mine.Scale += timeEvolution * 0.0005f;

                            if (arrayMineData[i].mine.Scale >= 1)
                            {
                                arrayMineData[i].mine.Scale = 1;
                                arrayMineData[i].mine.State += 1;

                                arrayMineData[i].mine.timer = TimeSpan.FromMilliseconds(mineExplosionAfter);
                            }
                            break;
                        case (1): //Idle
                            arrayMineData[i].mine.timer -= gameTime.ElapsedGameTime;
                            // Spin eases from 0.001 toward 0.03 by (elapsed / mineExplosionAfter)
                            // * 2 per update; with 16 ms and 7000 ms that closes about 0.0046 of
                            // the gap each frame.
                            arrayMineData[i].mine._velocity_rotation.Z = MathHelper.Lerp(arrayMineData[i].mine._velocity_rotation.Z, 0.03f, timeEvolution / ((float)mineExplosionAfter) * 2);

                            // Past a spin of 0.02 the warning shows at the mine, turned with the
                            // player's rotation, grows 0.001 per ms while below 3 and fades once
                            // its scale passes 2.
                            if (arrayMineData[i].mine._velocity_rotation.Z >= 0.02f)
                            {
                                arrayMineData[i].warning.visible = true;
                                arrayMineData[i].warning.active = true;
                                arrayMineData[i].warning.Position = arrayMineData[i].mine.Position;
                                arrayMineData[i].warning.RotationMatrix = player.RotationMatrix;

                                if (arrayMineData[i].warning.Scale < 3)
                                {
                                    arrayMineData[i].warning.Scale += timeEvolution * 0.001f;
                                }
                                if (arrayMineData[i].warning.Scale > 2 && arrayMineData[i].warning.alpha > 0)
                                {
                                    arrayMineData[i].warning.alpha -= timeEvolution * 0.001f;
                                }
                            }

                            // With under 1.5 s left, the warning cue is fetched once per mine and
                            // placed in 3D from the player's position to the mine's.
                            if (arrayMineData[i].mine.timer < TimeSpan.FromMilliseconds(1500) && arrayMineData[i].cueWarning == null)
                            {
                                audioListener.Position = player.Position;
                                audioEmitter.Position = arrayMineData[i].mine.Position;

                                arrayMineData[i].cueWarning = soundBank.GetCue("Mina_Warning");
                                arrayMineData[i].cueWarning.Apply3D(audioListener, audioEmitter);
                                arrayMineData[i].cueWarning.Play();
                            }

                            // Expiry moves to state 2, which does its work in a single update.
                            if (arrayMineData[i].mine.timer <= TimeSpan.Zero)
                            {
                                arrayMineData[i].mine.State += 1;
                            }
                            break;
                        case (2):
                            // One-shot step: hides mine and warning, starts a 400 ms explosion
                            // timer, plays the explosion sound, shows the explosion with the
                            // mine's orientation and advances at once.
                            arrayMineData[i].mine.visible = false;
                            arrayMineData[i].warning.visible = false;
                            arrayMineData[i].warning.active = false;

                            arrayMineData[i].explosion.timer = TimeSpan.FromMilliseconds(400);

                            audioListener.Position = player.Position;
                            audioEmitter.Position = arrayMineData[i].mine.Position;

                            Cue cueMineExplosion = soundBank.GetCue("Mina_Explosion");
                            cueMineExplosion.Apply3D(audioListener, audioEmitter);
                            cueMineExplosion.Play();

                            arrayMineData[i].explosion.visible = true;
                            arrayMineData[i].explosion.active = true;
                            arrayMineData[i].explosion.RotationMatrix = arrayMineData[i].mine.RotationMatrix;

                            arrayMineData[i].mine.State += 1;
                            break;
                        case (3)://Explosion
                            // Scale eases from 0.1 toward 2 by elapsed/300, e.g. 0.1 + 1.9 *
                            // 16/300 ≈ 0.20 after a 16 ms frame; state 4 begins once it passes 1.
                            arrayMineData[i].explosion.Scale = MathHelper.Lerp(arrayMineData[i].explosion.Scale, 2, timeEvolution / 300);

                            if (arrayMineData[i].explosion.Scale > 1)
                            {
                                arrayMineData[i].mine.State += 1;
                            }
                            break;
                        case (4): //Fade Out
                            arrayMineData[i].explosion.Scale = MathHelper.Lerp(arrayMineData[i].explosion.Scale, 2, timeEvolution / 300);

                            // Alpha falls 0.001 per ms, about one second from 1; the subtraction
                            // can leave it slightly negative for one update, after which the else
                            // branch sets it to exactly 0, which the test below needs.
                            if (arrayMineData[i].explosion.alpha > 0)
                            {
                                arrayMineData[i].explosion.alpha -= timeEvolution * 0.001f;
                            }
                            else
                            {
                                arrayMineData[i].explosion.alpha = 0;
                                arrayMineData[i].explosion.active = false;
                                arrayMineData[i].explosion.visible = false;
                            }

                            // Scale passes 1.6 well before the roughly one second alpha needs, so
                            // alpha reaching exactly 0 is what ends the fade.
                            if (arrayMineData[i].explosion.Scale >= 1.6f && arrayMineData[i].explosion.alpha == 0)
                            {
                                arrayMineData[i].mine.State += 1;
                            }
                            break;
                        case (5): //Hit by Shot // Countdown
                            // Frees the slot when the explosion timer runs out: the 200 ms from
                            // Hit, or the 400 ms from state 2, already spent during the one-second
                            // fade.
                            if(arrayMineData[i].explosion.timer <= TimeSpan.Zero)
                                arrayMineData[i].mine.active = false;
                            break;
                    }
                }

                // Explosion timers count down for every slot, active or not, and stop at or just
                // below zero.
                if (arrayMineData[i].explosion.timer > TimeSpan.Zero)
                {
                    arrayMineData[i].explosion.timer -= gameTime.ElapsedGameTime;
                }
            }

        }

        /// <summary>
        /// Can be called again while emitting to move or retune the launcher; the emission timer is
        /// not reset. The direction is not normalized, so its length scales launch speed.
        /// </summary>
        public void Drop(Vector3 launcher_position, Vector3 launcher_direction, double mine_frequency, double mine_explosion_after, float mine_velocity_factor)
        {
            launcherPosition = launcher_position;
            launcherDirection = launcher_direction;
            mineFrequency = mine_frequency;
            mineExplosionAfter = mine_explosion_after;
            mineVelocityFactor = mine_velocity_factor;
            mineEmission = true;
        }

        /// <summary>
        /// Stops new launches only; mines already out keep running through their states.
        /// </summary>
        public void Reset()
        {
            mineEmission = false;
            timer = TimeSpan.Zero;
        }

        /// <summary>
        /// True while any slot has an active mine, including during explosion, fade-out and
        /// countdown.
        /// </summary>
        public bool Active()
        {
            for (int i = 0; i < arrayMineData.Length; i++)
            {
                if (arrayMineData[i].mine.active)
                {
                    return true;
                }
            }

            return false;
        }

        public void Hit(int index)
        {
            // Only a visible mine in launch or idle can be shot, and index must address an
            // existing slot. Jumping to state 5 with a 200 ms timer frees the slot without the
            // normal explosion sequence, and any playing warning cue is stopped at once.
            if (arrayMineData[index].mine.visible && arrayMineData[index].mine.State <= 1)
            {
                arrayMineData[index].mine.visible = false;
                arrayMineData[index].mine.State = 5;
                arrayMineData[index].explosion.active = false;
                arrayMineData[index].explosion.visible = false;
                arrayMineData[index].warning.active = false;
                arrayMineData[index].warning.visible = false;
                arrayMineData[index].explosion.timer = TimeSpan.FromMilliseconds(200);
                if (arrayMineData[index].cueWarning != null)
                    arrayMineData[index].cueWarning.Stop(AudioStopOptions.Immediate);
                soundBank.PlayCue("Mina_Explosion_Shot");
            }
        }

        /// <summary>
        /// Takes effect on the next Draw, for every mine.
        /// </summary>
        public void SetNormalMapParam(Vector4 light_color, Vector4 ambient_color, float shine, float specular_power)
        {
            lightColor = light_color;
            ambientLightColor = ambient_color;
            shininess = shine;
            specularPower = specular_power;
        }
    }
}
