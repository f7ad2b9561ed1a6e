/*
 * Runs the per-frame updates for the gameplay screen's world objects: the aiming marker, the
 * planetoid and its zolla meshes, the core, satellites, barrier, falling objects and the message
 * list. The methods share screen fields, chiefly levelPhase and levelSubPhase, which they read and
 * advance as small state machines: Attack sub-phases clear the mantle and hand over to Core, and
 * Core sub-phases shrink the core, pay a bonus and then either start a boss or run the
 * end-of-level pause. UpdateFallObjects disables planetoid meshes that falling zolla objects hit,
 * and UpdatePlanetoide then fades those meshes and spawns rubble from them. Most motion is scaled
 * by the frame's elapsed milliseconds, so the rates below are per millisecond.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitroid
{
    partial class GameplayScreen : GameScreen
    {
        #region Update Script

        /// <summary>
        /// Places the two-part aiming marker by marching a probe sphere of radius 150 from the
        /// player toward the planetoid centre, one radius per step, until the sphere touches
        /// something targetable or runs out of range. It then eases both marker models toward the
        /// probe's final centre and picks the spin and scale that show whether a target was found.
        /// </summary>
        public void UpdateMirino(GameTime gameTime)
        {
            // If either marker model is fully transparent, the method skips both the search and
            // the marker animation, so the marker keeps its last position and rotation.
            if (mirino.model[0].alpha == 0 || mirino.model[1].alpha == 0)
            {
                return;
            }

            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The step length equals the probe radius, so consecutive probe spheres just touch and
            // together cover the whole line from the player inward.
            float magnitude = 150f;
            BoundingSphere bsTarget = new BoundingSphere(Player.Position, magnitude);
            // The direction is fixed before the loop, so every step moves along the same
            // player-to-planetoid line even if objects move during the search.
            Vector3 direction = Vector3.Normalize(Planetoide.Position - Player.Position);
            bool targetFound = false;
            // Each pass tests the current probe position against every target group in order. The
            // loop ends on a hit, on touching the mantle, or when the probe passes PlayerOrbit_Far
            // or the player's orbit radius.
            while (true)
            {
                // Skud is only a target in the Attack phase; once one group reports a hit, the
                // later groups are still reached but skip their tests because of the targetFound
                // guard.
                if (levelPhase == eLevelPhase.Attack && Collision.Intersect_BS_BS(Skud, bsTarget))
                {
                    targetFound = true;
                }
                // The barrier is optional (null when the level has none) and stops being
                // targetable once the level reaches the Core phase.
                if (Barriera != null && !targetFound && levelPhase != eLevelPhase.Core && Collision.Intersect_BS_BS(Barriera, bsTarget))
                {
                    targetFound = true;
                }

                //ricerca dei satelliti
                if (!targetFound)
                {
                    // Only indices from maxSatellitesKiller up to maxSatellites are tested, so the
                    // satellites stored below maxSatellitesKiller never attract the marker.
                    for (int i = maxSatellitesKiller; i < maxSatellites; i++)
                    {
                        if (Collision.Intersect_BS_BS(satelliteData[i].baseModel, bsTarget))
                        {
                            targetFound = true;
                            break;
                        }
                    }
                }

                //ricerca tra gli enemies volanti
                if (!targetFound)
                {
                    // Inactive flocks are skipped entirely, including their mines; within an
                    // active flock, UFOs are tested first and mines only when no UFO matched.
                    for (int i = 0; i < UfosFlockEnemy.Length; i++)
                    {
                        if (UfosFlockEnemy[i].Active())
                        {
                            for (int u = 0; u < UfosFlockEnemy[i].GetNumUfos(); u++)
                            {
                                if (Collision.Intersect_BS_BS(UfosFlockEnemy[i].GetBaseModel(u), bsTarget))
                                {
                                    targetFound = true;
                                    break;
                                }
                            }
                            if (!targetFound)
                            {
                                for (int m = 0; m < UfosFlockEnemy[i].mines.arrayMineData.Length; m++)
                                {
                                    if (UfosFlockEnemy[i].mines.arrayMineData[m].mine.active)
                                    {
                                        if (Collision.Intersect_BS_BS(UfosFlockEnemy[i].mines.arrayMineData[m].mine, bsTarget))
                                        {
                                            targetFound = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // The inner break leaves only the UFO or mine loop, so this check is
                        // needed to stop scanning the remaining flocks.
                        if (targetFound)
                        {
                            break;
                        }
                    }
                }

                //ricerca tra gli detriti in rotazione
                if (!targetFound)
                {
                    for (int i = 0; i < planetoideDetriti.Length; i++)
                    {
                        for (int u = 0; u < planetoideDetriti[i].GetNumRubbles(); u++)
                        {
                            if (Collision.Intersect_BS_BS(planetoideDetriti[i].GetBaseModel(u), bsTarget))
                            {
                                targetFound = true;
                                break;
                            }
                        }
                        // Same two-level exit as the flocks: the break above leaves only the
                        // rubble loop of one debris group.
                        if (targetFound)
                        {
                            break;
                        }
                    }
                }

                //ricerca nel pianeta se non è stato ucciso
                if (!targetFound && levelPhase == eLevelPhase.Attack && Collision.Intersect_BS_BS(Planetoide, bsTarget))
                {
                    targetFound = true;
                }

                //ricerca esterna e nell'atmosfera
                if (!targetFound && levelPhase != eLevelPhase.Core && Collision.Intersect_BS_BS(PlanetoideMantle, bsTarget))
                {
                    break;
                }

                //ricerca del nucleo
                if (!targetFound && levelPhase == eLevelPhase.Core && levelSubPhase == 0 && Collision.Intersect_BS_BS(PlanetoideCore, bsTarget))
                {
                    targetFound = true;
                }

                //mirino boss
                if (!targetFound && levelPhase == eLevelPhase.Boss && levelParameters.bossIndex != -1)
                {
                    int i = levelParameters.bossIndex;
                    if (boss[i].active)
                    {
                        for (int p = 0; p < boss[i].GetParts(); p++)
                        {
                            if (boss[i].GetBaseModelPart(p) != null)
                            {
                                if (Collision.Intersect_BS_BS(boss[i].GetBaseModelPart(p), bsTarget))
                                {
                                    targetFound = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (targetFound)
                {
                    break;
                }

                //distanza mirino massima
                if (Vector3.Distance(bsTarget.Center, Player.Position) > PlayerOrbit_Far)
                {
                    break;
                }

                //punto oltre l'orbita?
                if (Player.OrbitRay - Vector3.Distance(bsTarget.Center, Player.Position) <= 0)
                {
                    break;
                }

                //punto declinato
                bsTarget.Center = bsTarget.Center + (direction * magnitude);
            }

            //se a fine pausa di fine livello
            if (endLevelState > 0)
            {
                targetFound = false;
            }

            //aggiornamento posizione marker
            Vector3 targetPosition = bsTarget.Center;
            // Lerp with elapsed/80 closes a share of the remaining gap each frame: at 16 ms per
            // frame the marker moves 20% of the way to the probe centre, so it glides instead of
            // jumping.
            mirino.model[0].Position = Vector3.Lerp(mirino.model[0].Position, targetPosition, elapsed / 80f);
            // Rotating about Z before applying the player's rotation matrix spins the marker in
            // the player's view plane.
            mirino.model[0].RotationMatrix = Matrix.CreateRotationZ(mirino.rotation[0]) * Player.RotationMatrix;
            // This base spin adds to the state-dependent spin below, so ring 0 turns at 0.0013
            // rad/ms when idle and 0.005 rad/ms when locked on.
            mirino.rotation[0] = mirino.rotation[0] - elapsed * 0.001f;

            mirino.model[1].Position = Vector3.Lerp(mirino.model[1].Position, targetPosition, elapsed / 80f);
            mirino.model[1].RotationMatrix = Matrix.CreateRotationZ(mirino.rotation[1]) * Player.RotationMatrix;

            float mirinoDefRotationVel = 0.0003f;
            float mirinoTargetRotationVel = 0.004f;
            if (!targetFound)
            {
                mirino.rotation[0] -= elapsed * mirinoDefRotationVel;
                // When idle, ring 1 turns the opposite way at 0.0006 rad/ms, and ring 0 is drawn
                // larger (1.5) than ring 1.
                mirino.rotation[1] += elapsed * (mirinoDefRotationVel * 2);
                mirino.model[0].Scale = 1.5f;
                mirino.model[1].Scale = 1f;
            }
            else
            {
                mirino.rotation[0] -= elapsed * mirinoTargetRotationVel;
                // When locked on, ring 1 stops rotating and pulses instead: its scale grows 0.002
                // per ms, so it goes from 1 to 2 in about 500 ms and then snaps back to 1.
                mirino.rotation[1] = 0;
                mirino.model[0].Scale = 1f;
                mirino.model[1].Scale += elapsed * 0.002f;

                if (mirino.model[1].Scale >= 2f)
                {
                    mirino.model[1].Scale = 1f;
                }
            }
        }

        /// <summary>
        /// Fades out planetoid meshes that have been knocked loose, launches rubble from them and
        /// shows impact particles. During the Attack phase it also checks whether every
        /// destructible zolla is gone and then steps through the mantle-removal sequence into the
        /// Core phase.
        /// </summary>
        public void UpdatePlanetoide(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            for (int i = 0; i < Planetoide.GetModel().Meshes.Count; i++)
            {
                // A mesh fades only when it is still visible, no longer active, has no energy
                // left, and has drifted more than 150 units from the planetoid centre;
                // UpdateFallObjects sets up the first three conditions when a falling zolla hits
                // it.
                if (Planetoide.Meshes[i].Visible && !Planetoide.Meshes[i].Active && planetoideMeshData[i].energy <= 0 && Vector3.Distance(Planetoide.Position, Planetoide.Meshes[i].Position) > 150)
                {
                    // At 0.003 per ms, a mesh at alpha 1 takes about 333 ms to vanish and drops
                    // below 0.8 after about 67 ms.
                    Planetoide.Meshes[i].Alpha = Planetoide.Meshes[i].Alpha - elapsed * 0.003f;

                    //disappearing...
                    if (Planetoide.Meshes[i].Alpha <= 0f)
                    {
                        Planetoide.Meshes[i].Visible = false;
                    }

                    //make detritus particles near the mesh
                    if (Planetoide.Meshes[i].Alpha < 0.8f)
                    {
                        // Rubble is launched only when the mesh's particle timer is idle, so a
                        // mesh that is already showing impact particles does not launch rubble
                        // again until its timer runs out.
                        if (planetoideMeshData[i].timerParticles == TimeSpan.Zero)
                        {
                            //check thread availability
                            if (!planetoideDetriti[i].Active)
                            {
                                // Rubble starts at the mesh's bounding-sphere centre and is pushed
                                // along the planetoid-to-player direction, using the impact
                                // rotation stored when the mesh was hit.
                                planetoideDetriti[i].Start(Planetoide.GetBoundingSphere(i).Center
                                        , Vector3.Normalize(Planetoide.Position - Player.Position) * -1
                                        , planetoideMeshData[i].impactRotationMatrix
                                        , levelParameters.planetoideRubblesVelocityFactor, levelParameters.planetoideRubblesVelocityFactorRadial, false
                                        , levelParameters.planetoideRubblesMaxPerZolla, levelParameters.planetoideRubblesScale);
                                // This break leaves the whole mesh loop, so the meshes after this
                                // one skip their fade, particle and timer updates for the rest of
                                // this frame.
                                break;
                            }
                            else
                            {
                                //wait for other thread availability
                                planetoideMeshData[i].timerParticles = TimeSpan.FromMilliseconds(1200);
                            }

                        }
                    }
                }

                //spheric explosion on impact wait
                if (planetoideMeshData[i].timerParticles > TimeSpan.Zero)
                {
                    particlesExplosionZolla.AddParticle(Planetoide.GetBoundingSphere(i).Center + Vector3.Normalize(Vector3.Transform(Vector3.Forward, planetoideMeshData[i].impactRotationMatrix)) * -1, Vector3.Zero, planetoideMeshData[i].impactRotationMatrix);
                    particlesDetriti.AddParticle(Planetoide.GetBoundingSphere(i).Center, Vector3.Zero, planetoideMeshData[i].impactRotationMatrix);
                }

                //spheric explosion around the point of impact
                if (planetoideMeshData[i].timerParticles > TimeSpan.FromMilliseconds(600))
                {
                    int iterator = 0;
                    while (iterator < 2)
                    {
                        particlesPoint02.AddParticle(Planetoide.GetBoundingSphere(i).Center, Vector3.Zero, planetoideMeshData[i].impactRotationMatrix);
                        iterator++;
                    }
                }

                if (planetoideMeshData[i].timerParticles > TimeSpan.Zero)
                {
                    // Counts the timer down by the frame time; the else branch resets any
                    // overshoot below zero back to exactly zero, so the zero test at the rubble
                    // launch can fire again.
                    planetoideMeshData[i].timerParticles -= gameTime.ElapsedGameTime;
                }
                else
                {
                    planetoideMeshData[i].timerParticles = TimeSpan.Zero;
                }
            }

            if (levelPhase == eLevelPhase.Attack)
            {
                switch (levelSubPhase)
                {
                    case 0:
                        bool zolleDestroyed = true;
                        //check if zolles are dead
                        for (int i = 0; i < Planetoide.GetModel().Meshes.Count; i++)
                        {
                            if (planetoideMeshData[i].ZollaDestructible)
                            {
                                if (Planetoide.Meshes[i].Visible)
                                {
                                    zolleDestroyed = false;
                                }
                            }
                        }
                        // Both conditions are required: every hit has been counted (zolleToKill
                        // reaches 0) and every destructible mesh has finished fading.
                        if (planetoideData.zolleToKill == 0 && zolleDestroyed)
                        {
                            //bonus
                            int score = 5000 * Player.Multiplier;
                            Player.Score += score;
                            // The score message is placed in world space at the mantle's position
                            // and rotation; the banner below uses the identity matrix and a screen
                            // offset.
                            msg = new Message(graphicsDevice, score + " pts.", 3500f, fontMed, new Vector2(200, 200), PlanetoideMantle.RotationMatrix * Matrix.CreateTranslation(PlanetoideMantle.Position));
                            listMessage.Add(msg);
                            msg = new Message(graphicsDevice, "PLANETOIDE MANTLE DESTROYED", 3000f, PlayerMsBlink, fontMed, new Vector2(0, -200), Matrix.Identity);
                            msg.Color = levelMsgColor;
                            listMessage.Add(msg);

                            PlanetoideCore.Active = true;
                            PlanetoideCore.Visible = true;

                            if (ScreenManager.music.active)
                            {
                                // Odd levels fade to the first core track and even levels to the
                                // second; levels outside 1 to 8 keep the current music.
                                switch (currentLevel)
                                {
                                    case 1:
                                        ScreenManager.music.StartFadeOutAndPlay(0.0003f, "Music_Orbitroid_Core_01");
                                        break;
                                    case 2:
                                        ScreenManager.music.StartFadeOutAndPlay(0.0003f, "Music_Orbitroid_Core_02");
                                        break;
                                    case 3:
                                        ScreenManager.music.StartFadeOutAndPlay(0.0003f, "Music_Orbitroid_Core_01");
                                        break;
                                    case 4:
                                        ScreenManager.music.StartFadeOutAndPlay(0.0003f, "Music_Orbitroid_Core_02");
                                        break;
                                    case 5:
                                        ScreenManager.music.StartFadeOutAndPlay(0.0003f, "Music_Orbitroid_Core_01");
                                        break;
                                    case 6:
                                        ScreenManager.music.StartFadeOutAndPlay(0.0003f, "Music_Orbitroid_Core_02");
                                        break;
                                    case 7:
                                        ScreenManager.music.StartFadeOutAndPlay(0.0003f, "Music_Orbitroid_Core_01");
                                        break;
                                    case 8:
                                        ScreenManager.music.StartFadeOutAndPlay(0.0003f, "Music_Orbitroid_Core_02");
                                        break;
                                }

                            }

                            // Moves on to the mantle shrink in the next frame.
                            levelSubPhase++;
                        }
                        break;
                    case 1:
                        //move planetoid scaling down the mantle, globe currently invisibile
                        if (PlanetoideMantle.Scale > 0.2f)
                            PlanetoideMantle.Scale -= elapsed * 0.0001f;

                        PlanetoideMantle.alpha -= elapsed * 0.0001f;
                        // The planetoid body and all its meshes follow the mantle's scale and
                        // alpha, so they shrink and fade together.
                        Planetoide.Scale = PlanetoideMantle.Scale;
                        for (int i = 0; i < Planetoide.GetModel().Meshes.Count; i++)
                        {
                            Planetoide.Meshes[i].Alpha = PlanetoideMantle.alpha;
                        }

                        //exit condition
                        if (PlanetoideMantle.alpha <= 0f)
                        {
                            PlanetoideMantle.Visible = false;
                            levelSubPhase++;
                        }
                        break;
                    case 2:
                        // Sub-phase 2 lasts a single frame: it switches to Core and lets
                        // levelSetup configure the new phase, including the flocks.
                        levelPhase = eLevelPhase.Core;
                        levelSubPhase = 0;
                        levelSetup.LevelPhaseSetup(currentLevel, levelPhase, UfosFlockEnemy);
                        break;
                }
            }

            // The planetoid model is updated every call, whatever the phase.
            Planetoide.Update();
        }

        /// <summary>
        /// Drives the planetoid core: it spins up the planetoid, emits rubble and bonuses from the
        /// core while the core is open, updates those pools and the core light, and runs the Core
        /// sub-phase sequence. That sequence goes from the core shrink through a score bonus to a
        /// boss or to the timed end of the level.
        /// </summary>
        public void UpdatePlanetoideCore(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The core copies the planetoid's rotation so the two turn together.
            PlanetoideCore.RotationMatrix = Planetoide.RotationMatrix;
            PlanetoideCore.Update();

            //rotazione planetoide
            if (levelPhase == eLevelPhase.Core || (levelPhase == eLevelPhase.Attack && levelSubPhase == 1))
            {
                // During Core and while the mantle shrinks, the rotation speed eases toward the
                // level's core value; elapsed/1800 closes about 0.9% of the gap per 16 ms frame.
                planetoideData.rotVel = Vector3.Lerp(planetoideData.rotVel, levelParameters.coreRotationVelocity, elapsed / 1800f);
            }

            //planetoide core detriti emission
            #region Core Emission
            if (levelSubPhase == 0)
            {
                // This countdown also runs during Attack sub-phase 0, so it can already be at or
                // below zero when the Core phase begins, and the first rubble then launches on the
                // first Core frame.
                CoreDetritiTimer_ms -= gameTime.ElapsedGameTime;
                if (levelPhase == eLevelPhase.Core)
                {
                    if (CoreDetritiTimer_ms <= TimeSpan.Zero)
                    {
                        CoreDetritiTimer_ms = TimeSpan.FromMilliseconds(levelParameters.coreRubbleEvery_ms);
                        //start a new rubble
                        Vector3 rubbleVelocity = new Vector3(0, ((float)CoreRand.NextDouble() * CoreRand.Next(-1, 2)), 0);
                        // Uses the first free debris slot; if all slots are busy this emission is
                        // skipped, and the timer still restarts.
                        for (int i = 0; i < coreDetriti.Length; i++)
                        {
                            if (!coreDetriti[i].Active)
                            {
                                coreDetriti[i].Start(PlanetoideCore.Position, rubbleVelocity, PlanetoideCore.RotationMatrix
                                        , levelParameters.coreEmissionVelocityFactor, levelParameters.coreEmissionVelocityFactorRadial, true
                                        , 10, levelParameters.coreRubblesScale);
                                break;
                            }
                        }
                    }

                    //start a new bonus
                    CoreBonusTimer_ms -= gameTime.ElapsedGameTime;
                    if (CoreBonusTimer_ms <= TimeSpan.Zero)
                    {
                        CoreBonusTimer_ms = TimeSpan.FromMilliseconds(levelParameters.coreBonusEvery_ms);

                        int coreBonusType = 0;
                        // r is drawn from 1 to 29999. Type 1 is chosen when missileChance < r <
                        // 29500: on levels up to 5 that is 299 values (about 1%), and on later
                        // levels 999 values (about 3.3%). Every other roll gives type 0.
                        int r = rnd.Next(1, 30000);
                        int missileChance;
                        if (currentLevel <= 5)
                        {
                            missileChance = 29200;
                        }
                        else
                        {
                            missileChance = 28500;
                        }
                        
                        if (r > missileChance && r < 29500)
                        {
                            coreBonusType = 1;
                        }
                        Vector3 bonusVelocity = new Vector3(0, ((float)CoreRand.NextDouble() * CoreRand.Next(-1, 2)), 0);
                        for (int i = 0; i < coreBonus.Length; i++)
                        {
                            if (!coreBonus[i].Active)
                            {
                                // As with rubble, the bonus uses the first free slot and is
                                // dropped if none is free.
                                coreBonus[i].Start(PlanetoideCore.Position, bonusVelocity, PlanetoideCore.RotationMatrix, 0.6f, 0.1f, 8, 0, 0, coreBonusType, 0, 0, Player);
                                break;
                            }
                        }
                    }
                }
            }
            #endregion
            // Every debris group is updated on every frame, even outside the Core phase, so rubble
            // already in flight finishes its course.
            for (int i = 0; i < coreDetriti.Length; i++)
            {
                coreDetriti[i].Update(gameTime);
                if (coreDetriti[i].Active)
                {
                    for (int t = 0; t < coreDetriti[i].GetNumRubbles(); t++)
                    {
                        if (coreDetriti[i].GetBaseModel(t) != null)
                        {
                            //explosion on detriti die
                            if (coreDetriti[i].GetTimerExplosion(t) > TimeSpan.Zero)
                            {
                                particlesExplosionMed2.AddParticle(coreDetriti[i].GetBaseModel(t).Position, new Vector3(0, 0, 0), coreDetriti[i].GetBaseModel(t).RotationMatrix);

                                //dialated explosion around mesh
                                for (int p = 0; p < 2; p++)
                                {
                                    particlesPoint03.AddParticle(coreDetriti[i].GetBaseModel(t).Position, new Vector3(0, 0, 0), coreDetriti[i].GetBaseModel(t).RotationMatrix);
                                }
                            }
                        }
                    }
                }
            }

            // Bonus objects are likewise updated on every call, whatever the phase.
            for (int i = 0; i < coreBonus.Length; i++)
            {
                coreBonus[i].Update(gameTime);
            }

            //core light sparkle
            if (CoreLight.Active)
            {
                CoreLight.Update();
                CoreLight.RotationMatrix = Player.RotationMatrix;
                // The light grows toward scale 7 with elapsed/250 easing; it faces the player by
                // copying the player's rotation matrix.
                CoreLight.Scale = MathHelper.Lerp(CoreLight.Scale, 7, elapsed / 250f);

                // State 0 passes straight to 1. State 1 fades in toward alpha 1 until the scale
                // passes 6, and state 2 then fades toward 0 for as long as the light stays active.
                switch (CoreLight.State)
                {
                    case 0:
                        CoreLight.State += 1;
                        break;
                    case 1:
                        CoreLight.alpha = MathHelper.Lerp(CoreLight.alpha, 1f, elapsed / 100f);
                        if (CoreLight.Scale > 6f)
                        {
                            CoreLight.State += 1;
                        }
                        break;
                    case 2:
                        CoreLight.alpha = MathHelper.Lerp(CoreLight.alpha, 0, elapsed / 700f);
                        break;
                }
            }

            if (levelPhase == eLevelPhase.Core)
            {
                switch (levelSubPhase)
                {
                    // Sub-phase 0 is the open-core stage, when rubble and bonuses are emitted;
                    // this method never leaves it.
                    case 0:
                        break;

                    case 1:
                        // At 0.002 per ms, a core at scale 1 reaches 0.7 after 150 ms, when it
                        // starts fading at 0.001 per ms, and reaches 0.2 after 400 ms, when it is
                        // hidden and the core light is switched on.
                        PlanetoideCore.Scale -= elapsed * 0.002f;
                        if (PlanetoideCore.Scale < 0.7)
                        {
                            if (PlanetoideCore.alpha > 0)
                            {
                                PlanetoideCore.alpha -= elapsed * 0.001f;
                            }
                            else
                            {
                                PlanetoideCore.alpha = 0;
                            }
                        }
                        if (PlanetoideCore.Scale < 0.2)
                        {
                            PlanetoideCore.Visible = false;
                            CoreLight.Active = true;
                            CoreLight.Visible = true;
                            levelSubPhase++;
                        }
                        break;

                    //bonus
                    case 2:
                        // Core bonus: 8000 points times the multiplier, shown at the mantle
                        // position like the mantle bonus.
                        int score = 8000 * Player.Multiplier;
                        Player.Score += score;
                        msg = new Message(graphicsDevice, score + " pts.", 3500f, fontMed, new Vector2(200, 200), PlanetoideMantle.RotationMatrix * Matrix.CreateTranslation(PlanetoideMantle.Position));
                        listMessage.Add(msg);

                        //boss time?
                        if (levelParameters.bossIndex != -1)
                        {
                            levelPhase = eLevelPhase.Boss;
                            levelSubPhase = 0;
                            if (ScreenManager.music.active)
                            {
                                ScreenManager.music.StartFadeOutAndPlay(0.0003f, "Music_Orbitroid_Boss");
                            }

                            //start jumpgate
                            Jumpgate.State = 1;
                            boss[levelParameters.bossIndex].Start();
                            levelSetup.LevelPhaseSetup(currentLevel, levelPhase, UfosFlockEnemy);
                        }
                        else
                        {
                            levelSubPhase++;
                        }
                        break;
                    case 3:
                        // The end-of-level pause waits until any player incoming sequence has
                        // finished.
                        if (PlayerIncomingSequenceActive)
                        {
                            break;
                        }

                        //stop player, wait for explosions...
                        Player.InvulnerabilityMilliseconds = int.MaxValue;
                        Player.State = ePlayerState.InvulnerabilityNoBlink;
                        endLevelTimer = TimeSpan.FromMilliseconds(endLevelPause_ms);
                        levelSubPhase++;
                        break;
                    case 4:
                        endLevelTimer -= gameTime.ElapsedGameTime;
                        // The message is created when less than 3000 ms of the pause remain; its
                        // 3000 ms lifetime therefore covers the rest of the pause.
                        if (endLevelTimer.TotalMilliseconds < 3000)
                        {
                            //fullscreen bonus mesasge
                            msg = new Message(graphicsDevice, "CORE DESTROYED!", 3000f, fontMed, new Vector2(0, -200), Matrix.Identity);
                            msg.Color = levelMsgColor;
                            listMessage.Add(msg);
                            levelSubPhase++;
                        }
                        break;
                    case 5:
                        endLevelTimer -= gameTime.ElapsedGameTime;
                        // Sub-phase 5 only finishes the countdown started in sub-phase 3.
                        if (endLevelTimer <= TimeSpan.Zero)
                        {
                            levelSubPhase++;
                        }
                        break;
                    case 6:
                        switch (GameMode)
                        {
                            case eGameMode.ArcadeMode:
                            case eGameMode.ForwardMode:
                                // PlayerForceIncoming is called on every frame until the incoming
                                // sequence reports it is done; then endLevelState = 1 marks the
                                // level as ended. The break inside leaves only the GameMode
                                // switch.
                                PlayerForceIncoming(elapsed);
                                if (PlayerIncomingSequenceActive)
                                {
                                    break;
                                }
                                else
                                {
                                    endLevelState = 1;
                                    levelSubPhase++;
                                }
                                break;
                            case eGameMode.OneShotMode:
                                // In one-shot mode a finished level ends the game instead. No case
                                // handles sub-phase 7, so the sequence stays idle afterwards.
                                SetGameOver();
                                levelSubPhase++;
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Moves every active satellite along its orbit around the planetoid, spins Killer and
        /// Target satellites, emits explosion particles while a satellite's explosion timer runs,
        /// and updates each satellite's bonus object.
        /// </summary>
        public void UpdateSatellites(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // While the mantle shrinks, the orbit radius of the satellites below
            // maxSatellitesKiller grows by 0.4 per ms, which is 400 units per second, pushing them
            // outward.
            if (levelPhase == eLevelPhase.Attack && levelSubPhase == 1)
            {
                for (int i = 0; i < maxSatellitesKiller; i++)
                {
                    satelliteData[i].orbit += elapsed * 0.4f;
                }
            }

            for (int i = 0; i < this.satelliteData.Length; i++)
            {
                SatelliteData sat = this.satelliteData[i];
                if (sat.baseModel.Active)
                {
                    // The orbit is a point at distance orbit on the Y axis, turned by two angles
                    // in degrees that are stored in _velocity; orbitReverseAxes swaps which
                    // component drives the X and Y rotations, which gives a second orbit pattern.
                    Vector3 position = new Vector3(0, sat.orbit, 0);
                    if (!sat.orbitReverseAxes)
                    {
                        position = Vector3.Transform(position, Matrix.CreateRotationX(MathHelper.ToRadians(sat.baseModel._velocity.X)));
                        position = Vector3.Transform(position, Matrix.CreateRotationY(MathHelper.ToRadians(sat.baseModel._velocity.Y)));
                    }
                    else
                    {
                        position = Vector3.Transform(position, Matrix.CreateRotationX(MathHelper.ToRadians(sat.baseModel._velocity.Y)));
                        position = Vector3.Transform(position, Matrix.CreateRotationY(MathHelper.ToRadians(sat.baseModel._velocity.X)));
                    }
                    // The offset is added to the planetoid's position, so satellites follow the
                    // planetoid if it moves.
                    sat.baseModel.Position = position + Planetoide.Position;

                    // The orbit angles advance by addVel degrees per ms; for example, addVel.X =
                    // 0.05 gives 50 degrees per second.
                    sat.baseModel._velocity.X = sat.baseModel._velocity.X + elapsed * sat.addVel.X;
                    sat.baseModel._velocity.Y = sat.baseModel._velocity.Y + elapsed * sat.addVel.Y;

                    switch (sat.type)
                    {
                        case eSatelliteType.Killer:
                        case eSatelliteType.Target:
                            // The spin rates are tied to the orbit rates: 0.08 × addVel radians
                            // per ms about each axis, with Z turning opposite to X.
                            sat.baseModel._rotationX += elapsed * (0.08f * sat.addVel.X);
                            sat.baseModel._rotationY += elapsed * (0.08f * sat.addVel.Y);
                            sat.baseModel._rotationZ -= elapsed * (0.08f * sat.addVel.X);
                            sat.baseModel.RotationMatrix = Matrix.CreateRotationX(sat.baseModel._rotationX) * Matrix.CreateRotationY(sat.baseModel._rotationY) * Matrix.CreateRotationZ(sat.baseModel._rotationZ);
                            break;
                    }

                    sat.baseModel.Update();
                }

                // Explosion particles are emitted even after a satellite stops being active:
                // Target satellites use medium explosions and Killer satellites large ones.
                if (sat.timerExplosion > TimeSpan.Zero)
                {
                    if (sat.type == eSatelliteType.Target)
                    {
                        particlesExplosionMed2.AddParticle(sat.baseModel.Position, new Vector3(0, 0, 0), sat.baseModel.RotationMatrix);
                    }
                    if (sat.type == eSatelliteType.Killer)
                    {
                        particlesExplosionLarge.AddParticle(sat.baseModel.Position, new Vector3(0, 0, 0), sat.baseModel.RotationMatrix);
                    }
                    // The countdown is written through the array element.
                    satelliteData[i].timerExplosion -= gameTime.ElapsedGameTime;
                }

                // Each satellite's bonus object is updated whether or not the satellite itself is
                // active.
                sat.bonus.Update(gameTime);
            }
        }

        #region Barriera Update
        /// <summary>
        /// Animates the optional barrier: it spins its meshes through their bones, fades the
        /// barrier out once the level is past Attack, and runs the small fade-in and fade-out
        /// markers attached to the barrier meshes.
        /// </summary>
        void UpdateBarriera(GameTime gameTime)
        {
            if (Barriera == null)
            {
                return;
            }
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            //rotation
            if (levelParameters.barrieraMeshRotationVelocity != Vector3.Zero)
            {
                for (int i = 0; i < Barriera.GetModel().Meshes.Count; i++)
                {
                    int boneIndex = Barriera.GetModel().Meshes[i].ParentBone.Index;
                    // Each mesh's bone is rebuilt as its Y rotation, then its own scale, then its
                    // base transform; the rotation used is the value from before this frame's
                    // increment.
                    Barriera.GetModel().Bones[boneIndex].Transform = Matrix.CreateRotationY(Barriera.Meshes[i].Rotation.Y) * Matrix.CreateScale(Barriera.Meshes[i].Scale) * Barriera.Meshes[i].Transform;
                    Barriera.Meshes[i].Rotation.X += levelParameters.barrieraMeshRotationVelocity.X * elapsed;
                    Barriera.Meshes[i].Rotation.Y += levelParameters.barrieraMeshRotationVelocity.Y * elapsed;
                    Barriera.Meshes[i].Rotation.Z += levelParameters.barrieraMeshRotationVelocity.Z * elapsed;
                    // The cached transforms array is kept in step with the bone that was just
                    // rewritten, at the same bone index.
                    Barriera.transforms[boneIndex] = Barriera.GetModel().Bones[boneIndex].Transform;
                }
            }

            Barriera.Update();

            // This relies on the phase enum order: any phase after Attack fades the barrier at
            // 0.001 per ms, which is about one second from alpha 1, and then disables it.
            if (levelPhase > eLevelPhase.Attack)
            {
                if (Barriera.alpha > 0)
                {
                    Barriera.alpha -= elapsed * 0.001f;
                }
                else
                {
                    Barriera.alpha = 0;
                    Barriera.Visible = false;
                    Barriera.Active = false;
                }
            }

            //feedbacks in intorno alla bar
            if (levelParameters.barrieraFeedback)
            {
                string meshName = null;
                // Feedback i goes with barrier mesh i: its position is taken from the bone named
                // after that mesh.
                for (int i = 0; i < BarrieraFeedback.Length; i++)
                {
                    BarrieraFeedback[i].Update();
                    switch (BarrieraFeedback[i].State)
                    {
                        // State 0 is idle; this method never leaves it, so a feedback stays idle
                        // until its state is set to 1.
                        case 0:// in attesa di trovarsi di fronte ad un feedback
                            break;
                        case 1:// inizializzazione del feedback
                            BarrieraFeedback[i].Scale = 0.5f;
                            BarrieraFeedback[i].alpha = 0;
                            meshName = Barriera.GetMeshName(i);
                            BarrieraFeedback[i].RotationMatrix = Player.RotationMatrix;
                            // Uses the translation of the mesh bone's current transform, so the
                            // marker appears where the mesh sits at the moment it starts; it faces
                            // the player.
                            BarrieraFeedback[i].Position = Barriera.GetModel().Bones[meshName].Transform.Translation;
                            BarrieraFeedback[i].timer = TimeSpan.FromMilliseconds(2000);
                            BarrieraFeedback[i].State++;
                            break;
                        case 2:// attesa visibilita feedback
                            if (BarrieraFeedback[i].alpha < 1f)
                            {
                                // The fade-in takes about 250 ms at 0.004 per ms, and the scale
                                // grows 0.003 per ms over that time (about 0.5 to 1.25).
                                BarrieraFeedback[i].alpha += 0.004f * elapsed;
                            }
                            BarrieraFeedback[i].Scale += 0.003f * elapsed;
                            if (BarrieraFeedback[i].alpha >= 1f)
                            {
                                BarrieraFeedback[i].State++;
                            }
                            break;
                        case 3:// svanimento feedback
                            if (BarrieraFeedback[i].alpha > 0f)
                            {
                                // The fade-out takes about 556 ms from alpha 1 at 0.0018 per ms,
                                // after which the feedback returns to idle.
                                BarrieraFeedback[i].alpha -= 0.0018f * elapsed;
                            }
                            else
                            {
                                BarrieraFeedback[i].State = 0;
                            }
                            break;
                    }
                }
            }
        }
        #endregion

        #region Fall Objects
        /// <summary>
        /// fall objects catch
        /// </summary>
        void UpdateFallObjects(GameTime gameTime)
        {
            // i is shared by the update loop and the spawn search below.
            int i;
            int index;

            for (i = 0; i < this.FallObject.Length; i++)
            {
                if (this.FallObject[i] != null)
                {
                    // index comes back -1 when nothing was hit; otherwise it is the planetoid mesh
                    // the object struck.
                    this.FallObject[i].Update(gameTime, out index);
                    if (index != -1)
                    {
                        //other action
                        switch (this.FallObject[i].GetObjectType())
                        {
                            case eFallObjectType.Zolla:
                                // A hit counts only on a mesh that is still active and
                                // destructible, and only during play; this makes a second hit on
                                // the same mesh do nothing.
                                if (Planetoide.GetMeshActive(index) && planetoideMeshData[index].ZollaDestructible)
                                {
                                    if (GameState == eGameState.Play)
                                    {
                                        // Marks the mesh as destroyed: zolleToKill drops, energy
                                        // goes to 0 and the mesh is deactivated. That satisfies
                                        // the first three fade conditions in UpdatePlanetoide.
                                        planetoideData.zolleToKill--;
                                        planetoideMeshData[index].energy = 0f;
                                        Planetoide.SetMeshActive(index, false);
                                        // Pushes the mesh along the faller's direction at speed 4,
                                        // so it drifts past the 150-unit distance that starts its
                                        // fade.
                                        Planetoide.SetMeshVelocity(index, Vector3.Normalize(this.FallObject[i].GetBaseModel().Velocity) * 4f);
                                        planetoideMeshData[index].impactRotationMatrix = this.FallObject[i].explosionRotationMatrix;
                                        // The planetoid's target mesh is recomputed now that this
                                        // mesh is gone.
                                        planetoideData.meshIndexTarget = GetPlanetoideMeshNameMin();
                                        audio.soundBank.PlayCue("Explosion_Zolla_03");
                                    }
                                }
                                break;
                        }
                    }

                    //explode
                    if (this.FallObject[i].GetTimerExplosion() > TimeSpan.Zero)
                    {
                        particlesExplosionLarge.AddParticle(this.FallObject[i].GetBaseModel().Position, Vector3.Zero, this.FallObject[i].explosionRotationMatrix);
                        switch (this.FallObject[i].GetObjectType())
                        {
                            case eFallObjectType.Zolla:
                                particlesPoint07.AddParticle(this.FallObject[i].GetBaseModel().Position, Vector3.Zero, this.FallObject[i].explosionRotationMatrix);
                                break;
                        }
                    }
                }
            }

            //new
            if (levelPhase == eLevelPhase.Attack && levelParameters.fallObjectType != eFallObjectTypeLevParam.None)
            {
                // The countdown only decreases in the else branch, so a spawn roll happens once
                // every fallObjectEvery_ms, plus up to one frame.
                if (fallObjectTimer_ms <= TimeSpan.Zero)
                {
                    fallObjectTimer_ms = TimeSpan.FromMilliseconds(levelParameters.fallObjectEvery_ms);

                    //foc chance
                    int r = fallObjectRnd.Next(1, 30000);
                    if (r > (30000 - levelParameters.fallObjectRndFactor) && r < 30000)
                    {
                        int fallType = 1;
                        //setup fall object
                        if (levelParameters.fallObjectType == eFallObjectTypeLevParam.Mix)
                        {
                            // rnd.Next(1, 10) returns 1 to 9; 1 and 2 pick a zolla and 3 to 9 a
                            // mine, so Mix levels drop a mine about 7 times in 9.
                            fallType = rnd.Next(1, 10);
                        }
                        else if (levelParameters.fallObjectType == eFallObjectTypeLevParam.FallZolla)
                        {
                            fallType = 1;
                        }
                        else if (levelParameters.fallObjectType == eFallObjectTypeLevParam.FallMine)
                        {
                            fallType = 3;
                        }
                        //look for available fall object
                        switch (fallType)
                        {
                            case 1:
                            case 2:
                                for (i = 0; i < this.FallObject.Length; i++)
                                {
                                    // Only an inactive object of the matching type is reused; if
                                    // none is free, this roll spawns nothing.
                                    if (!this.FallObject[i].active && this.FallObject[i].GetObjectType() == eFallObjectType.Zolla)
                                    {
                                        this.FallObject[i].Start(levelParameters.fallObjectVelocity, 0.001f);
                                        break;
                                    }
                                }
                                break;
                            default:
                                for (i = 0; i < this.FallObject.Length; i++)
                                {
                                    if (!this.FallObject[i].active && this.FallObject[i].GetObjectType() == eFallObjectType.FallMine)
                                    {
                                        // Mines fall at twice the level's fall velocity and use
                                        // 0.002 instead of 0.001 as the second start value.
                                        this.FallObject[i].Start(levelParameters.fallObjectVelocity * 2f, 0.002f);
                                        break;
                                    }
                                }
                                break;
                        }
                    }
                }
                else
                {
                    fallObjectTimer_ms -= gameTime.ElapsedGameTime;
                }
            }
        }
        #endregion

        #region UpdateMessage
        /// <summary>
        /// Removes every message whose active flag has gone false. After each removal the scan
        /// restarts from the start, and the loop ends after a full pass finds no inactive message,
        /// so the remaining messages keep their order.
        /// </summary>
        void UpdateMessage(GameTime gameTime)
        {
            if (listMessage.Count > 0)
            {
                bool abort;
                do
                {
                    abort = false;
                    for (int i = 0; i < listMessage.Count; i++)
                    {
                        if (!listMessage[i].active)
                        {
                            listMessage.RemoveAt(i);
                            abort = true;
                            break;
                        }
                    }
                } while (abort);
            }
        }
        #endregion

		#endregion
	}
}
