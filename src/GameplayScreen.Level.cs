/*
 * Prepares a level for play. LevelSetup calls LevelObjectsCreate only while Planetoide is still
 * null, so the planetoid, Skud, barrier, sky, UFO flocks and falling objects are built once and
 * reused by every later level. Each call then fills levelParameters from the level number, so that
 * timer, boss, core and falling-object settings scale with it. It also resets the reused models,
 * satellites, jumpgate and lights to their starting state. It ends by placing the player far out,
 * invulnerable, with the incoming sequence active, which Update and UpdateCombo wait on.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Orbitroid
{
    partial class GameplayScreen : GameScreen
    {
        // the most PowerGun shots in flight at once
        private const int maxPlayerCannon01 = 24;

        /// <summary>
        /// Each flock in UfosFlockEnemy is built with room for this many UFOs, so with maxFlocks at
        /// 22 the screen holds at most 22 × 5 = 110 UFOs.
        /// </summary>
        private const int maxUfosPerFlock = 5;
        /// <summary>
        /// Fixes the length of UfosFlockEnemy; flock 0 is the one given ufoPowerupEnergy in
        /// LevelObjectsCreate.
        /// </summary>
        private const int maxFlocks = 22;

        #region Level Setup

        /// <summary>
        /// Load level parameters: the planetoid, its shield and barrier, the sky, the UFO flocks,
        /// the falling objects and the satellites are made once, then set up for the level.
        /// </summary>
        private void LevelSetup(int level)
        {
            currentLevel = level;
            // Kept in a field because the player's invulnerability at the end of this method is
            // set from it.
            PlayerInvulnerability_msec = 3000;

            // The models are built only on the first call; later levels reuse them, which is why
            // everything below resets state rather than relying on fresh objects.
            if (Planetoide == null)
                LevelObjectsCreate();

            #region Level parameters
            levelParameters.Timer = TimeSpan.FromMinutes(levelTimeBaseDuration_min);
            // Only even levels up to MaxLevels get a boss: level 4 gives index 4 / 2 - 1 = 1,
            // while level 3 gives -1, the value Update checks to skip the boss code.
            levelParameters.bossIndex = (level % 2 == 0 && level <= MaxLevels) ? level / 2 - 1 : -1;
            // Several values scale linearly with the level: at level 3 this increment is (0.006,
            // 0.009, 0).
            levelParameters.skudCellDestroyedIncrement = new Vector3(0.002f, 0.003f, 0) * level;
            levelParameters.barrieraFeedback = true;
            levelParameters.barrieraMeshRotationVelocity = new Vector3(0, 0.0005f * level, 0);
            levelParameters.planetoideRubblesVelocityFactor = 0.3f;
            levelParameters.planetoideRubblesVelocityFactorRadial = 0.2f;
            levelParameters.planetoideRubblesScale = 1f;
            levelParameters.planetoideRubblesMaxPerZolla = 10;
            levelParameters.coreRotationVelocity = new Vector3(0.01f, 0.02f, 0) * level;
            // Level 4 gives 2500 - 150 × 4 = 1900 ms between core rubbles, so the core emits
            // faster on higher levels.
            levelParameters.coreRubbleEvery_ms = 2500 - 150 * level;
            levelParameters.coreBonusEvery_ms = 3000;
            levelParameters.coreEmissionVelocityFactor = 0.3f;
            levelParameters.coreEmissionVelocityFactorRadial = 0.2f;
            levelParameters.coreRubblesScale = 1f;
            // Level 1 has no falling objects, levels 2–3 drop FallZolla, levels 4–5 FallMine, and
            // level 6 and up a mix.
            levelParameters.fallObjectType = level == 1 ? eFallObjectTypeLevParam.None :
                                             level <= 3 ? eFallObjectTypeLevParam.FallZolla :
                                             level <= 5 ? eFallObjectTypeLevParam.FallMine : eFallObjectTypeLevParam.Mix;
            levelParameters.fallObjectEvery_ms = 1000;
            // The random spread grows with the level: 3000 ms at level 1 and 15000 ms at level 5,
            // on top of the 1000 ms base.
            levelParameters.fallObjectRndFactor = 3000 * level;
            levelParameters.fallObjectVelocity = 0.4f + 0.05f * level;
            #endregion

            #region Planetoide
            planetoideData.rot = Vector3.Zero;
            planetoideData.rotVel = new Vector3(0, 0.002f, 0.001f);
            planetoideData.lightColor = new Vector4(1, 1, 1, 1);
            planetoideData.ambientLightColor = new Vector4(0.3f, 0.3f, 0.3f, 1);
            planetoideData.shininess = 0.3f;
            planetoideData.specularPower = 6;

            // Resets every planetoid mesh; planetoideMeshData was sized to this same mesh count in
            // LevelObjectsCreate, so the indexes match.
            for (int i = 0; i < Planetoide.GetModel().Meshes.Count; i++)
            {
                Planetoide.SetMeshActive(i, true);
                Planetoide.SetMeshVisible(i, true);
                Planetoide.SetMeshVelocity(i, Vector3.Zero);
                Planetoide.Meshes[i].Position = Vector3.Zero;
                Planetoide.Meshes[i].Alpha = 1;
                // Destructibility is read from the mesh name, so it depends on how the model's
                // meshes are named.
                planetoideMeshData[i].ZollaDestructible = Planetoide.Meshes[i].Name.Contains(prefixMeshNameZollaDestructible);
                planetoideMeshData[i].energy = 5;
                planetoideMeshData[i].timerParticles = TimeSpan.Zero;
            }
            Planetoide.Active = true;
            Planetoide.Visible = true;
            // Counted after all meshes are active again, so the count covers the whole planetoid.
            planetoideData.zolleToKill = GetPlanetoideZolleToKill();
            planetoideData.meshIndexTarget = GetPlanetoideMeshNameMin();
            // Core energy grows by 50 per level: 150 at level 1, 300 at level 4.
            planetoideCoreEnergy = 100 + 50 * level;
            #endregion

            #region Skud
            skudCellSequenceNum = 0;
            skudCellSequenceCounter = 0;
            skudHitCounter = 0;
            // Meshes whose name contains "Cell_Seq_" become killable and blue and are counted into
            // skudCellSequenceNum; the rest are red and not killable. SkudUnlock is indexed with
            // Skud's mesh count, so it needs at least as many meshes.
            for (int i = 0; i < Skud.GetModel().Meshes.Count; i++)
            {
                bool sequence = Skud.Meshes[i].Name.Contains("Cell_Seq_");
                if (sequence)
                    skudCellSequenceNum++;
                skudMeshData[i].killable = sequence;
                skudMeshData[i].reActive = false;
                skudMeshData[i].color = sequence ? new Vector3(0, 0.4f, 1) : new Vector3(1, 0, 0);
                Skud.SetMeshActive(i, true);
                Skud.SetMeshVisible(i, true);
                Skud.Meshes[i].Alpha = 1;
                SkudUnlock.SetMeshActive(i, true);
                SkudUnlock.SetMeshVisible(i, true);
            }
            Skud.Active = true;
            Skud.Visible = true;
            Skud._velocity_rotation = new Vector3(0.002f, 0.003f, 0);
            SkudUnlock.Active = true;
            SkudUnlock.Visible = true;
            SkudUnlock.State = 0;
            SkudState.alpha = 1;
            SkudState.Scale = 1;
            #endregion

            #region Barriera
            barrieraNmep.lightColor = new Vector4(1, 1, 1, 1);
            barrieraNmep.ambientLightColor = new Vector4(0.3f, 0.3f, 0.3f, 1);
            barrieraNmep.shininess = 0.3f;
            barrieraNmep.specularPower = 6;
            Barriera.Active = true;
            Barriera.Visible = true;
            Barriera.alpha = 1;
            // There is one feedback model per barrier mesh, and State 0 resets each of them.
            for (int i = 0; i < BarrieraFeedback.Length; i++)
                BarrieraFeedback[i].State = 0;
            #endregion

            #region Satellites: killers cross the player's orbit, targets give time bonuses
            // Killer slots come first, so target i goes into slot maxSatellitesKiller + i; killers
            // sit on PlayerOrbit_Far, targets on the 1400 orbit, each offset by 60 and 45 per
            // index, with the last flag set on odd killers and on even targets.
            for (int i = 0; i < maxSatellitesKiller; i++)
                SatelliteSetUp(i, eSatelliteType.Killer, PlayerOrbit_Far, new Vector3(30 + 60 * i, 45 * i, 0), 0.01f, i % 2 == 1);
            for (int i = 0; i < maxSatellitesTarget; i++)
                SatelliteSetUp(maxSatellitesKiller + i, eSatelliteType.Target, 1400, new Vector3(60 * i, 30 + 45 * i, 0), 0.015f, i % 2 == 0);
            // Every slot is set up, but only some are enabled: level 1 gets 0 killers and 2
            // targets, level 3 gets 2 killers and 4 targets, each count capped by its maximum.
            SatellitesSet(eSatelliteType.Killer, Math.Min(level - 1, maxSatellitesKiller), 1);
            SatellitesSet(eSatelliteType.Target, Math.Min(level + 1, maxSatellitesTarget), 1);
            #endregion

            // Falling objects left over from the previous level are switched off.
            for (int i = 0; i < FallObject.Length; i++)
                FallObject[i].active = false;

            #region The end of the last level undone: the jumpgate, the lights, the mantle and core, the player coming in
            // endLevelState 0 is the only state in which Update lets the level timer run.
            endLevelState = 0;
            Jumpgate.State = 0;
            Jumpgate.Active = false;
            Jumpgate.Visible = false;
            Jumpgate.alpha = 0;
            Jumpgate.Scale = 1;
            Jumpgate._velocity_rotation = Vector3.Zero;
            // PlanetoideCore goes through the same reset as the lights, and its alpha is then put
            // back to 1 just below, so that line must stay after the loop.
            foreach (BaseModel light in new[] { JumpgateLight, CoreLight, BossLight, PlanetoideCore })
            {
                light.State = 0;
                light.Active = false;
                light.Visible = false;
                light.alpha = 0;
                light.Scale = 1;
            }
            PlanetoideCore.alpha = 1;
            PlanetoideMantle.Active = true;
            PlanetoideMantle.Visible = true;
            PlanetoideMantle.alpha = 1;
            PlanetoideMantle.Scale = 1;
            Planetoide.Scale = 1;
            // The two mirino models are faded to zero at the end of a level, so they are restored
            // here.
            mirino.model[0].alpha = 1;
            mirino.model[1].alpha = 1;
            Camera.OrbitDistance = cameraDistance_Far;

            JetboyBomb.Active = false;
            JetboyBomb.Visible = false;
            Player.alpha = 1;
            // The player starts far out, at orbit 3200, invulnerable for
            // PlayerInvulnerability_msec; PlayerIncomingSequenceActive marks the incoming sequence
            // that the boss and combo code wait on.
            Player.OrbitRay = 3200;
            Player.State = ePlayerState.Invulnerability;
            Player.InvulnerabilityMilliseconds = PlayerInvulnerability_msec;
            PlayerBlink = TimeSpan.FromMilliseconds(PlayerMsBlink);
            PlayerIncomingSequenceActive = true;
            #endregion
        }

        /// <summary>
        /// Makes the objects of the levels: the planetoid, its shield and barrier, the sky,
        /// the UFO flocks (flock 0 carries the power-up) and the falling objects.
        /// </summary>
        private void LevelObjectsCreate()
        {
            // Bone transforms are copied once here and kept for both the planetoid and the Target
            // model.
            Planetoide = new BaseModel(mainGame, Content, "Planetoide", bsr, bbr);
            Planetoide.CollisionType = CollisionType.BoundingSphere;
            transforms_planetoide = new Matrix[Planetoide.GetModel().Bones.Count];
            Planetoide.GetModel().CopyAbsoluteBoneTransformsTo(transforms_planetoide);
            transforms_target = new Matrix[Target.GetModel().Bones.Count];
            Target.GetModel().CopyAbsoluteBoneTransformsTo(transforms_target);
            // The per-mesh data and one Rubbles pool of 2000 per planetoid mesh all take the
            // planetoid's mesh count as their length.
            planetoideMeshData = new PlanetoideMeshData[Planetoide.GetModel().Meshes.Count];
            planetoideDetriti = new Rubbles[Planetoide.GetModel().Meshes.Count];
            for (int i = 0; i < planetoideDetriti.Length; i++)
                planetoideDetriti[i] = new Rubbles(mainGame, Content, graphicsDevice, bsr, 2000);

            Skud = new BaseModel(mainGame, Content, "Skud", bsr, bbr);
            SkudUnlock = new BaseModel(mainGame, Content, "Skud_Unlock", bsr, bbr);
            SkudUnlock.CollisionType = CollisionType.None;
            skudMeshData = new SkudMeshData[Skud.GetModel().Meshes.Count];

            Barriera = new BaseModel(mainGame, Content, "Barriera", bsr, bbr);
            BarrieraFeedback = new BaseModel[Barriera.GetModel().Meshes.Count];
            for (int i = 0; i < BarrieraFeedback.Length; i++)
            {
                // Each barrier mesh takes its parent bone's transform and gets its own feedback
                // model with collision off.
                Barriera.Meshes[i].Transform = Barriera.GetModel().Bones[Barriera.GetModel().Meshes[i].ParentBone.Index].Transform;
                BarrieraFeedback[i] = new BaseModel(mainGame, Content, "Barriera_Feedback", bsr, bbr);
                BarrieraFeedback[i].CollisionType = CollisionType.None;
            }

            SkyBox_LayerA = new BaseModel(mainGame, Content, "SkyBox_LayerA", bsr, bbr);
            SkyBox_LayerB = new BaseModel(mainGame, Content, "SkyBox_LayerB", bsr, bbr);
            SkyBox_LayerA.CollisionType = CollisionType.None;
            SkyBox_LayerB.CollisionType = CollisionType.None;

            UfosFlockEnemy = new Ufos[maxFlocks];
            for (int i = 0; i < UfosFlockEnemy.Length; i++)
            {
                // Every flock gets the planetoid and has the player set as its target.
                UfosFlockEnemy[i] = new Ufos(mainGame, Content, graphicsDevice, "Ufo", "Ufo_Shot_01", bsr, maxUfosPerFlock, Player, audio.soundBank);
                UfosFlockEnemy[i].SetPlanetoide(Planetoide);
                UfosFlockEnemy[i].SetTarget(Player);
            }
            // Only flock 0 gets ufoPowerupEnergy.
            UfosFlockEnemy[0].SetEnergy(ufoPowerupEnergy);

            // The same obstacle list is passed to every falling object, so its contents are shared
            // among them.
            objectShotObstacles = new List<BaseModel> { Planetoide, PlanetoideMantle, PlanetoideCore };
            FallObject = new FallObject[maxFallObject];
            for (int i = 0; i < FallObject.Length; i++)
            {
                // The first half of the array are rocks and the rest mines: with maxFallObject at
                // 10, indexes 0–4 are Fall_Object and 5–9 Fall_Mine; an odd count gives the extra
                // slot to mines.
                bool rock = i < maxFallObject / 2;
                FallObject[i] = new FallObject(mainGame, Content, rock ? "Fall_Object" : "Fall_Mine",
                                               rock ? eFallObjectType.Zolla : eFallObjectType.FallMine, 10,
                                               objectShotObstacles, graphicsDevice, bsr, Player, audio.soundBank);
            }
        }

        #endregion
    }
}
