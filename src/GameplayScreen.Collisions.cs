/*
 * Resolves each frame's collisions for the gameplay screen: the player's shots against targets,
 * the player's body against hazards and enemy fire, and falling traps against the barrier.
 * CollisionTestFirePlayer checks target groups in a fixed order, and every group before the boss
 * block returns once it registers a hit, so later groups are not checked that call. The shared
 * field fire_shot_collide is filled by Player.FireCollisionTest through ref and is read by later
 * steps to place score messages, particles and bonuses. Some checks, such as the mantle, the
 * jumpgate and two boss parts, only run while it is still null. CollisionTestPlayer and
 * PlayerDeathSetup share Player.State: a death switches it from Play to KilledPause, which turns
 * every later Play-gated check in the same call into a no-op.
 */
#region Using Statements
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Orbitroid
{
    partial class GameplayScreen : GameScreen
    {
        // CollisionTestFirePlayer: verifica le collisioni dei colpi sparati dal player

        private void CollisionTestFirePlayer(GameTime gameTime)
        {
            // Shot tests only run on frames where the player's fire flag is set; otherwise no
            // target is checked.
            if (!Player.press_fire)
            {
                return;
            }

            double elapsedTotalMilliseconds = gameTime.ElapsedGameTime.TotalMilliseconds;

            if (levelPhase == eLevelPhase.Skud)
            {
                // Set at most once per call and never cleared inside the mesh loop. Once a wrong
                // sequence cell is hit, every later mesh hit in the same call is removed but gives
                // no score, spin or bonus.
                bool wrongCell = false;

                //Collision Skud
                if (Player.FireCollisionTest(Skud, ref fire_shot_collide))
                {
                    // Several meshes can be processed from one shot. A mesh counts only if it is
                    // still active and the collision data flagged it for this test.
                    for (int i = 0; i < Skud.GetModel().Meshes.Count; i++)
                    {
                        if (Skud.GetMeshActive(i) && Skud.CollisionData.MeshCollide[i])
                        {
                            // Non-killable meshes are neither removed nor scored, but they still
                            // get the small feedback burst at the end of this block.
                            if (skudMeshData[i].killable == true)
                            {
                                Skud.SetMeshActive(i, false);
                                Skud.SetMeshVisible(i, false);

                                // SkudUnlock is switched off at the same mesh index as Skud, so
                                // the two models keep matching.
                                SkudUnlock.SetMeshActive(i, false);
                                SkudUnlock.SetMeshVisible(i, false);

                                // Meshes whose name contains "Cell_Seq_" form an ordered sequence.
                                // The last two characters of the name give the cell number; for
                                // example, a name ending in "03" parses to 3.
                                string name_cell = Skud.Meshes[i].Name;
                                if (name_cell.Contains("Cell_Seq_"))
                                {
                                    string num_cell_cod = name_cell.Substring(name_cell.Length - 2, 2);
                                    // Only the first of the two characters is checked for a digit
                                    // before Convert.ToInt16 parses the pair.
                                    if (char.IsDigit(num_cell_cod[0]))
                                    {
                                        short num_cell = Convert.ToInt16(num_cell_cod);
                                        // The hit is correct only when the number is exactly one
                                        // past the counter. With the counter at 2, cell 3 advances
                                        // it to 3, while cell 5 triggers the reset branch.
                                        if ((num_cell == skudCellSequenceCounter + 1))
                                        {
                                            skudCellSequenceCounter++;
                                            audio.soundBank.PlayCue("Skud_Seq_Right");
                                        }
                                        else
                                        {
                                            wrongCell = true;
                                            // The counter goes back to 0 and every hidden sequence
                                            // cell, including the one just hidden above, is shown
                                            // again at alpha 0 and flagged reActive. Here only
                                            // visibility, alpha and that flag change; the mesh
                                            // stays inactive.
                                            skudCellSequenceCounter = 0;
                                            //Restore cells
                                            for (int j = 0; j < Skud.GetModel().Meshes.Count; j++)
                                            {
                                                if (Skud.Meshes[j].Name.Contains("Cell_Seq_"))
                                                {
                                                    if (!Skud.GetMeshVisible(j))
                                                    {
                                                        Skud.Meshes[j].Alpha = 0.0f;
                                                        Skud.SetMeshVisible(j, true);
                                                        skudMeshData[j].reActive = true;
                                                    }
                                                }
                                            }

                                            audio.soundBank.PlayCue("Skud_Seq_Wrong");
                                        }
                                    }
                                }

                                if (wrongCell == false)
                                {
                                    // Each scored cell is worth 50 times the multiplier; with
                                    // multiplier 3 that is 150.
                                    Int32 score = 50 * Player.Multiplier;
                                    Player.Score += score;

                                    // The score is added even when no shot was recorded. The
                                    // floating message and the spin increase need the shot, so
                                    // they are skipped in that case.
                                    if (fire_shot_collide != null)
                                    {
                                        msg = new Message(graphicsDevice, score + " pts.", 500 * 5.0, fontSmall, new Vector2(0, 0), fire_shot_collide.RotationMatrix * Matrix.CreateTranslation(fire_shot_collide.Position));
                                        listMessage.Add(msg);

                                        // Each destroyed cell raises Skud's rotation speed by the
                                        // level's per-cell increment on all three axes. SkudUnlock
                                        // then receives a copy, because Vector3 is a value type.
                                        Skud._velocity_rotation.X += levelParameters.skudCellDestroyedIncrement.X;
                                        Skud._velocity_rotation.Y += levelParameters.skudCellDestroyedIncrement.Y;
                                        Skud._velocity_rotation.Z += levelParameters.skudCellDestroyedIncrement.Z;

                                        SkudUnlock._velocity_rotation = Skud._velocity_rotation;
                                    }

                                    Vector3 state_color_glow = new Vector3(1.0f, 0.0f, 0.0f);
                                    // The glow moves toward red by a fraction that grows with the
                                    // mesh count. With 50 meshes, t is 0.35, so each scored hit
                                    // covers 35% of the remaining distance.
                                    skud_state_glow_color = Vector3.Lerp(skud_state_glow_color, state_color_glow, Skud.GetModel().Meshes.Count * 0.007f);

                                    if (fire_shot_collide != null)
                                    {
                                        ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesSkudFeedback, 350, 100);

                                        // Counts scored cell hits. Every SkudHitsForBonus-th one
                                        // resets the count and starts the first inactive bonusSkud
                                        // slot; if all slots are active, no bonus appears.
                                        skudHitCounter++;
                                        if(skudHitCounter == SkudHitsForBonus)
                                        {
                                            skudHitCounter = 0;
                                            //bonus skud
                                            for(int j=0; j<bonusSkud.Length; j++)
                                            {
                                                if(bonusSkud[j].Active == false)
                                                {
                                                    // The bonus starts 500 units from the impact toward
                                                    // the planetoid and moves along the
                                                    // planetoid-to-player direction.
                                                    bonusSkud[j].Start(fire_shot_collide.Position + Vector3.Normalize(Planetoide.Position - Player.Position) * 500, Vector3.Normalize(Planetoide.Position - Player.Position) * -1.0f, fire_shot_collide.RotationMatrix, 0.4f, 0.2f, 32, 6, 0, 0, 0, 0, Player);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Feedback for every collided active mesh, killable or not, and
                            // smaller than the burst for a scored cell.
                            if (fire_shot_collide != null)
                            {
                                ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 50, 250);
                            }
                        }
                    }

                    // In Skud phase, any shot reported on Skud's model ends the call here, even if
                    // no mesh qualified. Satellites, ufos and every later group are not tested
                    // that frame.
                    return;
                }
                //EndCollision Skud
            }

            // Only indices from maxSatellitesKiller up to maxSatellites can be shot. The lower
            // indices are the ones CollisionTestPlayer treats as deadly on contact.
            for (int i = maxSatellitesKiller; i < maxSatellites; i++)
            {
                if (satelliteData[i].baseModel.active && Player.FireCollisionTest(satelliteData[i].baseModel, ref fire_shot_collide))
                {
                    // Each hit removes FireHitPower. At zero or below, energy is clamped to 0 and
                    // the satellite is hidden, deactivated and given a 500 ms explosion timer.
                    satelliteData[i].energy -= Player.FireHitPower;
                    if (satelliteData[i].energy <= 0)
                    {
                        satelliteData[i].baseModel.Active = false;
                        satelliteData[i].baseModel.Visible = false;
                        satelliteData[i].energy = 0;

                        // The satellite's bonus spawns 600 units from the satellite toward the
                        // planetoid and moves toward the player's side at twice the unit speed.
                        satelliteData[i].bonus.Start(satelliteData[i].baseModel.Position + Vector3.Normalize(Planetoide.Position - Player.Position) * 600, Vector3.Normalize(Planetoide.Position - Player.Position) * -2.0f, satelliteData[i].baseModel.RotationMatrix, 0.4f, 0.5f, 0, 0, 0, 0, 8, 0, Player);

                        // A destroyed satellite scores 500 times the multiplier; with multiplier 2
                        // that is 1000.
                        int score = 500 * Player.Multiplier;
                        Player.Score += score;

                        if (fire_shot_collide != null)
                        {
                            msg = new Message(graphicsDevice, score.ToString(), 500 * 5.0, fontSmall, new Vector2(0, 0), fire_shot_collide.RotationMatrix * Matrix.CreateTranslation(fire_shot_collide.Position));
                            listMessage.Add(msg);
                        }

                       
                        satelliteData[i].timerExplosion = TimeSpan.FromMilliseconds(500);
                        audio.soundBank.PlayCue("Explosion_Satellite_Target");
                    }

                    if (fire_shot_collide != null)
                    {
                        ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
                    }

                    // Returns after the first satellite the shot touches, whether or not it was
                    // destroyed.
                    return;
                }
            }
            
            for (int i = 0; i < UfosFlockEnemy.Length; i++)
            {
                if (UfosFlockEnemy[i].Active())
                {
                    for (int j = 0; j < UfosFlockEnemy[i].GetNumUfos(); j++)
                    {
                        // Ufos already marked Killed are skipped, so a dead ufo whose model is
                        // still active cannot absorb shots.
                        if (UfosFlockEnemy[i].GetBaseModel(j).Active && !UfosFlockEnemy[i].Killed(j))
                        {
                            if (Player.FireCollisionTest(UfosFlockEnemy[i].GetBaseModel(j), ref fire_shot_collide))
                            {
                                // UfoHit applies the damage and reports through perfect; the kill
                                // state is read again afterwards because the hit may have just
                                // killed the ufo.
                                UfosFlockEnemy[i].UfoHit(j, out bool perfect);

                                if (UfosFlockEnemy[i].Killed(j))
                                {
                                    // The kill score depends on the flock's original energy, not
                                    // on the remaining energy. With original energy 4 and
                                    // multiplier 2, it gives 10×4×2 = 80.
                                    int score = 10 * UfosFlockEnemy[i].GetOriginalFlockEnergy() * Player.Multiplier;
                                    Player.Score += score;

                                    if (fire_shot_collide != null)
                                    {
                                        msg = new Message(graphicsDevice, score.ToString(), 500 * 5.0, fontSmall, new Vector2(0, 0), fire_shot_collide.RotationMatrix * Matrix.CreateTranslation(fire_shot_collide.Position));
                                        listMessage.Add(msg);
                                    }
                                }

                                // The perfect bonus of 1000 times the multiplier is added on top
                                // of any kill score, so one hit can award both.
                                if (perfect)
                                {
                                    int score = 1000 * Player.Multiplier;
                                    Player.Score += score;

                                    if (fire_shot_collide != null)
                                    {
                                        msg = new Message(graphicsDevice, "PERFECT! " + score.ToString() + " pts.", 300 * 15.0, 600, fontMed, new Vector2(150f, 0f), fire_shot_collide.RotationMatrix * Matrix.CreateTranslation(fire_shot_collide.Position));
                                        listMessage.Add(msg);
                                    }
                                    // rnd.Next() is non-negative. Even results, about half of
                                    // them, start the bonusUfoPerfect drop.
                                    int r = rnd.Next();
                                    if (r % 2 == 0) //assegna la ricarica con 50% di probabilità
                                    {
                                        bonusUfoPerfect.Start(fire_shot_collide.Position + Vector3.Normalize(Planetoide.Position - Player.Position) * 100, Vector3.Normalize(Planetoide.Position - Player.Position) * -1.0f, fire_shot_collide.RotationMatrix, 0.35f, 0.1f, 0, 0, 0, 1, 0, 0, Player);
                                    }
                                }

                                // Only kills in the flock at index 0 start bonusUfoPowerUp, 200
                                // units from the impact toward the planetoid.
                                if (i == 0 && UfosFlockEnemy[i].Killed(j) == true)
                                {
                                    bonusUfoPowerUp.Start(fire_shot_collide.Position + Vector3.Normalize(Planetoide.Position - Player.Position) * 200, Vector3.Normalize(Planetoide.Position - Player.Position) * -1.0f, fire_shot_collide.RotationMatrix, 0.3f, 0.2f, 0, 0, 0, 0, 0, 1, Player);
                                }



                                if (fire_shot_collide != null)
                                {
                                    ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
                                }

                                // The first ufo the shot touches ends the call, killed or not.
                                return;
                            }
                        }
                    }
                }
            }

            //EndCollision UfoFlock

            //collision detriti pianetoide
            for (int i = 0; i < planetoideDetriti.Length; i++)
            {
                for (int j = 0; j < planetoideDetriti[i].GetNumRubbles(); j++)
                {
                    // Rubble is tested only while visible and while its group reports Hitable.
                    if (planetoideDetriti[i].GetBaseModel(j).Visible && planetoideDetriti[i].Hitable() && Player.FireCollisionTest(planetoideDetriti[i].GetBaseModel(j), ref fire_shot_collide))
                    {
                        planetoideDetriti[i].Hit(j, Player);
                        // The kill branch needs both zero energy and a rubble that is still
                        // visible after Hit, so a rubble no longer visible at this point gives no
                        // score.
                        if (planetoideDetriti[i].GetEnergy(j) <= 0 && planetoideDetriti[i].GetBaseModel(j).Visible == true)
                        {
                            int score;
                            // Assets whose name contains "Detriti_a" score 150 times the
                            // multiplier and the rest score 100. With multiplier 2, that is 300 or
                            // 200.
                            if (planetoideDetriti[i].GetBaseModel(j).GetAssetName().Contains("Detriti_a"))
                            {
                                score = 150 * Player.Multiplier;
                            }
                            else
                            {
                                score = 100 * Player.Multiplier;
                            }

                            Player.Score += score;

                            if (fire_shot_collide != null)
                            {
                                msg = new Message(graphicsDevice, score.ToString(), 400 * 5.0, fontSmall, new Vector2(0, 0), fire_shot_collide.RotationMatrix * Matrix.CreateTranslation(fire_shot_collide.Position));
                                listMessage.Add(msg);
                            }


                            planetoideDetriti[i].rubbleData[j].timerExplosion = TimeSpan.FromMilliseconds(500);
                            // Destroyed planetoid rubble can drop a bonus through
                            // RubbleBonusStart. Core rubble below follows the same rules but only
                            // sets its timer and plays the sound.
                            RubbleBonusStart(ref planetoideDetriti[i].rubbleData, j);
                            audio.soundBank.PlayCue("Rubble_Explosion_01");
                        }

                        if (fire_shot_collide != null)
                        {
                            ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
                        }

                        return;
                    }
                }
            }
			//EndCollision pianetoide

			//collision detriti - core
			if (levelPhase == eLevelPhase.Core)
			{
				// Same hit, kill and score rules as planetoid rubble, but only in Core phase.
				for (int i = 0; i < coreDetriti.Length; i++)
				{
					for (int j = 0; j < coreDetriti[i].GetNumRubbles(); j++)
					{
						if (coreDetriti[i].GetBaseModel(j).Visible && coreDetriti[i].Hitable() && Player.FireCollisionTest(coreDetriti[i].GetBaseModel(j), ref fire_shot_collide))
						{
							coreDetriti[i].Hit(j, Player);
							if (coreDetriti[i].GetEnergy(j) <= 0 && coreDetriti[i].GetBaseModel(j).Visible == true)
							{
								int score;
								if (coreDetriti[i].GetBaseModel(j).GetAssetName().Contains("Detriti_a"))
								{
									score = 150 * Player.Multiplier;
								}
								else
								{
									score = 100 * Player.Multiplier;
								}

								Player.Score += score;

								if (fire_shot_collide != null)
								{
									msg = new Message(graphicsDevice, score.ToString(), 400 * 5.0, fontSmall, new Vector2(0, 0), fire_shot_collide.RotationMatrix * Matrix.CreateTranslation(fire_shot_collide.Position));
									listMessage.Add(msg);
								}


								coreDetriti[i].rubbleData[j].timerExplosion = TimeSpan.FromMilliseconds(500);
								audio.soundBank.PlayCue("Rubble_Explosion_01");
							}

							if (fire_shot_collide != null)
							{
								ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
							}

							return;
						}
					}
				}
			}
			//EndCollision core

			//collisione pianetoide
			if (levelPhase == eLevelPhase.Attack)
			{
				if (Player.FireCollisionTest(Planetoide, ref fire_shot_collide))
				{
					for (int i = 0; i < Planetoide.GetModel().Meshes.Count; i++)
					{
						// A mesh qualifies only if it is active, marked destructible and flagged
						// by this collision test. The first qualifying mesh ends the call, unlike
						// the Skud loop, which processes every mesh.
						if (Planetoide.GetMeshActive(i) && planetoideMeshData[i].ZollaDestructible && Planetoide.CollisionData.MeshCollide[i])
						{
							// The current target mesh takes full FireHitPower and any other mesh
							// takes one twentieth. With power 10, the target loses 10 and the
							// others lose 0.5.
							if (i == planetoideData.meshIndexTarget)
							{
								planetoideMeshData[i].energy -= Player.FireHitPower;
							}
							else
							{
								planetoideMeshData[i].energy -= Player.FireHitPower / 20.0f; // non si riescono a distruggere al primo colpo!
							}

							if (planetoideMeshData[i].energy <= 0)
							{
								Planetoide.SetMeshActive(i, false);
								planetoideMeshData[i].energy = 0;

								// The destroyed mesh is sent off at speed 4 against the shot's
								// direction of travel.
								Planetoide.SetMeshVelocity(i, Vector3.Normalize(fire_shot_collide.Velocity) * -4.0f);
								int score = 500 * Player.Multiplier;
								Player.Score += score;

								if (fire_shot_collide != null)
								{
									msg = new Message(graphicsDevice, score.ToString(), 500 * 5.0, fontSmall, new Vector2(0, 0), fire_shot_collide.RotationMatrix * Matrix.CreateTranslation(fire_shot_collide.Position));
									listMessage.Add(msg);
								}

								planetoideMeshData[i].impactPosition = fire_shot_collide.Position;

								// The impact orientation is the shot's rotation turned 90 degrees
								// about X, stored with the impact position for this mesh.
								planetoideMeshData[i].impactRotationMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(90.0f)) * fire_shot_collide.RotationMatrix;

								// Counts down the destructible meshes still to be destroyed.
								planetoideData.zolleToKill--;

								// The combo moves only in Load state. Destroying the target mesh
								// adds a step and refreshes the step timer, and reaching
								// texIfCombo.Length - 1 switches to Ready; with 5 textures, 4
								// target kills in a row reach Ready.
								if (comboState == eComboState.Load)
								{
									if (i == planetoideData.meshIndexTarget) //se si colpisce randomicamente un obiettivo sbagliato la combo non viene considerata.
									{
										Player.comboCounter++;
										if (Player.comboCounter == texIfCombo.Length - 1) //-1 perché l'array è [0]..[4], ma la tabella visualizza 5 caselle.. 
										{
											comboState = eComboState.Ready;
										}

										comboTimer_ms = TimeSpan.FromMilliseconds(comboStepDuration_msec); //tempo per continuare a colloare
									}
									else
									{
										// Destroying a non-target mesh still refreshes the timer,
										// but it takes away one combo step, never going below 0.
										comboTimer_ms = TimeSpan.FromMilliseconds(comboStepDuration_msec); 
										if (Player.comboCounter > 0) Player.comboCounter--; //reset() perderebbe tutti i
																							//"punti" accumulati nella combo colpendo un obiettivo diverso per più di 15 sec. da tutti gli altri
									}
								}


								// Explosion sounds cycle 01 through 07 and then wrap to 01, one
								// step per destroyed mesh. The ++ relies on the seven members
								// being consecutive in Sounds.
								Sounds selSound = zollaExplosionSoundIndex;
								switch (selSound)
								{
									case Sounds.Explosion_Zolla_01: audio.soundBank.PlayCue("Explosion_Zolla_01"); break;
									case Sounds.Explosion_Zolla_02: audio.soundBank.PlayCue("Explosion_Zolla_02"); break;
									case Sounds.Explosion_Zolla_03: audio.soundBank.PlayCue("Explosion_Zolla_03"); break;
									case Sounds.Explosion_Zolla_04: audio.soundBank.PlayCue("Explosion_Zolla_04"); break;
									case Sounds.Explosion_Zolla_05: audio.soundBank.PlayCue("Explosion_Zolla_05"); break;
									case Sounds.Explosion_Zolla_06: audio.soundBank.PlayCue("Explosion_Zolla_06"); break;
									case Sounds.Explosion_Zolla_07: audio.soundBank.PlayCue("Explosion_Zolla_07"); break;
								}
								if (selSound == Sounds.Explosion_Zolla_07) { zollaExplosionSoundIndex = Sounds.Explosion_Zolla_01; }
								else { zollaExplosionSoundIndex++; }

								// After each destruction a new target mesh is chosen by
								// GetPlanetoideMeshNameMin.
								planetoideData.meshIndexTarget = GetPlanetoideMeshNameMin();
							}

							// The particles fire on every qualifying hit, destroyed or not.
							if (levelPhase == eLevelPhase.Attack && fire_shot_collide != null)
							{
								ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
							}

							return;
						}
					}

				}
			}
			//EndCollision planetoide




			//collisione barriera
			if (Barriera != null && Barriera.Active && Player.FireCollisionTest(Barriera, ref fire_shot_collide))
			{
				// The barrier absorbs the shot: feedback is shown and the call returns, so nothing
				// tested after it can be hit.
				if (fire_shot_collide != null)
				{
					ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
				}

				//attivazione barriera sui feedback
				if (levelParameters.barrieraFeedback)
				{
					// With barrier feedback enabled, each collided barrier mesh whose feedback
					// state is 0 plays a sound and moves to state 1. Meshes already in a non-zero
					// state are left alone, so they do not replay the sound.
					for (int i = 0; i < Barriera.GetModel().Meshes.Count; i++)
					{
						if (Barriera.CollisionData.MeshCollide[i] && BarrieraFeedback[i].State == 0)
						{
							audio.soundBank.PlayCue("Barriera_Shot");
							BarrieraFeedback[i].State = 1;
						}
					}
				}
				//fine feedback barriera

				return;
			}
			//EndCollision barriera

			//collisione rock
			if (levelPhase == eLevelPhase.Skud || levelPhase == eLevelPhase.Attack)
			{
				// The mantle is tested only while no shot has been recorded. Hitting it ends the
				// call with no effect, which stops the core, falling-object, mine and boss checks.
				if (fire_shot_collide == null && Player.FireCollisionTest(PlanetoideMantle, ref fire_shot_collide))
				{
					return;
				}
			}
			//EndCollision rock

			//collisione jumpgate
			if (levelPhase == eLevelPhase.Boss)
			{
				// Same for the jumpgate in Boss phase: a recorded hit only stops the later groups.
				if (fire_shot_collide == null && Player.FireCollisionTest(Jumpgate, ref fire_shot_collide))
				{
					return;
				}
			}
			//EndCollision jumpgate

			//collisione core
			if (levelPhase == eLevelPhase.Core && levelSubPhase == 0)
			{
				// The core can be shot only in Core phase at sub-phase 0. Each hit removes
				// FireHitPower from the shared core energy.
				if (Player.FireCollisionTest(PlanetoideCore, ref fire_shot_collide))
				{
					planetoideCoreEnergy -= Player.FireHitPower;


					if (fire_shot_collide != null)
					{
						ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
					}

					// When energy reaches zero, the explosion sound and a 3000 ms large particle
					// burst start at the core. levelSubPhase is then raised, so this block stops
					// running.
					if (planetoideCoreEnergy <= 0)
					{
						if (levelSubPhase == 0)
						{
							audio.soundBank.PlayCue("Explosion_Core");
						}

						ParticlesManagerStart(eParticlesManager.CoreExplosion, PlanetoideCore.Position, Player.RotationMatrix, particlesExplosionLarge, 3.0 * 1000.0, 10);

						levelSubPhase++;
					}
					return;
				}
			}
			//EndCollision core

			//FallObject
			for (int i = 0; i < FallObject.Length; i++)
			{
				// Falling-object slots may be null and are skipped, as are invisible ones.
				if (FallObject[i] != null && FallObject[i].GetBaseModel().Visible && Player.FireCollisionTest(FallObject[i].GetBaseModel(), ref fire_shot_collide))
				{
					FallObject[i].Hit(Player);
					// Scores 800 times the multiplier once energy is zero or below. The Killed
					// check keeps an object already marked killed from scoring again.
					if (this.FallObject[i].energy <= 0 && !this.FallObject[i].Killed)
					{
						int score = 800 * Player.Multiplier;
						Player.Score += score;

						if (fire_shot_collide != null)
						{
							msg = new Message(graphicsDevice, score.ToString(), 500 * 5.0, fontSmall, new Vector2(0, 0), fire_shot_collide.RotationMatrix * Matrix.CreateTranslation(fire_shot_collide.Position));
							listMessage.Add(msg);
						}
					}

					if (fire_shot_collide != null)
					{
						ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
					}
					return;
				}
			}
			//EndCollision FallObject


            //MINE
            for (int i = 0; i < UfosFlockEnemy.Length; i++)
            {
                // Only flocks equipped with mines are tested. Every mine hit calls mines.Hit and
                // scores 200 times the multiplier, with no energy check here.
                if (UfosFlockEnemy[i].WeaponEquipmentMine)
                {
                    for (int j = 0; j < UfosFlockEnemy[i].mines.arrayMineData.Length; j++)
                    {
                        if (UfosFlockEnemy[i].mines.arrayMineData[j].mine.Visible && Player.FireCollisionTest(UfosFlockEnemy[i].mines.arrayMineData[j].mine, ref fire_shot_collide))
                        {
                            UfosFlockEnemy[i].mines.Hit(j);
                            int score = 200 * Player.Multiplier;
                            Player.Score += score;

                            if (fire_shot_collide != null)
                            {
                                msg = new Message(graphicsDevice, score.ToString(), 500 * 5.0, fontSmall, new Vector2(0, 0), fire_shot_collide.RotationMatrix * Matrix.CreateTranslation(fire_shot_collide.Position));
                                listMessage.Add(msg);
                            }

                            //I drop speciale
                            for (int n = 0; n < bonusUfoMina.Length; n++)
                            {
                                if (!bonusUfoMina[n].Active)
                                {
                                    bonusUfoMina[n].Start(fire_shot_collide.Position + Vector3.Normalize(Planetoide.Position - Player.Position) * 200, Vector3.Normalize(Planetoide.Position - Player.Position) * -1.0f, fire_shot_collide.RotationMatrix, 0.35f, 0.25f, 
                                                        6, 0, rnd.Next(3, 8), 0, 0, 0, Player);
                                    break;
                                }
                            }

                            return;
                        }
                    }
                }
            }

            //BOSS COLLISION
            if (levelPhase == eLevelPhase.Boss && levelParameters.bossIndex != -1)
            {
                // Boss parts are tested in the order 3, 2, 0, 1. Parts 3 and 2 are both tried, so
                // one call can hit both; parts 0 and 1 are tried only if nothing has set
                // fire_shot_collide. killed is passed by ref so Hit can report a kill.
                int bossindex = levelParameters.bossIndex;

                if (boss[bossindex].active)
                {
                    bool killed = false;
                    int numPart = 3;

                    //Core
                    if (boss[bossindex].GetBaseModelPart(numPart) != null && Player.FireCollisionTest(boss[bossindex].GetBaseModelPart(numPart), ref fire_shot_collide))
                    {
                        boss[bossindex].Hit(numPart, ref killed, Player.FireHitPower, Player);

                        if (fire_shot_collide != null)
                        {
                            ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
                        }
                    }

                    numPart = 2;
                    if (Player.FireCollisionTest(boss[bossindex].GetBaseModelPart(numPart), ref fire_shot_collide))
                    {
                        boss[bossindex].Hit(numPart, ref killed, Player.FireHitPower, Player);
                        // Each hit on part 2 scores 100 times the multiplier, and a kill there
                        // shows a floating message worth 500 times the multiplier.
                        Player.Score += 100 * Player.Multiplier;

                        if (killed && fire_shot_collide != null)
                        {
                            int score = 500 * Player.Multiplier;
                            msg = new Message(graphicsDevice, score.ToString(), 2000, fontSmall, new Vector2(0, 0), fire_shot_collide.RotationMatrix * Matrix.CreateTranslation(fire_shot_collide.Position));
                            listMessage.Add(msg);
                        }

                        if (fire_shot_collide != null)
                        {
                            ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
                        }
                    }

                    if (fire_shot_collide == null)
                    {
                        // Part 0 and part 1 each score 50 times the multiplier per hit and are
                        // reached only when no shot has been recorded.
                        numPart = 0;
                        if (Player.FireCollisionTest(boss[bossindex].GetBaseModelPart(numPart), ref fire_shot_collide))
                        {
                            boss[bossindex].Hit(numPart, ref killed, Player.FireHitPower, Player);
                            Player.Score += 50 * Player.Multiplier;

                            if (fire_shot_collide != null)
                            {
                                ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
                            }
                        }
                    }

                    if (fire_shot_collide == null)
                    {
                        numPart = 1;
                        if (boss[bossindex].GetBaseModelPart(numPart) != null && Player.FireCollisionTest(boss[bossindex].GetBaseModelPart(numPart), ref fire_shot_collide))
                        {
                            boss[bossindex].Hit(numPart, ref killed, Player.FireHitPower, Player);
                            Player.Score += 50 * Player.Multiplier;

                            if (fire_shot_collide != null)
                            {
                                ParticlesManagerStart(eParticlesManager.PlayerFireFeedback, fire_shot_collide.Position, fire_shot_collide.RotationMatrix, particlesPlayerFireFeedback, 100, 50);
                            }
                        }
                    }


                }
            }
            //END BOSS COLLISION

        }

        // CollisionTestPlayer: verifica le collisioni del player con gli oggetti
        private void CollisionTestPlayer(GameTime gameTime)
        {
            // Satellites below maxSatellitesKiller kill the player on bounding-sphere contact.
            if (Player.State == ePlayerState.Play)
            {
                for (int i = 0; i < maxSatellitesKiller; i++)
                {
                    if (satelliteData[i].baseModel.Active && Collision.Check_BS_BS(Player, satelliteData[i].baseModel))
                    {
                        PlayerDeathSetup();
                        return;
                    }
                }
            }

            for (int i = 0; i < UfosFlockEnemy.Length; i++)
            {
                // Each active flock's enemy fire is tested against the player's bounding sphere.
                if (Player.State == ePlayerState.Play && UfosFlockEnemy[i].Active() && UfosFlockEnemy[i].FireCollisionTest(Player, CollisionType.BoundingSphere, ref fire_enemy_shot_collide))
                {
                    PlayerDeathSetup();
                    return;
                }
            }

            if (Player.State == ePlayerState.Play)
            {
                // Boss fire is tested whenever a boss index is set, in any phase. Contact with
                // boss parts further down counts only in Boss phase.
                if (levelParameters.bossIndex != -1) //BOSS COLLISION
                {
                    if (boss[levelParameters.bossIndex].FireCollisionTest(Player, CollisionType.BoundingSphere, ref fire_enemy_shot_collide))
                    {
                        PlayerDeathSetup();
                        return;
                    }
                }
            }

            if (levelPhase == eLevelPhase.Attack && Player.State == ePlayerState.Play)
            {
                // Planetoid rubble is deadly only in Attack phase, and core rubble only in Core
                // phase.
                for (int i = 0; i < planetoideDetriti.Length; i++)
                {
                    if (planetoideDetriti[i].CollisionTest(Player, ref fire_enemy_shot_collide))
                    {
                        PlayerDeathSetup();
                        return;
                    }
                }
            }

            if (levelPhase == eLevelPhase.Core && Player.State == ePlayerState.Play)
            {
                for (int i = 0; i < coreDetriti.Length; i++)
                {
                    if (coreDetriti[i].CollisionTest(Player, ref fire_enemy_shot_collide))
                    {
                        PlayerDeathSetup();
                        return;
                    }
                }
            }

            if (Player.State == ePlayerState.Play)
            {

                for (int i = 0; i < FallObject.Length; i++)
                {
                    if (FallObject[i] != null)
                    {
                        // A falling object kills by body contact or by its own fire; the else
                        // means only one of the two leads to the death call.
                        if (Collision.Check_BS_BS(Player, FallObject[i].GetBaseModel()))
                        {
                            PlayerDeathSetup();
                            return;
                        }
                        else if (FallObject[i].FireCollisionTest(Player, CollisionType.BoundingSphere, ref fire_enemy_shot_collide))
                        {
                            PlayerDeathSetup();
                            return;
                        }
                    }
                }
            }

            if (Player.State == ePlayerState.Play)
            {
                // Mines kill by distance, not just contact: any mine with an active explosion
                // closer than PlayerMinDistanceMinaToDie triggers a death.
                bool closed = false;
                for (int i = 0; i < UfosFlockEnemy.Length; i++) //calcolo distanza player: il player non deve essere troppo vicina alle mine per morire, anche senza contatto diretto!!!
                {
                    for (int j = 0; j < UfosFlockEnemy[i].mines.arrayMineData.Length; j++)
                    {
                        if (UfosFlockEnemy[i].mines.arrayMineData[j].explosion.active && Vector3.Distance(Player.Position, UfosFlockEnemy[i].mines.arrayMineData[j].mine.Position) < PlayerMinDistanceMinaToDie)
                        {
                            PlayerDeathSetup();
                            closed = true;
                            // closed breaks out of both loops. The boss block below is still
                            // reached, but PlayerDeathSetup has left State at KilledPause, so it
                            // is skipped.
                            break;
                        }
                    }

                    if (closed) break;
                }
            }

            //BOSS COLLISION
            if (Player.State == ePlayerState.Play)
            {
                if (levelPhase == eLevelPhase.Boss && levelParameters.bossIndex != -1) //BOSS COLLISION
                {
                    int bossindex = levelParameters.bossIndex;

                    if (boss[bossindex].active)
                    {
                        // Every boss part is tested for contact, skipping parts that are null.
                        for (int i = 0; i < boss[bossindex].GetParts(); i++)
                        {
                            if (boss[bossindex].GetBaseModelPart(i) != null && Collision.Check_BS_BS(Player, boss[bossindex].GetBaseModelPart(i)))
                            {
                                PlayerDeathSetup();
                                return;
                            }

                        }
                    }
                }
            }
            //END BOSS COLLISION
        }

		// CollisionTest: verifica le altre collisioni
		private void CollisionTest(GameTime gameTime)
		{
			double elapsedTotalMilliseconds = gameTime.ElapsedGameTime.TotalMilliseconds;

			//collisione trappole con b. barriera
			for (int i = 0; i < FallObject.Length; i++)
			{
				// Visible, not-yet-killed traps that touch the barrier are destroyed. Energy is
				// forced to 0 before Hit, so Hit runs with no energy left.
				if (FallObject[i] != null && FallObject[i].GetBaseModel().Visible && !FallObject[i].Killed && Collision.Check_BS_BS(FallObject[i].GetBaseModel(), Barriera))
				{
					FallObject[i].energy = 0;
					FallObject[i].Hit(Player);
					audio.soundBank.PlayCue("Fall_Explosion_Barriera");
				}
			}
			//fine collisione trappole con barriera
		}

		/// <summary>
		/// Acts only in Play state and then sets KilledPause, so several death triggers in one
		/// frame cost a single life. With 0 lives, it enters Continue with a 15-second countdown if
		/// continues remain; otherwise it ends the game. Lives are checked before the decrement: at
		/// 1 life a death drops to 0 and adds 15 seconds to the level timer, and only the next
		/// death reaches Continue or game over. Every death also removes the weapon power-up,
		/// starts a 3500 ms pause and the incoming sequence, and runs the left vibration motor at
		/// full strength.
		/// </summary>
		private void PlayerDeathSetup()
		{
			if (Player.State == ePlayerState.Play)
			{
				if (Player.Life == 0)
				{
					if (Player.Continue > 0) //giocatore ha quindi credito continue
					{
						GameState = eGameState.Continue;
						timerContinueCountDown = TimeSpan.FromSeconds(15);
					}
					else
					{
						SetGameOver();
					}
				}


				if (Player.Life > 0)
				{
					Player.Life--;
					levelParameters.Timer += TimeSpan.FromSeconds(15);
				}

				Player.WeaponPowerup = false;

				PlayerKilledPause = TimeSpan.FromMilliseconds(3500);
				Player.State = ePlayerState.KilledPause;

				PlayerIncomingSequenceActive = true;

				audio.soundBank.PlayCue("Jetboy_Death");

				padVibration = true;
				padVibrationLeftMotor = 1.0f;
				padVibrationRightMotor = 0.0f;
			}
		}
	}
}
