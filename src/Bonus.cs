/*
 * Manages pooled collectible bonus pickups that burst out from a point, drift away, and get pulled
 * in and awarded when the player comes near. Start stores the player and activates free slots from
 * six fixed-size pools, one per bonus type. Update moves each active slot through a small state
 * machine: flying, fading out uncaught, fading while pulled in, then awarding. It then recomputes
 * Active. Draw renders the visible slots plus a growing, fading pickup effect that follows the
 * player. Start must run before Update reaches a catch, because the catch test, the pull and the
 * award all read the stored player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitroid
{
    class Bonus
    {
        private const float hitable_after_msec = 1500.0f;
        /// <summary>
        /// Distance from a bonus's spawn origin beyond which an uncaught bonus leaves state 0 and
        /// starts its quick fade-out.
        /// </summary>
        private const float distance_beyond_inactive = 2000.0f;
        /// <summary>
        /// Radius around the player's position inside which a flying bonus switches to catch mode,
        /// unless the player is in KilledPause.
        /// </summary>
        private const float distance_for_bonus_catch = 650.0f;

        /// <summary>
        /// Per-slot state. Because it is a struct held in arrays, every write in this class goes
        /// through the array element (bonusData[i].field), so the change lands in the pool rather
        /// than in a copy.
        /// </summary>
        private struct BonusData
        {
            /// <summary>
            /// The model carries position, velocity, alpha, visibility, Active and the State value
            /// used as this slot's state machine.
            /// </summary>
            public BaseModel model;
            /// <summary>
            /// Spawn point recorded by BonusActivation; Update compares it against Position to
            /// decide when the bonus has flown too far.
            /// </summary>
            public Vector3 origin;
            /// <summary>
            /// True while the bonus is being pulled toward the player instead of moving by its
            /// Velocity.
            /// </summary>
            public bool catch_mode;
            public TimeSpan timer;
            /// <summary>
            /// Divisor for the per-frame pull lerp. It starts at 250 on spawn and eases toward 20,
            /// so the pull grows stronger the longer the bonus stays caught.
            /// </summary>
            public float pull_vel_factor;
            public eBonusType bonusType;
        }
        /// <summary>
        /// Selects which reward the award step applies; max has no pool and is not assigned to any
        /// slot.
        /// </summary>
        public enum eBonusType
        {
                Score,
                Multiply,
                BombRecharge,
                Life,
                Time,
                Powerup,
                max
        }

	    /// <summary>
	    /// True while any slot is Active or Visible or the feedback effect is running. Start sets
	    /// it, Update recomputes it, and both Update's per-pool work and the per-pool Draw skip
	    /// when it is false.
	    /// </summary>
	    public bool Active;
        /// <summary>
        /// One fixed-size pool per bonus type; a pool's length caps how many bonuses of that type
        /// can be out at once.
        /// </summary>
        private BonusData[] bonusDataScore, bonusDataMultiply, bonusDataBombRecharge, bonusDataLife, bonusDataTime, bonusDataPowerUp;
        private GraphicsDevice graphicsDevice;
        private BoundingSphereRenderer bsr;
        private Game gameObj;
        private ContentManager contentManager;
        /// <summary>
        /// Single shared pickup effect, animated by its own State: 0 idle, 1 start requested, 2
        /// fading and growing.
        /// </summary>
        private BaseModel feedback;
        /// <summary>
        /// Player stored by Start; read for the catch distance, the pull target, the rewards and
        /// the placement of the feedback effect.
        /// </summary>
        private Chacacter characterPlayer;
        private Random rnd;
        /// <summary>
        /// Cycles 0..89 across every bonus spawned in all pools, giving successive bonuses
        /// different spin speeds.
        /// </summary>
        private int degreesCounter;
        private SoundBank soundBank;

        /// <summary>
        /// Builds every pool up front and loads one model per slot, so spawning bonuses later loads
        /// no content.
        /// </summary>
        public Bonus(Game game, ContentManager content_manager, GraphicsDevice graphics_device, BoundingSphereRenderer bounding_sphere_renderer, SoundBank sound_bank)
        {
            Active = false;
            graphicsDevice = graphics_device;
            bsr = bounding_sphere_renderer;
            gameObj = game;
            contentManager = content_manager;
            soundBank = sound_bank;
            rnd = new Random();

            // Pool sizes: 32 score, 6 multiply, 8 bomb recharge, 3 life, 8 time, 1 powerup.
            bonusDataScore = new BonusData[32];
            bonusDataMultiply = new BonusData[6];
            bonusDataBombRecharge = new BonusData[8];
            bonusDataLife = new BonusData[3];
            bonusDataTime = new BonusData[8];
            bonusDataPowerUp = new BonusData[1];

            for (int i = 0; i < bonusDataScore.Length; i++)
            {
                // Each slot starts inactive, invisible, fully transparent and in State 0;
                // BonusActivation treats a slot that is not Active as free.
                bonusDataScore[i].model = new BaseModel(gameObj, contentManager, "Bonus_Score", bsr, null, null);
                bonusDataScore[i].model.Active = false;
                bonusDataScore[i].model.Visible = false;
                bonusDataScore[i].model.alpha = 0.0f;
                bonusDataScore[i].model.State = 0;
                bonusDataScore[i].bonusType = eBonusType.Score;
            }
            for (int i = 0; i < bonusDataMultiply.Length; i++)
            {
                bonusDataMultiply[i].model = new BaseModel(gameObj, contentManager, "Bonus_Multiply", bsr, null, null);
                bonusDataMultiply[i].model.Active = false;
                bonusDataMultiply[i].model.Visible = false;
                bonusDataMultiply[i].model.alpha = 0.0f;
                bonusDataMultiply[i].model.State = 0;
                bonusDataMultiply[i].bonusType = eBonusType.Multiply;
            }
            for (int i = 0; i < bonusDataBombRecharge.Length; i++)
            {
                bonusDataBombRecharge[i].model = new BaseModel(gameObj, contentManager, "Bonus_Bomb_Recharge", bsr, null, null);
                bonusDataBombRecharge[i].model.Active = false;
                bonusDataBombRecharge[i].model.Visible = false;
                bonusDataBombRecharge[i].model.alpha = 0.0f;
                bonusDataBombRecharge[i].model.State = 0;
                bonusDataBombRecharge[i].bonusType = eBonusType.BombRecharge;
            }
            for (int i = 0; i < bonusDataLife.Length; i++)
            {
                bonusDataLife[i].model = new BaseModel(gameObj, contentManager, "Bonus_Life", bsr, null, null);
                bonusDataLife[i].model.Active = false;
                bonusDataLife[i].model.Visible = false;
                bonusDataLife[i].model.alpha = 0.0f;
                bonusDataLife[i].model.State = 0;
                bonusDataLife[i].bonusType = eBonusType.Life;
            }
            for (int i = 0; i < bonusDataTime.Length; i++)
            {
                bonusDataTime[i].model = new BaseModel(gameObj, contentManager, "Bonus_Time", bsr, null, null);
                bonusDataTime[i].model.Active = false;
                bonusDataTime[i].model.Visible = false;
                bonusDataTime[i].model.alpha = 0.0f;
                bonusDataTime[i].model.State = 0;
                bonusDataTime[i].bonusType = eBonusType.Time;
            }
            for (int i = 0; i < bonusDataPowerUp.Length; i++)
            {
                bonusDataPowerUp[i].model = new BaseModel(gameObj, contentManager, "Bonus_Powerup", bsr, null, null);
                bonusDataPowerUp[i].model.Active = false;
                bonusDataPowerUp[i].model.Visible = false;
                bonusDataPowerUp[i].model.alpha = 0.0f;
                bonusDataPowerUp[i].model.State = 0;
                bonusDataPowerUp[i].bonusType = eBonusType.Powerup;
            }

            // The feedback effect starts idle (State 0) and only shows after a bonus is awarded.
            feedback = new BaseModel(game, content_manager, "Get_bonus", bsr, null, null);
            feedback.State = 0;
            degreesCounter = 0;
        }
        /// <summary>
        /// Standard dispose pattern. Afterwards the pool arrays are null, so Update and Draw must
        /// not be called again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                rnd = null;
                // Pools already released are skipped by these null checks.
                if (bonusDataScore != null)
                {
                    for (int i = 0; i < bonusDataScore.Length; i++)
                    {
                        if (bonusDataScore[i].model != null)
                        {
                            bonusDataScore[i].model.Dispose();
                            bonusDataScore[i].model = null;
                        }
                    }
                    bonusDataScore = null;
                }
                if (bonusDataMultiply != null)
                {
                    for (int i = 0; i < bonusDataMultiply.Length; i++)
                    {
                        if (bonusDataMultiply[i].model != null)
                        {
                            bonusDataMultiply[i].model.Dispose();
                            bonusDataMultiply[i].model = null;
                        }
                    }
                    bonusDataMultiply = null;
                }
                if (bonusDataBombRecharge != null)
                {
                    for (int i = 0; i < bonusDataBombRecharge.Length; i++)
                    {
                        if (bonusDataBombRecharge[i].model != null)
                        {
                            bonusDataBombRecharge[i].model.Dispose();
                            bonusDataBombRecharge[i].model = null;
                        }
                    }
                    bonusDataBombRecharge = null;
                }
                if (bonusDataLife != null)
                {
                    for (int i = 0; i < bonusDataLife.Length; i++)
                    {
                        if (bonusDataLife[i].model != null)
                        {
                            bonusDataLife[i].model.Dispose();
                            bonusDataLife[i].model = null;
                        }
                    }
                    bonusDataLife = null;
                }
                if (bonusDataTime != null)
                {
                    for (int i = 0; i < bonusDataTime.Length; i++)
                    {
                        if (bonusDataTime[i].model != null)
                        {
                            bonusDataTime[i].model.Dispose();
                            bonusDataTime[i].model = null;
                        }
                    }
                    bonusDataTime = null;
                }
                if (bonusDataPowerUp != null)
                {
                    for (int i = 0; i < bonusDataPowerUp.Length; i++)
                    {
                        if (bonusDataPowerUp[i].model != null)
                        {
                            bonusDataPowerUp[i].model.Dispose();
                            bonusDataPowerUp[i].model = null;
                        }
                    }
                    bonusDataPowerUp = null;
                }
                if (feedback != null)
                {
                    feedback.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs once per frame. It animates the feedback effect first, before the Active check, so
        /// the effect keeps playing. It then advances every pool and recomputes Active.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Feedback state 1 is requested by the award step. On the next frame it resets to a
            // small, opaque effect and moves to state 2.
            switch (feedback.State)
            {
                case 1:
                    feedback.Scale = 0.1f;
                    feedback.alpha = 1.0f;
                    feedback.timer = TimeSpan.FromMilliseconds(2000.0);
                    feedback.State++;
                    break;
                // State 2 fades at 0.0015 alpha per ms and grows 0.0025 scale per ms. From alpha 1
                // it ends after about 667 ms, at a scale near 0.1 + 667 × 0.0025 ≈ 1.77.
                case 2:
                    feedback.alpha -= 0.0015f * elapsedTime;
                    feedback.Scale += 0.0025f * elapsedTime;
                    if (feedback.alpha <= 0.0f)
                    {
                        feedback.State = 0;
                    }
                    break;
            }

            // While running, the effect is locked to the player's position and orientation every
            // frame.
            if(feedback.State != 0)
            {
                feedback.Position = characterPlayer.Position;
                feedback.RotationMatrix = characterPlayer.RotationMatrix;
            }

	        if (!Active)
            {
                return;
            }
	        // Pools are advanced in a fixed order by the per-pool overload below.
	        Update(gameTime, ref bonusDataScore);
            Update(gameTime, ref bonusDataMultiply);
            Update(gameTime, ref bonusDataBombRecharge);
            Update(gameTime, ref bonusDataLife);
            Update(gameTime, ref bonusDataTime);
            Update(gameTime, ref bonusDataPowerUp);

            // Active is recomputed from scratch. It stays true if any slot in any pool is still
            // Active or Visible; the pools are checked in turn, stopping at the first hit.
            Active = false;
            for (int i = 0; i < bonusDataScore.Length; i++)
            {
                if (bonusDataScore[i].model.Active || bonusDataScore[i].model.Visible)
                {
                    Active = true;
                    break;
                }
            }
            if (!Active)
            {
                for (int i = 0; i < bonusDataMultiply.Length; i++)
                {
                    if (bonusDataMultiply[i].model.Active || bonusDataMultiply[i].model.Visible)
                    {
                        Active = true;
                        break;
                    }
                }
            }
            if (!Active)
            {
                for (int i = 0; i < bonusDataBombRecharge.Length; i++)
                {
                    if (bonusDataBombRecharge[i].model.Active || bonusDataBombRecharge[i].model.Visible)
                    {
                        Active = true;
                        break;
                    }
                }
            }
            if (!Active)
            {
                for (int i = 0; i < bonusDataLife.Length; i++)
                {
                    if (bonusDataLife[i].model.Active || bonusDataLife[i].model.Visible)
                    {
                        Active = true;
                        break;
                    }
                }
            }
            if (!Active)
            {
                for (int i = 0; i < bonusDataTime.Length; i++)
                {
                    if (bonusDataTime[i].model.Active || bonusDataTime[i].model.Visible)
                    {
                        Active = true;
                        break;
                    }
                }
            }
            if (!Active)
            {
                for (int i = 0; i < bonusDataPowerUp.Length; i++)
                {
                    if (bonusDataPowerUp[i].model.Active || bonusDataPowerUp[i].model.Visible)
                    {
                        Active = true;
                        break;
                    }
                }
            }
            // A running feedback effect on its own also keeps Active true, so the manager stays
            // active until the pickup effect has finished too.
            if (!Active && feedback.State != 0)
            {
                Active = true;
            } 
        }

        /// <summary>
        /// Advances one pool. Each active slot spins and moves, then steps its State: 0 flying, 1
        /// fading out uncaught, 2 fading while pulled in, 3 awarding and freeing the slot.
        /// </summary>
        private void Update(GameTime gameTime, ref BonusData[] bonusData)
        {
            
	        float elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

	        for (int i = 0; i < bonusData.Length; i++)
            {
		        if ((bonusData[i].model != null) && (bonusData[i].model.Active))
                {
			        // Spin angles accumulate per ms from the spin speeds set at spawn. They are
			        // rebuilt into a rotation matrix applied in X, Y, Z order.
			        bonusData[i].model._rotationX += elapsedTime * bonusData[i].model._velocity_rotation.X;
			        bonusData[i].model._rotationY += elapsedTime * bonusData[i].model._velocity_rotation.Y;
			        bonusData[i].model._rotationZ += elapsedTime * bonusData[i].model._velocity_rotation.Z;
			        bonusData[i].model.RotationMatrix = Matrix.CreateRotationX(bonusData[i]	.model._rotationX) * Matrix.CreateRotationY(bonusData[i].model._rotationY) * Matrix.CreateRotationZ(bonusData[i].model._rotationZ);
			
			        // If the player is in KilledPause, any pull stops and the bonus goes back to
			        // drifting by its Velocity.
			        if (characterPlayer.State == ePlayerState.KilledPause)
            			        bonusData[i].catch_mode = false;
			
			        // Drifting moves elapsed ms × Velocity, so Velocity is measured in units per
			        // ms.
			        if(!bonusData[i].catch_mode)
            			        bonusData[i].model.Position += elapsedTime * bonusData[i].model.Velocity;
			        else
				        {
					        // The pull factor eases toward 20 by elapsed/150 each frame. On a 16
					        // ms frame the first step gives 250 + (20 − 250) × 16/150 ≈ 225.5, and
					        // the bonus then moves about 16/225.5 ≈ 7% of the remaining way to the
					        // player.
					        float pull_vel_factor = bonusData[i].pull_vel_factor = MathHelper.Lerp(bonusData[i].pull_vel_factor, 20.0f, elapsedTime / 150.0f);

					        bonusData[i].model.Position = Vector3.Lerp(bonusData[i].model.Position, characterPlayer.Position, elapsedTime / pull_vel_factor);
				        }


			        switch (bonusData[i].model.State)
                    {
                                case 0:
                                    // Flying more than 2000 units from the spawn origin switches
                                    // to the quick fade-out and skips the catch test for this
                                    // frame.
                                    if (Vector3.Distance(bonusData[i].model.Position, bonusData[i].origin) > distance_beyond_inactive)
                                    {
                                        bonusData[i].model.State++;
                                        break;
                                    }

                                    // Within 650 units of a player who is not in KilledPause, the
                                    // bonus enters catch mode and jumps straight to state 2.
                                    if ((Vector3.Distance(bonusData[i].model.Position, characterPlayer.Position) < distance_for_bonus_catch) && (characterPlayer.State != ePlayerState.KilledPause))
                                    {
                                        bonusData[i].timer = TimeSpan.FromMilliseconds(1500.0);
                                        bonusData[i].catch_mode = true;
                                        bonusData[i].model.State = 2;
                                    }
                                    break;

                        // State 1 fades at 0.006 alpha per ms, about 167 ms from full alpha, then
                        // frees the slot without any reward. Alpha can dip below zero for one
                        // frame before the else branch clamps it to 0.
                        case 1:
                                    if (bonusData[i].model.alpha > 0.0f)
                                        bonusData[i].model.alpha -= elapsedTime * 0.006f;
                                    else
                                    {
                                        bonusData[i].model.alpha = 0.0f;
                                        bonusData[i].model.Active = false;
                                        bonusData[i].model.Visible = false;
                                        bonusData[i].model.State = 0;
                                    }
                                    break;

                        // State 2 fades at 0.001 alpha per ms, about 1000 ms from full alpha,
                        // while the pull runs. Once alpha reaches 0, the award happens on the next
                        // frame in state 3.
                        case 2:
                                    if (bonusData[i].model.alpha > 0.0f)
                                        bonusData[i].model.alpha -= elapsedTime * 0.001f;
                                    else
                                    {
                                        bonusData[i].model.alpha = 0.0f;
                                        bonusData[i].model.State++;
                                    }
                                    break;

                        // State 3 clears Active and Visible, which frees the slot for
                        // BonusActivation and stops further updates, and applies the reward once.
                        // State stays 3 until BonusActivation resets it to 0.
                        case 3:
                                        bonusData[i].model.Active = false;
                                        bonusData[i].model.Visible = false;

                                        //performing bonus action
                                        if (bonusData[i].bonusType == eBonusType.Score)
                                        {
                                            // Score gives 100 × Multiplier and every other type
                                            // gives 50 × Multiplier. For example, with Multiplier
                                            // 3 a score bonus adds 300 and a life bonus adds 150.
                                            characterPlayer.Score += 100 * characterPlayer.Multiplier;
                                            characterPlayer.changedScore = true;
                                                soundBank.PlayCue("Jetboy_Bonus_Score");
                                        }
                    	                if (bonusData[i].bonusType == eBonusType.Multiply)
                                        {
                                            // The 50 points use the multiplier value from before
                                            // it is incremented.
                                            characterPlayer.Score += 50 * characterPlayer.Multiplier;
                                            characterPlayer.Multiplier++;
                                            characterPlayer.changedMultiplier = true;
                                                soundBank.PlayCue("Jetboy_Bonus_Multiply");
                                        }
                                        if (bonusData[i].bonusType == eBonusType.BombRecharge)
                                        {
                                            characterPlayer.Score += 50 * characterPlayer.Multiplier;
                                            characterPlayer.BombRecharger++;
                                                soundBank.PlayCue("Jetboy_Bonus_Bomb_Recharge");
                                        }
                                        if (bonusData[i].bonusType == eBonusType.Life)
                                        {
                                            characterPlayer.Score += 50 * characterPlayer.Multiplier;
                                            characterPlayer.Life++;
                                            characterPlayer.changedLives = true;
                                                soundBank.PlayCue("Jetboy_Bonus_Life");
                                        }
                                        if (bonusData[i].bonusType == eBonusType.Time)
                                        {
                                            characterPlayer.Score += 50 * characterPlayer.Multiplier;
                                            characterPlayer.TimeBonus++;
                                                soundBank.PlayCue("Jetboy_Bonus_Time");
                                        }
                                        if (bonusData[i].bonusType == eBonusType.Powerup)
                                        {
                                            characterPlayer.Score += 50 * characterPlayer.Multiplier;
                                            characterPlayer.WeaponPowerup = true;
                                            characterPlayer.changedPowerup = true;
                                                soundBank.PlayCue("Jetboy_Bonus_Powerup");
                                        }
                                        // The pickup effect only starts when it is idle, so
                                        // catches during a running effect do not restart it.
                                        if (feedback.State == 0)
                                        {
                                            feedback.Position = bonusData[i].model.Position;
                                            feedback.Position = characterPlayer.Position;
                                            feedback.RotationMatrix = characterPlayer.RotationMatrix;
                                            feedback.State = 1;
                                        }
                                    break;
		                }
		
            		}
	                    }
                }

        /// <summary>
        /// Draws one pool's visible slots from last to first. The powerup type uses the normal-map
        /// path with fixed lighting; all other types use alpha blending with depth writes off,
        /// restoring opaque state after each model.
        /// </summary>
        void Draw(Matrix view, Matrix projection, Vector3 light_pos, ref BonusData[] bonusData)
        {
            if (!Active)
            {
                return;
            }
            for (int i = bonusData.Length - 1; i >= 0; i--)
            {
                if (bonusData[i].model.Visible)
                {
                    if (bonusData[i].bonusType == eBonusType.Powerup)
                    {
                        Matrix inverseTransposeAbsoluteMatrix;
                        NormalMapEffectParam param;
                        param.view = view;
                        param.projection = projection;
                        param.lightColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
                        param.lightPosition = light_pos;
                        param.shininess = 0.6f;
                        param.specularPower = 6.0f;
                        param.ambientLightColor = new Vector4(0.4f,0.4f,0.4f,1.0f);
                        // The slot's fading alpha is passed to the shader, so the powerup fades
                        // out during its catch like the other types.
                        param.outAlpha = bonusData[i].model.alpha;
                        NormalMap.Draw(bonusData[i].model, param, out inverseTransposeAbsoluteMatrix, graphicsDevice, bsr);
                    }
                    else
                    {
                        graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                        graphicsDevice.RenderState.AlphaBlendEnable = true;
                        graphicsDevice.RenderState.AlphaTestEnable = true;
                        // Depth writes are off so translucent bonuses do not hide one another,
                        // while the depth test still lets scene geometry in front occlude them.
                        graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                        graphicsDevice.RenderState.DepthBufferEnable = true;
                        graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                        graphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                        bonusData[i].model.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);
                        // Render state is restored to opaque drawing after every model, so later
                        // draw calls are unaffected.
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
        }
        /// <summary>
        /// Draws the pickup effect first, only while it is in state 2, with additive blending
        /// (destination One), then draws every pool.
        /// </summary>
        public void Draw(Matrix view, Matrix projection, Vector3 light_pos)
        {
            if (feedback.State == 2)
            {
                graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                graphicsDevice.RenderState.AlphaBlendEnable = true;
                graphicsDevice.RenderState.AlphaTestEnable = true;
                graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                graphicsDevice.RenderState.DepthBufferEnable = true;
                graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphicsDevice.RenderState.DestinationBlend = Blend.One;
                feedback.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);
                graphicsDevice.RenderState.AlphaBlendEnable = false;
                graphicsDevice.RenderState.AlphaTestEnable = false;
                graphicsDevice.RenderState.SourceBlend = Blend.One;
                graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                graphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }
            // Each per-pool call returns at once when Active is false.
            Draw(view, projection, light_pos, ref bonusDataScore);
            Draw(view, projection, light_pos, ref bonusDataMultiply);
            Draw(view, projection, light_pos, ref bonusDataBombRecharge);
            Draw(view, projection, light_pos, ref bonusDataLife);
            Draw(view, projection, light_pos, ref bonusDataTime);
            Draw(view, projection, light_pos, ref bonusDataPowerUp);
        }

        /// <summary>
        /// Activates up to num_* bonuses of each type from one spawn point; a count of zero or less
        /// skips that pool. It sets Active and replaces the stored player, which Update needs
        /// before any catch.
        /// </summary>
        public void Start(Vector3 position, Vector3 direction, Matrix rotation_matrix, float velocity_factor, float velocity_factor_radial, int num_score, int num_multiply, int num_bomb_recharge, int num_life, int num_time, int num_powerup, Chacacter player)
        {
	        Active = true;
            characterPlayer = player;

	        if(num_score>0)
                BonusActivation(ref bonusDataScore, position, direction, rotation_matrix, velocity_factor, velocity_factor_radial, num_score);
	        if(num_multiply>0)
                BonusActivation(ref bonusDataMultiply, position, direction, rotation_matrix, velocity_factor, velocity_factor_radial, num_multiply);
	        if(num_bomb_recharge>0)
                BonusActivation(ref bonusDataBombRecharge, position, direction, rotation_matrix, velocity_factor, velocity_factor_radial, num_bomb_recharge);
	        if(num_life>0)
                BonusActivation(ref bonusDataLife, position, direction, rotation_matrix, velocity_factor, velocity_factor_radial, num_life);
	        if(num_time>0)
                BonusActivation(ref bonusDataTime, position, direction, rotation_matrix, velocity_factor, velocity_factor_radial, num_time);
	        if(num_powerup>0)
                BonusActivation(ref bonusDataPowerUp, position, direction, rotation_matrix, velocity_factor, velocity_factor_radial, num_powerup);
        }

        /// <summary>
        /// For each requested bonus, takes the first slot whose model is not Active. If the pool is
        /// full, the remaining requests are dropped without error.
        /// </summary>
        private void BonusActivation(ref BonusData[] bonusData, Vector3 position, Vector3 direction, Matrix rotation_matrix, float velocity_factor, float velocity_factor_radial, int num)
        {

            for (int i = 0; i < num; i++)
            {
                for (int j = 0; j < bonusData.Length; j++)
                {
                    if (!bonusData[j].model.Active)
                    {
                        bonusData[j].model.Active = true;
                        bonusData[j].model.Visible = true;
                        bonusData[j].model.alpha = 1.0f;
                        bonusData[j].model.State = 0;
                        bonusData[j].catch_mode = false;
                        // The pull factor is reset so that each catch starts with a gentle pull.
                        bonusData[j].pull_vel_factor = 250.0f;
                        // Spread directions depend on the slot index j: Left turned by a yaw of j
                        // × 36°, and Up turned by a pitch of j × 70°, both then rotated into
                        // rotation_matrix's frame. Slot 1 uses 36° and 70°; slot 5 uses 180° and
                        // 350°.
                        Vector3 dir_spread_x = Vector3.Normalize(Vector3.Transform(Vector3.Left, Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians((float)(j * 36)), 0.0f, 0.0f) * rotation_matrix));
                        Vector3 dir_spread_y = Vector3.Normalize(Vector3.Transform(Vector3.Up, Matrix.CreateFromYawPitchRoll(0.0f, MathHelper.ToRadians((float)(j * 70)), 0.0f) * rotation_matrix));
                        // rnd.Next(-40, 40) returns -40..39, scattering each start position along
                        // both spread directions around the spawn point.
                        Vector3 pos_spread_x = dir_spread_x * (float)rnd.Next(-40, 40);
                        Vector3 pos_spread_y = dir_spread_y * (float)rnd.Next(-40, 40);
                        bonusData[j].origin = position;
                        bonusData[j].model.Position = position + pos_spread_x + pos_spread_y;
                        // Spin speed on X and Z is (degreesCounter + 1)/12000 radians per ms:
                        // 1/12000 at counter 0, up to 90/12000 = 0.0075 at counter 89.
                        bonusData[j].model._velocity_rotation = new Vector3((float)(degreesCounter + 1) / 12000.0f, 0.0f, (float)(degreesCounter + 1) / 12000.0f);
                        // Direction plus the spread weighted by velocity_factor_radial sets the
                        // heading. Normalizing and scaling by velocity_factor then makes the speed
                        // exactly velocity_factor per ms, whatever the radial weight.
                        bonusData[j].model.Velocity = direction + (dir_spread_x + dir_spread_y) * velocity_factor_radial;
                        bonusData[j].model.Velocity = Vector3.Normalize(bonusData[j].model.Velocity) * velocity_factor;
                        if (++(degreesCounter) >= 90)
                        {
                            degreesCounter = 0;
                        }
                        
                        // Stops after filling one slot, so each outer iteration spawns at most one
                        // bonus.
                        break;
                    }
                }
            }
		}

    }
}
