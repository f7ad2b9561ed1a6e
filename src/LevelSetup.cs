/*
 * Sets up and launches the enemy flocks for one phase of one level. Each call first runs
 * StopRepetitions on every flock in the passed array. A switch on the level number, with a nested
 * switch on the phase, then picks one block. That block assigns weapon, orbit, energy, explosion
 * and drawing settings to chosen array entries and ends by calling Start on the flocks that take
 * part, each with its own timing numbers and Vector2. The class keeps no state of its own:
 * everything it changes lives in the Ufos objects the caller passes. Settings assigned in one
 * phase therefore stay on those objects for later calls unless other code changes them.
 */
using Microsoft.Xna.Framework;

namespace Orbitroid
{
	/// <summary>
	/// Has no fields and no static members. An instance exists only to host LevelPhaseSetup, so any
	/// instance gives the same effect for the same arguments and the same flock objects.
	/// </summary>
	class LevelSetup
	{
		
		/// <summary>
		/// There is nothing to initialise, because the class carries no state.
		/// </summary>
		public LevelSetup()
		{
		}
		
		/// <summary>
		/// Preconditions: for any level and phase whose case is not empty, UfosFlockEnemy must be
		/// non-null and long enough for the highest index that case uses, and those entries must be
		/// non-null, or indexing throws. Level 10 Skud and Attack use index 21, so they need at
		/// least 22 entries. Entry 0 is stopped along with the rest but is never configured or
		/// started by this method.
		/// </summary>
		public void LevelPhaseSetup(int level, eLevelPhase level_phase, Ufos[] UfosFlockEnemy)
		{
		   // These are scratch values local to a single case. Each case that reads them assigns
		   // all five first, which C#'s definite-assignment rule requires because they start
		   // unassigned. Start takes them as plain doubles without ref, so reassigning them later
		   // in a case does not affect calls that were already made.
		   double time_stop1, time_stop2, time_start1, time_start2, time_start3;

		   // The null check guards only this loop. When null is passed, the switch below still
		   // runs. Only calls that land on an empty case, on a phase with no case, or on default
		   // finish without a NullReferenceException.
		   if (UfosFlockEnemy != null)
		               {
		                // Every entry, index 0 included, gets StopRepetitions before anything is
		                // reconfigured. Each entry must therefore be non-null once the array
		                // itself is non-null. Flocks that the selected case does not name get no
		                // new Start call in this method.
		                for (int flock = 0; flock < UfosFlockEnemy.Length; flock++)
		                {
		                    UfosFlockEnemy[flock].StopRepetitions();
		                }
		            }

            // This outer switch is on the level number. Each case holds an inner switch on
            // level_phase with no default. A phase that a level has no case for, such as Boss in
            // level 1, leaves the inner switch untouched and reaches the outer break with nothing
            // done beyond the stop loop.
            switch (level)
            {
                //Level 1
                case 1:
                    {
                        #region Level 1
                        switch (level_phase)
                        {
                            #region Core
                            // The Core case is empty in levels 1 to 9, so a Core call there
                            // amounts to running the stop loop. Level 10 is the only level whose
                            // Core case configures and starts a flock.
                            case eLevelPhase.Core:
                                {	
                                    break;
                                }

                            #endregion
                            #region Skud
                            case eLevelPhase.Skud:
                                {
                                    // Flocks 1, 2, 4 and 5 take part in this phase. Only flock 1
                                    // is armed; it gets linear fire and orbit 900. Flocks 2, 4 and
                                    // 5 have both weapon flags cleared and differ in orbit radius
                                    // (1100, 1200 and 1100). Flock 1's FireType is assigned before
                                    // SetFire here, while the Attack case assigns it after; the
                                    // file uses both orders.
                                    UfosFlockEnemy[1].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[1].SetFire(300, 5000, 200f, 30f, 1f, 0.01f);
                                    UfosFlockEnemy[1].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[1].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[1].OrbitRay = 900;

                                    UfosFlockEnemy[2].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[2].OrbitRay = 1100;

                                    UfosFlockEnemy[4].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[4].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[4].OrbitRay = 1200;
                                    // Flock 4 is the only flock in this phase that gets SetEnergy
                                    // and an ExplosionDurationMsec, both set to 200.
                                    UfosFlockEnemy[4].SetEnergy(200);
                                    UfosFlockEnemy[4].ExplosionDurationMsec = 200;


                                    UfosFlockEnemy[5].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[5].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[5].OrbitRay = 1100;

                                    // Scratch timings for this phase: time_stop1 = 5000,
                                    // time_stop2 = 1000, time_start1 = time_start2 = 16000, and
                                    // time_start3 = 16000 + 5000 + 1000 = 22000. time_stop1 only
                                    // ever enters the result through time_start3.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 1 * 1000;
                                    time_start1 = 8*2*1000;
                                    time_start2 = 8 * 2 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    // Flocks 1 and 2 are scheduled as a pair. Flock 1 gets first
                                    // argument 0, second time_start1 (16000) and third time_stop2
                                    // * 2 + time_start2 (2000 + 16000 = 18000). Flock 2 gets first
                                    // argument time_start3 (22000), second time_start2 (16000) and
                                    // third time_start1 + time_stop2 * 2 (18000). The second and
                                    // third arguments add up to 34000 for both flocks. The same
                                    // pairing recurs in most later phases with other inputs.
                                    UfosFlockEnemy[1].Start(0, time_start1, time_stop2 * 2 + time_start2, 1000, new Vector2(0.06f, 0.004f), 1f, 0.35f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.09f, 0.01f), 1f, 0.2f);
                                    // Flocks 4 and 5 get literal timings instead. Both first
                                    // arguments are 3000; flock 4 then gets 18000 and 7000, and
                                    // flock 5 gets 12000 and 3000. Flock 5's Vector2 has both
                                    // components negative in this phase, while the Attack case
                                    // passes it the positive pair (0.08, 0.015).
                                    UfosFlockEnemy[4].Start(3 * 1000, 18*1000, 7 * 1000, 1000, new Vector2(0.02f, 0.01f), 1f, 0.5f);
                                    UfosFlockEnemy[5].Start(3 * 1000, 12 * 1000, 3 * 1000, 1000, new Vector2(-0.08f, -0.015f), 1f, 0.1f);
                                    
                                    break;
                                }
                            #endregion
                            #region Attack
                            case eLevelPhase.Attack:
                                {
                                    // Flock 1 gets a new SetFire with first argument 500 instead
                                    // of 300, but WeaponEquipmentFire is cleared here and its
                                    // orbit drops to 800. Its mine flag is not assigned in this
                                    // case, so it keeps whatever value the object already holds.
                                    UfosFlockEnemy[1].SetFire(500, 5000, 200f, 30f, 1f, 0.01f);
                                    UfosFlockEnemy[1].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[1].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[1].OrbitRay = 800;

                                    UfosFlockEnemy[2].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[2].OrbitRay = 900;

                                    // Flock 3 receives the same SetFire numbers as flock 1 above,
                                    // written as int literals. Unlike flock 1, it is armed with
                                    // fire, at orbit 1100.
                                    UfosFlockEnemy[3].SetFire(500, 5000, 200, 30, 1f, 0.01f);
                                    UfosFlockEnemy[3].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[3].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[3].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[3].OrbitRay = 1100;

                                    // Flock 4 switches to radial fire. Throughout this method,
                                    // every flock given FireType Radial also gets a SetFire whose
                                    // first argument is 1 and a SetFireRadial call. Flock 4 here
                                    // takes (10, 0.08f, false, 1, true) with orbit 1200 and energy
                                    // 200.
                                    UfosFlockEnemy[4].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[4].SetFire(1, 5000, 200, 8, 1f, 0.01f);

                                    UfosFlockEnemy[4].SetFireRadial(10, 0.08f, false, 1, true);
                                    UfosFlockEnemy[4].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[4].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[4].SetEnergy(200);
                                    UfosFlockEnemy[4].OrbitRay = 1200;

                                    // Flock 6 joins in this phase unarmed, at orbit 950.
                                    UfosFlockEnemy[6].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[6].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[6].OrbitRay = 950;

                                    // These timing values are identical to the Skud case: 5000,
                                    // 1000, 16000, 16000, and time_start3 = 22000. Flocks 1 and 2
                                    // therefore get the same schedule as before. Only flock 1's
                                    // Vector2 changes, from 0.004 to 0.003 in its second
                                    // component.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 1 * 1000;
                                    time_start1 = 8 * 2 * 1000;
                                    time_start2 = 8 * 2 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    UfosFlockEnemy[1].Start(0.0, time_start1, time_stop2 * 2 + time_start2, 1000, new Vector2(0.06f, 0.003f), 1f, 0.35f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.09f, 0.01f), 1f, 0.2f);
                                    // Flock 3 starts with 5000, 16000 and 8000 (8000 * 2 and 4000
                                    // * 2), Vector2 (0.05, 0.03) and last argument 0.3.
                                    UfosFlockEnemy[3].Start(1000 * 5, 8000 * 2, 4000 * 2, 1000, new Vector2(0.05f, 0.03f), 1f, 0.3f);
                                    UfosFlockEnemy[4].Start(3 * 1000, 18 * 1000, 7 * 1000, 1000, new Vector2(0.02f, 0.01f), 1f, 0.5f);
                                    // No setting of flock 5 is assigned in this case, so it starts
                                    // with whatever properties it already holds, for instance
                                    // those left by the Skud case if that ran earlier on the same
                                    // object. Its Vector2 here is the positive counterpart of the
                                    // Skud value.
                                    UfosFlockEnemy[5].Start(3 * 1000, 12 * 1000, 3 * 1000, 1000, new Vector2(0.08f, 0.015f), 1f, 0.1f);
                                    // Flock 6 starts with 1000, 12000 and 1000, Vector2 (0.05,
                                    // 0.05) and last argument 0.3.
                                    UfosFlockEnemy[6].Start(1 * 1000, 12 * 1000, 1 * 1000, 1000, new Vector2(0.05f, 0.05f), 1f, 0.3f);
                                    
                                    break;
                                }
                            #endregion

                        }
                        // This break ends the whole level 1 block. Without it, C# would reject
                        // fall-through into case 2.
                        break;
                        #endregion
                    }
                //Level 2
                case 2:
                    {
                        #region Level 2
                        switch (level_phase)
                        {
                            #region Core
                            case eLevelPhase.Core:
                                {
                                    break;
                                }

                            #endregion
                            #region Skud
                            case eLevelPhase.Skud:
                                {
                                    // Flocks 1 and 2 get linear fire settings (second SetFire
                                    // argument 2000 and 1000) but both weapon flags cleared, at
                                    // orbits 800 and 1000.
                                    UfosFlockEnemy[1].SetFire(500, 2000, 200, 30, 1f, 0.01f);
                                    UfosFlockEnemy[1].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[1].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[1].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[1].OrbitRay = 800;

                                    UfosFlockEnemy[2].SetFire(500, 1000, 200, 30, 1f, 0.01f);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[2].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[2].OrbitRay = 1000;

                                    // Flock 3 is the mine layer in this phase. It has fire off and
                                    // mine on, gets SetMine(1000, 3000, 0.3f), orbit 1100, energy
                                    // 100 and a 200 ms explosion duration.
                                    UfosFlockEnemy[3].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[3].WeaponEquipmentMine = true;
                                    UfosFlockEnemy[3].SetMine(1000, 3000, 0.3f);
                                    UfosFlockEnemy[3].OrbitRay = 1100;
                                    UfosFlockEnemy[3].SetEnergy(100);
                                    UfosFlockEnemy[3].ExplosionDurationMsec = 200;

                                    // Flock 4 gets fire enabled with SetFire(300, 2500, 60, 40,
                                    // 1f, 0.009f) at orbit 900. Its FireType and mine flag are not
                                    // assigned in this case, so they keep their values on the
                                    // object.
                                    UfosFlockEnemy[4].OrbitRay = 900;
                                    UfosFlockEnemy[4].SetFire(300, 2500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[4].WeaponEquipmentFire = true;
                                   
                                    
                                    
                                    // Flocks 1 to 4 start one after another, with first arguments
                                    // 0, 3000, 8000 and 12000. Flocks 3 and 4 pass 0 as third
                                    // argument and 1 as fourth, where flocks 1 and 2 pass
                                    // 8000/3000 and 1000.
                                    UfosFlockEnemy[1].Start(0 * 1000, 8 * 1000, 8 * 1000, 1000, new Vector2(0.08f, 0.003f), 1f, 0.3f);
                                    UfosFlockEnemy[2].Start( 3 * 1000,  8 * 1000,  3 * 1000, 1000, new Vector2(0.06f, 0.02f), 1f, 0.3f);
                                    UfosFlockEnemy[3].Start(8 * 1000, 10 * 1000, 0 * 1000, 1, new Vector2(0.03f, 0.003f), 1f, 0.3f);
                                    UfosFlockEnemy[4].Start(12 * 1000, 12*1000, 0 * 1000, 1, new Vector2(0.03f, 0.003f), 1f, 0.3f);
                                   

                                    break;
                                }
                            #endregion
                            #region Attack
                            case eLevelPhase.Attack:
                                {
                                    // Flocks 4, 5, 6, 8 and 9 all get the same SetFire(300, 2500,
                                    // 60, 40, 1f, 0.009f), with orbits 700, 800, 900, 1100 and
                                    // 1000. Flock 6 is the only one of them with
                                    // WeaponEquipmentFire cleared.
                                    UfosFlockEnemy[4].OrbitRay = 700;
                                    UfosFlockEnemy[4].SetFire(300, 2500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[4].WeaponEquipmentFire = true;

                                    UfosFlockEnemy[5].OrbitRay = 800;
                                    UfosFlockEnemy[5].SetFire(300, 2500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[5].WeaponEquipmentFire = true;

                                    UfosFlockEnemy[6].OrbitRay = 900;
                                    UfosFlockEnemy[6].SetFire(300, 2500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[6].WeaponEquipmentFire = false;

                                    UfosFlockEnemy[7].OrbitRay = 1200;
                                    // Flock 7 fires radially with SetFire(1, 2000, 200, 15, ...)
                                    // and SetFireRadial(10, 0.08f, false, 1, true). It sits at
                                    // orbit 1200 with energy 100 and a 200 ms explosion.
                                    UfosFlockEnemy[7].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[7].SetFire(1, 2000, 200, 15, 1f, 0.01f);
                                    UfosFlockEnemy[7].SetFireRadial(10, 0.08f, false, 1, true);
                                    UfosFlockEnemy[7].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[7].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[7].SetEnergy(100);
                                    UfosFlockEnemy[7].ExplosionDurationMsec = 200;

                                    UfosFlockEnemy[8].OrbitRay = 1100;
                                    UfosFlockEnemy[8].SetFire(300, 2500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[8].WeaponEquipmentFire = true;

                                    UfosFlockEnemy[9].OrbitRay = 1000;
                                    UfosFlockEnemy[9].SetFire(300, 2500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[9].WeaponEquipmentFire = true;
                                    

                                    // These Start calls all pass int.MaxValue as fourth argument,
                                    // and they are not made in index order (4, 9, 6, 7, 8). The
                                    // halved literals use integer division, exact here: 10000 / 2
                                    // = 5000, 32000 / 2 = 16000, 16000 / 2 = 8000 and 30000 / 2 =
                                    // 15000. Flock 6 therefore gets 16000, 5000, 8000 and flock 7
                                    // gets 0, 8000, 15000.
                                    UfosFlockEnemy[4].Start(8 * 1000, 3000, 0, int.MaxValue, new Vector2(0.05f, 0.003f), 1f, 0.35f);
                                    UfosFlockEnemy[9].Start(0, 6000, 10000 / 2, int.MaxValue, new Vector2(0.06f, 0.005f), 1f, 0.35f);
                                    UfosFlockEnemy[6].Start(32000 / 2, 10000 / 2, 16000 / 2, int.MaxValue , new Vector2(0.06f, 0.008f), 1f, 0.35f);
                                    UfosFlockEnemy[7].Start(0, 8000, 30000/2, int.MaxValue , new Vector2(0.03f, 0.005f), 1f, 0.25f);
                                    UfosFlockEnemy[8].Start(1000, 8000, 3000, int.MaxValue, new Vector2(0.05f, 0.06f), 1f, 0.2f);

                                    break;
                                }
                            #endregion
                            #region Boss
                            // Flock 8 is reconfigured unarmed at orbit 1000 and is the only flock
                            // started in this phase: 1000, 16000, 3000 and 1000, Vector2 (0.05,
                            // 0.003), last argument 0.4.
                            case eLevelPhase.Boss:
                                {
                                    UfosFlockEnemy[8].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[8].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[8].OrbitRay = 1000f;
                                    UfosFlockEnemy[8].Start(1 * 1000, 16 * 1000, 3 * 1000, 1000, new Vector2(0.05f, 0.003f), 1f, 0.4f);
                                    break;
                                }
                            #endregion
                        }
                        break;
                    }
                        #endregion
                //Level 3
                case 3:
                    {
                        #region Level 3
                        switch (level_phase)
                        {
                            #region Core
                            case eLevelPhase.Core:
                                {
                                    break;
                                }

                            #endregion
                            #region Skud
                            case eLevelPhase.Skud:
                                {
                                    // Flocks 1 and 2 get identical linear fire, SetFire(1000, 500,
                                    // 200, 40, 1f, 0.03f), both armed. They differ only in orbit,
                                    // 900 and 1000.
                                    UfosFlockEnemy[1].SetFire(1 * 1000, 500, 200, 40, 1f, 0.03f);
                                    UfosFlockEnemy[1].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[1].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[1].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[1].OrbitRay = 900;

                                    UfosFlockEnemy[2].SetFire(1 * 1000, 500, 200, 40, 1f, 0.03f);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[2].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[2].OrbitRay = 1000;

                                    // Flock 6 is armed with SetFire(700, 2000, 60, 30, ...) at
                                    // orbit 1100. It gets energy 300 and a 500 ms explosion, the
                                    // highest values this level assigns.
                                    UfosFlockEnemy[6].SetFire(700, 2 * 1000, 60, 30, 1f, 0.01f);
                                    UfosFlockEnemy[6].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[6].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[6].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[6].OrbitRay = 1100;
                                    UfosFlockEnemy[6].SetEnergy(300);
                                    UfosFlockEnemy[6].ExplosionDurationMsec = 500;

                                    // With time_stop2 raised to 5000 here, time_start3 = 16000 +
                                    // 5000 + 5000 = 26000. The paired third arguments become 5000
                                    // * 2 + 16000 = 26000 for flock 1 and 16000 + 10000 = 26000
                                    // for flock 2. Both flocks' second-plus-third totals are
                                    // 42000.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 5 * 1000;
                                    time_start1 = 8 * 2 * 1000;
                                    time_start2 = 8 * 2 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    UfosFlockEnemy[1].Start(0.0, time_start1, time_stop2 * 2 + time_start2, 1000, new Vector2(0.06f, 0.003f), 1f, 0.2f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.06f, 0.003f), 1f, 0.2f);
                                    // Flock 6 starts at 5000 with 6 * 10 * 1000 = 60000 and 3 * 5
                                    // * 1000 = 15000.
                                    UfosFlockEnemy[6].Start(5 * 1000, 6 * 10 * 1000, 3 * 5 * 1000, 1000, new Vector2(0.03f, 0.003f), 1f, 0.3f);

                                    break;
                                }
                            #endregion
                            #region Attack
                            case eLevelPhase.Attack:
                                {
                                    // Only flock 7 is configured in this case: radial fire with
                                    // SetFire(1, 1000, 100, 10, ...) and SetFireRadial(10, 0.08f,
                                    // true, 2, true), orbit 1200, energy 300 and a 500 ms
                                    // explosion.
                                    UfosFlockEnemy[7].SetFire(1, 1 * 1000, 100, 10, 1f, 0.01f);
                                    UfosFlockEnemy[7].FireType = eFireEnemyType.Radial;

                                    UfosFlockEnemy[7].SetFireRadial(10, 0.08f, true, 2, true);

                                    UfosFlockEnemy[7].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[7].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[7].OrbitRay = 1200;

                                    UfosFlockEnemy[7].SetEnergy(300);
                                    UfosFlockEnemy[7].ExplosionDurationMsec = 500;

                                    // This first timing block repeats the Skud values (time_start3
                                    // = 26000). It feeds the Start calls for flocks 1 and 2 just
                                    // below, before the variables are reassigned.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 5 * 1000;
                                    time_start1 = 8 * 2 * 1000;
                                    time_start2 = 8 * 2 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    // Flocks 1, 2 and 6 get no settings in this case; they start
                                    // with the same arguments as in the Skud case and whatever
                                    // properties they hold. Flock 7 starts at 0 with 10000 and
                                    // 10000.
                                    UfosFlockEnemy[1].Start(0, time_start1, time_stop2 * 2 + time_start2, 1000, new Vector2(0.06f, 0.003f), 1f, 0.2f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.06f, 0.003f), 1f, 0.2f);
                                    UfosFlockEnemy[6].Start(5 * 1000, 6 * 10 * 1000, 3 * 5 * 1000, 1000, new Vector2(0.03f, 0.003f), 1f, 0.3f);
                                    UfosFlockEnemy[7].Start(0, 10 * 1000, 10 * 1000, 1000, new Vector2(0.05f, 0.008f), 1f, 0.4f);

                                     time_stop1 = 5 * 1000;
                                    time_stop2 = 2 * 1000;
                                    time_start1 = 4 * 2 * 1000;
                                    time_start2 = 4 * 2 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    // This is the same pairing as before, but for flocks 3 and 4
                                    // and with fourth argument 1. Flock 3 gets 0, 8000 and 2000 *
                                    // 2 + 8000 = 12000. Flock 4 gets 15000, 8000 and 8000 + 4000 =
                                    // 12000.
                                    UfosFlockEnemy[3].Start(0, time_start1, time_stop2 * 2 + time_start2, 1, new Vector2(0.05f, 0.001f), 1f, 0.3f);
                                    UfosFlockEnemy[4].Start( time_start3 , time_start2, time_start1 + time_stop2 * 2, 1, new Vector2(0.07f, 0.008f), 1f, 0.3f);

                                    // Flock 5 starts last, at 35000, with 2 * 4 * 1000 = 8000 and
                                    // 2000. No settings are assigned to it in this level.
                                    UfosFlockEnemy[5].Start(35 * 1000, 2 * 4 * 1000, 2 * 1000, 1000, new Vector2(0.08f, 0.01f), 1f, 0.3f);

                                    break;
                                }
                            #endregion
                        }
                        break;
                    }
                        #endregion
                //Level 4
                case 4:
                    {
                        #region Level 4
                        switch (level_phase)
                        {
                            #region Core
                            case eLevelPhase.Core:
                                {
                                    break;
                                }

                            #endregion
                            #region Skud
                            case eLevelPhase.Skud:
                                {
                                    // Flocks 1 and 2 receive identical radial setups: SetFire(1,
                                    // 3000, 200, 10, ...), SetFireRadial(10, 0.08f, true, 2,
                                    // true), armed, orbit 1100. They differ only in their Start
                                    // arguments below.
                                    UfosFlockEnemy[1].SetFire(1, 3000, 200, 10, 1f, 0.01f);
                                    UfosFlockEnemy[1].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[1].SetFireRadial(10, 0.08f, true, 2, true);
                                    UfosFlockEnemy[1].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[1].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[1].OrbitRay = 1100;

                                    UfosFlockEnemy[2].SetFire(1, 3000, 200, 10, 1f, 0.01f);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[2].SetFireRadial(10, 0.08f, true, 2, true);
                                    UfosFlockEnemy[2].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[2].OrbitRay = 1100;

                                    // Flock 3 is armed with SetFire(1000, 300, 160, 20, 1f, 0.02f)
                                    // at orbit 1200. Its FireType is not assigned in this case.
                                    UfosFlockEnemy[3].SetFire(1 * 1000, 300, 160, 20, 1f, 0.02f);
                                    UfosFlockEnemy[3].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[3].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[3].OrbitRay = 1200;

                                    // Here time_start3 = 15000 + 5000 + 3000 = 23000. The paired
                                    // third arguments are 3000 * 2 + 15000 = 21000 for flock 1 and
                                    // 15000 + 6000 = 21000 for flock 2.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 3 * 1000;
                                    time_start1 = 15 * 1000;
                                    time_start2 = 15 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    UfosFlockEnemy[1].Start(0.0, time_start1, time_stop2 * 2 + time_start2, 1000, new Vector2(0.07f, 0.01f), 1f, 0.2f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.06f, 0.03f), 1f, 0.2f);
                                    UfosFlockEnemy[3].Start(3 * 1000, 16 * 1000, 5 * 1000, 1000, new Vector2(0.06f, 0.05f), 1f, 0.3f);

                                    break;
                                }
                            #endregion
                            #region Attack
                            case eLevelPhase.Attack:
                                {
                                    // Flock 3 moves to orbit 950 with linear fire. Its SetFire now
                                    // takes 3000 instead of 1000 as first argument, the other five
                                    // values unchanged.
                                    UfosFlockEnemy[3].SetFire(3 * 1000, 300, 160, 20, 1f, 0.02f);
                                    UfosFlockEnemy[3].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[3].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[3].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[3].OrbitRay = 950;

                                    // Flock 4 becomes the mine layer with SetMine(800, 5000,
                                    // 0.5f), fire off, energy 120 and orbit 1100.
                                    UfosFlockEnemy[4].SetMine(800, 5000, 0.5f);

                                    UfosFlockEnemy[4].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[4].WeaponEquipmentMine = true;
                                    UfosFlockEnemy[4].SetEnergy(120);
                                    UfosFlockEnemy[4].OrbitRay = 1100;

                                    // Flock 5 takes the SetFire values flock 3 had in the Skud
                                    // case, armed, at orbit 1200.
                                    UfosFlockEnemy[5].SetFire(1 * 1000, 300, 160, 20, 1f, 0.02f);
                                    UfosFlockEnemy[5].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[5].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[5].OrbitRay = 1200;


                                    // These timings are the same as in the Skud case, giving
                                    // time_start3 = 23000 and paired third arguments of 21000.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 3 * 1000;
                                    time_start1 = 15 * 1000;
                                    time_start2 = 15 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    // Flocks 1 and 2 get no settings in this case, so their radial
                                    // setup from the Skud case stays on the objects unless other
                                    // code changes it. Only flock 1's Vector2 changes, from (0.07,
                                    // 0.01) to (0.08, 0.01).
                                    UfosFlockEnemy[1].Start(0.0, time_start1, time_stop2 * 2 + time_start2, 1000, new Vector2(0.08f, 0.01f), 1f, 0.2f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.06f, 0.03f), 1f, 0.2f);
                                    UfosFlockEnemy[3].Start(1 * 5 * 1000, 16 * 1000, 8 * 1000, 1000, new Vector2(0.06f, 0.03f), 1f, 0.3f);
                                    // Flock 4's timings work out to 4000, 15 * 1000 * 2 = 30000
                                    // and 15000. Its last argument is 0.15, the lowest in this
                                    // phase.
                                    UfosFlockEnemy[4].Start(1000 * 4, 15 * 1000 * 2, 15 * 1000 * 1, 1000, new Vector2(0.06f, 0.008f), 1f, 0.15f);
                                    UfosFlockEnemy[5].Start(1000 * 3, 16 * 1000, 5 * 1000, 1000, new Vector2(0.06f, 0.03f), 1f, 0.5f);

                                    break;
                                }
                            #endregion
                            #region Boss
                            // Flock 6 is the only flock configured and started in this phase:
                            // linear fire, armed, orbit 1200f, then Start(1000, 16000, 3000, 1000,
                            // ...).
                            case eLevelPhase.Boss:
                                {
                                    UfosFlockEnemy[6].SetFire(500, 2000, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[6].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[6].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[6].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[6].OrbitRay = 1200f;
                                    UfosFlockEnemy[6].Start(1 * 1000, 16 * 1000, 3 * 1000, 1000, new Vector2(0.07f, 0.003f), 1f, 0.25f);
                                    break;
                                }
                            #endregion
                        }
                        break;
                    }
                        #endregion
                //Level 5
                case 5:
                    {
                        #region Level 5
                        switch (level_phase)
                        {
                            #region Core
                            case eLevelPhase.Core:
                                {
                                    break;
                                }

                            #endregion
                            #region Skud
                            case eLevelPhase.Skud:
                                {
                                    // Flock 1 is unarmed at orbit 900. Flocks 2 and 3 get armed
                                    // linear fire at orbits 1000 and 1100; their SetFire calls
                                    // differ in the first and third arguments (500/120 versus
                                    // 1000/200).
                                    UfosFlockEnemy[1].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[1].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[1].OrbitRay = 900;

                                    UfosFlockEnemy[2].SetFire(500, 200, 120, 40, 1f, 0.02f);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[2].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[2].OrbitRay = 1000;

                                    UfosFlockEnemy[3].SetFire(1 * 1000, 200, 200, 40, 1f, 0.02f);
                                    UfosFlockEnemy[3].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[3].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[3].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[3].OrbitRay = 1100;


                                    // Here time_start3 = 16000 + 5000 + 3000 = 24000, and both
                                    // paired third arguments equal 3000 * 2 + 16000 = 22000.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 3 * 1000;
                                    time_start1 = 16 * 1000;
                                    time_start2 = 16 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    UfosFlockEnemy[1].Start(0.0, time_start1, time_stop2 * 2 + time_start2, 1000, new Vector2(0.06f, 0.003f), 1f, 0.2f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.06f, 0.003f), 1f, 0.2f);
                                    // Flock 3's first argument is 10 * 6000 = 60000, not 10 *
                                    // 1000. Its third argument, 0 * 10000, is 0 and its fourth is
                                    // 1.
                                    UfosFlockEnemy[3].Start(10 * 6000, 10 * 1000, 0 * 10000, 1, new Vector2(0.03f, 0.003f), 1f, 0.2f);
                                    break;
                                }
                            #endregion
                            #region Attack
                            case eLevelPhase.Attack:
                                {
                                    // Flock 4 is unarmed at orbit 800. Flock 5 gets armed linear
                                    // fire with SetFire(1000, 200, 120, 60, ...) at orbit 900.
                                    // Flock 2 is reconfigured with first SetFire argument 1000
                                    // instead of 500, keeping orbit 1000.
                                    UfosFlockEnemy[4].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[4].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[4].OrbitRay = 800;

                                    UfosFlockEnemy[5].SetFire(1 * 1000, 200, 120, 60, 1f, 0.02f);
                                    UfosFlockEnemy[5].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[5].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[5].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[5].OrbitRay = 900;

                                    UfosFlockEnemy[2].SetFire(1 * 1000, 200, 120, 40, 1f, 0.02f);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[2].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[2].OrbitRay = 1000;

                                    // These timings are identical to the Skud case: time_start3 =
                                    // 24000 and paired third arguments of 22000.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 3 * 1000;
                                    time_start1 = 16 * 1000;
                                    time_start2 = 16 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    // In this phase the pair pattern is applied to flocks 4 and 5
                                    // rather than 1 and 2. Flock 4 gets 0, 16000, 22000 and flock
                                    // 5 gets 24000, 16000, 22000.
                                    UfosFlockEnemy[4].Start(0.0, time_start1, time_stop2 * 2 + time_start2, 1000, new Vector2(0.06f, 0.003f), 1f, 0.2f);
                                    UfosFlockEnemy[5].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.06f, 0.003f), 1f, 0.2f);
                                    // Flock 2's first argument is 5 * 6000 = 30000, followed by
                                    // 20000 and 20000.
                                    UfosFlockEnemy[2].Start(5 * 6000, 20 * 1000, 20 * 1000, 1000, new Vector2(0.06f, 0.02f), 1f, 0.2f);

                                    break;
                                }
                            #endregion
                        }
                        break;
                    }
                        #endregion
                //Level 6
                case 6:
                    {
                        #region Level 6
                        switch (level_phase)
                        {
                            #region Core
                            case eLevelPhase.Core:
                                {
                                    break;
                                }

                            #endregion
                            #region Skud
                            case eLevelPhase.Skud:
                                {
                                    // Flocks 1 and 2 get the same radial setup, SetFire(1, 500,
                                    // 300, 20, ...) and SetFireRadial(15, 0.1f, true, 2, true), at
                                    // orbits 900 and 1000. Here SetFireRadial is called before
                                    // FireType is assigned, the reverse of the order used in
                                    // earlier levels.
                                    UfosFlockEnemy[1].SetFire(1, 500, 300, 20, 1f, 0.02f);
                                    UfosFlockEnemy[1].SetFireRadial(15, 0.1f, true, 2, true);
                                    UfosFlockEnemy[1].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[1].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[1].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[1].OrbitRay = 900;

                                    UfosFlockEnemy[2].SetFire(1, 500, 300, 20, 1f, 0.02f);
                                    UfosFlockEnemy[2].SetFireRadial(15, 0.1f, true, 2, true);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[2].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[2].OrbitRay = 1000;

                                    // Flock 4 is armed with linear fire, SetFire(300, 1500, 60,
                                    // 40, 1f, 0.009f), at orbit 1100 with energy 300.
                                    UfosFlockEnemy[4].SetFire(300, 1500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[4].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[4].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[4].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[4].OrbitRay = 1100;
                                    UfosFlockEnemy[4].SetEnergy(300);


                                    // All four base timings are 5000, so time_start3 = 5000 + 5000
                                    // + 5000 = 15000. The paired third arguments are 5000 * 2 +
                                    // 5000 = 15000 for flock 1 and 5000 + 10000 = 15000 for flock
                                    // 2.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 5 * 1000;
                                    time_start1 = 5 * 1000;
                                    time_start2 = 5 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    UfosFlockEnemy[1].Start(0.0, time_start1, time_stop2 * 2 + time_start2, 1000, new Vector2(0.1f, 0.003f), 1f, 0.3f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.1f, 0.006f), 1f, 0.3f);
                                    // Flock 4 starts at 10000 with 6 * 10 * 1000 = 60000 and 1 *
                                    // 10 * 1000 = 10000.
                                    UfosFlockEnemy[4].Start(10 * 1000, 6 * 10 * 1000, 1 * 10 * 1000, 1000, new Vector2(0.04f, 0.003f), 1f, 0.32f);

                                    break;
                                }
                            #endregion
                            #region Attack
                            case eLevelPhase.Attack:
                                {

                                    // Flock 3 is the mine layer: SetMine(700, 5000, 0.3f), fire
                                    // off, orbit 1100, energy 100 and a 200 ms explosion.
                                    UfosFlockEnemy[3].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[3].WeaponEquipmentMine = true;
                                    UfosFlockEnemy[3].SetMine(700, 5000, 0.3f);
                                    UfosFlockEnemy[3].OrbitRay = 1100;
                                    UfosFlockEnemy[3].SetEnergy(100);
                                    UfosFlockEnemy[3].ExplosionDurationMsec = 200;


                                    // Flock 5 takes the same linear fire numbers flock 4 got in
                                    // the Skud case, armed, at orbit 800.
                                    UfosFlockEnemy[5].SetFire(300, 1500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[5].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[5].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[5].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[5].OrbitRay = 800;


                                    // These are the same timings as the Skud case, giving
                                    // time_start3 = 15000 and paired third arguments of 15000.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 5 * 1000;
                                    time_start1 = 5 * 1000;
                                    time_start2 = 5 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    // Flocks 1, 2 and 4 get no settings in this case, so their
                                    // Skud-phase properties stay on the objects unless other code
                                    // changes them. Flocks 1 and 2 now pass 0.07 instead of 0.1 as
                                    // first Vector2 component and 0.28 instead of 0.3 as last
                                    // argument.
                                    UfosFlockEnemy[1].Start(0.0, time_start1, time_stop2 * 2 + time_start2, 1000, new Vector2(0.07f, 0.003f), 1f, 0.28f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.07f, 0.006f), 1f, 0.28f);
                                    // Flock 3's timings work out to 0, 10 * 700 = 7000 and 10 *
                                    // 800 = 8000.
                                    UfosFlockEnemy[3].Start(0, 10 * 700, 10 * 800, 1000, new Vector2(0.05f, 0.008f), 1f, 0.2f);
                                    UfosFlockEnemy[4].Start(10 * 1000, 6 * 10 * 1000, 1 * 10 * 1000, 1000, new Vector2(0.04f, 0.003f), 1f, 0.35f);
                                    // Flock 5 is the only flock in this level given int.MaxValue
                                    // as fourth argument. The others pass 1000.
                                    UfosFlockEnemy[5].Start(8 * 1000, 12 * 1000, 8000 * 1, int.MaxValue, new Vector2(0.04f, 0.003f), 1f, 0.35f); 

                                    break;
                                }
                            #endregion
                            #region Boss
                            // Flock 7 is armed with linear fire at orbit 1100. Flocks 8 and 9 are
                            // unarmed at orbits 1000 and 1200.
                            case eLevelPhase.Boss:
                                {
                                    UfosFlockEnemy[7].SetFire(500, 3000, 200, 10, 1f, 0.01f);
                                    UfosFlockEnemy[7].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[7].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[7].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[7].OrbitRay = 1100;

                                    UfosFlockEnemy[8].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[8].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[8].OrbitRay = 1000;

                                    UfosFlockEnemy[9].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[9].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[9].OrbitRay = 1200;


                                    // The three flocks share the timings 3000, 1000 and 1000,
                                    // Vector2 first component 0.07 and last argument 0.5. They are
                                    // staggered by 3000 in their first argument: 0, 3000 and 6000.
                                    UfosFlockEnemy[7].Start(0, 3000, 1000, 1000, new Vector2(0.07f, 0.03f), 1f, 0.5f);
                                    UfosFlockEnemy[8].Start(1000 * 3, 3000, 1000, 1000, new Vector2(0.07f, 0.01f), 1f, 0.5f);
                                    UfosFlockEnemy[9].Start(1000 * 6, 3000, 1000, 1000, new Vector2(0.07f, 0.01f), 1f, 0.5f);

                                    break;
                                }
                            #endregion
                        }
                        break;
                    }
                        #endregion
                //Level 7
                case 7:
                    {
                        #region Level 7
                        switch (level_phase)
                        {
                            #region Core
                            case eLevelPhase.Core:
                                {
                                    break;
                                }

                            #endregion
                            #region Skud
                            case eLevelPhase.Skud:
                                {
                                    // Flocks 1 and 3 get linear fire and the normal-map draw
                                    // method. Their weapon flags are not assigned in this case, so
                                    // the flags keep the values the objects already hold. Flock 2
                                    // is the armed radial flock, at orbit 1000.
                                    UfosFlockEnemy[1].SetFire(300, 1500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[1].FireType = eFireEnemyType.Linear;
                                    // Every SetNormalMapParam call in this method passes exactly
                                    // these two Vector4 values and the numbers 2 and 6f.
                                    UfosFlockEnemy[1].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[1].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[1].OrbitRay = 800;

                                    UfosFlockEnemy[2].SetFire(1, 500, 300, 20, 1f, 0.02f);
                                    UfosFlockEnemy[2].SetFireRadial(15, 0.1f, true, 2, true);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[2].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[2].OrbitRay = 1000;

                                    UfosFlockEnemy[3].SetFire(300, 1500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[3].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[3].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[3].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[3].OrbitRay = 1100;


                                    // A large time_stop2 of 20000 gives time_start3 = 5000 + 5000
                                    // + 20000 = 30000. The paired third arguments are 20000 * 2 +
                                    // 5000 = 45000 for flock 1 and 5000 + 40000 = 45000 for flock
                                    // 2.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 20 * 1000;
                                    time_start1 = 5 * 1000;
                                    time_start2 = 5 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    // Flocks 1 and 3 pass short.MaxValue, which is 32767, as
                                    // fourth argument, while flock 2 passes 1000. short.MaxValue
                                    // converts implicitly to whatever numeric parameter type Start
                                    // uses there.
                                    UfosFlockEnemy[1].Start(0.0, time_start1, time_stop2 * 2 + time_start2, short.MaxValue, new Vector2(0.1f, 0.003f), 1f, 0.3f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.1f, 0.006f), 1f, 0.3f);
                                    UfosFlockEnemy[3].Start(10 * 1000, 5 * 1000, 10 * 1000, short.MaxValue, new Vector2(0.04f, 0.003f), 1f, 0.32f);

                                    break;
                                }
                            #endregion
                            #region Attack
                            case eLevelPhase.Attack:
                                {

                                    // Flocks 1 and 2 have only their orbit radius changed here, to
                                    // 700 and 800. The rest of their Skud-phase setup stays on the
                                    // objects.
                                    UfosFlockEnemy[1].OrbitRay = 700;
                                    UfosFlockEnemy[2].OrbitRay = 800;

                                    // Flock 4 gets the same radial setup as flock 2 in the Skud
                                    // case, except that SetFireRadial's fourth argument is 4
                                    // instead of 2.
                                    UfosFlockEnemy[4].SetFire(1, 500, 300, 20, 1f, 0.02f);
                                    UfosFlockEnemy[4].SetFireRadial(15, 0.1f, true, 4, true);
                                    UfosFlockEnemy[4].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[4].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[4].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[4].OrbitRay = 900;

                                    // Flocks 6 and 7 are identical radial flocks, with
                                    // SetFireRadial(10, 0.1f, false, 1, true) and energy 200. They
                                    // differ only in orbit, 900 and 1100.
                                    UfosFlockEnemy[6].SetFire(1, 500, 300, 20, 1f, 0.02f);
                                    UfosFlockEnemy[6].SetFireRadial(10, 0.1f, false, 1, true);
                                    UfosFlockEnemy[6].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[6].SetEnergy(200);
                                    UfosFlockEnemy[6].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[6].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[6].OrbitRay = 900;

                                    UfosFlockEnemy[7].SetFire(1, 500, 300, 20, 1f, 0.02f);
                                    UfosFlockEnemy[7].SetFireRadial(10, 0.1f, false, 1, true);
                                    UfosFlockEnemy[7].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[7].SetEnergy(200);
                                    UfosFlockEnemy[7].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[7].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[7].OrbitRay = 1100;
                                    

                                    // These timings match the Skud case: time_start3 = 30000 and
                                    // paired third arguments of 45000.
                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 20 * 1000;
                                    time_start1 = 5 * 1000;
                                    time_start2 = 5 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    UfosFlockEnemy[1].Start(0.0, time_start1, time_stop2 * 2 + time_start2, short.MaxValue, new Vector2(0.1f, 0.003f), 1f, 0.3f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.1f, 0.006f), 1f, 0.3f);
                                    // Flock 4 is started with exactly the arguments flock 3
                                    // received in the Skud case.
                                    UfosFlockEnemy[4].Start(10 * 1000, 5 * 1000, 10 * 1000, short.MaxValue, new Vector2(0.04f, 0.003f), 1f, 0.32f);
                                    // Flocks 6 and 7 start 2000 apart. The first argument is 3 *
                                    // 1000 * 10 = 30000 for flock 6 and 3.2 * 1000 * 10 = 32000.0
                                    // for flock 7; the decimal literal makes the latter a double
                                    // expression. Both use a Vector2 with second component 0.
                                    UfosFlockEnemy[6].Start(3 * 1000 * 10, 20 * 1000 * 1, 10 * 1000 * 1, short.MaxValue, new Vector2(0.035f, 0.0f), 1f, 0.2f);
                                    UfosFlockEnemy[7].Start(3.2 * 1000 * 10, 20 * 1000 * 1, 10 * 1000 * 1, short.MaxValue, new Vector2(0.035f, 0.0f), 1f, 0.2f);

                                    break;
                                }
                            #endregion
                        }
                        break;
                    }
                        #endregion
                //Level 8
                case 8:
                    {
                        #region Level 8
                        switch (level_phase)
                        {
                            #region Core
                            case eLevelPhase.Core:
                                {
                                    break;
                                }

                            #endregion
                            #region Skud
                            case eLevelPhase.Skud:
                                {
                                    // This Skud case matches level 7's Skud case call for call and
                                    // value for value, so changing one does not change the other.
                                    UfosFlockEnemy[1].SetFire(300, 1500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[1].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[1].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[1].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[1].OrbitRay = 800;

                                    UfosFlockEnemy[2].SetFire(1, 500, 300, 20, 1f, 0.02f);
                                    UfosFlockEnemy[2].SetFireRadial(15, 0.1f, true, 2, true);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[2].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[2].OrbitRay = 1000;

                                    UfosFlockEnemy[3].SetFire(300, 1500, 60, 40, 1f, 0.009f);
                                    UfosFlockEnemy[3].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[3].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[3].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[3].OrbitRay = 1100;


                                    time_stop1 = 5 * 1000;
                                    time_stop2 = 20 * 1000;
                                    time_start1 = 5 * 1000;
                                    time_start2 = 5 * 1000;
                                    time_start3 = time_start1 + time_stop1 + time_stop2;

                                    UfosFlockEnemy[1].Start(0.0, time_start1, time_stop2 * 2 + time_start2, short.MaxValue, new Vector2(0.1f, 0.003f), 1f, 0.3f);
                                    UfosFlockEnemy[2].Start(time_start3, time_start2, time_start1 + time_stop2 * 2, 1000, new Vector2(0.1f, 0.006f), 1f, 0.3f);
                                    UfosFlockEnemy[3].Start(10 * 1000, 5 * 1000, 10 * 1000, short.MaxValue, new Vector2(0.04f, 0.003f), 1f, 0.32f);

                                    break;
                                }
                            #endregion
                            #region Attack
                            case eLevelPhase.Attack:
                                {
                                    // Flock 4's second SetFire argument is 0.6f * 1000, a float
                                    // 600. This is the only place in the method that assigns
                                    // IntervalFactorBetweenUfo, here 20f. The flock is armed
                                    // radial at orbit 1200.
                                    UfosFlockEnemy[4].SetFire(1, 0.6f * 1000, 300, 18, 1f, 0.02f);
                                    UfosFlockEnemy[4].SetFireRadial(10, 0.1f, false, 1, true);
                                    UfosFlockEnemy[4].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[4].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[4].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[4].IntervalFactorBetweenUfo = 20f;
                                    UfosFlockEnemy[4].OrbitRay = 1200;

                                    // For flocks 5 and 7, FireType is assigned before SetFire,
                                    // whose first argument is 0.5f * 1000 = 500f. Both are armed,
                                    // at orbits 800 and 1100.
                                    UfosFlockEnemy[5].FireType = eFireEnemyType.Linear;

                                    UfosFlockEnemy[5].SetFire(0.5f * 1000, 3000, 200, 20, 1f, 0.01f);
                                    UfosFlockEnemy[5].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[5].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[5].OrbitRay = 800;

                                    UfosFlockEnemy[6].SetFire(1, 500, 300, 20, 1f, 0.02f);
                                    UfosFlockEnemy[6].SetFireRadial(10, 0.1f, true, 1, true);
                                    UfosFlockEnemy[6].FireType = eFireEnemyType.Radial;

                                    UfosFlockEnemy[6].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[6].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[6].OrbitRay = 900;

                                    UfosFlockEnemy[7].FireType = eFireEnemyType.Linear;

                                    UfosFlockEnemy[7].SetFire(0.5f * 1000, 3000, 200, 20, 1f, 0.01f);
                                    UfosFlockEnemy[7].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[7].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[7].OrbitRay = 1100;

                                    // Flock 8 is the mine layer with SetMine(500, 5000, 0.5f),
                                    // fire off, energy 120 and orbit 1200.
                                    UfosFlockEnemy[8].SetMine(500 , 5000, 0.5f);

                                    UfosFlockEnemy[8].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[8].WeaponEquipmentMine = true;
                                    UfosFlockEnemy[8].SetEnergy(120);
                                    UfosFlockEnemy[8].OrbitRay = 1200;


                                    // Flocks 4 to 7 start 5000 apart, at 0, 5000, 10000 and 15000,
                                    // all with short.MaxValue as fourth argument. The mine flock 8
                                    // starts at 4000 with the lowest last argument, 0.15.
                                    UfosFlockEnemy[4].Start(0, 10 * 1000, 5 * 1000, short.MaxValue, new Vector2(0.04f, 0.0f), 1f, 0.3f);
                                    UfosFlockEnemy[5].Start(5 * 1000, 5 * 1000, 10 * 1000, short.MaxValue, new Vector2(0.04f, 0.0f), 1f, 0.35f);
                                    UfosFlockEnemy[6].Start(10 * 1000, 5 * 1000, 10 * 1000, short.MaxValue, new Vector2(0.04f, 0.003f), 1f, 0.35f);
                                    UfosFlockEnemy[7].Start(15 * 1000, 5 * 1000, 10 * 1000, short.MaxValue, new Vector2(0.04f, 0.006f), 1f, 0.35f);

                                    UfosFlockEnemy[8].Start(4 * 1000, 8 * 1000, 10 * 1000, short.MaxValue, new Vector2(0.06f, 0.008f), 1f, 0.15f);


                                    break;
                                }
                            #endregion
                            #region Boss
                            case eLevelPhase.Boss:
                                {
                                    // Flocks 9 and 10 are set up identically: SetFire with 0.6 *
                                    // 1000 = 600.0 as first argument, linear fire, normal-map
                                    // drawing and orbit 1200. Their weapon flags are not assigned
                                    // in this case.
                                    UfosFlockEnemy[9].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[9].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[9].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[9].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[9].OrbitRay = 1200;

                                    UfosFlockEnemy[10].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[10].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[10].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[10].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[10].OrbitRay = 1200;


                                    // Flock 10 starts at 0 and flock 9 at 2000. Both use 20000,
                                    // 2000 and short.MaxValue, and their Vector2 second components
                                    // and last arguments differ.
                                    UfosFlockEnemy[9].Start(2 * 1000, 20 * 1000, 2 * 1000, short.MaxValue, new Vector2(0.07f, 0.06f), 1f, 0.12f);
                                    UfosFlockEnemy[10].Start(0, 20 * 1000, 2 * 1000, short.MaxValue, new Vector2(0.07f, 0.03f), 1f, 0.15f);
                                    break;
                                }
                            #endregion
                        }
                        break;
                    }
                        #endregion
                //Level 9
                case 9:
                    {
                        #region Level 9
                        switch (level_phase)
                        {
                            #region Core
                            case eLevelPhase.Core:
                                {
                                    break;
                                }

                            #endregion
                            #region Skud
                            case eLevelPhase.Skud:
                                {
                                    // Flocks 1 and 2 are armed with linear fire at orbits 800 and
                                    // 900. Their SetFire calls differ only in the fourth argument,
                                    // 10 versus 40.
                                    UfosFlockEnemy[1].SetFire(500, 2000, 200, 10, 1f, 0.01f);
                                    UfosFlockEnemy[1].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[1].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[1].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[1].OrbitRay = 800;

                                    UfosFlockEnemy[2].SetFire(500, 2000, 200, 40, 1f, 0.01f);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[2].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[2].OrbitRay = 900;

                                    // Flock 5 gets both SetFire and SetMine(500, 7000, 0.5f), but
                                    // only its mine flag is enabled. It sits at orbit 1000 with
                                    // energy 100.
                                    UfosFlockEnemy[5].SetFire(500, 1000, 200, 40, 1f, 0.01f);
                                    UfosFlockEnemy[5].SetMine(500, 7000, 0.5f);
                                    UfosFlockEnemy[5].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[5].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[5].WeaponEquipmentMine = true;
                                    UfosFlockEnemy[5].SetEnergy(100);
                                    UfosFlockEnemy[5].OrbitRay = 1000;

                                    // Flock 6 is the radial flock, with SetFire(1, 5000, 200, 10,
                                    // ...) and SetFireRadial(10, 0.08f, true, 1, true), at orbit
                                    // 1100.
                                    UfosFlockEnemy[6].SetFire(1, 5000, 200, 10, 1f, 0.01f);
                                    UfosFlockEnemy[6].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[6].SetFireRadial(10, 0.08f, true, 1, true);
                                    UfosFlockEnemy[6].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[6].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[6].OrbitRay = 1100;


                                    // The products work out to 12000 and 6000 for flocks 1 and 2,
                                    // and 18000 and 8000 for flock 5. Flock 6 starts much later,
                                    // at 30000, with 25000, third argument 0 and fourth argument
                                    // 1.
                                    UfosFlockEnemy[1].Start(2 * 1000, 6 * 2 * 1000, 3 * 2 * 1000, 1000, new Vector2(0.04f, 0.015f), 1f, 0.4f);
                                    UfosFlockEnemy[2].Start(3 * 1000, 6 * 2 * 1000, 3 * 2 * 1000, 1000, new Vector2(0.05f, 0.03f), 1f, 0.2f);
                                    UfosFlockEnemy[5].Start(4 * 1000, 6 * 3 * 1000, 4 * 2 * 1000, 1000, new Vector2(0.05f, 0.008f), 1f, 0.2f);
                                    UfosFlockEnemy[6].Start(30 * 1000, 25 * 1 * 1000, 0, 1, new Vector2(0.05f, 0f), 1f, 0.2f);

                                    break;
                                }
                            #endregion
                            #region Attack
                            case eLevelPhase.Attack:
                                {
                                    // Flock 1 keeps its Skud fire settings but moves inward to
                                    // orbit 700.
                                    UfosFlockEnemy[1].SetFire(500, 2000, 200, 10, 1f, 0.01f);
                                    UfosFlockEnemy[1].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[1].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[1].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[1].OrbitRay = 700;

                                    // Flock 2 is switched to mine-laying with SetMine(1000, 7000,
                                    // 0.03f), fire off and orbit 900.
                                    UfosFlockEnemy[2].SetFire(500, 1000, 200, 10, 1f, 0.01f);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[2].SetMine(1000, 7000, 0.03f);
                                    UfosFlockEnemy[2].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[2].WeaponEquipmentMine = true;
                                    UfosFlockEnemy[2].OrbitRay = 900;

                                    // Flock 3 has both WeaponEquipmentFire and WeaponEquipmentMine
                                    // set true, the only flock in this method with both flags
                                    // enabled. It gets energy 100 and orbit 1000.
                                    UfosFlockEnemy[3].SetFire(500, 1000, 100, 40, 1f, 0.01f);
                                    UfosFlockEnemy[3].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[3].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[3].WeaponEquipmentMine = true;
                                    UfosFlockEnemy[3].SetEnergy(100);
                                    UfosFlockEnemy[3].OrbitRay = 1000;

                                    UfosFlockEnemy[4].SetFire(500, 1000, 100, 40, 1f, 0.01f);
                                    UfosFlockEnemy[4].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[4].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[4].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[4].SetEnergy(100);
                                    UfosFlockEnemy[4].OrbitRay = 800;

                                    // Flocks 7, 8 and 9 receive identical linear fire setups at
                                    // orbit 1100. They differ only in their Start arguments.
                                    UfosFlockEnemy[7].SetFire(500, 2000, 200, 10, 1f, 0.01f);
                                    UfosFlockEnemy[7].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[7].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[7].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[7].OrbitRay = 1100;

                                    UfosFlockEnemy[8].SetFire(500, 2000, 200, 10, 1f, 0.01f);
                                    UfosFlockEnemy[8].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[8].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[8].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[8].OrbitRay = 1100;

                                    UfosFlockEnemy[9].SetFire(500, 2000, 200, 10, 1f, 0.01f);
                                    UfosFlockEnemy[9].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[9].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[9].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[9].OrbitRay = 1100;


                                    // Flock 10 is the radial flock of this phase, with SetFire(1,
                                    // 5000, 200, 15, ...), SetFireRadial(10, 0.08f, false, 1,
                                    // true) and energy 50.
                                    UfosFlockEnemy[10].OrbitRay = 1000;
                                    UfosFlockEnemy[10].SetFire(1, 5000, 200, 15, 1f, 0.01f);
                                    UfosFlockEnemy[10].FireType = eFireEnemyType.Radial;
                                    UfosFlockEnemy[10].SetFireRadial(10, 0.08f, false, 1, true);
                                    UfosFlockEnemy[10].WeaponEquipmentFire = true;
                                    UfosFlockEnemy[10].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[10].SetEnergy(50);


                                    // First arguments across this phase are 2000, 3000, 1000,
                                    // 3000, 8000, 28000, 52000 and 30000. The later flocks also
                                    // get long third arguments of 38000 to 54000. Flocks 9 and 10
                                    // are given a Vector2 with a negative second component.
                                    UfosFlockEnemy[1].Start(2 * 1000, 6 * 2 * 1000, 3 * 2 * 1000, 1000, new Vector2(0.04f, 0.005f), 1f, 0.4f);
                                    UfosFlockEnemy[2].Start(3 * 1000, 6 * 2 * 1000, 3 * 2 * 1000, 1000, new Vector2(0.05f, 0.003f), 1f, 0.2f);
                                    UfosFlockEnemy[3].Start(1 * 1000, 8 * 2 * 1000, 8 * 2 * 1000, 1000, new Vector2(0.025f, 0.005f), 1f, 0.25f);
                                    UfosFlockEnemy[4].Start(3 * 1000, 8 * 2 * 1000, 8 * 2 * 1000, 1000, new Vector2(0.02f, 0.008f), 1f, 0.25f);
                                    UfosFlockEnemy[7].Start(8 * 1000, 12 * 1000, 38 * 1000, 1000, new Vector2(0.05f, 0.05f), 1f, 0.35f);
                                    UfosFlockEnemy[8].Start(28 * 1000, 18 * 1000, 42 * 1000, 1000, new Vector2(0.045f, 0.003f), 1f, 0.35f);
                                    UfosFlockEnemy[9].Start(52 * 1000, 12 * 1000, 54 * 1000, 1000, new Vector2(0.05f, -0.03f), 1f, 0.35f);
                                    UfosFlockEnemy[10].Start(30 * 1000, 16 * 1000, 50 * 1000, 1000, new Vector2(0.05f, -0.03f), 1f, 0.35f);

                                    break;
                                }
                            #endregion
                        }
                        break;
                    }
                        #endregion
                //Level 10
                case 10:
                    {
                        #region Level 10
                        switch (level_phase)
                        {
                            #region Core
                            case eLevelPhase.Core:
                                {
                                    #region Core_flock

                                    // Flock 15 is set up with the shared normal-map fire values
                                    // but with both weapon flags cleared, at orbit 1200.
                                    UfosFlockEnemy[15].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[15].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[15].WeaponEquipmentMine = false;
                                    UfosFlockEnemy[15].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[15].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[15].OrbitRay = 1200;


                                    // The literal 32767 equals short.MaxValue, which levels 7 and
                                    // 8 pass in the same position.
                                    UfosFlockEnemy[15].Start(3000, 8000, 2000, 32767, new Vector2(0.07f, 0.04f), 1f, 0.12f);

                                    #endregion
                                    break;
                                }

                            #endregion
                            #region Skud
                            case eLevelPhase.Skud:
                                {
                                    #region Level_10_settings_for_first_ufos(1-10)

                                    // Flocks 1 to 7, 9 and 10 all get the same SetFire(600.0,
                                    // 1000, 80, 20, 1f, 0.009f), linear fire and normal-map
                                    // drawing. Their orbits repeat in the cycle 900, 1100, 1200.
                                    // Flock 8 is not touched in this phase, and no weapon flag is
                                    // assigned to these flocks, so the flags keep the objects'
                                    // current values.
                                    UfosFlockEnemy[1].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[1].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[1].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[1].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[1].OrbitRay = 900;

                                    UfosFlockEnemy[2].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[2].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[2].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[2].OrbitRay = 1100;

                                    UfosFlockEnemy[3].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[3].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[3].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[3].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[3].OrbitRay = 1200;

                                    UfosFlockEnemy[4].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[4].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[4].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[4].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[4].OrbitRay = 900;

                                    UfosFlockEnemy[5].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[5].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[5].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[5].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[5].OrbitRay = 1100;

                                    UfosFlockEnemy[6].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[6].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[6].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[6].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[6].OrbitRay = 1200;

                                    UfosFlockEnemy[7].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[7].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[7].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[7].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[7].OrbitRay = 900;

                                    UfosFlockEnemy[9].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[9].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[9].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[9].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[9].OrbitRay = 1100;

                                    UfosFlockEnemy[10].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[10].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[10].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[10].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[10].OrbitRay = 1200;
                                    #endregion

                                    #region Level_10_settings_for_second_ufos

                                    // The second group reuses the same SetFire and normal-map
                                    // values. Flock 15's weapon flags are not assigned here, so if
                                    // the Core case ran earlier on the same object its cleared
                                    // flags carry over unless other code changes them.
                                    UfosFlockEnemy[13].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[13].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[13].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[13].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[13].OrbitRay = 900;

                                    UfosFlockEnemy[15].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[15].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[15].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[15].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[15].OrbitRay = 1100;

                                    UfosFlockEnemy[16].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[16].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[16].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[16].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[16].OrbitRay = 1200;

                                    UfosFlockEnemy[14].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[14].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[14].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[14].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[14].OrbitRay = 900;

                                    UfosFlockEnemy[2].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[2].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[2].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[2].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[2].OrbitRay = 1100;

                                    UfosFlockEnemy[17].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[17].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[17].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[17].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[17].OrbitRay = 1200;
                                    // Flocks 17, 18 and 20 also get energy 100, all at orbit 1200.
                                    UfosFlockEnemy[17].SetEnergy(100);

                                    UfosFlockEnemy[18].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[18].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[18].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[18].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[18].OrbitRay = 1200;
                                    UfosFlockEnemy[18].SetEnergy(100);

                                    UfosFlockEnemy[20].SetFire(0.6 * 1000, 1000, 80, 20, 1f, 0.009f);
                                    UfosFlockEnemy[20].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[20].FlockDrawMethod = Utils.eDrawMethod.NormalMap;
                                    UfosFlockEnemy[20].SetNormalMapParam(new Vector4(0.2f, 0.6f, 1f, 1f), new Vector4(0.4f, 0.4f, 0.4f, 1f), 2, 6f);
                                    UfosFlockEnemy[20].OrbitRay = 1200;
                                    UfosFlockEnemy[20].SetEnergy(100);
                                    #endregion

                                    #region Level_10_settings_for_third_ufos(21-21)

                                    // Flock 21 is the only mine layer in level 10, with
                                    // SetMine(500, 7000, 0.5f), fire off, energy 200 and orbit
                                    // 900.
                                    UfosFlockEnemy[21].SetFire(500, 1000, 200, 40, 1f, 0.01f);
                                    UfosFlockEnemy[21].SetMine(500, 7000, 0.5f);
                                    UfosFlockEnemy[21].FireType = eFireEnemyType.Linear;
                                    UfosFlockEnemy[21].WeaponEquipmentFire = false;
                                    UfosFlockEnemy[21].WeaponEquipmentMine = true;
                                    UfosFlockEnemy[21].SetEnergy(200);
                                    UfosFlockEnemy[21].OrbitRay = 900;
                                    #endregion

                                   
                                    // Start first arguments step by 5000 within each wave. Flocks
                                    // 1, 3, 2, 4 and 5 are at 0 to 20000 with Vector2 (0.06, 0).
                                    // Flocks 6, 7, 9 and 10 are at 20000 to 35000 with (0.06,
                                    // 0.015). Flocks 13, 15, 16, 14 and 2 are at 40000 to 60000
                                    // with (0.07, 0.03). Flock 1's third argument is 1, where the
                                    // others pass 5000.
                                    UfosFlockEnemy[1].Start(0 * 1000, 8 * 1000, 1, 32767, new Vector2(0.06f, 0f), 1f, 0.32f);
                                    UfosFlockEnemy[3].Start(5 * 1000, 8 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0f), 1f, 0.32f);
                                    UfosFlockEnemy[2].Start(10 * 1000, 8 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0f), 1f, 0.32f);
                                    UfosFlockEnemy[4].Start(15 * 1000, 8 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0f), 1f, 0.32f);
                                    UfosFlockEnemy[5].Start(20 * 1000, 8 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0f), 1f, 0.32f);

                                    UfosFlockEnemy[6].Start(20 * 1000, 7 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0.015f), 1f, 0.32f);
                                    UfosFlockEnemy[7].Start(25 * 1000, 7 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0.015f), 1f, 0.32f);
                                    UfosFlockEnemy[9].Start(30 * 1000, 7 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0.015f), 1f, 0.32f);
                                    UfosFlockEnemy[10].Start(35 * 1000, 7 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0.015f), 1f, 0.32f);

                                    UfosFlockEnemy[13].Start(40 * 1000, 7 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0.015f), 1f, 0.32f);
                                    UfosFlockEnemy[15].Start(45 * 1000, 5 * 1000, 5 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.32f);
                                    UfosFlockEnemy[16].Start(50 * 1000, 5 * 1000, 5 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.32f);
                                    UfosFlockEnemy[14].Start(55 * 1000, 5 * 1000, 5 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.32f);
                                    UfosFlockEnemy[2].Start(60 * 1000, 5 * 1000, 5 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.32f);

                                    // Flocks 17, 18 and 20 start 20000 apart, at 20000, 40000 and
                                    // 60000, with 20000 and 15000 and last argument 0.15. The mine
                                    // flock 21 starts at 30000.
                                    UfosFlockEnemy[17].Start(20 * 1000, 20 * 1000, 15 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.15f);
                                    UfosFlockEnemy[18].Start(40 * 1000, 20 * 1000, 15 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.15f);
                                    UfosFlockEnemy[20].Start(60 * 1000, 20 * 1000, 15 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.15f);

                                    UfosFlockEnemy[21].Start(30 * 1000, 10 * 1000, 10 * 1000, 32767, new Vector2(0.05f, 0.08f), 1f, 0.15f);
                                    
                                    break;
                                }
                            #endregion
                            #region Attack
                            case eLevelPhase.Attack:
                                {
                                    // No settings are assigned in this case; every flock runs with
                                    // the properties it already holds. These Start calls repeat
                                    // the Skud case's list argument for argument, so editing one
                                    // schedule leaves the other unchanged.
                                    UfosFlockEnemy[1].Start(0 * 1000, 8 * 1000, 1, 32767, new Vector2(0.06f, 0f), 1f, 0.32f);
                                    UfosFlockEnemy[3].Start(5 * 1000, 8 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0f), 1f, 0.32f);
                                    UfosFlockEnemy[2].Start(10 * 1000, 8 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0f), 1f, 0.32f);
                                    UfosFlockEnemy[4].Start(15 * 1000, 8 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0f), 1f, 0.32f);
                                    UfosFlockEnemy[5].Start(20 * 1000, 8 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0f), 1f, 0.32f);

                                    UfosFlockEnemy[6].Start(20 * 1000, 7 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0.015f), 1f, 0.32f);
                                    UfosFlockEnemy[7].Start(25 * 1000, 7 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0.015f), 1f, 0.32f);
                                    UfosFlockEnemy[9].Start(30 * 1000, 7 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0.015f), 1f, 0.32f);
                                    UfosFlockEnemy[10].Start(35 * 1000, 7 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0.015f), 1f, 0.32f);

                                    UfosFlockEnemy[13].Start(40 * 1000, 7 * 1000, 5 * 1000, 32767, new Vector2(0.06f, 0.015f), 1f, 0.32f);
                                    UfosFlockEnemy[15].Start(45 * 1000, 5 * 1000, 5 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.32f);
                                    UfosFlockEnemy[16].Start(50 * 1000, 5 * 1000, 5 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.32f);
                                    UfosFlockEnemy[14].Start(55 * 1000, 5 * 1000, 5 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.32f);
                                    UfosFlockEnemy[2].Start(60 * 1000, 5 * 1000, 5 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.32f);

                                    UfosFlockEnemy[17].Start(20 * 1000, 20 * 1000, 15 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.15f);
                                    UfosFlockEnemy[18].Start(40 * 1000, 20 * 1000, 15 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.15f);
                                    UfosFlockEnemy[20].Start(60 * 1000, 20 * 1000, 15 * 1000, 32767, new Vector2(0.07f, 0.03f), 1f, 0.15f);

                                    UfosFlockEnemy[21].Start(30 * 1000, 10 * 1000, 10 * 1000, 32767, new Vector2(0.05f, 0.08f), 1f, 0.15f);

                                    break;
                                }
                            #endregion
                        }
                        break;
                    }
                        #endregion
                // Any level outside 1 to 10, including 0 and negative values, lands here. The call
                // then amounts to the stop loop alone.
                default:
                    break;
            }


		}
	}
}
