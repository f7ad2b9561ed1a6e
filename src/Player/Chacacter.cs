using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// The guns of the player: each fires its own shot model.
    /// </summary>
    public enum FireType
    {
        PowerGun,
        MassiveGun,
        UltraGun
    }

    /// <summary>
    /// The state of the player.
    /// </summary>
    public enum ePlayerState
    {
        Play,
        Invulnerability,
        InvulnerabilityNoBlink,
        KilledPause
    }

    /// <summary>
    /// The player, Jetboy: it orbits the planet at OrbitRay, facing it, fires its guns toward it,
    /// and keeps the score, multiplier, lives, continues, bombs and combo.
    /// </summary>
    public class Chacacter : BaseModel
    {
        #region Fields

        Model[] models;
        int modelTypeIndex;

        Vector3 planetTarget;
        Matrix orbitRotation = Matrix.Identity;

        /// <summary>
        /// This hides BaseModel.State, so code that holds the player as a BaseModel sees the other
        /// field.
        /// </summary>
        public new ePlayerState State;
        public double InvulnerabilityMilliseconds;
        public float OrbitRay;
        public float MotionBlendAmount;

        public int Score;
        public int Multiplier = 1;
        public int Life;
        public int Continue;
        public int Bomb;
        public int BombRecharger;
        public int TimeBonus;
        public int comboCounter;

        public bool WeaponPowerup;
        public bool changedScore;
        public bool changedMultiplier;
        public bool changedLives;
        public bool changedBombs;
        public bool changedPowerup;

        public bool press_fire;
        public bool press_move;

        // the guns: a pool of shots per gun
        public int maxProjectiles;
        public int FireHitPower = 1;
        BaseModel[][] modelFire;
        Collisions fireCollisionTest = new Collisions();
        FireType fireType;
        TimeSpan fireTimer;
        double fireFrequency;
        float fireVelocity;
        float fireBoundingRadiusAdjust = 1;
        float fireOffset;
        float fireScalingFactor;
        float fireSpinVel;
        int fireMaxShots = 1;
        const float fireShotMaxDistance = 4000;

        const int bombRechargesForBomb = 5;
        const int maxBombs = 3;

        #endregion

        public Chacacter(Game game, ContentManager content, string[] models_name,
                         BoundingSphereRenderer bs, BoundingBoxRenderer bb, SoundBank sound_bank)
            : base(game, content, models_name[0], bs, bb)
        {
            models = new Model[models_name.Length];
            // Every name is loaded with the _contentPath prefix. models_name[0] also goes to the
            // base, so it must not be empty.
            for (int i = 0; i < models_name.Length; i++)
                models[i] = content.Load<Model>(_contentPath + models_name[i]);
        }

        /// <summary>
        /// 0 is Jetboy, 1 is Jetboy huge.
        /// </summary>
        public int ModelTypeIndex
        {
            get { return modelTypeIndex; }
            set
            {
                modelTypeIndex = value;
                // transforms must hold one matrix per bone of the new model.
                _model = models[value];
                _model.CopyAbsoluteBoneTransformsTo(transforms);
            }
        }

        #region Orbit

        public void SetPlanetTarget(Vector3 planet_position, float orbit)
        {
            planetTarget = planet_position;
            OrbitRay = orbit;
            // A blend of 1 puts the player on the orbit at once.
            UpdateOrbitPosition(1);
        }

        /// <summary>
        /// Moves around the planet, to the side, by degrees.
        /// </summary>
        public void RotateAngleX(float degrees)
        {
            // The new rotation is applied before the old one, so the turn is about the player's
            // own current axes.
            orbitRotation = Matrix.CreateRotationY(MathHelper.ToRadians(degrees)) * orbitRotation;
            press_move = true;
        }

        /// <summary>
        /// Moves around the planet, up or down, by degrees.
        /// </summary>
        public void RotateAngleY(float degrees)
        {
            orbitRotation = Matrix.CreateRotationX(MathHelper.ToRadians(degrees)) * orbitRotation;
            press_move = true;
        }

        public void UpdateMovement(GameTime gameTime)
        {
            float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // MotionBlendAmount is in ms. With 100 and a 16 ms frame, the player moves 0.16 of the
            // way; with 0 or less it snaps.
            UpdateOrbitPosition(MotionBlendAmount > 0 ? Math.Min(1, ms / MotionBlendAmount) : 1);
            press_move = false;
        }

        /// <summary>
        /// The player stands on its orbit, facing the planet; it moves there by the blend amount.
        /// </summary>
        void UpdateOrbitPosition(float blend)
        {
            // The player sits OrbitRay along the rotated +Z axis from the planet, so
            // RotationMatrix.Forward points at the planet, which is where the shots go.
            Vector3 orbitPosition = planetTarget + Vector3.Transform(Vector3.Backward * OrbitRay, orbitRotation);

            Position = Vector3.Lerp(Position, orbitPosition, blend);
            RotationMatrix = orbitRotation;
        }

        #endregion

        /// <summary>
        /// The changes of the counters have been shown for a frame; bomb recharges make a giga bomb.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            base.Update();

            // Each flag is true for one Update only.
            changedScore = changedMultiplier = changedLives = changedBombs = changedPowerup = false;

            // At most one bomb is added per Update. With 12 recharges and 1 bomb, this gives 7 and
            // 2 bombs, then 2 and 3 on the next Update. At maxBombs the recharges keep building.
            if (BombRecharger >= bombRechargesForBomb && Bomb < maxBombs)
            {
                BombRecharger -= bombRechargesForBomb;
                Bomb++;
                changedBombs = true;
            }

            if (InvulnerabilityMilliseconds > 0)
                InvulnerabilityMilliseconds = Math.Max(0, InvulnerabilityMilliseconds - gameTime.ElapsedGameTime.TotalMilliseconds);
        }

        #region Fire

        /// <summary>
        /// Loads the shots of the three guns: a pool of max_shots for each.
        /// </summary>
        public void SetFire(Game game, ContentManager content, GraphicsDevice graphics_device,
                            string shot_power, string shot_massive, string shot_ultra, int max_shots,
                            BoundingSphereRenderer bs, BoundingBoxRenderer bb)
        {
            string[] shots = { shot_power, shot_massive, shot_ultra };

            maxProjectiles = max_shots;
            // The pools are indexed by FireType, so shots must list the guns in the enum's order.
            modelFire = new BaseModel[shots.Length][];
            for (int t = 0; t < shots.Length; t++)
            {
                modelFire[t] = new BaseModel[max_shots];
                for (int i = 0; i < max_shots; i++)
                {
                    modelFire[t][i] = new BaseModel(game, content, shots[t], bs, bb);
                    modelFire[t][i].active = false;
                    modelFire[t][i].visible = false;
                }
            }
        }

        /// <summary>
        /// Chooses the gun and how it fires: a shot every frequency ms while fewer than max_shots of it fly,
        /// at a velocity per frame, growing by scaling per ms and spinning by spin per ms.
        /// </summary>
        public void FireSetUp(FireType type, double frequency, float velocity, float bounding_radius_adjust,
                              float offset, float scaling, float spin_vel, int max_shots)
        {
            fireType = type;
            fireFrequency = frequency;
            fireVelocity = velocity;
            fireBoundingRadiusAdjust = bounding_radius_adjust;
            fireOffset = offset;
            fireSpinVel = spin_vel;
            fireScalingFactor = scaling;
            // Fewer than one shot in flight is raised to one.
            fireMaxShots = Math.Max(1, max_shots);
            // PowerGun hits for 1, MassiveGun for 2, UltraGun for 3.
            FireHitPower = (int)type + 1;
        }

        public void FireShot()
        {
            press_fire = true;
        }

        public void FireReset()
        {
            press_fire = false;
        }

        public void UpdateFire(GameTime gameTime)
        {
            float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            BaseModel[] shots = modelFire[(int)fireType];

            // The timer keeps running down while fire is not pressed, so the first press fires at
            // once.
            fireTimer -= gameTime.ElapsedGameTime;
            if (press_fire && fireTimer <= TimeSpan.Zero && State != ePlayerState.KilledPause)
            {
                // The timer restarts even when no shot is free, so a full pool does not raise the
                // rate of fire.
                fireTimer = TimeSpan.FromMilliseconds(fireFrequency);

                // one shot from the player, while fewer than fireMaxShots of this gun fly
                int i = Array.FindIndex(shots, s => !s.active);
                // Only this gun's shots count, and the pool size is a cap as well.
                if (i >= 0 && Array.FindAll(shots, s => s.active).Length < fireMaxShots)
                {
                    shots[i].active = true;
                    shots[i].visible = true;
                    shots[i].State = (int)eEntityState.ACTIVE;
                    shots[i].alpha = 1;
                    shots[i].Scale = 1;
                    shots[i].BoundingSphereRadiusAdjust = fireBoundingRadiusAdjust;
                    shots[i].CollisionType = CollisionType.BoundingSphere;
                    // Velocity is per frame, not scaled by elapsed time.
                    shots[i].Velocity = RotationMatrix.Forward * fireVelocity;
                    shots[i].Position = Position + RotationMatrix.Forward * fireOffset;
                    shots[i].RotationMatrix = RotationMatrix;
                }
            }

            // Every pool moves, so shots of a gun that was switched away keep flying. Growth and
            // spin use the current gun's settings for all of them.
            foreach (BaseModel[] gun in modelFire)
            {
                foreach (BaseModel shot in gun)
                {
                    if (!shot.active)
                        continue;

                    shot.Position += shot.Velocity;
                    shot.Scale += fireScalingFactor * ms;
                    shot.RotationMatrix = Matrix.CreateRotationZ(fireSpinVel * ms) * shot.RotationMatrix;

                    // Distance is measured from the planet, not from the player.
                    if (Vector3.Distance(shot.Position, planetTarget) > fireShotMaxDistance)
                    {
                        shot.active = false;
                        shot.visible = false;
                        shot.State = (int)eEntityState.NOT_ACTIVE;
                    }
                }
            }
        }

        /// <summary>
        /// True when a shot hits the target: the shot goes off and is handed back, and the
        /// target's CollisionData marks the meshes hit.
        /// </summary>
        public bool FireCollisionTest(BaseModel target, ref BaseModel shot_collide)
        {
            foreach (BaseModel[] gun in modelFire)
            {
                foreach (BaseModel shot in gun)
                {
                    // Each call removes at most one shot, the first that hits.
                    if (shot.active && fireCollisionTest.Check_BS_BS(shot, target))
                    {
                        shot.active = false;
                        shot.visible = false;
                        shot.State = (int)eEntityState.NOT_ACTIVE;
                        shot_collide = shot;
                        return true;
                    }
                }
            }

            shot_collide = null;
            return false;
        }

        public void DrawFire(float aspect_ratio, Matrix view, Matrix projection, GraphicsDevice graphicsDevice)
        {
            graphicsDevice.RenderState.AlphaBlendEnable = true;
            graphicsDevice.RenderState.DepthBufferWriteEnable = false;
            graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            // Shots blend additively. They write no depth, so they never hide one another.
            graphicsDevice.RenderState.DestinationBlend = Blend.One;

            foreach (BaseModel[] gun in modelFire)
                foreach (BaseModel shot in gun)
                    if (shot.active)
                        shot.Draw(aspect_ratio, view, projection);

            // These are the opaque defaults that NormalMap.EndAlpha also sets.
            graphicsDevice.RenderState.AlphaBlendEnable = false;
            graphicsDevice.RenderState.DepthBufferWriteEnable = true;
            graphicsDevice.RenderState.SourceBlend = Blend.One;
            graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
        }

        #endregion
    }
}
