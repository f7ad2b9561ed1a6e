using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Orbitroid.Tests
{
    /// <summary>
    /// The player, the enemies and the bonuses, on a game whose device and content are up.
    /// </summary>
    public class EnemyTests : IDisposable
    {
        static readonly Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 5000), Vector3.Zero, Vector3.Up);
        static readonly Matrix projection = Matrix.CreatePerspectiveFieldOfView(0.77f, 16f / 9, 1, 100000);
        /// <summary>
        /// Each update advances 16 ms, and the expected positions, scales and times below are
        /// multiples of that step.
        /// </summary>
        static readonly GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

        readonly GameDriver game = new GameDriver();
        readonly SoundBank soundBank;
        readonly Chacacter player;

        public EnemyTests()
        {
            // One frame runs first, before the screen manager's audio objects or the content are
            // read.
            game.Frames(1);
            soundBank = game.ScreenManager.AudioObjects.soundBank;
            player = new Chacacter(game.Game, game.Game.Content, new[] { "Jetboy", "Jetboy_huge" }, null, null, soundBank);
            player.SetFire(game.Game, game.Game.Content, game.Game.GraphicsDevice, "Shot_01", "Shot_02", "Shot_03", 24, null, null);
            // The player starts on a 1900-radius orbit around the origin, at (0, 0, 1900).
            player.SetPlanetTarget(Vector3.Zero, 1900);
        }

        public void Dispose()
        {
            game.Dispose();
        }

        BaseModel Model(string asset, Vector3 position)
        {
            BaseModel model = new BaseModel(game.Game, game.Game.Content, asset, null, null);
            model.Position = position;
            // Drawing once places the model's collision spheres at the position just set.
            model.Draw(1, view, projection);
            return model;
        }

        [Fact]
        public void PlayerMovesOnItsOrbitAndItsShotsHitTheTarget()
        {
            Assert.Equal(new Vector3(0, 0, 1900), player.Position);
            // A rotation shows up in Position only after UpdateMovement, and the orbit radius
            // stays 1900 through both turns.
            player.RotateAngleX(90);
            player.UpdateMovement(frame);
            Assert.Equal(1900, player.Position.X, 1);
            Assert.Equal(1900, player.Position.Length(), 1);
            player.RotateAngleY(-90);
            player.UpdateMovement(frame);
            Assert.Equal(1900, player.Position.Y, 1);
            // Forward points at the planet centre, so stepping 1900 along it from the player lands
            // on the origin.
            Assert.InRange((player.Position + player.RotationMatrix.Forward * 1900).Length(), 0, 0.01f);

            BaseModel planet = Model("Planetoide", Vector3.Zero);
            player.FireSetUp(FireType.PowerGun, 20, 90, 1, 0, 0.01f, 0, 2);
            player.FireShot();
            BaseModel hit = null;
            // At 90 a step, 40 updates cover 3600, well past the 1900 down to the planet's centre.
            for (int i = 0; i < 40 && !player.FireCollisionTest(planet, ref hit); i++)
            {
                player.UpdateFire(frame);
                // Drawing refreshes the shots' spheres, which the collision test reads.
                player.DrawFire(1, view, projection, game.Game.GraphicsDevice);
            }
            Assert.NotNull(hit);
            // Only the planet mesh the shot struck is flagged; a mesh it missed stays false.
            Assert.True(planet.CollisionData.MeshCollide[planet.GetMeshIndex("Zolla_16")]);
            Assert.False(planet.CollisionData.MeshCollide[planet.GetMeshIndex("Zolla_11")]);
            Assert.Equal(1, player.FireHitPower);
        }

        [Fact]
        public void GunFiresAShotAPressWhileFewerThanItsMostFlyAndTheShotsGrow()
        {
            player.FireSetUp(FireType.MassiveGun, 20, 40, 1, 0, 0.008f, 0.25f, 2);
            player.FireShot();
            for (int i = 0; i < 10; i++)
                player.UpdateFire(frame);

            // modelFire holds one shot array per gun. Index 1 is read after MassiveGun is set up,
            // and index 0 is read further down for PowerGun.
            BaseModel[] shots = Array.FindAll(GameDriver.Field<BaseModel[][]>(player, "modelFire")[1], s => s.active);
            Assert.Equal(2, shots.Length);
            // 0.008 growth per ms over ten 16 ms updates: 1 + 1.28 = 2.28.
            Assert.Equal(1 + 0.008f * 16 * 10, shots[0].Scale, 3);
            // 40 a step for 10 steps puts the first shot at z 1500. The second left two updates
            // later, so it is at 1900 - 320 = 1580.
            Assert.Equal(new Vector3(0, 0, 1900 - 40 * 10), shots[0].Position);
            Assert.Equal(new Vector3(0, 0, 1900 - 40 * 8), shots[1].Position);
        }

        [Fact]
        public void PowerupFiresThePrimaryGunAtLeastThreeTimesAsOften()
        {
            // Player is a private field of the running gameplay screen, reached through
            // reflection.
            Chacacter jetboy = GameDriver.Field<Chacacter>(game.Play(), "Player");
            game.Frames(200);
            int plain = ShotsWhileQIsHeld(jetboy);
            jetboy.WeaponPowerup = true;
            Assert.InRange(ShotsWhileQIsHeld(jetboy), 3 * plain, 1000);
        }

        /// <summary>Holds Keys.Q for 120 frames and counts the PowerGun shots that leave: a shot is new when its slot was idle or it shrank.</summary>
        int ShotsWhileQIsHeld(Chacacter jetboy)
        {
            BaseModel[] shots = GameDriver.Field<BaseModel[][]>(jetboy, "modelFire")[0];
            float[] scale = new float[shots.Length];
            int fired = 0;
            // The loop below runs until the held key's 120 frames have drained from the queue.
            InputQueue.Enqueue("Keys.Q 120");
            while (InputQueue.Pending)
            {
                game.Game.RunOneFrame();
                for (int i = 0; i < shots.Length; i++)
                {
                    // A slot that was idle (stored 0), or whose shot shrank, was launched again
                    // during this frame.
                    if (shots[i].active && (scale[i] == 0 || shots[i].Scale < scale[i]))
                        fired++;
                    // Idle slots store 0, so their next activation counts.
                    scale[i] = shots[i].active ? shots[i].Scale : 0;
                }
            }
            return fired;
        }

        [Fact]
        public void MineLaunchesWarnsAndExplodesUnlessShotBefore()
        {
            MineEnemy mines = new MineEnemy(game.Game, game.Game.Content, game.Game.GraphicsDevice, "Mina", null, player, soundBank);
            mines.Drop(new Vector3(0, 0, 1000), Vector3.Up, 10000, 3000, 0.1f);
            mines.Update(frame, player);
            // The mine is checked as active only after these two updates.
            mines.Update(frame, player);
            MineData mine = mines.arrayMineData[0];
            Assert.True(mine.mine.Active);

            int frames = 0;
            while (!mines.arrayMineData[0].warning.Visible && frames++ < 300)
                mines.Update(frame, player);
            Assert.Equal(1, mine.mine.State);
            // The frame count keeps running from the wait for the warning, so it covers the whole
            // fuse.
            while (mine.mine.State < 3 && frames++ < 600)
                mines.Update(frame, player);
            Assert.True(mines.arrayMineData[0].cueWarning.IsPlaying);
            Assert.False(mine.mine.Visible);
            Assert.True(mine.explosion.Visible);
            // 16 ms per update lands the explosion near the 3000 passed to Drop.
            Assert.InRange(frames * 16, 2900, 3300);

            mines.Update(frame, player);
            // A hit during the explosion leaves the explosion showing.
            mines.Hit(0);
            Assert.True(mine.explosion.Visible);

            mines.Reset();
            // This drop's mine is checked in slot 1, while slot 0's mine is still running.
            mines.Drop(new Vector3(0, 0, 1000), Vector3.Up, 10, 3000, 0.1f);
            for (int i = 0; i < 60; i++)
                mines.Update(frame, player);
            // Shooting a mine hides both the mine and its warning.
            mines.Hit(1);
            Assert.False(mines.arrayMineData[1].mine.Visible);
            Assert.False(mines.arrayMineData[1].warning.Visible);
            mines.Reset();
            for (int i = 0; i < 20; i++)
                mines.Update(frame, player);
            Assert.False(mines.arrayMineData[1].mine.Active);

            // a mine launched again in its slot warns again
            Cue firstWarning = mines.arrayMineData[0].cueWarning;
            // Slot 0 must finish before the new drop can reuse it.
            for (frames = 0; mines.arrayMineData[0].mine.Active && frames < 300; frames++)
                mines.Update(frame, player);
            mines.Drop(new Vector3(0, 0, 1000), Vector3.Up, 10000, 3000, 0.1f);
            // Each launch gets its own warning cue, so the loop waits until a cue other than the
            // first one appears.
            for (frames = 0; (mines.arrayMineData[0].cueWarning == null || mines.arrayMineData[0].cueWarning == firstWarning) && frames < 300; frames++)
                mines.Update(frame, player);
            Assert.True(mines.arrayMineData[0].cueWarning.IsPlaying);
            Assert.NotSame(firstWarning, mines.arrayMineData[0].cueWarning);
        }

        [Fact]
        public void RubbleTakesHitsAfterItsDelayAndDiesByItsEnergy()
        {
            Rubbles rubbles = new Rubbles(game.Game, game.Game.Content, game.Game.GraphicsDevice, null, 2000);
            // Ten rubbles are started. None can be hit until 60 updates (960 ms) have passed.
            rubbles.Start(Vector3.Zero, Vector3.Up, Matrix.Identity, 0.01f, 0.01f, false, 10, 1);
            Assert.Equal(10, rubbles.GetNumRubbles());
            Assert.False(rubbles.Hitable());
            for (int i = 0; i < 60; i++)
                rubbles.Update(frame);
            Assert.True(rubbles.Hitable());

            // Rubbles differ in energy: 0 has 40 and 9 has 2, so two hits finish rubble 9 and
            // leave its neighbour standing.
            Assert.Equal(40, rubbles.GetEnergy(0));
            Assert.Equal(2, rubbles.GetEnergy(9));
            rubbles.Hit(9, player);
            Assert.True(rubbles.GetBaseModel(9).Visible);
            rubbles.Hit(9, player);
            Assert.Equal(0, rubbles.GetEnergy(9));
            Assert.False(rubbles.GetBaseModel(9).Visible);
            Assert.True(rubbles.GetBaseModel(8).Visible);
        }

        [Fact]
        public void BonusesNearThePlayerPayWhatEachGives()
        {
            Bonus bonus = new Bonus(game.Game, game.Game.Content, game.Game.GraphicsDevice, null, soundBank);
            // Lives are set to 3 so that the extra life bonus is seen as 4.
            player.Life = 3;
            // The bonus is 200 from the player, with one of each kind, and is collected within 300
            // updates.
            bonus.Start(player.Position + new Vector3(0, 0, -200), Vector3.Up, Matrix.Identity, 0.01f, 0.01f, 1, 1, 1, 1, 1, 1, player);
            Assert.True(bonus.Active);
            for (int i = 0; i < 300 && bonus.Active; i++)
                bonus.Update(frame);

            Assert.False(bonus.Active);
            Assert.Equal(2, player.Multiplier);
            Assert.Equal(1, player.BombRecharger);
            Assert.Equal(4, player.Life);
            Assert.Equal(1, player.TimeBonus);
            Assert.True(player.WeaponPowerup);
            Assert.True(player.changedLives && player.changedMultiplier && player.changedPowerup);
            Assert.Equal(550, player.Score);

            // This bonus starts on the far side of the planet from the player, so in 600 updates
            // it pays nothing.
            bonus.Start(new Vector3(0, 0, -1900), Vector3.Down, Matrix.Identity, 0.01f, 0.01f, 5, 0, 0, 0, 0, 0, player);
            for (int i = 0; i < 600 && bonus.Active; i++)
                bonus.Update(frame);
            Assert.Equal(550, player.Score);
        }

        List<BaseModel> Planet()
        {
            return new List<BaseModel> { Model("Planetoide", Vector3.Zero), Model("Planetoide_mantle", Vector3.Zero), Model("Planetoide_core", Vector3.Zero) };
        }

        [Fact]
        public void FallingRockLandsOnAPlateOrDiesWhenShot()
        {
            List<BaseModel> planet = Planet();
            FallObject rock = new FallObject(game.Game, game.Game.Content, "Fall_Object", eFallObjectType.Zolla, 3, planet,
                                             game.Game.GraphicsDevice, null, player, soundBank);
            rock.Start(1, 0.001f);
            int plate = -1;
            for (int i = 0; i < 300 && plate < 0; i++)
            {
                rock.Update(frame, out plate);
                rock.Draw(view, projection, Vector3.Zero);
            }
            // The rock ends between 700 and 1150 from the centre, on a plate that is a Zolla_ mesh
            // of the first planet part.
            Assert.InRange(rock.GetBaseModel().Position.Length(), 700, 1150);
            Assert.StartsWith("Zolla_", planet[0].GetMeshName(plate));

            Assert.Equal("Target_Fall_Object", rock.GetTargetViewfinderModel().GetAssetName());
            rock.Start(1, 0.001f);
            // Four hits kill the rock. The next update reports no plate (-1).
            for (int i = 0; i < 4; i++)
                rock.Hit(player);
            rock.Update(frame, out plate);
            Assert.False(rock.GetBaseModel().active);
            Assert.Equal(-1, plate);
        }

        [Fact]
        public void UfoFlockFliesFiresAndIsKilledPerfectly()
        {
            BaseModel planet = Model("Planetoide", Vector3.Zero);
            Ufos flock = new Ufos(game.Game, game.Game.Content, game.Game.GraphicsDevice, "Ufo", "Ufo_Shot_01", null, 3, player, soundBank);
            flock.SetPlanetoide(planet);
            flock.SetTarget(player);
            flock.OrbitRay = 1000;
            flock.WeaponEquipmentFire = true;
            flock.SetFire(1000, 500, 100, 20, 1, 0.01f);
            flock.Start(0, 10000, 100000, 1, new Vector2(0.02f, 0), 1, 0.01f);

            Func<BaseModel> shotThatHits = () =>
            {
                for (int i = 0; i < 600; i++)
                {
                    flock.Update(frame, player.Position, player);
                    flock.Draw(view, projection, Vector3.Zero);
                    player.Draw(1, view, projection);
                    BaseModel shot = null;
                    if (flock.FireCollisionTest(player, CollisionType.BoundingSphere, ref shot))
                        return shot;
                }
                return null;
            };
            Assert.NotNull(shotThatHits());
            Assert.True(flock.Active());
            // The flock keeps within 50 of the 1000 orbit set above.
            Assert.InRange(flock.GetBaseModel(0).Position.Length(), 950, 1050);

            bool perfect = false;
            // perfect stays false until the last ufo of the flock dies.
            for (int i = 0; i < flock.GetNumUfos(); i++)
            {
                Assert.False(perfect);
                while (!flock.Killed(i))
                    flock.UfoHit(i, out perfect);
            }
            Assert.True(perfect);
            // Once all ufos are dead, the flock goes inactive within 200 updates.
            for (int i = 0; i < 200 && flock.Active(); i++)
                flock.Update(frame, player.Position, player);
            Assert.False(flock.Active());

            // when the shooter is killed, another ufo of the flock fires
            flock.Start(0, 10000, 100000, 1, new Vector2(0.02f, 0), 1, 0.01f);
            Assert.NotNull(shotThatHits());
            // UfoShootingIndex is private and names the ufo now firing.
            int shooter = GameDriver.Field<int>(flock, "UfoShootingIndex");
            while (!flock.Killed(shooter))
                flock.UfoHit(shooter, out perfect);
            // Clearing every shot in flight means the next hit can only come from a new shot.
            foreach (Ufos.UfoData ufo in flock.ufoData)
                foreach (BaseModel shot in ufo.fire.modelFire)
                    shot.active = false;
            Assert.NotNull(shotThatHits());
        }

        [Fact]
        public void BossDiesAfterItsLastWeakPoint()
        {
            BaseModel center = Model("Planetoide_core", Vector3.Zero);
            Boss boss = new Boss(game.Game, game.Game.Content, game.Game.GraphicsDevice, "Boss_01_a", "Boss_01_b", "Boss_01_wp", null,
                                 "Ufo_Shot_01", "Ufo_Shot_01", 800, center, null, soundBank);
            // With 2 energy per weak point, the first hit leaves killed false and the second sets
            // it.
            boss.parameters.weakPointsEnergy = 2;
            boss.SetTarget(player);
            boss.Start();
            BaseModel weakPoints = boss.GetBaseModelPart(2);
            Assert.NotNull(boss.part[0].meshData[boss.GetBaseModelPart(0).GetMeshIndex("fire_linear_01")].fire);

            bool killed = false;
            for (int wp = 0; wp < weakPoints.GetModel().Meshes.Count; wp++)
            {
                Assert.False(boss.GetKilled());
                // The flag selects which weak-point mesh Hit strikes. It is cleared afterwards so
                // the next round hits only the next mesh.
                weakPoints.CollisionData.MeshCollide[wp] = true;
                boss.Hit(2, ref killed, 1, player);
                Assert.False(killed);
                boss.Hit(2, ref killed, 1, player);
                Assert.True(killed);
                Assert.False(weakPoints.GetMeshActive(wp));
                weakPoints.CollisionData.MeshCollide[wp] = false;
            }
            Assert.True(boss.GetKilled());
        }

        [Fact]
        public void LevelSetupArmsAndStartsTheFlocksOfALevelPhase()
        {
            BaseModel planet = Model("Planetoide", Vector3.Zero);
            // Every flock is armed, so each index the phase setup reaches exists.
            Ufos[] flocks = new Ufos[22];
            for (int i = 0; i < flocks.Length; i++)
            {
                flocks[i] = new Ufos(game.Game, game.Game.Content, game.Game.GraphicsDevice, "Ufo", "Ufo_Shot_01", null, 1, player, soundBank);
                flocks[i].SetPlanetoide(planet);
                flocks[i].SetTarget(player);
            }

            new LevelSetup().LevelPhaseSetup(1, eLevelPhase.Skud, flocks);
            Assert.Equal(900, flocks[1].OrbitRay);
            Assert.Equal(200, flocks[4].GetOriginalFlockEnergy());
            foreach (Ufos flock in flocks)
                flock.Update(frame, player.Position, player);
            Assert.True(flocks[1].Active());
            Assert.False(flocks[3].Active());

            // The same flocks are set up again, and the new phase overwrites the orbit and fire
            // type.
            new LevelSetup().LevelPhaseSetup(1, eLevelPhase.Attack, flocks);
            Assert.Equal(800, flocks[1].OrbitRay);
            Assert.Equal(eFireEnemyType.Radial, flocks[4].FireType);

            new LevelSetup().LevelPhaseSetup(10, eLevelPhase.Skud, flocks);
            Assert.Equal(1100, flocks[15].OrbitRay);
            Assert.Equal(1200, flocks[16].OrbitRay);
        }
    }
}
