/*
 * Helpers of the gameplay screen that draw the Skud-phase models, run two timed particle emitters,
 * resolve a bomb blast against every kind of target, pick planetoid meshes to destroy, start a
 * level or the game over, spawn rubble bonuses, pull the player out to the far orbit and stop pad
 * vibration. The methods work on fields the class shares: graphicsDevice render states, Player
 * score and multiplier, the ParticlesManager array, and listMessage, which receives each floating
 * score or banner text built in the scratch field msg. Each blended draw sets its blend, alpha and
 * depth states first, then puts back opaque blending (One/Zero, alpha off, depth write on), so
 * whatever is drawn next starts from the same state. Every score award is a base value times
 * Player.Multiplier, shown as a message placed at the hit object's rotation and position.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitroid
{
    internal partial class GameplayScreen : GameScreen
    {
        #region Methods

        /// <summary>
        /// Draw Skud
        /// </summary>
        /// <param name="aspect_ratio"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        /// <param name="gameTime"></param>
        public void DrawSkud(float aspect_ratio,
            Matrix view,
            Matrix projection,
            GameTime gameTime)
        {
            double timer_ms = gameTime.ElapsedGameTime.TotalMilliseconds;

            //Draw skud
            if (levelPhase == eLevelPhase.Skud)
            {
                if (Skud.Active)
                {
                    // The loop runs over the meshes of the Skud model, and the same index i is
                    // used for Skud.Meshes, skudMeshData and SkudUnlock's meshes, so each of these
                    // must have at least as many entries as the model has meshes.
                    for (int i = 0; i < Skud.GetModel().Meshes.Count; i++)
                    {
                        // Meshes whose name contains "Cell_Seq_" use standard transparency
                        // (SourceAlpha/InverseSourceAlpha) with the mesh's own Alpha, so they fade
                        // over what lies behind them; all other meshes use additive blending
                        // (SourceAlpha/One) at full alpha, so they only brighten the scene.
                        if (Skud.Meshes[i].Name.Contains("Cell_Seq_"))
                        {
                            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                            graphicsDevice.RenderState.AlphaBlendEnable = true;
                            graphicsDevice.RenderState.AlphaTestEnable = true;
                            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                            graphicsDevice.RenderState.DepthBufferEnable = true;
                            graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                            graphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                            Skud.DrawMesh(aspect_ratio, view, projection, i, skudMeshData[i].color, Skud.Meshes[i].Alpha);
                            // Restore opaque defaults so the next mesh or model is not blended by
                            // accident.
                            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                            graphicsDevice.RenderState.AlphaBlendEnable = false;
                            graphicsDevice.RenderState.AlphaTestEnable = false;
                            graphicsDevice.RenderState.SourceBlend = Blend.One;
                            graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                            graphicsDevice.RenderState.DepthBufferEnable = true;
                        }
                        else
                        {
                            // Additive blend: the destination colour is kept and the source is
                            // added to it, scaled by its alpha.
                            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                            graphicsDevice.RenderState.AlphaBlendEnable = true;
                            graphicsDevice.RenderState.AlphaTestEnable = true;
                            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                            graphicsDevice.RenderState.DepthBufferEnable = true;
                            graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                            graphicsDevice.RenderState.DestinationBlend = Blend.One;
                            Skud.DrawMesh(aspect_ratio, view, projection, i, skudMeshData[i].color, 1f);
                            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                            graphicsDevice.RenderState.AlphaBlendEnable = false;
                            graphicsDevice.RenderState.AlphaTestEnable = false;
                            graphicsDevice.RenderState.SourceBlend = Blend.One;
                            graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                            graphicsDevice.RenderState.DepthBufferEnable = true;
                        }

                        //Draw skud unlock
                        if (SkudUnlock.State > 0)
                        {
                            // The unlock overlay is drawn inside the Skud mesh loop, so its mesh i
                            // goes out right after Skud mesh i, additively, tinted with the Skud
                            // mesh colour and faded by SkudUnlock.alpha; this only happens while
                            // SkudUnlock.State is above zero.
                            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                            graphicsDevice.RenderState.AlphaBlendEnable = true;
                            graphicsDevice.RenderState.AlphaTestEnable = true;
                            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                            graphicsDevice.RenderState.DepthBufferEnable = true;
                            graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                            graphicsDevice.RenderState.DestinationBlend = Blend.One;
                            SkudUnlock.DrawMesh(aspect_ratio, view, projection, i, skudMeshData[i].color, SkudUnlock.alpha);
                            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                            graphicsDevice.RenderState.AlphaBlendEnable = false;
                            graphicsDevice.RenderState.AlphaTestEnable = false;
                            graphicsDevice.RenderState.SourceBlend = Blend.One;
                            graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                            graphicsDevice.RenderState.DepthBufferEnable = true;
                        }
                    }
                }

                //Draw skud state
                if (levelSubPhase < 2)
                {
                    // The state glow copies the planetoid rotation so it turns with the planetoid;
                    // it is drawn only in sub-phases 0 and 1.
                    SkudState.RotationMatrix = Planetoide.RotationMatrix;
                    graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                    graphicsDevice.RenderState.AlphaBlendEnable = true;
                    graphicsDevice.RenderState.AlphaTestEnable = true;
                    // Depth testing stays on but depth writes are off, so the additive glow is
                    // hidden behind nearer geometry yet does not block anything drawn after it;
                    // the states are set once because every glow mesh uses the same ones.
                    graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                    graphicsDevice.RenderState.DepthBufferEnable = true;
                    graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                    graphicsDevice.RenderState.DestinationBlend = Blend.One;
                    for (int i = 0; i < SkudState.GetModel().Meshes.Count; i++)
                        SkudState.DrawMesh(aspect_ratio, view, projection, i, skud_state_glow_color, SkudState.alpha);
                    graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                    graphicsDevice.RenderState.AlphaBlendEnable = false;
                    graphicsDevice.RenderState.AlphaTestEnable = false;
                    graphicsDevice.RenderState.SourceBlend = Blend.One;
                    graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                    graphicsDevice.RenderState.DepthBufferEnable = true;
                }
            }

            //Bonus skud
            for (int i = 0; i < bonusSkud.Length; i++)
            {
                // Bonus Skud items are drawn in every level phase, not only the Skud phase, each
                // lit from lightPosition.
                bonusSkud[i].Draw(view, projection, lightPosition);
            }
        }

        /// <summary>
        /// Update particle manager
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateParticlesManager(GameTime gameTime)
        {
            // Exactly two emitters are ticked, so the array needs at least two entries. timerNext
            // counts down on every call, even below zero, and that countdown is what lets
            // ParticlesManagerStart re-arm an emitter.
            for (int i = 0; i < 2; i++)
            {
                //Reload values
                ParticlesManager[i].timerNext -= gameTime.ElapsedGameTime;

                // One particle is emitted per call while duration remains, so the count depends on
                // the update rate: 300 ms at about 16.7 ms per frame gives about 18 particles,
                // each with upward velocity (0, 10, 0) turned by the stored rotation.
                if (ParticlesManager[i].timerDuration > TimeSpan.Zero)
                {
                    ParticlesManager[i].timerDuration -= gameTime.ElapsedGameTime;
                    ParticlesManager[i].particleSystem.AddParticle(ParticlesManager[i].position,
                        new Vector3(0, 10, 0), ParticlesManager[i].matrixRotation);
                }
            }
        }

        /// <summary>
        /// Start particle manager
        /// </summary>
        /// <param name="index"></param>
        /// <param name="position"></param>
        /// <param name="particle_system"></param>
        /// <param name="duration_msec"></param>
        /// <param name="next_time_interval_msec"></param>
        public void ParticlesManagerStart(eParticlesManager index, Vector3 position,
            Matrix rotation_matrix,
            ParticleSystem particle_system, double duration_msec, double next_time_interval_msec)
        {
            //Check if particle manager is done
            if (ParticlesManager[(int)index].timerNext > TimeSpan.Zero)
                return;

            //Activate particle manager
            ParticlesManager[(int)index].Active = true;

            //Set particle manager
            ParticlesManager[(int)index].particleSystem = particle_system;
            // The early return above is a cooldown: with next_time_interval_msec 1000, a second
            // start 400 ms later is ignored because timerNext still holds 600 ms. timerNext only
            // drops inside UpdateParticlesManager, which ticks indices 0 and 1.
            ParticlesManager[(int)index].timerDuration =
                        TimeSpan.FromMilliseconds(duration_msec);
            ParticlesManager[(int)index].position = position;
            ParticlesManager[(int)index].timerNext =
                 TimeSpan.FromMilliseconds(next_time_interval_msec);
            // A quarter-turn pitch is the base orientation. With XNA's row-vector matrices,
            // multiplying by the caller's rotation afterwards applies the pitch first, in local
            // space, and then the caller's rotation.
            ParticlesManager[(int)index].matrixRotation = Matrix.CreateFromYawPitchRoll(0f, MathHelper.PiOver2, 0f);
            ParticlesManager[(int)index].matrixRotation *= rotation_matrix;
        }

        /// <summary>
        /// JetboyBombCheckCollisionAndDestroy
        /// </summary>
        private void JetboyBombCheckCollisionAndDestroy()
        {   
            //Satellites            
            for (int i = maxSatellitesKiller; i < maxSatellites; i++)
            {
                // Satellites from maxSatellitesKiller up to maxSatellites get a 500 ms explosion
                // timer; the loop below covers the lower indices with 1000 ms. Both award 500
                // times the multiplier, so with multiplier 3 a hit gives 1500 points.
                if ((satelliteData[i].baseModel.Active) &&
                    (Collision.Check_BS_BS(satelliteData[i].baseModel, JetboyBomb)))
                {
                    // Clearing Active means the Active test fails for this satellite on any later
                    // check, so one blast cannot score it twice.
                    satelliteData[i].baseModel.Active = false;
                    satelliteData[i].baseModel.Visible = false;
                    satelliteData[i].energy = 0;
                    satelliteData[i].timerExplosion = TimeSpan.FromMilliseconds(500);
                    int points = 500 * Player.Multiplier;
                    Player.Score += points;
                    msg = new Message(graphicsDevice, points.ToString(), 2500, fontSmall,
                        new Vector2(0, 0), satelliteData[i].baseModel.RotationMatrix * Matrix.CreateTranslation(satelliteData[i].baseModel.Position));
                    listMessage.Add(msg);
                }
            }

            //All rest satellites
            for (int i = 0; i < maxSatellitesKiller; i++)
            {
                if ((satelliteData[i].baseModel.Active) &&
                    (Collision.Check_BS_BS(satelliteData[i].baseModel, JetboyBomb)))
                {
                    satelliteData[i].baseModel.Active = false;
                    satelliteData[i].baseModel.Visible = false;
                    satelliteData[i].energy = 0;
                    satelliteData[i].timerExplosion = TimeSpan.FromMilliseconds(1000);
                    int points = 500 * Player.Multiplier;
                    Player.Score += points;
                    msg = new Message(graphicsDevice, points.ToString(), 2500, fontSmall,
                        new Vector2(0, 0), satelliteData[i].baseModel.RotationMatrix * Matrix.CreateTranslation(satelliteData[i].baseModel.Position));
                    listMessage.Add(msg);
                }
            }

            //Ufos
            for (int i = 0; i < UfosFlockEnemy.Length; i++)
            {
                // Only active flocks are tested, and ufos already marked as killed are skipped so
                // they are not scored again.
                if (UfosFlockEnemy[i].Active())
                {
                    for (int j = 0; j < UfosFlockEnemy[i].GetNumUfos(); j++)
                    {
                        if ((UfosFlockEnemy[i].GetBaseModel(j).Active) &&
                            (!UfosFlockEnemy[i].Killed(j)) &&
                            (Collision.Check_BS_BS(UfosFlockEnemy[i].ufoData[j].baseModel, JetboyBomb)))
                        {
                            // The ufo's energy is set to zero before UfoHit is called.
                            UfosFlockEnemy[i].ufoData[j].energy = 0;
                            bool flock_active;
                            UfosFlockEnemy[i].UfoHit(j, out flock_active);
                            // The score grows with the flock's original energy: energy 20 with
                            // multiplier 2 gives 10 * 20 * 2 = 400 points.
                            int points = 10 * UfosFlockEnemy[i].GetOriginalFlockEnergy() * Player.Multiplier;
                            Player.Score += points;
                            msg = new Message(graphicsDevice, points.ToString(), 2500, fontSmall,
                        new Vector2(0, 0), UfosFlockEnemy[i].ufoData[j].baseModel.RotationMatrix * Matrix.CreateTranslation(UfosFlockEnemy[i].ufoData[j].baseModel.Position));
                            listMessage.Add(msg);
                        }
                    }
                }
            }

            //Rubble
            for (int i = 0; i < planetoideDetriti.Length; i++)
            {
                for (int j = 0; j < planetoideDetriti[i].GetNumRubbles(); j++)
                {
                    if ((planetoideDetriti[i].GetBaseModel(j).Active) &&
                        (Collision.Check_BS_BS(planetoideDetriti[i].GetBaseModel(j), JetboyBomb)))
                    {
                        planetoideDetriti[i].rubbleData[j].energy = 0;
                        planetoideDetriti[i].Hit(j, Player);
                        int rubble_points;
                        // Rubble whose asset name contains "Detriti_a" is worth 150, all other
                        // rubble 100, before the multiplier.
                        if (planetoideDetriti[i].GetBaseModel(j).GetAssetName().Contains("Detriti_a"))
                        {
                            rubble_points = 150 * Player.Multiplier;
                        }
                        else
                        {
                            rubble_points = 100 * Player.Multiplier;
                        }
                        Player.Score += rubble_points;
                        msg = new Message(graphicsDevice, rubble_points.ToString(), 2000, fontSmall,
                                new Vector2(0, 0), planetoideDetriti[i].rubbleData[j].model.RotationMatrix * Matrix.CreateTranslation(planetoideDetriti[i].rubbleData[j].model.Position));
                        listMessage.Add(msg);
                        // A bonus is spawned from the hit rubble after its score is added; see
                        // RubbleBonusStart for the odds and multipliers.
                        RubbleBonusStart(ref planetoideDetriti[i].rubbleData, j);
                    }
                }
            }

            //Falling object
            for (int i = 0; i < FallObject.Length; i++)
            {
                // Null slots in the falling-object array are allowed and skipped.
                if (FallObject[i] != null)
                {
                    if ((FallObject[i].active) &&
                        (Collision.Check_BS_BS(FallObject[i].GetBaseModel(), JetboyBomb)))
                    {
                        FallObject[i].energy = 0;
                        FallObject[i].Hit(Player);
                        int points = 800 * Player.Multiplier;
                        Player.Score += points;
                        msg = new Message(graphicsDevice, points.ToString(), 2500, fontSmall,
                                new Vector2(0, 0), FallObject[i].GetBaseModel().RotationMatrix * Matrix.CreateTranslation(FallObject[i].GetBaseModel().Position));
                        listMessage.Add(msg);
                    }
                }
            }

            //UfosMine
            for (int i = 0; i < UfosFlockEnemy.Length; i++)
            {
                for (int j = 0; j < UfosFlockEnemy[i].mines.arrayMineData.Length; j++)
                {
                    if ((UfosFlockEnemy[i].mines.arrayMineData[j].mine.Active) &&
                        (Collision.Check_BS_BS(UfosFlockEnemy[i].mines.arrayMineData[j].mine, JetboyBomb)))
                    {
                        // A mine hit is worth 200 times the multiplier.
                        UfosFlockEnemy[i].mines.Hit(j);
                        int points = 200 * Player.Multiplier;
                        Player.Score += points;
                        msg = new Message(graphicsDevice, points.ToString(), 2500, fontSmall,
                                new Vector2(0, 0), UfosFlockEnemy[i].mines.arrayMineData[j].mine.RotationMatrix * Matrix.CreateTranslation(UfosFlockEnemy[i].mines.arrayMineData[j].mine.Position));
                        listMessage.Add(msg);
                    }
                }
            }

            //Boss
            if (levelParameters.bossIndex != -1)
            {
                // Only part 2 of the current boss is tested against the bomb, and only when that
                // part collides by bounding sphere; a bossIndex of -1 means the level has no boss.
                int boss_index = levelParameters.bossIndex;
                int model_part = 2;
                if (boss[boss_index].GetBaseModelPart(model_part).CollisionType ==
                        CollisionType.BoundingSphere)
                {
                    for (int i = 0; i < boss[boss_index].GetBaseModelPart(model_part).GetModel().Meshes.Count; i++)
                    {
                        // This check does not use i, and the break after a hit ends the loop, so
                        // the boss takes at most one hit per call. The hit deals FireHitPower * 50
                        // damage and adds 100 times the multiplier to the score.
                        if (Collision.Check_BS_BS(boss[boss_index].GetBaseModelPart(model_part), JetboyBomb))
                        {
                            bool mesh_killed = false;
                            boss[boss_index].Hit(model_part, ref mesh_killed,
                                Player.FireHitPower * 50, Player);
                            Player.Score += 100 * Player.Multiplier;
                            if (mesh_killed)
                            {
                                Vector3 position = Vector3.Zero;

                                // The kill message is placed at the first mesh whose MeshCollide
                                // flag is set; if none is set it stays at Vector3.Zero.
                                for (int j = 0; j < boss[boss_index].GetBaseModelPart(model_part).CollisionData.MeshCollide.Length; j++)
                                {
                                    if (boss[boss_index].GetBaseModelPart(model_part).CollisionData.MeshCollide[j])
                                    {
                                        position = boss[boss_index].GetBaseModelPart(model_part).GetBoundingSphere(j).Center;
                                        break;
                                    }
                                }

                                int points = 500 * Player.Multiplier;

                                // The message text shows 500 times the multiplier.
                                msg = new Message(graphicsDevice, points.ToString(), 2000, fontSmall,
                                    new Vector2(0, 0), boss[boss_index].GetBaseModelPart(model_part).RotationMatrix * Matrix.CreateTranslation(position));
                                listMessage.Add(msg);
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return the planetoid mesh to destruct
        /// </summary>
        /// <returns></returns>
        private int GetPlanetoideMeshNameMin()
        {
            // Returns -1 at once when no destructible meshes are left to kill.
            if (planetoideData.zolleToKill > 0)
            {
                // The start value is the mesh count plus one, so a suffix at or above it can never
                // win: with 20 meshes, min starts at 21 and a mesh ending in "25" is ignored.
                int min = Planetoide.GetModel().Meshes.Count + 1;
                int minMesh = -1;
                for (int i = 0; i < Planetoide.GetModel().Meshes.Count; i++)
                {
                    if (Planetoide.Meshes[i].Active)
                    {
                        if (planetoideMeshData[i].ZollaDestructible)
                        {
                            string currentMeshName = Planetoide.Meshes[i].Name;
                            // The last two characters of the name are its order number: a name
                            // ending in "07" gives 7. Only the first of the two is checked for a
                            // digit, so a name ending in a digit must end in two digits, or
                            // Convert.ToInt16 throws a FormatException; names shorter than two
                            // characters make Substring throw.
                            string sub_string = currentMeshName.Substring(currentMeshName.Length - 2, 2);
                            if (Char.IsDigit(sub_string[0]))
                            {
                                int index = Convert.ToInt16(sub_string);
                                // The strict less-than keeps the first mesh found when two meshes
                                // share the same number.
                                if (index < min)
                                {
                                    min = index;
                                    minMesh = i;
                                }
                            }
                        }
                    }
                }
                // This is the index of the active, destructible mesh with the lowest number, or -1
                // if no mesh qualified.
                return minMesh;
            }

            return -1;
        }

        /// <summary>
        /// Return how many Zolla destructible meshes present in Planetoide
        /// </summary>
        /// <returns>Mesh to kill</returns>
        private int GetPlanetoideZolleToKill()
        {
            int n = 0;
            for (int i = 0; i < Planetoide.GetModel().Meshes.Count; i++)
            {
                // Meshes are counted by name alone, using Contains rather than a starts-with test,
                // whether or not they are still active.
                if (Planetoide.Meshes[i].Name.Contains(prefixMeshNameZollaDestructible))
                {
                    n++;
                }
            }

            return n;
        }

        /// <summary>
        /// Set game over
        /// </summary>
        private void SetGameOver()
        {
            GameState = eGameState.GameOver;
            // The game-over pause starts here.
            timerGameOver = TimeSpan.FromMilliseconds(gameOverPause_ms);
            ScreenManager.music.StartFadeOut(0.002f);
            // A duration of Int32.MaxValue milliseconds keeps the banner up for the rest of the
            // game-over state.
            msg = new Message(graphicsDevice, "GAME OVER", Int32.MaxValue, fontMed, new Vector2(0, -200), Matrix.Identity);
            msg.Color = levelMsgColor;
            listMessage.Add(msg);
        }

        /// <summary>
        /// Start generic level
        /// </summary>
        /// <param name="level"></param>
        /// <param name="level_phase"></param>
        private void StartLevel(int level, eLevelPhase level_phase)
        {
            // The phase and sub-phase are set before LevelSetup and LevelPhaseSetup run.
            levelPhase = level_phase;
            levelSubPhase = 0;

            //Load level parameters
            LevelSetup(level);

            //Execute the level setup
            levelSetup.LevelPhaseSetup(currentLevel, levelPhase, UfosFlockEnemy);

            //Level selected message
            msg = new Message(graphicsDevice, "LEVEL " + currentLevel.ToString("D2"), PlayerInvulnerability_msec,
                fontMed, new Vector2(0, -160), Matrix.Identity);
            // The banner shows currentLevel rather than the level argument, padded to two digits
            // by "D2" (3 becomes "LEVEL 03"); both banners last as long as the invulnerability
            // period, and GET READY also blinks at PlayerMsBlink.
            msg.Color = levelMsgColor;
            listMessage.Add(msg);

            //Level get ready message
            msg = new Message(graphicsDevice, "GET READY!", PlayerInvulnerability_msec, PlayerMsBlink,
                fontMed, new Vector2(0, -200), Matrix.Identity);
            msg.Color = levelMsgColorHiLight;
            listMessage.Add(msg);

            //Restart intro pause
            GameState = eGameState.StartIntro;
            // The state switches to StartIntro, and its pause timer starts from
            // RestartIntroPause_msec.
            restartIntroPauseTimer = TimeSpan.FromMilliseconds(RestartIntroPause_msec);

            //Global master volume sound setting
            masterVolumeSounds = 1f;
            // Sound effects return to full volume in case an earlier fade lowered them.
            soundCategory.SetVolume(masterVolumeSounds);

            //Combo timer
            comboTimer_ms = TimeSpan.Zero;
            // The combo restarts with an empty timer and the Load state.
            comboState = eComboState.Load;

            //Vibration  Xbox controller
            padVibrationLeftMotor = 0f;
            // Only the vibration fields are cleared here; ResetVibration also sends zero to the
            // pad.
            padVibrationRightMotor = 0f;
            padVibration = false;

            //Music start
            if (ScreenManager.music.active)
            {
                // Levels 5 to 8 reuse the tracks of levels 1 to 4; any other level, such as 0 or
                // 9, leaves the current music as it is. Nothing is played when music is off.
                switch (currentLevel)
                {
                    default:
                        break;
                    case 1:
                        ScreenManager.music.Play("Music_Orbitroid_01");
                        break;
                    case 2:
                        ScreenManager.music.Play("Music_Orbitroid_02");
                        break;
                    case 3:
                        ScreenManager.music.Play("Music_Orbitroid_03");
                        break;
                    case 4:
                        ScreenManager.music.Play("Music_Orbitroid_04");
                        break;
                    case 5:
                        ScreenManager.music.Play("Music_Orbitroid_01");
                        break;
                    case 6:
                        ScreenManager.music.Play("Music_Orbitroid_02");
                        break;
                    case 7:
                        ScreenManager.music.Play("Music_Orbitroid_03");
                        break;
                    case 8:
                        ScreenManager.music.Play("Music_Orbitroid_04");
                        break;
                }
            }
        }

        /// <summary>
        /// Start bonus on detriti
        /// </summary>
        /// <param name="rubbleData"></param>
        /// <param name="index"></param>
        public void RubbleBonusStart(ref Rubbles.RubbleData[] rubbleData,
            int index)
        {
            // The first inactive bonus slot is used; if every slot is busy, no bonus is spawned.
            for (int i = 0; i < bonusRubble.Length; i++)
            {
                if (bonusRubble[i].Active == false)
                {
                    int[] randomValue_bonus = new int[3];
                    // rnd.Next(1, 30000) returns 1 to 29999, and 5001 to 5999 are winners, 999
                    // values, so a bomb recharge comes with about a 3.3% chance.
                    randomValue_bonus[0] = rnd.Next(1, 30000);
                    // 1 to 30999 with winners 30001 to 30499 gives 499 values, so an extra life
                    // comes with about a 1.6% chance.
                    randomValue_bonus[1] = rnd.Next(1, 31000);
                    // 1 to 31999 with winners 5001 to 5999 gives about a 3.1% chance of a time
                    // bonus; the three draws are independent, so one bonus can carry more than one
                    // item.
                    randomValue_bonus[2] = rnd.Next(1, 32000);
                    int num_bomb_recharge = 0;
                    int num_life = 0;
                    int num_time = 0;
                    if (randomValue_bonus[0] > 5000 && randomValue_bonus[0] < 6000)
                        num_bomb_recharge = 1;
                    if (randomValue_bonus[1] > 30000 && randomValue_bonus[1] < 30500)
                        num_life = 1;
                    if (randomValue_bonus[2] > 5000 && randomValue_bonus[2] < 6000)
                        num_time = 1;

                    //Combo multipler
                    int multiplier = 1; //Standard multiplier
                    int num_multiply;
                    // "Detriti_a" rubble uses a count of 2 and the higher combo table. For
                    // example, comboCounter 5 gives 9 here but 7 for other rubble; a negative
                    // combo counter leaves the standard multiplier of 1.
                    if (rubbleData[index].model.GetAssetName().Contains("Detriti_a"))
                    {
                        num_multiply = 2;

                        if (Player.comboCounter >= 0 && Player.comboCounter <= 3)
                        {
                            multiplier = 6;
                        }
                        if (Player.comboCounter >= 4 && Player.comboCounter <= 7)
                        {
                            multiplier = 9;
                        }
                        if (Player.comboCounter >= 8)
                        {
                            multiplier = 12;
                        }
                    }
                    else
                    {
                        num_multiply = 1;

                        if (Player.comboCounter >= 0 && Player.comboCounter <= 3)
                        {
                            multiplier = 5;
                        }
                        if (Player.comboCounter >= 4 && Player.comboCounter <= 7)
                        {
                            multiplier = 7;
                        }
                        if (Player.comboCounter >= 8)
                        {
                            multiplier = 10;
                        }
                    }
                    // The bonus starts at the rubble's position, moves along its unit velocity
                    // direction and uses its rotation.
                    bonusRubble[i].Start(rubbleData[index].model.Position,
                        Vector3.Normalize(rubbleData[index].model.Velocity),
                        rubbleData[index].model.RotationMatrix, 0.35f,
                        0.2f, multiplier, num_multiply,
                            num_bomb_recharge, num_life, num_time, 0, Player);
                    // The loop stops after the first free slot, so each call starts at most one
                    // bonus.
                    break;
                }
            }
        }

        /// <summary>
        /// Player forced to move to far orbit
        /// </summary>
        /// <param name="time"></param>
        private void PlayerForceIncoming(float time)
        {
            // The pull to the far orbit is paused while the player is invulnerable and runs only
            // while the incoming sequence is active.
            if (Player.State != ePlayerState.Invulnerability)
            {
                if (PlayerIncomingSequenceActive)
                {
                    // Each call closes a fraction time/500 of the remaining gap, so the radius
                    // approaches the far orbit step by step: radius 10, target 20 and time 50 give
                    // 11. A time of 500 reaches the target in one step, and more than 500
                    // overshoots it.
                    Player.OrbitRay = MathHelper.Lerp(Player.OrbitRay, PlayerOrbit_Far, time / 500);
                    // The sequence ends once the radius, rounded to one decimal, equals
                    // PlayerOrbit_Far; the player is then returned to the Play state.
                    if (Math.Round(Player.OrbitRay, 1) == PlayerOrbit_Far)
                    {
                        Player.State = ePlayerState.Play;
                        PlayerIncomingSequenceActive = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reset vibration
        /// </summary>
        private void ResetVibration(PlayerIndex player_index)
        {
            // The fields are cleared as well as the pad, so code that reads padVibration sees
            // vibration as stopped.
            padVibration = false;
            padVibrationLeftMotor = 0.0f;
            padVibrationRightMotor = 0.0f;
            GamePad.SetVibration(player_index, padVibrationLeftMotor, padVibrationRightMotor);
        }

        #endregion
    }
}
