/*
 * Renders one frame of the gameplay screen. While content is loading it only calls LoadingContent;
 * otherwise it counts frames, resets the device to an opaque, depth-written state, updates the
 * camera and passes its view and projection to every particle system and model. It then draws the
 * scene back to front: skybox, planetoid, player, enemies and bonuses, with each additive glow
 * effect wrapped in a set-and-restore block of render states. The three collision tests also run
 * here, after the scene and before the interface and the transition fade.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitroid
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    partial class GameplayScreen : GameScreen
    {
        /// <summary>
        /// Linear search of listModel that returns the first model whose GetAssetName equals
        /// asset_name, so with duplicate names the earlier entry wins; when nothing matches,
        /// List.Find returns the default value of BaseModel.
        /// </summary>
        private BaseModel GetBaseModel(string asset_name)
        {
            return listModel.Find(delegate(BaseModel o) { return o.GetAssetName() == asset_name; });
        }

        public override void Draw(GameTime gameTime)
        {
            // Frame time in milliseconds, used below to spin the huge balls; at 60 fps it is about
            // 16.7.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // While loading, no scene is drawn, the frame-rate counters do not advance and no
            // collision tests run.
            if (loadingContent)
            {
                LoadingContent();
                return;
            }

            /*Frame Rate*/
            frame_rate_count++;
            // Accumulates real frame time until the one-second window closes on the first frame
            // that pushes it past one second.
            frame_rate_time += gameTime.ElapsedGameTime;

            if (frame_rate_time.TotalSeconds > 1)
            {
                // The 0.5 is added to the frame count before dividing; for example, 61 frames over
                // 1.01 s gives 61.5 / 1.01 = 60.89, truncated to 60. The counters then reset so
                // the next window starts empty.
                frame_rate = (int)((frame_rate_count + 0.5f) / (float)frame_rate_time.TotalSeconds);
                frame_rate_time = TimeSpan.Zero;
                frame_rate_count = 0;
            }

            // Every frame starts from an opaque state: back-face culling, depth test and depth
            // write on, blending and alpha test off. Each draw below that changes these states
            // relies on this baseline, whatever the previous frame left behind.
            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
            graphicsDevice.RenderState.DepthBufferEnable = true;
            graphicsDevice.RenderState.AlphaBlendEnable = false;
            graphicsDevice.RenderState.AlphaTestEnable = false;
            graphicsDevice.RenderState.SourceBlend = Blend.One; //Questo valore è alterato per forza dal particellistico
            graphicsDevice.RenderState.DestinationBlend = Blend.Zero;

            // The camera is updated before its matrices are read, so every draw and particle
            // system in this frame uses the same view and projection.
            Camera.Update(gameTime);
            Matrix view = Camera.GetView();
            Matrix projection = Camera.GetProjection();

            DrawSkybox(graphicsDevice.Viewport.AspectRatio, view, projection);

            // Each particle system needs this frame's matrices before any of them draws; several
            // of them also receive new particles further down in this method.
            particlesPlayerFireFeedback.SetCamera(view, projection);
            particlesSkudFeedback.SetCamera(view, projection);
            particlesExplosionMed.SetCamera(view, projection);
            particlesExplosionMed2.SetCamera(view, projection);
            particlesExplosionSmall.SetCamera(view, projection);
            particlesExplosionBig.SetCamera(view, projection);

            particlesPlayerJet.SetCamera(view, projection);
            particlesDetriti.SetCamera(view, projection);
            particlesExplosionZolla.SetCamera(view, projection);

            particlesExplosionLarge.SetCamera(view, projection);
            particlesPlayerFireHugeBall.SetCamera(view, projection);
            particlesFireMed.SetCamera(view, projection);

            particlesPoint01.SetCamera(view, projection);
            particlesPoint02.SetCamera(view, projection);
            particlesPoint03.SetCamera(view, projection);
            particlesPoint04.SetCamera(view, projection);
            particlesPoint05.SetCamera(view, projection);
            particlesPoint06.SetCamera(view, projection);
            particlesPoint07.SetCamera(view, projection);

            Matrix world;
            // Shared shading parameters for the mantle and the huge balls; outAlpha is overwritten
            // before each use.
            NormalMapEffectParam normalMapEffectParam = new NormalMapEffectParam();
            normalMapEffectParam.view = view;
            normalMapEffectParam.projection = projection;
            normalMapEffectParam.lightPosition = lightPosition;
            normalMapEffectParam.lightColor = new Vector4(1f, 1f, 1f, 1);
            normalMapEffectParam.ambientLightColor = new Vector4(0.4f, 0.4f, 0.4f, 1f);


            normalMapEffectParam.shininess = 0.3f;
            normalMapEffectParam.specularPower = 6f;

            // The core is drawn first so that the mantle, drawn next with its own alpha, layers
            // over it.
            DrawPlanetoideCore(view, projection, gameTime, lightPosition);

            //Set power della mappa e disegno
            normalMapEffectParam.outAlpha = PlanetoideMantle.alpha;
            // The out parameter stores the mantle's world matrix in planetoideData.world; when the
            // mantle is hidden that field keeps its previous value.
            if (PlanetoideMantle.Visible == true) NormalMap.Draw(PlanetoideMantle, normalMapEffectParam, out planetoideData.world, graphicsDevice, bsr);
            
            //Esplosione della mantle
            if (timerMantleExplosion > TimeSpan.Zero)
            {
                // While the timer is positive, three big explosion particles with zero velocity
                // are spawned at the core each frame, so the total depends on the frame rate; for
                // example, a half-second timer at 60 fps gives about 30 frames and 90 particles.
                for (int i = 0;i < 3;i++)
                    particlesExplosionBig.AddParticle(PlanetoideCore.Position, new Vector3(0f, 0f, 0f), PlanetoideCore.RotationMatrix);
                // Subtracting the frame time lets the timer drop to zero or below, which ends the
                // explosion on a later frame.
                timerMantleExplosion -= gameTime.ElapsedGameTime;
            }

            //Disegna i satelliti
            DrawSatellites(view, projection);

            // The light position passed here is the same lightPosition copied into the parameter
            // block above.
            DrawBarriera(graphicsDevice.Viewport.AspectRatio, view, projection, normalMapEffectParam.lightPosition, gameTime);


            //Player
            NormalMapEffectParam normalMapEffectParam2;
            // The player gets its own block, with weaker direct light (0.8) and ambient light
            // (0.35) than the planetoid's 1.0 and 0.4.
            normalMapEffectParam2.view = view;
            normalMapEffectParam2.projection = projection;
            normalMapEffectParam2.lightPosition = lightPosition;
            normalMapEffectParam2.lightColor = new Vector4(0.8f, 0.8f, 0.8f, 1);
            normalMapEffectParam2.ambientLightColor = new Vector4(0.35f, 0.35f, 0.35f, 1f);
            normalMapEffectParam2.shininess = 0.3f;
            normalMapEffectParam2.specularPower = 6f;
            normalMapEffectParam2.outAlpha = Player.alpha;


            // The player is skipped during the KilledPause state and when fully transparent. When
            // drawn, its shininess becomes 0.8 in either branch, replacing the 0.3 set above.
            if (Player.State != ePlayerState.KilledPause && Player.alpha > 0f)
            {
                if (Player.State == ePlayerState.Invulnerability)
                {
                    normalMapEffectParam2.shininess = 0.8f;
                }
                else
                {
                    normalMapEffectParam2.shininess = 0.8f;
                }

                NormalMap.Draw(Player, normalMapEffectParam2, out world, graphicsDevice, bsr);
            }

            // The full planetoid pass runs only in the Attack and GameOver phases.
            if (levelPhase == eLevelPhase.Attack || levelPhase == eLevelPhase.GameOver)
                DrawPlanetoide(view, projection, gameTime);

            //Frame rate
            if (bDisplayInfos)
            {
                // SaveStateMode.SaveState makes End restore the device state, so the opaque 3D
                // state set at the top survives for the draws that follow.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

                // The frame-rate text sits at the left UI border offset and a fixed height of 80
                // pixels.
                spriteBatch.DrawString(fontSmall, frame_rate.ToString(), new Vector2(UIborderFactor.X, 80), Color.LightSalmon);
                spriteBatch.End();
            }

            //Disegna rubble
            for (int i = 0; i < planetoideDetriti.Length; i++)
            {
                // Rubble, UFOs and bonus arrays are drawn without null checks, so every element
                // must be non-null; FallObject below is the only array that tolerates empty slots.
                planetoideDetriti[i].Draw(view, projection, normalMapEffectParam.lightPosition);
            }


            //Disegna Ufos
            for (int i = 0; i < UfosFlockEnemy.Length; i++)
            {
                UfosFlockEnemy[i].Draw(view, projection, normalMapEffectParam.lightPosition);
            }


            //Disegna Bonus
            for (int i = 0; i < bonusUfoMina.Length; i++)
            {
                bonusUfoMina[i].Draw(view, projection, lightPosition);
            }

            for (int i = 0; i < bonusRubble.Length; i++)
            {
                bonusRubble[i].Draw(view, projection, lightPosition);
            }

            bonusUfoPerfect.Draw(view, projection, lightPosition);
            bonusUfoPowerUp.Draw(view, projection, lightPosition);

            DrawSkud(graphicsDevice.Viewport.AspectRatio, view, projection, gameTime);


            // Barrier feedback is drawn only when the level enables it, and only for entries whose
            // State is above zero.
            if (levelParameters.barrieraFeedback)
            {
                for (int i = 0; i < BarrieraFeedback.Length; i++)
                {
                    if (BarrieraFeedback[i].State > 0)
                    {
                        // Additive glow: SourceAlpha/One adds the sprite's colour scaled by its
                        // alpha. The depth test stays on so the glow is hidden behind nearer
                        // geometry, and depth writes are off so the glow does not hide objects
                        // drawn after it.
                        graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                        graphicsDevice.RenderState.AlphaBlendEnable = true;
                        graphicsDevice.RenderState.AlphaTestEnable = true;
                        graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                        graphicsDevice.RenderState.DepthBufferEnable = true;
                        graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                        graphicsDevice.RenderState.DestinationBlend = Blend.One;

                            BarrieraFeedback[i].Draw(graphicsDevice.Viewport.AspectRatio, view, projection);                        
                        
                        // Restores the opaque baseline so later model draws are not blended.
                        graphicsDevice.RenderState.AlphaBlendEnable = false;
                        graphicsDevice.RenderState.AlphaTestEnable = false;
                        graphicsDevice.RenderState.SourceBlend = Blend.One;
                        graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                        graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                    }
                }
            }

            // Runs over maxSatellites entries, so satelliteData must hold at least that many, each
            // with a bonus.
            for (int i = 0; i < maxSatellites; i++)
            {
                satelliteData[i].bonus.Draw(view, projection, lightPosition);
            }

            //Disegna il Boss
            if (levelPhase == eLevelPhase.Boss)
            {
                // A bossIndex of -1 skips the boss model, but the boss light below can still be
                // drawn during the Boss phase.
                if (levelParameters.bossIndex != -1)
                {
                    boss[levelParameters.bossIndex].Draw(view, projection, lightPosition, gameTime);
                }

                //Boss Light
                if (BossLight.Visible == true)
                {
                    // Same additive set-and-restore block as the barrier feedback.
                    graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                    graphicsDevice.RenderState.AlphaBlendEnable = true;
                    graphicsDevice.RenderState.AlphaTestEnable = true;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                    graphicsDevice.RenderState.DepthBufferEnable = true;
                    graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                    graphicsDevice.RenderState.DestinationBlend = Blend.One;

                    BossLight.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

                    graphicsDevice.RenderState.AlphaBlendEnable = false;
                    graphicsDevice.RenderState.AlphaTestEnable = false;
                    graphicsDevice.RenderState.SourceBlend = Blend.One;
                    graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                }

            }

            //Disegna anche jumpgatelight
            if (JumpgateLight.Visible == true)
            {
                // The jump-gate light and the gate itself each use the same additive block, and
                // the light is drawn before the gate.
                graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                graphicsDevice.RenderState.AlphaBlendEnable = true;
                graphicsDevice.RenderState.AlphaTestEnable = true;
                graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                graphicsDevice.RenderState.DepthBufferEnable = true;
                graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphicsDevice.RenderState.DestinationBlend = Blend.One;

                JumpgateLight.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

                graphicsDevice.RenderState.AlphaBlendEnable = false;
                graphicsDevice.RenderState.AlphaTestEnable = false;
                graphicsDevice.RenderState.SourceBlend = Blend.One;
                graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                graphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }

            if (Jumpgate.Visible == true)
            {
                // The gate is drawn as an additive, non-depth-writing effect rather than as an
                // opaque model.
                graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                graphicsDevice.RenderState.AlphaBlendEnable = true;
                graphicsDevice.RenderState.AlphaTestEnable = true;
                graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                graphicsDevice.RenderState.DepthBufferEnable = true;
                graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphicsDevice.RenderState.DestinationBlend = Blend.One;

                Jumpgate.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

                graphicsDevice.RenderState.AlphaBlendEnable = false;
                graphicsDevice.RenderState.AlphaTestEnable = false;
                graphicsDevice.RenderState.SourceBlend = Blend.One;
                graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                graphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }

            //Disegna  gli fallObjects
            for (int i = 0; i < FallObject.Length; i++)
            {
                // Null slots in FallObject are allowed and skipped.
                if (FallObject[i] != null)
                    FallObject[i].Draw(view, projection, lightPosition);
            }

            //Draw fiamma
            Player.DrawFire(graphicsDevice.Viewport.AspectRatio, view, projection, graphicsDevice);
            
            //Huge Balls
            if (comboState == eComboState.Activated || comboState == eComboState.TransformationIn || comboState == eComboState.TransformationOut)
            {
                // The huge balls are placed only during the combo's activated or transition
                // states, and not while the player is in KilledPause.
                if (Player.State != ePlayerState.KilledPause)
                {
                    JetboyHugeBalls.RotationMatrix = Player.RotationMatrix;
                    JetboyHugeBalls.Position = Player.Position;
                    // Vector3.Forward is (0,0,-1) rotated into the player's frame and normalized,
                    // so the balls sit 80 units ahead; with an identity rotation the offset is
                    // (0,0,-80).
                    JetboyHugeBalls.Position = JetboyHugeBalls.Position + (Vector3.Normalize(Vector3.Transform(Vector3.Forward, Player.RotationMatrix)) * 80f);


                    // Each mesh's bone gets rotation about Y, then scale, then the mesh's own
                    // transform. Because the angle is increased after the matrix is built, this
                    // frame uses the previous angle; at 16.7 ms the angle grows by about 0.033 per
                    // frame.
                    for (int i = 0; i < JetboyHugeBalls.GetModel().Meshes.Count; i++)
                    {
                        int boneIndex = JetboyHugeBalls.GetModel().Meshes[i].ParentBone.Index;
                        JetboyHugeBalls.GetModel().Bones[boneIndex].Transform =
                            Matrix.CreateRotationY(JetboyHugeBalls.Meshes[i].Rotation.Y) *
                            Matrix.CreateScale(JetboyHugeBalls.Meshes[i].Scale) *
                            JetboyHugeBalls.Meshes[i].Transform;

                        //Fa roteare le sfere
                        JetboyHugeBalls.Meshes[i].Rotation.Y += elapsed * 0.002f;
                        // Copies the new bone matrix into the transforms cache that the model's
                        // draw uses.
                        JetboyHugeBalls.transforms[boneIndex] = JetboyHugeBalls.GetModel().Bones[boneIndex].Transform;


                        //Sistema di particelle di fuoco per FireHugeBall!
                        if (comboState == eComboState.Activated && Player.press_fire == true)
                        {
                            // Only while the combo is fully activated and fire is held, each mesh
                            // emits one fire particle per frame from its bounding-sphere centre.
                            particlesPlayerFireHugeBall.AddParticle(JetboyHugeBalls.GetBoundingSphere(i).Center, new Vector3(0, 0, -900), Player.RotationMatrix);
                        }
                    }
                    // Update runs after all the bone transforms are set for this frame.
                    JetboyHugeBalls.Update();

                    // Reuses the planetoid parameter block, replacing the mantle's alpha with the
                    // balls' alpha.
                    normalMapEffectParam.outAlpha = JetboyHugeBalls.alpha;
                    NormalMap.Draw(JetboyHugeBalls, normalMapEffectParam, out world, graphicsDevice, bsr);

                    if (JetboyHugeLight.Active == true)
                    {
                        // The huge light follows the player's position and rotation and is drawn
                        // with the same additive block.
                        JetboyHugeLight.Update();

                        JetboyHugeLight.Position = Player.Position;
                        JetboyHugeLight.RotationMatrix = Player.RotationMatrix;
                        
                        graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                        graphicsDevice.RenderState.AlphaBlendEnable = true;
                        graphicsDevice.RenderState.AlphaTestEnable = true;
                        graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                        graphicsDevice.RenderState.DepthBufferEnable = true;
                        graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                        graphicsDevice.RenderState.DestinationBlend = Blend.One;

                        JetboyHugeLight.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

                        graphicsDevice.RenderState.AlphaBlendEnable = false;
                        graphicsDevice.RenderState.AlphaTestEnable = false;
                        graphicsDevice.RenderState.SourceBlend = Blend.One;
                        graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                        graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                    }
                }
            }

            //Bomb
            if (JetboyBomb.Visible == true)
            {
                // The bomb effect uses the same additive set-and-restore block.
                graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                graphicsDevice.RenderState.AlphaBlendEnable = true;
                graphicsDevice.RenderState.AlphaTestEnable = true;
                graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                graphicsDevice.RenderState.DepthBufferEnable = true;
                graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphicsDevice.RenderState.DestinationBlend = Blend.One;

                JetboyBomb.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

                graphicsDevice.RenderState.AlphaBlendEnable = false;
                graphicsDevice.RenderState.AlphaTestEnable = false;
                graphicsDevice.RenderState.SourceBlend = Blend.One;
                graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                graphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }

            // The collision alert and the jet flames are hidden while the player is in
            // KilledPause.
            if (Player.State != ePlayerState.KilledPause)
            {
                //CollisionAlert
                if (JetboyCollisionAlert.Active == true && endLevelState == 0)
                {
                    // The alert also needs endLevelState to be zero, so it stops once the level is
                    // ending.
                    graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                    graphicsDevice.RenderState.AlphaBlendEnable = true;
                    graphicsDevice.RenderState.AlphaTestEnable = true;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                    graphicsDevice.RenderState.DepthBufferEnable = true;
                    graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                    graphicsDevice.RenderState.DestinationBlend = Blend.One;

                    JetboyCollisionAlert.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

                    graphicsDevice.RenderState.AlphaBlendEnable = false;
                    graphicsDevice.RenderState.AlphaTestEnable = false;
                    graphicsDevice.RenderState.SourceBlend = Blend.One;
                    graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                }



                //Jet
                if (Player.alpha>0f)
                {
                    graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                    graphicsDevice.RenderState.AlphaBlendEnable = true;
                    graphicsDevice.RenderState.AlphaTestEnable = true;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                    graphicsDevice.RenderState.DepthBufferEnable = true;
                    graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                    graphicsDevice.RenderState.DestinationBlend = Blend.One;

                    // Both jets take the player's alpha so they fade in step with the ship, even
                    // though only one of them is drawn.
                    JetboyJet.alpha = Player.alpha;
                    JetboyHugeJet.alpha = Player.alpha;

                    // ModelTypeIndex 0 selects the normal jet, and any other value selects the
                    // huge jet.
                    if (Player.ModelTypeIndex == 0)
                        JetboyJet.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);
                    else
                        JetboyHugeJet.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

                    // This restore also sets culling and DepthBufferEnable back, fully restoring
                    // the opening baseline.
                    graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                    graphicsDevice.RenderState.AlphaBlendEnable = false;
                    graphicsDevice.RenderState.AlphaTestEnable = false;
                    graphicsDevice.RenderState.SourceBlend = Blend.One;
                    graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                    graphicsDevice.RenderState.DepthBufferEnable = true;
                }
            }

            //Mirino
            if (Player.State != ePlayerState.KilledPause && endLevelState == 0)
            {
                // The crosshair is shown only while the player is alive and no level-ending
                // sequence is running.
                DrawMirino(graphicsDevice.Viewport.AspectRatio, view, projection, gameTime);
            }

            //Messages
            for (int i = 0; i < listMessage.Count; i++)
            {
                // Messages are drawn in list order, so later entries draw over earlier ones.
                listMessage[i].Draw(spriteBatch, view, projection, gameTime);
            }

            // Collision tests run once per Draw call, after the scene is drawn: first player fire,
            // then the player, then the rest. Their rate therefore follows the draw rate and they
            // are skipped while loading.
            CollisionTestFirePlayer(gameTime);
            CollisionTestPlayer(gameTime);
            CollisionTest(gameTime);

            // The interface is drawn after the scene and the collision tests, so it shows this
            // frame's results on top of the 3D view.
            DrawInterface(graphicsDevice.Viewport.AspectRatio, view, projection, gameTime);

            // If the game is transitioning on or off, fade it out to black.
            float transitionPosition = TransitionPosition;
            // A TransitionPosition of zero means no transition is running, so the fade call is
            // skipped; any positive value darkens the whole back buffer.
            if (transitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);

        }
    }
}
