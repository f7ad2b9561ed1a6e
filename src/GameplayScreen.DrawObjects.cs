/*
 * Runs the gameplay screen's per-frame update and draw steps for the interface notices, the
 * shielded Skud object and its unlock overlay, the skybox, the planetoid and its core, the
 * satellites, the barrier and the aiming reticle. UpdateSkud is a set of state machines driven by
 * levelPhase/levelSubPhase and SkudUnlock.State, each taking at most one step per call, so a
 * transition takes effect on the next frame. Elapsed milliseconds scale the lerp factors, so fades
 * run at similar speed across frame rates. Each blended draw first sets its blend and depth
 * states, then resets them to opaque (Blend.One/Zero, alpha off, depth write on) so later draws
 * start from those values.
 */
#region Using
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Orbitroid
{
    partial class GameplayScreen : GameScreen
    {
        #region Update Methods

        /// <summary>
        /// Advances the multiplier, lives and timer notices by the elapsed frame time.
        /// </summary>
        private void UpdateInterface(GameTime gameTime)
        {
            interfaceNotifyMultiplier.Update(gameTime);
            interfaceNotifyLives.Update(gameTime);
            interfaceNotifyTimer.Update(gameTime);
        }

        /// <summary>
        /// The sub-phase switch acts only in the Skud phase; the unlock animation, bonus updates
        /// and rotation below run on every call whatever the phase.
        /// </summary>
        private void UpdateSkud(GameTime gameTime)
        {
            float gtMs = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            Skud.Update();

            // The overlay's own update runs only while its animation is in progress (State above
            // 0).
            if (SkudUnlock.State > 0)
                SkudUnlock.Update();

            if (levelPhase == eLevelPhase.Skud)
            {
                switch (levelSubPhase)
                {
                    // Sub-phase 0: the shield counts as open once no mesh of the model is visible,
                    // and until then the cell meshes are animated.
                    case 0:                        
                        // Starts true and is cleared by the first visible mesh; a model with no
                        // meshes counts as open at once.
                        bool lShieldOpen = true;
                        for (int i=0; i<Skud.GetModel().Meshes.Count; i++)
                        {
                            if (Skud.GetMeshVisible(i))
                            {
                                lShieldOpen = false;
                                break;
                            }
                        }
                        if (!lShieldOpen)
                        {                         
                            for (int mIndex = 0; mIndex < Skud.GetModel().Meshes.Count; mIndex++)
                            {
                                // When the sequence counter equals the required count, every mesh
                                // whose name contains "Cell_Locked_" becomes killable and its
                                // colour eases toward green; at a 16 ms frame the factor is 0.04
                                // of the remaining distance.
                                if (skudCellSequenceCounter == skudCellSequenceNum)
                                    if (Skud.GetMeshName(mIndex).Contains("Cell_Locked_"))
                                    {
                                        skudMeshData[mIndex].killable = true;
                                        skudMeshData[mIndex].color = Vector3.Lerp(skudMeshData[mIndex].color, new Vector3(0.0f, 1.0f, 0.0f), gtMs / 400.0f);
                                    }

                                // Sequence cells flagged reActive fade in at 0.001 alpha per ms,
                                // about one second from 0 to 1. The else binds to the alpha test,
                                // so at full alpha the value is clamped, the mesh is reactivated
                                // and the flag is cleared, which makes this run once per
                                // reactivation.
                                if (Skud.Meshes[mIndex].Name.Contains("Cell_Seq_"))
                                    if (skudMeshData[mIndex].reActive)
                                        if (Skud.Meshes[mIndex].Alpha < 1.0f)
                                            Skud.Meshes[mIndex].Alpha += gtMs * 0.001f;
                                        else
                                        {
                                            Skud.Meshes[mIndex].Alpha = 1.0f;
                                            Skud.SetMeshActive(mIndex, true);
                                            skudMeshData[mIndex].reActive = false;
                                        }
                            }
                            // While the shield stands, the glow thickness eases toward 15.
                            glow_thickness = MathHelper.Lerp(glow_thickness, 15, gtMs / 600.0f);
                            break;
                        }
                        else
                        {
                            // Runs once, because the sub-phase then advances. It awards 1000 times
                            // the multiplier (multiplier 3 gives 3000), shows the points at the
                            // object's world transform and a blinking banner, and plays the
                            // destroy cue.
                            Skud.Active = false;
                            int lPoints = 1000 * Player.Multiplier;
                            Player.Score += lPoints;
                            msg = new Message(graphicsDevice, lPoints.ToString() + " pts.", 3000, fontMed, new Vector2(200, 200), Skud.RotationMatrix * Matrix.CreateTranslation( Skud.Position ) );                            
                            listMessage.Add(msg);
                            msg = new Message(graphicsDevice, "SHIELD DESTROYED", 2000, PlayerMsBlink, fontMed, new Vector2(0, -200), Matrix.Identity);
                            msg.Color = levelMsgColor;
                            listMessage.Add(msg);
                            audio.soundBank.PlayCue("Skud_Shield_Destroyed");
                            levelSubPhase++;                           
                        }                        
                        break;
                    // Sub-phase 1 fades the object toward alpha 0 and scale 2. It advances once
                    // alpha rounds to zero at three decimals (below 0.0005), which also turns on
                    // camera distance updates.
                    case 1:
                        SkudState.alpha = MathHelper.Lerp(SkudState.alpha, 0, gtMs / 900.0f);
                        SkudState.Scale = MathHelper.Lerp(SkudState.Scale,  2, gtMs / 800.0f);
                        if (Math.Round(SkudState.alpha, 3) == 0)
                        {
                            cameraUpdateDistance = true;                            
                            msg = new Message(graphicsDevice, "GO FOR RUSH ATTACK", 4000, PlayerMsBlink, fontMed, new Vector2(0, -200), Matrix.Identity);
                            msg.Color = levelMsgColor;
                            listMessage.Add(msg);
                            levelSubPhase++;                           
                        }
                        break;
                    // Sub-phase 2 switches to the Attack phase and resets the sub-phase to 0 so
                    // that phase starts at its first step, then runs the level setup for it.
                    case 2:
                        levelPhase = eLevelPhase.Attack;
                        levelSubPhase = 0;
                        levelSetup.LevelPhaseSetup(currentLevel, levelPhase, UfosFlockEnemy);
                        break;
                }
            }
            // Unlock overlay steps, one per frame: 0 waits for the trigger, 1 does one-off setup,
            // 2 grows in, 3 fades out, 4 hides and resets.
            switch (SkudUnlock.State)
            {
                case 0:
                    // Triggers only when a nonzero sequence exists, the level is in the Skud
                    // phase, the overlay is visible and the counter has reached the required
                    // count.
                    if (skudCellSequenceNum>0)
                        if (levelPhase==eLevelPhase.Skud && SkudUnlock.Visible)
                            if (skudCellSequenceCounter == skudCellSequenceNum)
                                SkudUnlock.State += 1;
                    break;
                case 1:
                    // Runs once: banner and cue, then the overlay starts large (scale 2.5) and
                    // fully transparent so step 2 can shrink it and fade it in.
                    msg = new Message(graphicsDevice, "CELLS UNLOCKED", 2000, PlayerMsBlink, fontMed, new Vector2(0, -200), Matrix.Identity);
                    msg.Color = levelMsgColor;
                    listMessage.Add(msg);
                    SkudUnlock.Scale = 2.5f;
                    SkudUnlock.alpha = 0;
                    audio.soundBank.PlayCue("Skud_Cells_Unlock");
                    SkudUnlock.State += 1;
                    break;
                case 2:
                    // Eases alpha toward 1 and scale toward 1. It advances when alpha rounds to
                    // 1.0 at one decimal, that is from 0.95 up.
                    SkudUnlock.alpha = MathHelper.Lerp(SkudUnlock.alpha, 1, gtMs / 400.0f);
                    SkudUnlock.Scale = MathHelper.Lerp(SkudUnlock.Scale, 1, gtMs / 200.0f);
                    if (Math.Round(SkudUnlock.alpha, 1) == 1)
                        SkudUnlock.State += 1;
                    break;
                case 3:
                    // Fast fade-out. It advances only when alpha rounds to 0 (below 0.05) and
                    // scale rounds to 1.0.
                    SkudUnlock.alpha = MathHelper.Lerp(SkudUnlock.alpha, 0, gtMs / 100.0f);
                    SkudUnlock.Scale = MathHelper.Lerp(SkudUnlock.Scale, 1, gtMs / 100.0f);
                    if (Math.Round(SkudUnlock.alpha, 1) == 0 && Math.Round(SkudUnlock.Scale, 1) == 1)
                    {
                        SkudUnlock.State += 1;
                    }
                    break;
                case 4:
                    // Because Visible is now false, step 0 cannot fire again until the overlay is
                    // made visible again.
                    SkudUnlock.Visible = false;
                    SkudUnlock.Active = false;
                    SkudUnlock.State = 0;
                    break;
            }

            // Every bonus object is updated each frame, whatever the phase.
            for (int i = 0; i < bonusSkud.Length; i++)
                bonusSkud[i].Update(gameTime);

            // Each angle accumulates in place through the compound assignment, in degrees, with
            // velocity in degrees per ms: a Y velocity of 0.09 at 16 ms adds 1.44 degrees. The
            // rotations are applied X, then Y, then Z.
            Skud.RotationMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(Skud._rotationX += gtMs * Skud._velocity_rotation.X)) *
                                                                        Matrix.CreateRotationY(MathHelper.ToRadians(Skud._rotationY += gtMs * Skud._velocity_rotation.Y) ) *
                                                                        Matrix.CreateRotationZ(MathHelper.ToRadians(Skud._rotationZ += gtMs * Skud._velocity_rotation.Z));
            // The overlay copies the rotation so it stays aligned with the object.
            SkudUnlock.RotationMatrix = Skud.RotationMatrix;
        }

        /// <summary>
        /// Draws the first layer with the current states, then draws the second layer alpha-blended
        /// over it, then resets to opaque defaults; the viewport's aspect ratio is used for both
        /// layers.
        /// </summary>
        public void DrawSkybox (float aspect_ratio, Matrix view, Matrix projection)
        {
            SkyBox_LayerA.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);
            // Standard alpha blending: the result is src*alpha + dest*(1-alpha), with depth
            // testing and writing on.
            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            graphicsDevice.RenderState.AlphaBlendEnable = true;
            graphicsDevice.RenderState.AlphaTestEnable = true;
            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
            graphicsDevice.RenderState.DepthBufferEnable = true;
            graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            graphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            SkyBox_LayerB.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);
            // Resets to opaque defaults so the draws that follow are not blended.
            graphicsDevice.RenderState.AlphaBlendEnable = false;
            graphicsDevice.RenderState.AlphaTestEnable = false;
            graphicsDevice.RenderState.SourceBlend = Blend.One;
            graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }

        /// <summary>
        /// Draws the planetoid in two passes, fully opaque meshes (alpha exactly 1) first and
        /// translucent ones (alpha below 1) second, so blended meshes composite over opaque
        /// geometry already drawn. While in the first pass it also places the target marker on the
        /// chosen mesh.
        /// </summary>
        private void DrawPlanetoide(Matrix view, Matrix projection, GameTime gameTime)
        {
            float gtMs = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Lighting values are filled once and shared by all meshes; only outAlpha changes per
            // mesh.
            NormalMapEffectParam nmep = new NormalMapEffectParam();
            nmep.view = view;
            nmep.projection = projection;
            Matrix transform = Matrix.Identity;
            nmep.lightPosition = lightPosition;
            nmep.lightColor = planetoideData.lightColor;
            nmep.ambientLightColor = planetoideData.ambientLightColor;
            nmep.shininess = planetoideData.shininess;
            nmep.specularPower = planetoideData.specularPower;

            for (int i = 0; i < Planetoide.GetModel().Meshes.Count; i++)
            {
                nmep.outAlpha = Planetoide.Meshes[i].Alpha;
                // DrawMesh writes the mesh's world matrix into transform, which the target
                // placement below reads.
                if (Planetoide.Meshes[i].Alpha == 1.0f)
                    NormalMap.DrawMesh(Planetoide, i, nmep, out transform, bsr);

                // Target Draw
                if (planetoideData.zolleToKill > 0)
                    if (planetoideData.meshIndexTarget != -1)
                        if (planetoideData.meshIndexTarget == i)
                        {                           
                            // Puts the target 220 units from the planetoid centre, along the
                            // normalized forward direction from that transform.
                            Vector3 dist = Vector3.Normalize(Vector3.Transform(Vector3.Forward, transform)) * 220;
                            // Combines the target's bone transform, its own spin (yaw from
                            // _rotationY, pitch from _rotationX, roll from _rotationZ), planetoid
                            // bone i+1 and the planetoid's rotation. X and Y are then zeroed, so
                            // only the roll spins, at 0.0015 rad per ms.
                            Target.RotationMatrix = transforms_target[0] * Matrix.CreateFromYawPitchRoll(Target._rotationY, Target._rotationX, Target._rotationZ) * transforms_planetoide[i+1] * Planetoide.RotationMatrix;
                            Target.Position = Planetoide.Position + dist;
                            Target._rotationX = 0;
                            Target._rotationY = 0;
                            Target._rotationZ += gtMs * 0.0015f;
                        }
            }            

            for (int i=0; i<Planetoide.GetModel().Meshes.Count; i++)
            {
                nmep.outAlpha = Planetoide.Meshes[i].Alpha;
                if (Planetoide.Meshes[i].Alpha < 1.0f)
                    NormalMap.DrawMesh(Planetoide, i, nmep, out transform, bsr);                               
            }


            // The target is shown only in the Attack phase while kills remain. It is drawn
            // additively (src*alpha + dest) with depth testing but no depth write, so its glow
            // hides nothing drawn after it.
            if (levelPhase == eLevelPhase.Attack && planetoideData.zolleToKill>0)
            {
                graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                graphicsDevice.RenderState.AlphaBlendEnable = true;
                graphicsDevice.RenderState.AlphaTestEnable = true;
                graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                graphicsDevice.RenderState.DepthBufferEnable = true;
                graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphicsDevice.RenderState.DestinationBlend = Blend.One;
                Target.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);
                graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                graphicsDevice.RenderState.AlphaBlendEnable = false;
                graphicsDevice.RenderState.AlphaTestEnable = false;
                graphicsDevice.RenderState.SourceBlend = Blend.One;
                graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                graphicsDevice.RenderState.DepthBufferEnable = true;               

                // For the label, the target's world origin is projected to screen space and placed
                // 25 px above that point. It is centred with half the measured string size and
                // drawn twice, a black shadow offset by (1,1) under a light green copy.
                Matrix world = Target.RotationMatrix * Matrix.CreateTranslation(Target.Position);
                float distFromTarget = (Player.Position - Target.Position).Length();
                textTarget = "TARGET";
                Vector2 offset = new Vector2(1, 1);
                Vector3 projectSize = graphicsDevice.Viewport.Project(Vector3.Zero, projection, view, world );
                Vector2 screenLoc = new Vector2(projectSize.X, projectSize.Y - 25);
                Vector2 origin_size = fontSmall.MeasureString(textTarget) / 2;
                // SaveStateMode.SaveState makes the sprite batch restore the device render states
                // when it ends, so the 3D states set above are kept.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                spriteBatch.DrawString(fontSmall, textTarget, screenLoc + offset, Color.Black, 0, origin_size, 1.0f, SpriteEffects.None, 0);
                spriteBatch.DrawString(fontSmall, textTarget, screenLoc, Color.LightGreen, 0, origin_size, 1.0f, SpriteEffects.None, 0);
                spriteBatch.End();
                
            }

       }

        /// <summary>
        /// When the core is visible it is drawn with a pulsing shininess and emits one fire
        /// particle per frame. The additive core light is drawn when visible, and the debris and
        /// bonus items are drawn on every call.
        /// </summary>
        private void DrawPlanetoideCore(Matrix view, Matrix projection, GameTime gameTime, Vector3 light_position)
        {
            float gtMs = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            NormalMapEffectParam nmep;

            if (PlanetoideCore.Visible)
            {
                nmep.view = view;
                nmep.projection = projection;
                nmep.lightColor = new Vector4(0.8f, 0.6f, 1.0f, 1);
                nmep.ambientLightColor = new Vector4(1.0f, 0.6f, 0.8f, 1);
                nmep.lightPosition = light_position;
                nmep.shininess = MantleShininess;
                nmep.specularPower = 8;   // rimLight on the top of the planetoid
                nmep.outAlpha = PlanetoideCore.alpha;
                // Pulse: state 0 eases shininess toward 10 and flips past 9, and state 1 eases
                // toward 1 (half as fast) and flips below 2. Each lerp target lies beyond its
                // threshold, so every half of the cycle ends. The value used in this frame's draw
                // is the one set before this update.
                if (PlanetoideCore.State == 0)
                {
                    MantleShininess = MathHelper.Lerp(MantleShininess, 10, gtMs / 200.0f);
                    if (MantleShininess>9)
                        PlanetoideCore.State = 1;
                }
                else
                {
                    MantleShininess = MathHelper.Lerp(MantleShininess, 1, gtMs / 400.0f);
                    if (MantleShininess<2)
                        PlanetoideCore.State = 0;
                }
                // Draw writes the core's world matrix into planetoideData.world.
                NormalMap.Draw(PlanetoideCore, nmep, out planetoideData.world, graphicsDevice, bsr);
                // rnd.Next(-1, 2) returns -1, 0 or 1, so each velocity and rotation component is a
                // value in [0,1) times one of those: within (-1,1), and exactly zero about a third
                // of the time.
                particlesFireMed.AddParticle(PlanetoideCore.Position, new Vector3((float)rnd.NextDouble() * rnd.Next(-1, 2), (float)rnd.NextDouble() * rnd.Next(-1, 2), (float)rnd.NextDouble() * rnd.Next(-1, 2)), Matrix.CreateFromYawPitchRoll((float)rnd.NextDouble() * rnd.Next(-1, 2), (float)rnd.NextDouble() * rnd.Next(-1, 2), (float)rnd.NextDouble() * rnd.Next(-1, 2)));
            }

            // The core light is drawn additively with depth testing but no depth write, then
            // blending is turned off again.
            if (CoreLight.Visible)
            {                
                graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                graphicsDevice.RenderState.AlphaBlendEnable = true;
                graphicsDevice.RenderState.AlphaTestEnable = true;                
                graphicsDevice.RenderState.DepthBufferWriteEnable = false;                
                graphicsDevice.RenderState.DepthBufferEnable = true;
                graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphicsDevice.RenderState.DestinationBlend = Blend.One;
                CoreLight.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);
                graphicsDevice.RenderState.AlphaBlendEnable = false;
                graphicsDevice.RenderState.AlphaTestEnable = false;                
                graphicsDevice.RenderState.SourceBlend = Blend.One;
                graphicsDevice.RenderState.DestinationBlend = Blend.Zero;                
                graphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }
            // Debris and bonus items are drawn whether or not the core is visible.
            for (int i = 0; i < coreDetriti.Length; i++)            
                coreDetriti[i].Draw(view, projection, light_position);            

            for (int i = 0; i < coreBonus.Length; i++)
            {                
                coreBonus[i].Draw(view, projection, light_position);
            }
        }
               
        /// <summary>
        /// Visits every satellite slot up to maxSatellites. Only active base models are drawn, with
        /// a fixed white light and grey ambient and with the alpha of their first mesh, but each
        /// slot's bonus is drawn whether or not the slot is active.
        /// </summary>
        public void DrawSatellites (Matrix view, Matrix projection)
        {
            int countSatellite = 0;
            for (int i = 0; i < maxSatellites; i++)
            {
                if (satelliteData[i].baseModel.Active)
                {
                    NormalMapEffectParam nmep = new NormalMapEffectParam();
                    nmep.view = view;
                    nmep.projection = projection;
                    nmep.lightColor = new Vector4(1.0f, 1, 1, 1);
                    nmep.lightPosition = lightPosition;
                    nmep.shininess = 0.3f;
                    nmep.specularPower = 6;
                    nmep.ambientLightColor = new Vector4(0.4f, 0.4f, 0.4f, 1);
                    nmep.outAlpha = satelliteData[i].baseModel.Meshes[0].Alpha;
                    Matrix transform;
                    NormalMap.Draw(satelliteData[i].baseModel, nmep, out transform, graphicsDevice, bsr);
                }
                satelliteData[i].bonus.Draw(view, projection, lightPosition);
                countSatellite++;
            }
        }

        /// <summary>
        /// Returns without drawing when the barrier is null or hidden. Otherwise it draws with the
        /// lighting stored in barrieraNmep and the barrier's own alpha, and discards the returned
        /// world matrix.
        /// </summary>
        public void DrawBarriera(float aspect_ratio, Matrix view, Matrix projection, Vector3 light_position, GameTime gameTime)
        {            
            if (Barriera == null)
                return;

            if (!Barriera.Visible)
                return;
            float gtMs = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            NormalMapEffectParam nmep = new NormalMapEffectParam();
            nmep.view = view;
            nmep.projection = projection;
            nmep.lightColor = barrieraNmep.lightColor;
            nmep.lightPosition = light_position;
            nmep.shininess = barrieraNmep.shininess;
            nmep.specularPower = barrieraNmep.specularPower;
            nmep.ambientLightColor = barrieraNmep.ambientLightColor;
            nmep.outAlpha = Barriera.alpha;
            Matrix transform;                       
            NormalMap.Draw(Barriera, nmep, out transform, graphicsDevice, bsr);
        }
        /// <summary>
        /// Draws both reticle models alpha-blended with depth writing on, then resets to opaque
        /// defaults.
        /// </summary>
        public void DrawMirino(float aspect_ratio, Matrix view, Matrix projection, GameTime gameTime)
        {
            float gtMS = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            graphicsDevice.RenderState.AlphaBlendEnable = true;
            graphicsDevice.RenderState.AlphaTestEnable = true;
            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
            graphicsDevice.RenderState.DepthBufferEnable = true;
            graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            graphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            mirino.model[0].Draw(aspect_ratio, view, projection);
            mirino.model[1].Draw(aspect_ratio, view, projection);
            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            graphicsDevice.RenderState.AlphaBlendEnable = false;
            graphicsDevice.RenderState.AlphaTestEnable = false;
            graphicsDevice.RenderState.SourceBlend = Blend.One;
            graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
            graphicsDevice.RenderState.DepthBufferEnable = true;
        }      
        #endregion
    }
}
