/*
 * Releases the gameplay screen's resources in two separate routines. UnloadContent unloads the
 * screen's content manager and then removes every game component whose text form names the
 * particle system or bloom types, rescanning until none is left. Release calls Dispose(true) and
 * suppresses finalization, and Dispose works through the screen's fields group by group: sounds,
 * sprite batch, models, lights, skyboxes, enemy, bonus and debris arrays, HUD textures, particle
 * systems and text. Non-null objects are disposed and their references cleared, and the disposed
 * flag is set last. Neither routine calls the other, so both must be invoked for a full teardown.
 */
using System;
using System.Linq;
using System.Dynamic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Orbitroid
{
    partial class GameplayScreen : GameScreen
    {
        public override void UnloadContent()
        {
            // Unloads every asset loaded through this screen's ContentManager in one call, before
            // any component is removed.
            Content.Unload();

            // Set when a pass removes a component, which forces a fresh scan from index 0.
            bool control;
            do
            {
                control = false;
                for (int i = 0; i < mainGame.Components.Count; i++)
                {
                    // Matching uses ToString, which returns the full type name unless a type
                    // overrides it, and Contains, so any name holding either string also matches.
                    if (mainGame.Components[i].ToString().Contains("Orbitroid.ParticleSystem") || mainGame.Components[i].ToString().Contains("BloomPostprocess.BloomComponent"))
                    {                        
                        // Example: with [A, ParticleSystem, B, BloomComponent], pass one removes
                        // index 1, pass two finds bloom at its new index 2 and removes it, and
                        // pass three matches nothing and ends the loop. That makes one pass per
                        // removal plus one.
                        mainGame.Components.RemoveAt(i);
                        control = true;
                        // The break is needed because RemoveAt shifts later items down one slot.
                        // Continuing with i++ would skip the component that just moved into slot
                        // i.
                        break;
                    }
                }
            } while (control);
        }

        /// <summary>
        /// Public teardown entry point. Suppressing finalization after Dispose(true) keeps the
        /// runtime from finalizing this object later.
        /// </summary>
        public override void Release()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// All of the work sits in the disposing branch, so a call with false does nothing. The
        /// method does not read disposed: on a second call, fields nulled the first time are
        /// skipped by their null checks.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The same array pattern recurs throughout: dispose each non-null element, clear
                // its slot, then drop the array itself. Null slots inside an array are allowed.
                if(cueSound != null)
                {
                    for (int i = 0; i < cueSound.Length; i++)
                    {
                        if( cueSound[i] != null)
                        {
                            cueSound[i].Dispose();
                            cueSound[i] = null;
                        }
                    }
                    cueSound = null;
                }

                // The sprite batch is disposed, but its reference is kept.
                if (spriteBatch != null)
                {
                    spriteBatch.Dispose();
                }
                // Only the font references are released here; no Dispose call is made on them.
                fontSmall = null;
                fontMed = null;
                fontCalibriSmall = null;
                fontCalibriMed = null;
                fontCalibriBig = null;

                // Clear empties the list object itself, so any other holder of the same list also
                // sees it empty, not just this field.
                if (listModel != null)
                {
                    listModel.Clear();
                    listModel = null;
                }

                // The camera is disposed before the reference is cleared, so its Dispose can still
                // reach its own state.
                if (this.Camera != null) { this.Camera.Dispose(); this.Camera = null; }
                // These three fields are only dereferenced; no Dispose call is made on them.
                bsr = null; 
                bbr = null; 
                Collision = null;

                // The player and each of its separate effect objects are disposed and nulled one
                // by one.
                if (Player != null) { Player.Dispose(); Player = null;}
                if (JetboyHugeBalls != null) { JetboyHugeBalls.Dispose(); JetboyHugeBalls = null; }
                if (JetboyHugeLight != null) { JetboyHugeLight.Dispose(); JetboyHugeLight = null; }
                if (JetboyCollisionAlert != null) { JetboyCollisionAlert.Dispose(); JetboyCollisionAlert = null; }
                if (JetboyBomb != null) { JetboyBomb.Dispose(); JetboyBomb = null; }
                if (JetboyJet != null) { JetboyJet.Dispose(); JetboyJet = null; }
                if (JetboyHugeJet != null) { JetboyHugeJet.Dispose(); JetboyHugeJet = null; }

                // Each planetoid layer object is disposed and nulled individually.
                if (Planetoide != null) { Planetoide.Dispose(); Planetoide = null; }
                if (PlanetoideMantle != null) { PlanetoideMantle.Dispose(); PlanetoideMantle = null; }
                if (PlanetoideCore != null) { PlanetoideCore.Dispose(); PlanetoideCore = null; }

                if (Skud != null) { Skud.Dispose(); Skud = null; }
                if (SkudUnlock != null) { SkudUnlock.Dispose(); SkudUnlock = null; }
                if (SkudState != null) { SkudState.Dispose(); SkudState = null; }
                if (Barriera != null) { Barriera.Dispose(); Barriera = null; }
                // Feedback objects live in an array, so each slot is handled on its own before the
                // array is dropped.
                if (BarrieraFeedback != null)
                {
                    for (int i = 0; i < BarrieraFeedback.Length; i++) {
                        if (BarrieraFeedback[i] != null) { BarrieraFeedback[i].Dispose(); BarrieraFeedback[i] = null; }
                    }
                    BarrieraFeedback = null;
                }

                // Only the reference is cleared here; no Dispose is called on it.
                CoreRand = null;
                if (coreBonus != null) 
                {
                    for (int i = 0; i < coreBonus.Length; i++)
                    {
                        if (coreBonus[i] != null) {
                            coreBonus[i].Dispose();
                            coreBonus[i] = null;
                        }
                    }
                    coreBonus = null; 
                }
                if (coreDetriti != null)
                {
                    for (int i = 0; i < coreDetriti.Length; i++)
                    {
                        if (coreDetriti[i] != null)
                        {
                            coreDetriti[i].Dispose();
                            coreDetriti[i] = null;
                        }
                    }
                    coreDetriti = null;
                }
                // CoreLight and Target are disposed but their references stay set, unlike the
                // fields around them.
                if (CoreLight != null){ CoreLight.Dispose(); }
                if (Target != null) { Target.Dispose(); }
                // This mesh data is only dereferenced.
                skudMeshData = null;

                // Both skybox layers are disposed while their references remain.
                if (SkyBox_LayerA != null) { SkyBox_LayerA.Dispose(); }
                if (SkyBox_LayerB != null) { SkyBox_LayerB.Dispose(); }

                // These mesh-data fields are only dereferenced, with no Dispose call.
                satelliteData = null;
                planetoideMeshData = null;
                if (planetoideDetriti != null)
                {
                    for (int i = 0; i < planetoideDetriti.Length; i++)
                    {
                        if (planetoideDetriti[i] != null)
                        {
                            planetoideDetriti[i].Dispose();
                            planetoideDetriti[i] = null;
                        }
                    }
                    planetoideDetriti = null;
                }

                // Each enemy in the flock array is disposed and its slot cleared before the array
                // is dropped.
                if (UfosFlockEnemy != null)
                {
                    for (int i = 0; i < UfosFlockEnemy.Length; i++)
                    {
                        if (UfosFlockEnemy[i] != null)
                        {
                            UfosFlockEnemy[i].Dispose();
                            UfosFlockEnemy[i] = null;
                        }
                    }
                    UfosFlockEnemy = null;
                }


                // The shot-obstacle list is emptied first, so other holders of the same list also
                // see it empty.
                if (objectShotObstacles != null)
                {
                    objectShotObstacles.Clear();
                    objectShotObstacles = null;
                }

                // The transform arrays hold no disposable state here and are just dereferenced.
                transforms_target = null;
                transforms_planetoide = null;

                // HUD icon textures, some single and some arrays of frames, follow the same
                // dispose-then-null steps.
                if (texIfTime != null) { texIfTime.Dispose(); texIfTime = null; }
                if (texIfBomb != null) 
                {
                    for (int i = 0; i < texIfBomb.Length; i++)
                    {
                        if (texIfBomb[i] != null)
                        {
                            texIfBomb[i].Dispose();
                            texIfBomb[i] = null;
                        }
                    }
                    texIfBomb = null; 
                }
                if (texIfMultiply != null) { texIfMultiply.Dispose(); texIfMultiply = null; }
                if (texIfLife != null) { texIfLife.Dispose(); texIfLife = null; }
                if (texIfCombo != null)
                {
                    for (int i = 0; i < texIfCombo.Length; i++)
                    {
                        if (texIfCombo[i] != null)
                        {
                            texIfCombo[i].Dispose();
                            texIfCombo[i] = null;
                        }
                    }
                    texIfCombo = null;
                }
                if (texButtonA != null) { texButtonA.Dispose(); texButtonA = null; }
                // This random source is only dereferenced.
                fallObjectRnd = null;
                if (FallObject != null)
                {
                    for (int i = 0; i < FallObject.Length; i++)
                    {
                        if (FallObject[i] != null)
                        {
                            FallObject[i].Dispose();
                            FallObject[i] = null;
                        }
                    }
                    FallObject = null;
                }

                // The message list is emptied, then dropped.
                if (listMessage != null)
                {
                    listMessage.Clear();
                    listMessage = null;
                }

                // The particles manager and the notification objects are only dereferenced, with
                // no Dispose call.
                ParticlesManager = null;
                interfaceNotifyMultiplier = null;
                interfaceNotifyLives = null;
                interfaceNotifyTimer = null;

                // The bloom object is disposed here. Its component entry, if any, is removed
                // separately by the name match in UnloadContent.
                if (bloom != null) { bloom.Dispose(); bloom = null; }

                // Each boss in the array is disposed and its slot cleared before the array is
                // dropped.
                if (boss != null)
                {
                    for (int i = 0; i < boss.Length; i++)
                    {
                        if (boss[i] != null)
                        {
                            boss[i].Dispose();
                            boss[i] = null;
                        }
                    }
                    boss = null;
                }
                // BossLight, Jumpgate and JumpgateLight are disposed but their references are
                // kept.
                if (BossLight != null) { BossLight.Dispose(); }

                if (Jumpgate != null) { Jumpgate.Dispose(); }
                if (JumpgateLight != null) { JumpgateLight.Dispose(); }

                // mirino itself is read without a null check, so it must be set, or be a value
                // type, when Dispose runs; otherwise this line throws.
                if (mirino.model != null)
                {
                    for (int i = 0; i < mirino.model.Length; i++)
                    {
                        if (mirino.model[i] != null)
                        {
                            mirino.model[i].Dispose();
                            mirino.model[i] = null;
                        }
                    }
                    mirino.model = null;
                }

                // Each particle-effect field gets its own dispose-and-null step. Adding a new
                // effect field means adding a line here.
                if (particlesPlayerFireFeedback != null) { particlesPlayerFireFeedback.Dispose(); particlesPlayerFireFeedback = null; }                
                if (particlesPlayerJet != null) { particlesPlayerJet.Dispose(); particlesPlayerJet = null; }

                if (particlesExplosionMed != null) { particlesExplosionMed.Dispose(); particlesExplosionMed = null; }
                if (particlesExplosionMed2 != null) { particlesExplosionMed2.Dispose(); particlesExplosionMed2 = null; }
                if (particlesExplosionSmall != null) { particlesExplosionSmall.Dispose(); particlesExplosionSmall = null; }
                if (particlesExplosionBig != null) { particlesExplosionBig.Dispose(); particlesExplosionBig = null; }
                if (particlesExplosionZolla != null) { particlesExplosionZolla.Dispose(); particlesExplosionZolla = null; }
                if (particlesExplosionLarge != null) { particlesExplosionLarge.Dispose(); particlesExplosionLarge = null; }
                if (particlesSkudFeedback != null) { particlesSkudFeedback.Dispose(); particlesSkudFeedback = null; }
                if (particlesDetriti != null) { particlesDetriti.Dispose(); particlesDetriti = null; }
                if (particlesPlayerFireHugeBall != null) { particlesPlayerFireHugeBall.Dispose(); particlesPlayerFireHugeBall = null; }

                if (particlesFireMed != null) { particlesFireMed.Dispose(); particlesFireMed = null; }

                // The seven numbered point effects are handled one at a time in the same way.
                if (particlesPoint01 != null) { particlesPoint01.Dispose(); particlesPoint01 = null; }
                if (particlesPoint02 != null) { particlesPoint02.Dispose(); particlesPoint02 = null; }
                if (particlesPoint03 != null) { particlesPoint03.Dispose(); particlesPoint03 = null; }
                if (particlesPoint04 != null) { particlesPoint04.Dispose(); particlesPoint04 = null; }
                if (particlesPoint05 != null) { particlesPoint05.Dispose(); particlesPoint05 = null; }
                if (particlesPoint06 != null) { particlesPoint06.Dispose(); particlesPoint06 = null; }
                if (particlesPoint07 != null) { particlesPoint07.Dispose(); particlesPoint07 = null; }

                // Single bonus objects come first, then the bonus arrays, each slot disposed and
                // cleared.
                if (bonusUfoPerfect != null) { bonusUfoPerfect.Dispose(); bonusUfoPerfect = null; }
                if (bonusUfoPowerUp != null) { bonusUfoPowerUp.Dispose(); bonusUfoPowerUp = null; }
                if (bonusUfoMina != null)
                {
                    for (int i = 0; i < bonusUfoMina.Length; i++)
                    {
                        if (bonusUfoMina[i] != null)
                        {
                            bonusUfoMina[i].Dispose();
                            bonusUfoMina[i] = null;
                        }
                    }
                    bonusUfoMina = null;
                }
                if (bonusSkud != null)
                {
                    for (int i = 0; i < bonusSkud.Length; i++)
                    {
                        if (bonusSkud[i] != null)
                        {
                            bonusSkud[i].Dispose();
                            bonusSkud[i] = null;
                        }
                    }
                    bonusSkud = null;
                }
                if (bonusRubble != null)
                {
                    for (int i = 0; i < bonusRubble.Length; i++)
                    {
                        if (bonusRubble[i] != null)
                        {
                            bonusRubble[i].Dispose();
                            bonusRubble[i] = null;
                        }
                    }
                    bonusRubble = null;
                }

                // Text fields and the random generator are only dereferenced.
                textTarget = null;
                rnd = null;
                textUIScore = null;
                textUITimer = null;
                textUIHiScore = null;
                textUIMultiplier = null;
                textUILives = null;

                // Set only inside the disposing branch, after every step. If any Dispose above
                // throws, the flag stays false.
                this.disposed = true;                
            }
        }
    }
}
