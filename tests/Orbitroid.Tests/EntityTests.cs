using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Orbitroid.Tests
{
    public class ModelTests
    {
        static readonly Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 5000), Vector3.Zero, Vector3.Up);
        static readonly Matrix projection = Matrix.CreatePerspectiveFieldOfView(0.77f, 16f / 9, 1, 100000);

        static BaseModel Shot(GameDriver game, Vector3 position)
        {
            BaseModel model = new BaseModel(game.Game, game.Game.Content, "Ufo_Shot_01", null, null);
            model.Position = position;
            model.Draw(1, view, projection);
            return model;
        }

        [Fact]
        public void ModelLoadsWithMeshesBonesAndSpheresThatFollowItsPose()
        {
            using (GameDriver game = new GameDriver())
            {
                game.Frames(1);
                BaseModel model = new BaseModel(game.Game, game.Game.Content, "Ufo_Shot_01", null, null);
                Assert.Single(model.GetModel().Meshes);
                Assert.Equal(2, model.GetModel().Bones.Count);
                // Ufo_Shot_01 is one mesh with a 30 sphere and a ±30 box.
                Assert.Equal(30, model.GetModel().Meshes[0].BoundingSphere.Radius, 3);
                Assert.Equal(new Vector3(30, 30, 30), model.GetBoundingBox(0).Max);

                model.Position = new Vector3(100, 0, 0);
                // Scale 2 doubles the sphere to 60. The centre follows the position, whatever the
                // rotation.
                model.Scale = 2;
                model.RotationMatrix = Matrix.CreateRotationY(1);
                model.Draw(1, view, projection);
                Assert.Equal(100, model.GetBoundingSphere(0).Center.X, 3);
                Assert.Equal(60, model.GetBoundingSphere(0).Radius, 3);

                // With no collision type the sphere still follows the pose.
                model.CollisionType = CollisionType.None;
                model.Position = new Vector3(0, 100, 0);
                model.Draw(1, view, projection);
                Assert.Equal(100, model.GetBoundingSphere(0).Center.Y, 3);

                // a bone that turns the mesh turns its whole box
                model.GetModel().Bones[1].Transform = Matrix.CreateRotationY(MathHelper.PiOver4);
                // ContentManager caches by asset name, so a new model of the same asset sees the
                // bone just turned.
                BoundingBox turned = new BaseModel(game.Game, game.Game.Content, "Ufo_Shot_01", null, null).GetBoundingBox(0);
                // A ±30 box turned 45° reaches 30·√2 ≈ 42.43 in z.
                Assert.Equal(-30 * Math.Sqrt(2), turned.Min.Z, 3);
                Assert.Equal(30 * Math.Sqrt(2), turned.Max.Z, 3);
            }
        }

        [Fact]
        public void SpheresCollideOnlyWhenTheyTouchAndRaysFindWhatTheyHit()
        {
            using (GameDriver game = new GameDriver())
            {
                game.Frames(1);
                Collisions collisions = new Collisions();
                BaseModel a = Shot(game, Vector3.Zero);
                // With both radii at 30, centres 59 apart touch (under 60) and 61 apart do not.
                BaseModel b = Shot(game, new Vector3(59, 0, 0));
                BaseModel c = Shot(game, new Vector3(61, 0, 0));

                // A hit flags the touching mesh on both models and records the other model.
                Assert.True(collisions.Check_BS_BS(a, b));
                Assert.True(a.CollisionData.MeshCollide[0]);
                Assert.True(b.CollisionData.MeshCollide[0]);
                Assert.Same(b, a.CollisionObject);

                // A miss clears the flag from the earlier hit.
                Assert.False(collisions.Check_BS_BS(a, c));
                Assert.False(a.CollisionData.MeshCollide[0]);

                // An inactive mesh, or an inactive model, never collides.
                b.SetMeshActive(0, false);
                Assert.False(collisions.Check_BS_BS(a, b));
                b.active = false;
                b.SetMeshActive(0, true);
                Assert.False(collisions.Check_BS_BS(a, b));

                Ray ray = new Ray(new Vector3(61, 0, 1000), Vector3.Forward);
                // The ray from z 1000 meets c's 30 sphere at z 30, so the distance is 970.
                Assert.Equal(970, collisions.RayIntersectsModel(ray, c).Value, 2);
                Assert.Null(collisions.RayIntersectsModel(ray, a));
                // The centres are 100 apart: radii 30 + 71 = 101 overlap, and 30 + 69 = 99 do not.
                Assert.True(collisions.Intersect_BS_BS(c, new BoundingSphere(new Vector3(61, 0, 100), 71)));
                Assert.False(collisions.Intersect_BS_BS(c, new BoundingSphere(new Vector3(61, 0, 100), 69)));

                Vector3 v1, v2, v3;
                Matrix moved = Matrix.CreateTranslation(1000, 0, 0);
                // The mesh test uses the given world matrix, so the mesh is found only around x
                // 1000.
                Assert.True(collisions.RayIntersectsModel(c.GetModel(), moved, new Ray(new Vector3(1000, 0, 1000), Vector3.Forward), out v1, out v2, out v3));
                Assert.InRange(v1.X, 970, 1030);
                Assert.False(collisions.RayIntersectsModel(c.GetModel(), moved, new Ray(new Vector3(0, 0, 1000), Vector3.Forward), out v1, out v2, out v3));
            }
        }

        [Fact]
        public void ResponseStepsBackAndTurnsOnceHoweverManyMeshesTouch()
        {
            using (GameDriver game = new GameDriver())
            {
                game.Frames(1);
                Collisions collisions = new Collisions();
                BaseModel shot = Shot(game, Vector3.Zero);
                // Both response checks must give the same result.
                foreach (Func<BaseModel, BaseModel, bool> response in new Func<BaseModel, BaseModel, bool>[] { collisions.CheckAndResponse, collisions.CheckAndResponseFloorBS_BB })
                {
                    BaseModel balls = new BaseModel(game.Game, game.Game.Content, "Jetboy_huge_balls", null, null);
                    // The radius adjust makes both ball meshes reach the shot.
                    balls.BoundingSphereRadiusAdjust = 3.5f;
                    balls.Draw(1, view, projection);
                    balls.Velocity = new Vector3(0, 0, 5);
                    Assert.True(response(balls, shot));
                    Assert.Equal(new[] { 0, 1 }, new[] { shot.CollisionMeshIndex[0], shot.CollisionMeshIndex[1] });
                    // Starting at the origin, the balls step back one velocity (-5) and reverse it
                    // once, though two meshes touched.
                    Assert.Equal(new Vector3(0, 0, -5), balls.Position);
                    Assert.Equal(new Vector3(0, 0, -5), balls.Velocity);
                }
            }
        }
    }

    public class EnemyShotTests
    {
        static readonly Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 5000), Vector3.Zero, Vector3.Up);
        static readonly Matrix projection = Matrix.CreatePerspectiveFieldOfView(0.77f, 16f / 9, 1, 100000);

        static FireEnemy Fire(GameDriver game, BaseModel target)
        {
            return new FireEnemy(game.Game, game.Game.Content, game.Game.GraphicsDevice, "Ufo_Shot_01", null, null,
                                 target, game.ScreenManager.AudioObjects.soundBank);
        }

        [Fact]
        public void LinearShotMovesTowardItsTargetAndHitsIt()
        {
            using (GameDriver game = new GameDriver())
            {
                game.Frames(1);
                BaseModel target = new BaseModel(game.Game, game.Game.Content, "Ufo_Shot_01", null, null);
                target.Position = new Vector3(0, 0, 1000);
                target.Draw(1, view, projection);
                FireEnemy fire = Fire(game, target);
                fire.SetUp(200, 20, 1, 0, 0, 0.01f, 1);
                fire.Shot(Vector3.Zero, Vector3.Backward);

                GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
                BaseModel hit = null;
                int frames = 0;
                // A negative timer lets the shot leave on the next update.
                fire.FireTimer = TimeSpan.FromMilliseconds(-1);
                while (!fire.CollisionTest(target, CollisionType.BoundingSphere, ref hit) && frames++ < 100)
                {
                    fire.UpdateFire(frame);
                    fire.Draw(1, view, projection, game.Game.GraphicsDevice);
                }

                Assert.NotNull(hit);
                Assert.InRange(hit.Position.Z, 900, 1000);
                Assert.Equal(0, hit.Position.X, 3);
                Assert.Equal((int)eEntityState.NOT_ACTIVE, hit.State);
                // The two 30 spheres meet after the shot covers about 940 of the 1000.
                Assert.InRange(frames, 45, 50);
            }
        }

        [Fact]
        public void TimedShotFiresUnlessAnObstacleStandsBeforeTheTarget()
        {
            using (GameDriver game = new GameDriver())
            {
                game.Frames(1);
                BaseModel target = new BaseModel(game.Game, game.Game.Content, "Ufo_Shot_01", null, null);
                target.Position = new Vector3(0, 0, 1000);
                BaseModel obstacle = new BaseModel(game.Game, game.Game.Content, "Ufo_Shot_01", null, null);
                FireEnemy fire = Fire(game, target);
                fire.ActivationDuration = 1000;
                GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
                // At z 500 the obstacle stands before the target at 1000 and blocks the shot. At
                // 1500 it stands behind the target.
                foreach (float z in new[] { 500f, 1500f })
                {
                    obstacle.Position = new Vector3(0, 0, z);
                    obstacle.Draw(1, view, projection);
                    fire.UpdateTimedShot(frame, new List<BaseModel> { obstacle });
                    fire.FireTimer = TimeSpan.FromMilliseconds(-1);
                    fire.UpdateFire(frame);
                    Assert.Equal(z > 1000 ? 1 : 0, fire.GetShotsActive());
                }
            }
        }

        [Fact]
        public void RadialVolleyFiresNumPointsShots()
        {
            using (GameDriver game = new GameDriver())
            {
                game.Frames(1);
                FireEnemy fire = Fire(game, null);
                fire.FireType = eFireEnemyType.Radial;
                fire.radial.numPoints = 20;
                fire.FireTimer = TimeSpan.FromMilliseconds(-1);
                fire.Shot(Vector3.Zero, Vector3.Backward);
                fire.UpdateFire(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));

                // One update fires all numPoints shots, each moving at the fire's Velocity.
                Assert.Equal(20, fire.GetShotsActive());
                foreach (BaseModel shot in fire.modelFire)
                    if (shot.active)
                        Assert.Equal(fire.Velocity, shot.Velocity.Length(), 2);
            }
        }
    }

    public class ParticleTests
    {
        [Fact]
        public void ParticlesLoadTheirSettingsAndRetireAfterTheirDuration()
        {
            using (GameDriver game = new GameDriver())
            {
                game.Frames(1);
                ParticleSystem particles = new ParticleSystem(game.Game, game.Game.Content, "ParticleEffects/Particles_Explosion_Small");
                // Adding the system to Components lets game frames age its particles.
                game.Game.Components.Add(particles);
                for (int i = 0; i < 5; i++)
                    particles.AddParticle(Vector3.Zero, Vector3.Up, Matrix.Identity);
                Assert.Equal(5, particles.ActiveParticles);

                // A particle lives between 55 and 65 frames.
                game.Frames(55);
                Assert.Equal(5, particles.ActiveParticles);
                game.Frames(10);
                Assert.Equal(0, particles.ActiveParticles);

                // 30 per second over one second, allowing one fewer from rounding.
                ParticleEmitter emitter = new ParticleEmitter(particles, 30, Vector3.Zero);
                emitter.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)), new Vector3(0, 0, 100), Matrix.Identity);
                Assert.InRange(particles.ActiveParticles, 29, 30);
            }
        }
    }
}
