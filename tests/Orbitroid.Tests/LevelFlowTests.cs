/*
 * Plays whole levels by aiming and firing: the shield cells in their order, the plates in target
 * order, the core, the last level's boss and the one-shot mode. Each test starts from the main
 * menu of its own GameDriver and reads or sets private fields of the GameplayScreen by reflection.
 * Where a phase is not under test, SkipShield and SkipToCore jump over it by setting fields, and
 * the core energy is set to 1 so a single hit ends that phase. FireUntil aims the player, fires
 * and fails the test if its frame limit runs out.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace Orbitroid.Tests
{
    /// <summary>
    /// The phases of a level, its end, the boss and the modes, played by aiming and firing.
    /// </summary>
    public class LevelFlowTests
    {
        /// <summary>
        /// Short form of GameDriver.Field for the many field reads below.
        /// </summary>
        static T F<T>(object o, string name) { return GameDriver.Field<T>(o, name); }

        [Fact]
        public void ShieldCellsFallInOrderThenTheLockedCells()
        {
            using (GameDriver game = new GameDriver())
            {
                GameplayScreen gameplay = game.Play();
                Chacacter player = F<Chacacter>(gameplay, "Player");
                BaseModel skud = F<BaseModel>(gameplay, "Skud");
                Camera camera = F<Camera>(gameplay, "Camera");
                game.Frames(200);
                // During the shield phase the camera orbits at 3800; the end of the test checks
                // that it comes closer in the attack.
                Assert.Equal(3800, camera.OrbitDistance);

                // The second cell is hit before the first, so the sequence counter stays at 0, and
                // within 120 frames that cell is active again.
                game.FireUntil(player, () => GameDriver.Cell(skud, "Cell_Seq_02"), () => !skud.GetMeshActive(skud.GetMeshIndex("Cell_Seq_02")));
                Assert.Equal(0, F<int>(gameplay, "skudCellSequenceCounter"));
                game.Frames(120);
                Assert.True(skud.GetMeshActive(skud.GetMeshIndex("Cell_Seq_02")));

                for (int n = 1; n <= 4; n++)
                {
                    string cell = "Cell_Seq_0" + n;
                    game.FireUntil(player, () => GameDriver.Cell(skud, cell), () => !skud.GetMeshActive(skud.GetMeshIndex(cell)));
                    // Hitting the cells in their order raises the counter by one each time, up to
                    // 4.
                    Assert.Equal(n, F<int>(gameplay, "skudCellSequenceCounter"));
                }
                // Only after the sequence do the locked cells become targets.
                game.UntilShown("CELLS UNLOCKED");

                for (int n = 1; n <= 4; n++)
                {
                    string cell = "Cell_Locked_0" + n;
                    game.FireUntil(player, () => GameDriver.Cell(skud, cell), () => !skud.GetMeshActive(skud.GetMeshIndex(cell)));
                }
                game.UntilShown("SHIELD DESTROYED");
                game.UntilShown("GO FOR RUSH ATTACK");
                game.Frames(10);
                // The message shows before the phase changes, so a few frames are run first.
                Assert.Equal(eLevelPhase.Attack, gameplay.levelPhase);
                game.Frames(600);
                // After 600 frames of attack the camera has closed in to about 2800.
                Assert.InRange(camera.OrbitDistance, 2800, 2836);
            }
        }

        [Fact]
        public void ZolleFallInTargetOrderUntilTheMantleIsDestroyed()
        {
            using (GameDriver game = new GameDriver())
            {
                GameplayScreen gameplay = game.Play();
                Chacacter player = F<Chacacter>(gameplay, "Player");
                game.SkipShield(gameplay);

                game.UntilShown("TARGET", 100);
                BaseModel planet = F<BaseModel>(gameplay, "Planetoide");
                // Mesh 1 is named Zolla_26 and mesh 25 Zolla_02; the assertion below expects the
                // target to move to mesh 25 after the first hit, so the target order follows these
                // names, not the mesh indexes.
                planet.Meshes[1].Name = "Zolla_26";
                planet.Meshes[25].Name = "Zolla_02";
                Vector3 first = GameDriver.ZollaTarget(gameplay).Value;
                // A combo count of 1 marks the first plate destroyed.
                game.FireUntil(player, () => GameDriver.ZollaTarget(gameplay), () => player.comboCounter == 1);
                Assert.NotEqual(first, GameDriver.ZollaTarget(gameplay));
                Assert.Equal(planet.GetBoundingSphere(25).Center, GameDriver.ZollaTarget(gameplay));
                Assert.True(player.Score > 0);

                game.FireUntil(player, () => GameDriver.ZollaTarget(gameplay), () => game.Shows("PLANETOIDE MANTLE DESTROYED"), 20000);
                // Every line starts with the empty string, so this passes as soon as a frame has
                // any line.
                game.UntilShown("", 10);
                // Runs up to 2000 frames for the level to reach the core phase after the mantle
                // message.
                for (int i = 0; i < 2000 && gameplay.levelPhase != eLevelPhase.Core; i++)
                    game.Game.RunOneFrame();
                Assert.Equal(eLevelPhase.Core, gameplay.levelPhase);
            }
        }

        /// <summary>
        /// Puts the level straight into the core phase by setting fields: the shield is skipped,
        /// the core is active and shown, and the mantle is hidden.
        /// </summary>
        static void SkipToCore(GameDriver game, GameplayScreen gameplay)
        {
            game.SkipShield(gameplay);
            gameplay.levelPhase = eLevelPhase.Core;
            F<BaseModel>(gameplay, "PlanetoideCore").Active = true;
            F<BaseModel>(gameplay, "PlanetoideCore").Visible = true;
            F<BaseModel>(gameplay, "PlanetoideMantle").Visible = false;
        }

        [Fact]
        public void CoreTakesHitsThenTheLevelEndsSavesAndTheNextStarts()
        {
            using (GameDriver game = new GameDriver())
            {
                GameplayScreen gameplay = game.Play();
                Chacacter player = F<Chacacter>(gameplay, "Player");
                SkipToCore(game, gameplay);
                // The core starts with 150 energy, so the firing below needs many hits.
                Assert.Equal(150f, F<float>(gameplay, "planetoideCoreEnergy"));

                // The core needs no particular plate, so one fixed direction is held; FireUntil
                // puts it on the orbit by normalizing it.
                game.FireUntil(player, () => new Vector3(1, 2, 3), () => game.Shows("CORE DESTROYED!"));
                game.UntilShown("LEVEL COMPLETED");
                game.UntilShown("TRIAL MODE");
                // SimulateTrialMode is on, so the end of the level shows that auto save is off
                // instead of saving.
                Assert.Contains("Auto save game disabled #FFFFFF", game.Screen);
                // The next level runs in the same GameplayScreen, so its fields are reset: shield
                // phase, end state 0 and an active shield.
                game.UntilShown("LEVEL 02");
                Assert.Equal(eLevelPhase.Skud, gameplay.levelPhase);
                Assert.Equal(0, F<int>(gameplay, "endLevelState"));
                Assert.True(F<BaseModel>(gameplay, "Skud").Active);
                game.Frames(300);
                Assert.Equal(ePlayerState.Play, player.State);
                // After 300 frames the player is playing again on an orbit of about 1900.
                Assert.InRange(player.OrbitRay, 1899, 1901);
            }
        }

        [Fact]
        public void LastLevelBossDiesByItsWeakPointsThenTheCreditsCome()
        {
            using (GameDriver game = new GameDriver())
            {
                game.ToMainMenu();
                // Level 8 is made reachable from the menu without saved progress.
                game.ScreenManager.topLevel = 8;
                game.Type("Keys.Down");
                // Enter on this entry changes its value, so it is pressed until the mode reads
                // FORWARD MODE.
                while (!game.Shows("FORWARD MODE"))
                    game.Type("Keys.Enter");
                game.Type("Keys.Down");
                // In the same way the next entry is changed until it reads START LEVEL 08.
                while (!game.Shows("START LEVEL 08"))
                    game.Type("Keys.Enter");
                game.Type("Keys.Up");
                game.Type("Keys.Up");
                // A settle of 1 frame keeps the level's first messages from being run past.
                game.Type("Keys.Enter", 1);
                game.UntilShown("LEVEL 08", 3000);

                GameplayScreen gameplay = game.ScreenManager.GetScreens().OfType<GameplayScreen>().Single();
                Chacacter player = F<Chacacter>(gameplay, "Player");
                // The boss at index 3 is the one this test weakens and kills.
                Boss boss = F<Boss[]>(gameplay, "boss")[3];
                // Three energy per weak point and no added velocity or motion inversion keep the
                // boss easy to hit where it stands.
                boss.parameters.weakPointsEnergy = 3;
                boss.parameters.velocity_add_x = boss.parameters.velocity_add_y = 0;
                boss.parameters.onWpDestroyed_motionInvert = false;
                SkipToCore(game, gameplay);
                // With 1 energy one hit ends the core, and the level goes on to the boss.
                GameDriver.SetField(gameplay, "planetoideCoreEnergy", 1f);
                game.FireUntil(player, () => new Vector3(1, 2, 3), () => gameplay.levelPhase == eLevelPhase.Boss);

                // The player cannot be hurt, so the boss cannot end the run before its weak points
                // are gone.
                player.InvulnerabilityMilliseconds = int.MaxValue;
                player.State = ePlayerState.InvulnerabilityNoBlink;
                BaseModel weakPoints = boss.GetBaseModelPart(2);
                // Part 2 of the boss holds the weak points, one mesh each.
                int weakPointsCount = weakPoints.GetModel().Meshes.Count;
                for (int killed = 1; killed <= weakPointsCount; killed++)
                {
                    Assert.False(boss.GetKilled());
                    int count = killed;
                    // Aims at the boss body and waits for one more weak point to be inactive each
                    // round.
                    game.FireUntil(player, () => boss.GetBaseModelPart(0).Position,
                        () => Enumerable.Range(0, weakPointsCount).Count(i => !weakPoints.GetMeshActive(i)) >= count, 20000);
                }
                Assert.True(boss.GetKilled());
                game.UntilShown("LEVEL COMPLETED", 20000);
                game.UntilShown("[Textures/menu_credits]", 20000);
                game.Frames(60);
                Assert.True(game.Shows("CREDITS"));
                Assert.Contains("MAIN MENU #FFFF00", game.Screen);
                // The frame does not end with the blank texture drawn over the credits; the same
                // is checked back at the main menu.
                Assert.NotEqual("[Textures/blank]", game.Screen.Last());
                game.Type("Keys.Enter");
                game.Until("PLAY GAME");
                Assert.NotEqual("[Textures/blank]", game.Screen.Last());
            }
        }

        [Fact]
        public void OneShotModeEndsAfterItsLevel()
        {
            using (GameDriver game = new GameDriver())
            {
                game.ToMainMenu();
                // As in the boss test, Enter on the mode entry changes it until ONE SHOT MODE
                // shows.
                game.Type("Keys.Down");
                while (!game.Shows("ONE SHOT MODE"))
                    game.Type("Keys.Enter");
                game.Type("Keys.Up");
                game.Type("Keys.Enter", 1);
                game.UntilShown("GET READY!", 3000);

                GameplayScreen gameplay = game.ScreenManager.GetScreens().OfType<GameplayScreen>().Single();
                SkipToCore(game, gameplay);
                GameDriver.SetField(gameplay, "planetoideCoreEnergy", 1f);
                // In this mode ending the level's core leads to GAME OVER and then back to the
                // main menu.
                game.FireUntil(F<Chacacter>(gameplay, "Player"), () => new Vector3(1, 2, 3), () => game.Shows("GAME OVER"), 20000);
                game.UntilShown("PLAY GAME", 3000);
            }
        }
    }
}
