/*
 * Handles the gameplay screen's per-frame player input and then advances the player's own state.
 * HandleInput turns pad and keyboard input into pause requests, continue-screen actions, vibration
 * decay, stick-driven rotation with eased camera offsets, bomb and huge-mode triggers, and two
 * fire buttons that each keep looping sounds in a shared cueSound array. UpdatePlayer then runs
 * once per update: it shows bonus notices, moves the player and the jet models, and drives the
 * invulnerability and killed states, the collision alert and the bomb sequence that HandleInput
 * starts by setting JetboyBomb.Active and State 0. SatelliteSetUp and SatellitesSet configure one
 * satelliteData array whose first maxSatellitesKiller slots hold killers and whose later slots
 * hold targets. Edge-triggered presses compare against prevKeyboardState and prevGamePadState,
 * which are stored only at the end of HandleInput.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Orbitroid
{
    internal partial class GameplayScreen : GameScreen
    {
        /// <summary>
        /// Reads fresh pad and keyboard states each call and compares them with the previous call's
        /// states to find new presses; the order of the blocks matters, because the fire and bomb
        /// blocks require the Play state and run before the continue block can switch into Play.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // During loading nothing is processed and the previous states are not updated, so the
            // first edge tests after loading compare against the states from before loading began.
            if (loadingContent)
            {
                return;
            }

            // The player index from ScreenManager is used both as an array index into InputState
            // and, cast back, as a PlayerIndex for GamePad calls.
            int iPlayer = (int)ScreenManager.playerIndex;

            GamePadState PlayerPad = input.CurrentGamePadStates[iPlayer];
            // A pad counts as disconnected only if it is not connected now but InputState records
            // it as having been connected, so a pad that was never connected does not force a
            // pause.
            bool Disconnected = !PlayerPad.IsConnected && input.GamePadWasConnected[iPlayer];

            // Pause is allowed only when no overall fade is running, no level-end sequence is in
            // progress (endLevelState 0), and the game is not on the continue or game-over
            // screens.
            if (!ScreenManager.fadeInOutOverall.Active && endLevelState == 0 && 
                GameState != eGameState.Continue && GameState != eGameState.GameOver)
            {
                if (input.IsPauseGame(ScreenManager.playerIndex) || Disconnected)
                {
                    // Fade drawing is turned off before the pause screen is pushed, and the motors
                    // are reset so the vibration does not keep running under the pause menu.
                    ScreenManager.fadeInOutOverall.DrawingEnabled = false;
                    ScreenManager.AddScreen(new PauseMenuScreen(), ScreenManager.playerIndex);
                    ResetVibration(ScreenManager.playerIndex);
                }
            }

            // These states come straight from GamePad and Keyboard rather than from InputState;
            // every later test in this method uses them, and they become the previous states at
            // the end.
            currGamePadState = GamePad.GetState((PlayerIndex)iPlayer);
            currKeyboardState = Keyboard.GetState();

            if(GameState == eGameState.Continue)
            {
                // On the continue screen, a new press of Escape or Start zeroes the continue
                // countdown, which is counted down elsewhere.
                if ((currKeyboardState.IsKeyDown(Keys.Escape) && !prevKeyboardState.IsKeyDown(Keys.Escape)) ||
                (currGamePadState.IsButtonDown(Buttons.Start) && !prevGamePadState.IsButtonDown(Buttons.Start)))
                {
                    if (timerContinueCountDown > TimeSpan.Zero)
                    {
                        timerContinueCountDown = TimeSpan.Zero;
                    }
                }
            }

            // Elapsed milliseconds scale every lerp factor and decay below, so a longer frame
            // moves each eased value further toward its target.
            float elapsedGameTimeMs = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // While the flag is set, the current motor strengths are sent and then decayed
            // linearly by 0.001 per millisecond, so a motor at 1.0 takes about 1000 ms to run
            // down.
            if (padVibration)
            {
                GamePad.SetVibration((PlayerIndex)iPlayer, padVibrationLeftMotor, padVibrationRightMotor);

                // Rounding to one decimal means the reset happens once both motors are below 0.05,
                // for example 0.04 rounds to 0.0, which avoids waiting for an exact zero.
                if (Math.Round( padVibrationLeftMotor, 1) <= 0 && Math.Round( padVibrationRightMotor, 1) <= 0)
                {
                    ResetVibration((PlayerIndex)iPlayer);
                }
                else
                {
                    // The decay happens after SetVibration, so the pad always gets the value from
                    // before this frame's decrement.
                    padVibrationLeftMotor -= 0.001f * elapsedGameTimeMs;
                    padVibrationRightMotor -= 0.001f * elapsedGameTimeMs;
                }
            }

            // The resting X camera offset is -6 only when the orbit distance exactly equals
            // cameraDistance_Far; any other distance, including values reached by easing or by the
            // Z and X keys, uses -4.
            float cameraDistance;
            if(Camera.OrbitDistance == cameraDistance_Far)
            {
                cameraDistance = -6.0f;
            }
            else
            {
                cameraDistance = -4.0f;
            }

            // Steering, bomb and huge-mode input are locked while the player is in its killed
            // pause or a level-end sequence is running.
            if(Player.State != ePlayerState.KilledPause && endLevelState == 0)
            {
                // Each of the four stick directions gets its own magnitude, and the inverse
                // directions are negated, so all four are zero or positive and only the directions
                // actually pushed take effect.
                float moveDirZ = 0;
                float moveDirZinv = 0;
                float moveDirX = 0;
                float moveDirXinv = 0;

                //player move up
                if (currGamePadState.IsButtonDown(Buttons.LeftThumbstickRight))
                {
                    moveDirX = currGamePadState.ThumbSticks.Left.X;
                }
                //player move down
                if (currGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft))
                {
                    moveDirXinv = currGamePadState.ThumbSticks.Left.X * -1.0f;
                }
                //player move left
                if (currGamePadState.IsButtonDown(Buttons.LeftThumbstickUp))
                {
                    moveDirZ = currGamePadState.ThumbSticks.Left.Y;
                }
                //player move right
                if (currGamePadState.IsButtonDown(Buttons.LeftThumbstickDown))
                {
                    moveDirZinv = currGamePadState.ThumbSticks.Left.Y * -1.0f;
                }

                // Pushing right rotates the player by elapsed ms times PlayerMoveVelFactor times
                // deflection, and eases the yaw offset toward -10 times deflection; for example,
                // at full deflection a 16 ms frame uses factor 16/1200, about 0.013, moving 1.3%
                // of the way toward -10.
                if (moveDirX > 0)
                {
                    Player.RotateAngleX(-elapsedGameTimeMs * (PlayerMoveVelFactor * moveDirX));
                    cameraOffsetRotationY = MathHelper.Lerp(cameraOffsetRotationY, -10.0f * moveDirX, elapsedGameTimeMs / 1200.0f);
                    cameraOffsetRotationX = MathHelper.Lerp(cameraOffsetRotationX, cameraDistance, elapsedGameTimeMs / 800.0f);
                }
                if (moveDirXinv > 0)
                {
                    Player.RotateAngleX(elapsedGameTimeMs * (PlayerMoveVelFactor * moveDirXinv));
                    cameraOffsetRotationY = MathHelper.Lerp(cameraOffsetRotationY, 10.0f * moveDirXinv, elapsedGameTimeMs / 1200.0f);
                    cameraOffsetRotationX = MathHelper.Lerp(cameraOffsetRotationX, cameraDistance, elapsedGameTimeMs / 800.0f);
                }

                // Vertical input eases the X camera offset toward plus or minus 5 times deflection
                // at the slower rate ms/1500; with a diagonal push both the horizontal and
                // vertical lerps act on that offset in the same frame, and the vertical one runs
                // last.
                if (moveDirZ > 0)
                {
                    Player.RotateAngleY(-elapsedGameTimeMs * (PlayerMoveVelFactor * moveDirZ));
                    cameraOffsetRotationX = MathHelper.Lerp(cameraOffsetRotationX, 5.0f * moveDirZ, elapsedGameTimeMs / 1500.0f);
                }
                if (moveDirZinv > 0)
                {
                    Player.RotateAngleY(elapsedGameTimeMs * (PlayerMoveVelFactor * moveDirZinv));
                    cameraOffsetRotationX = MathHelper.Lerp(cameraOffsetRotationX, -5.0f * moveDirZinv, elapsedGameTimeMs / 1500.0f);

                }

                //Jetboy Bomb
                //rotation offset freeze during bomb
                //press period
                //check bomb availability
                if (GameState == eGameState.Play &&
                    Player.State == ePlayerState.Play)
                {
                    // A bomb needs a new press of B or pad X; it starts only if bombs remain and
                    // none is already running, and the bomb count itself is decremented later in
                    // UpdatePlayer's bomb state 0.
                    if ((currKeyboardState.IsKeyDown(Keys.B) && !prevKeyboardState.IsKeyDown(Keys.B)) ||
                    (currGamePadState.IsButtonDown(Buttons.X) && !prevGamePadState.IsButtonDown(Buttons.X)))
                    {
                        //check bomb availability
                        if (Player.Bomb > 0 && !JetboyBomb.Active)
                        {
                            JetboyBomb.Active = true;
                            JetboyBomb.State = 0;
                        }

                        // With no bombs left, the unavailable sound in slot 13 is created once and
                        // then restarted only after the previous one has finished, so repeated
                        // presses do not stack the sound.
                        if (Player.Bomb <= 0)
                        {
                            //bomb unavailable
                            if (cueSound[13] == null)
                            {
                                cueSound[13] = audio.soundBank.GetCue("Jetboy_Bomb_Unavailable");
                            }

                            if (cueSound[13].IsPlaying == false)
                            {
                                // An XACT cue can be played only once, so a finished cue is
                                // stopped and replaced with a new cue from the sound bank before
                                // it is played.
                                cueSound[13].Stop(AudioStopOptions.Immediate);

                                cueSound[13] = audio.soundBank.GetCue("Jetboy_Bomb_Unavailable");
                                cueSound[13].Play();
                            }
                        }
                    }
                }

                //Huge mode

                // activation mode
                if (GameState == eGameState.Play &&
                    comboState == eComboState.Ready &&
                    Player.State == ePlayerState.Play)
                {
                    // Huge mode starts on a new press of A or pad Y only when the combo is Ready;
                    // it moves the combo to TransformationIn and restarts the transformation step
                    // counter at 0.
                    if ((currKeyboardState.IsKeyDown(Keys.A) && !prevKeyboardState.IsKeyDown(Keys.A)) ||
                    (currGamePadState.IsButtonDown(Buttons.Y) && !prevGamePadState.IsButtonDown(Buttons.Y)))
                    {
                        comboState = eComboState.TransformationIn;
                        jetboyHugeTransformState = 0;
                    }
                }

            }//player move lock

            //player fire
            bool firePrimary = false;
            bool fireSecondary = false;

            // Fire uses held input rather than new presses, so setup and FireShot run every frame
            // while a trigger is held.
            if (Player.State != ePlayerState.KilledPause && GameState == eGameState.Play && endLevelState == 0)
            {
                // Primary fire (Q or left trigger) uses cue slots 0 for the normal shot, 1 for the
                // powered shot and 4 for the huge shot; a non-null slot means that sound was
                // started and is still owned by this loop.
                if (currKeyboardState.IsKeyDown(Keys.Q) || currGamePadState.IsButtonDown(Buttons.LeftTrigger))
                {
                    // When the combo is Activated, all four ordinary weapon sounds are cut
                    // immediately and the huge shot sound starts once and keeps its slot while the
                    // trigger is held; both triggers use this same UltraGun setup.
                    if (comboState == eComboState.Activated)
                    {
                        if (cueSound[0] != null)
                        {
                            cueSound[0].Stop(AudioStopOptions.Immediate);
                            cueSound[0] = null;
                        }
                        if (cueSound[1] != null)
                        {
                            cueSound[1].Stop(AudioStopOptions.Immediate);
                            cueSound[1] = null;
                        }
                        if (cueSound[2] != null)
                        {
                            cueSound[2].Stop(AudioStopOptions.Immediate);
                            cueSound[2] = null;
                        }
                        if (cueSound[3] != null)
                        {
                            cueSound[3].Stop(AudioStopOptions.Immediate);
                            cueSound[3] = null;
                        }

                        if (cueSound[4] == null)
                        {
                            cueSound[4] = audio.soundBank.GetCue("Jetboy_Shot_Huge");
                            cueSound[4].Play();
                        }

                        Player.FireSetUp(FireType.UltraGun, 40, 40, 1.0f, 0, 0.012f, 0.25f, Player.maxProjectiles);
                    }
                    else if (Player.WeaponPowerup)
                    {
                        // With the powerup, any normal primary sound is stopped as authored and
                        // replaced by the powered sound, which starts only if its slot is empty.
                        if (cueSound[0] != null)
                        {
                            cueSound[0].Stop(AudioStopOptions.AsAuthored);
                            cueSound[0] = null;
                        }

                        if (cueSound[1] == null)
                        {
                            cueSound[1] = audio.soundBank.GetCue("Jetboy_Shot_01_powerup");
                            cueSound[1].Play();
                        }
                        Player.FireSetUp(FireType.PowerGun, PlayerFireFreq, 90.0f, 0.25f, 0.0f, 0.02f, 0.0f, maxPlayerCannon01);
                    }
                    else
                    {
                        if (cueSound[0] == null)
                        {
                            cueSound[0] = audio.soundBank.GetCue("Jetboy_Shot_01");
                            cueSound[0].Play();
                        }
                        // The unpowered setup differs from the powered one only in its second,
                        // fourth and sixth arguments, with the second being six times
                        // PlayerFireFreq.
                        Player.FireSetUp(FireType.PowerGun, PlayerFireFreq * 6.0f, 90.0f, 0.2f, 0.0f, 0.01f, 0.0f, maxPlayerCannon01);
                    }
                    // The shot is fired after the setup has been applied for this frame.
                    Player.FireShot();
                    firePrimary = true;

                }
                // Secondary fire is checked only if primary did not fire, so when both triggers
                // are held only the primary weapon fires.
                if (!firePrimary)
                {
                    if (currKeyboardState.IsKeyDown(Keys.E) || currGamePadState.IsButtonDown(Buttons.RightTrigger))
                    {
                        if (comboState == eComboState.Activated)
                        {
                            if (cueSound[0] != null)
                            {
                                cueSound[0].Stop(AudioStopOptions.Immediate);
                                cueSound[0] = null;
                            }
                            if (cueSound[1] != null)
                            {
                                cueSound[1].Stop(AudioStopOptions.Immediate);
                                cueSound[1] = null;
                            }
                            if (cueSound[2] != null)
                            {
                                cueSound[2].Stop(AudioStopOptions.Immediate);
                                cueSound[2] = null;
                            }
                            if (cueSound[3] != null)
                            {
                                cueSound[3].Stop(AudioStopOptions.Immediate);
                                cueSound[3] = null;
                            }

                            if (cueSound[4] == null)
                            {
                                cueSound[4] = audio.soundBank.GetCue("Jetboy_Shot_Huge");
                                cueSound[4].Play();
                            }

                            Player.FireSetUp(FireType.UltraGun, 40, 40, 1.0f, 0, 0.012f, 0.25f, Player.maxProjectiles);
                        }
                        else if (Player.WeaponPowerup)
                        {
                            // Secondary fire mirrors the primary sound handling with slots 2 for
                            // the normal shot and 3 for the powered shot.
                            if (cueSound[2] != null)
                            {
                                cueSound[2].Stop(AudioStopOptions.AsAuthored);
                                cueSound[2] = null;
                            }

                            if (cueSound[3] == null)
                            {
                                cueSound[3] = audio.soundBank.GetCue("Jetboy_Shot_02_powerup");
                                cueSound[3].Play();
                            }
                            Player.FireSetUp(FireType.MassiveGun, 40, 40, 0.8f, 0, 0.015f, 0.27f, 3);
                        }
                        else
                        {
                            if (cueSound[2] == null)
                            {
                                cueSound[2] = audio.soundBank.GetCue("Jetboy_Shot_02");
                                cueSound[2].Play();
                            }
                            Player.FireSetUp(FireType.MassiveGun, 80.0f, 40.0f, 0.8f, 0, 0.008f, 0.2f, 2);
                        }
                        Player.FireShot();
                        fireSecondary = true;
                    }
                }

            }//player press fire

            // Fire is reset whenever neither weapon fired, which also covers frames where firing
            // was locked by the killed pause, a non-Play state or a level end.
            if(!firePrimary && !fireSecondary)
            {
                Player.FireReset();
            }

            //no wapon firing cue sounds update

            if(!firePrimary)
            {
                // The sounds for a released trigger are stopped as authored so they can tail off,
                // and their slots are cleared so the next press starts a new cue.
                if (cueSound[0] != null)
                {
                    cueSound[0].Stop(AudioStopOptions.AsAuthored);
                    cueSound[0] = null;
                }
                if (cueSound[1] != null)
                {
                    cueSound[1].Stop(AudioStopOptions.AsAuthored);
                    cueSound[1] = null;
                }
            }
            if(!fireSecondary)
            {
                if (cueSound[2] != null)
                {
                    cueSound[2].Stop(AudioStopOptions.AsAuthored);
                    cueSound[2] = null;
                }
                if (cueSound[3] != null)
                {
                    cueSound[3].Stop(AudioStopOptions.AsAuthored);
                    cueSound[3] = null;
                }
            }
            // The huge shot sound stops when nothing fired or when the combo is no longer
            // Activated, even if a trigger is still held.
            if((!firePrimary && !fireSecondary) || comboState != eComboState.Activated)
            {
                if (cueSound[4] != null)
                {
                    cueSound[4].Stop(AudioStopOptions.AsAuthored);
                    cueSound[4] = null;
                }
            }

            // When press_move is false, the camera offsets ease back to rest, X toward the
            // distance-based value and Y toward 0, at the rate ms/800.
            if (!Player.press_move)
            {
                cameraOffsetRotationX = MathHelper.Lerp(cameraOffsetRotationX, cameraDistance, elapsedGameTimeMs / 800.0f);
                cameraOffsetRotationY = MathHelper.Lerp(cameraOffsetRotationY, 0.0f, elapsedGameTimeMs / 800.0f);
            }

            // The turn speed factor eases toward PlayerMoveVelMin while press_fire is set and
            // toward PlayerMoveVelMax otherwise; at rate ms/100 a 16 ms frame closes 16% of the
            // gap, and the steering code above already used the previous frame's value.
            if (Player.press_fire)
            {
                PlayerMoveVelFactor = MathHelper.Lerp(PlayerMoveVelFactor, PlayerMoveVelMin, elapsedGameTimeMs / 100.0f);
            }
            else
            {
                PlayerMoveVelFactor = MathHelper.Lerp(PlayerMoveVelFactor, PlayerMoveVelMax, elapsedGameTimeMs / 100.0f);
            }

            // Continuing needs a new press of Q, E, either trigger, or pad Y or X, since Escape
            // and Start only zero the countdown; because fire and bomb were already checked
            // against Play, the press does not also fire a shot in this frame.
            if (GameState == eGameState.Continue)
            {
                if( (currKeyboardState.IsKeyDown(Keys.Q) && !prevKeyboardState.IsKeyDown(Keys.Q)) || 
                    (currGamePadState.IsButtonDown(Buttons.LeftTrigger) && !prevGamePadState.IsButtonDown(Buttons.LeftTrigger)) ||
                    (currKeyboardState.IsKeyDown(Keys.E) && !prevKeyboardState.IsKeyDown(Keys.E)) ||
                    (currGamePadState.IsButtonDown(Buttons.RightTrigger) && !prevGamePadState.IsButtonDown(Buttons.RightTrigger)) ||
                    (currGamePadState.IsButtonDown(Buttons.Y) && !prevGamePadState.IsButtonDown(Buttons.Y)) ||
                    (currGamePadState.IsButtonDown(Buttons.X) && !prevGamePadState.IsButtonDown(Buttons.X)))
                {
                    // The continue restarts the player as an invulnerable incoming ship with 3
                    // lives and score, combo and multiplier reset, uses up one continue and adds
                    // 60 seconds to the level timer.
                    GameState = eGameState.Play;

                    Player.InvulnerabilityMilliseconds = PlayerInvulnerability_msec;
                    PlayerBlink = TimeSpan.FromMilliseconds(PlayerMsBlink);
                    Player.State = ePlayerState.Invulnerability;
                    Player.WeaponPowerup = false;
                    PlayerIncomingSequenceActive = true;

                    //player status reset
                    Player.Life = 3;
                    Player.Score = 0;
                    Player.comboCounter = 0;
                    Player.Multiplier = 1;
                    Player.BombRecharger = 0;
                    Player.Continue -= 1;

                    levelParameters.Timer += TimeSpan.FromSeconds(60);

                    //message level start
                    msg = new Message(graphicsDevice, "LEVEL " + currentLevel.ToString("D2"), PlayerInvulnerability_msec, fontMed, new Vector2(0, -160) , Matrix.Identity);
                    msg.Color = levelMsgColor;
                    listMessage.Add(msg);
                    msg = new Message(graphicsDevice, "GET READY!", PlayerInvulnerability_msec, PlayerMsBlink, fontMed, new Vector2(0, -200), Matrix.Identity);
                    msg.Color = levelMsgColorHiLight;
                    listMessage.Add(msg);
                }
            }

            // Z and X change the orbit distance by 8 on every frame they are held, with no edge
            // test or clamp.
            if(currKeyboardState.IsKeyDown(Keys.Z))
            {
                Camera.OrbitDistance = Camera.OrbitDistance + 8.0f;
            }

            if (currKeyboardState.IsKeyDown(Keys.X))
            {
                Camera.OrbitDistance = Camera.OrbitDistance - 8.0f;
            }
            // Stored last so every edge test in the next call compares against this call's states.
            prevGamePadState = currGamePadState;
            prevKeyboardState = currKeyboardState;

        }//end of HandleInput

        /// <summary>
        /// Writes one slot's orbit, velocity, type and flags and clears its explosion timer;
        /// add_velocity goes into addVel.X only. It returns false without writing when index is at
        /// or beyond maxSatellites, and it does not change Active or Visible, which SatellitesSet
        /// controls.
        /// </summary>
        private bool SatelliteSetUp(int index,
            eSatelliteType type,
            float orbit,
            Vector3 velocity,
            float add_velocity,
            bool reverse_axes)
        {
            if (index >= maxSatellites)
            {
                return false;
            }

            satelliteData[index].baseModel.Velocity = velocity;
            satelliteData[index].orbit = orbit;
            satelliteData[index].addVel.X = add_velocity;
            satelliteData[index].type = type;
            satelliteData[index].toggleSpin = false;
            satelliteData[index].orbitChangeable = false;
            satelliteData[index].orbitReverseAxes = reverse_axes;

            satelliteData[index].timerExplosion = TimeSpan.Zero;

            return true;
        }

        /// <summary>
        /// Turns on the first max slots of one type's range after turning off that whole range, and
        /// scales each active slot's addVel by the factor. Because addVel is multiplied in place,
        /// repeated calls compound, for example 1.5 twice gives 2.25 times the original.
        /// </summary>
        private bool SatellitesSet(eSatelliteType type,
            int max,
            float add_velocity_factor)
        {

            switch(type)
            {
                case eSatelliteType.Killer:
                    //index 0 to 5

                    for (int i = 0; i < maxSatellitesKiller; i++)
                    {
                        // Deactivation happens before the limit check, so an over-limit request
                        // leaves every killer slot inactive and returns false.
                        satelliteData[i].baseModel.Active = false;
                        satelliteData[i].baseModel.Visible = false;
                    }

                    if (max > maxSatellitesKiller)
                    {
                        //error: max sat is 6
                        return false;
                    }

                    for (int i = 0; i < max; i++)
                    {
                        satelliteData[i].baseModel.Active = true;
                        satelliteData[i].baseModel.Visible = true;
                        satelliteData[i].addVel = satelliteData[i].addVel * add_velocity_factor;
                        satelliteData[i].timerExplosion = TimeSpan.Zero;
                    }
                break;
                case eSatelliteType.Target:
                    //index 6..5+max
                    for (int i = maxSatellitesKiller; i < maxSatellites; i++)
                    {
                        satelliteData[i].baseModel.Active = false;
                        satelliteData[i].baseModel.Visible = false;
                    }

                    if (max > maxSatellitesTarget)
                    {
                        //error: max sat is 6
                        return false;
                    }

                    // Target slots start at maxSatellitesKiller, so with max 2 the slots from
                    // maxSatellitesKiller to maxSatellitesKiller+1 are used, and each also gets
                    // its energy reset to 50.
                    for (int i = maxSatellitesKiller; i < maxSatellitesKiller + max; i++)
                    {
                        satelliteData[i].baseModel.Active = true;
                        satelliteData[i].baseModel.Visible = true;
                        satelliteData[i].addVel = satelliteData[i].addVel * add_velocity_factor;
                        satelliteData[i].timerExplosion = TimeSpan.Zero;
                        satelliteData[i].energy = 50;
                    }
                break;
            }

            // A type that matches no case leaves every slot untouched and still returns true.
            return true;
        }

        /// <summary>
        /// Eases the orbit distance toward cameraDistance_Near at rate ms/2500. A lerp only
        /// approaches its target, so easing stops once the rounded-up distance is within 35 of
        /// near, for example a near of 100 and a distance of 134.2 give 135 - 35 = 100, which
        /// clears the update flag.
        /// </summary>
        private void UpdateCameraDistance(GameTime gameTime)
        {
            float elapsedGameTimeMs = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            Camera.OrbitDistance = MathHelper.Lerp(Camera.OrbitDistance, cameraDistance_Near, elapsedGameTimeMs / 2500.0f);
            if ((int)Math.Ceiling(Camera.OrbitDistance) - 35.0f <= cameraDistance_Near)
            {
                cameraUpdateDistance = false;
            }
        }

        /// <summary>
        /// Runs once per update: it shows notices for bonus flags set elsewhere, advances the
        /// player's movement, state and fire, places the jet models, and then runs the player state
        /// machine, the UFO bonus restart, the collision alert and the bomb sequence in that order.
        /// </summary>
        private void UpdatePlayer(GameTime gameTime)
        {
            float elapsedGameTimeMs = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            //check time bonus
            if(Player.TimeBonus >= 5)
            {
                Player.TimeBonus = 0;
                levelParameters.Timer += TimeSpan.FromSeconds(PlayerBonusTimeForExtraTime);

                if (levelParameters.Timer > TimeSpan.FromMinutes(levelTimeBaseDuration_min))
                {
                    levelParameters.Timer = TimeSpan.FromMinutes(levelTimeBaseDuration_min);
                }

                // The notice is placed with the planetoid's rotation and position, so it is drawn
                // relative to the planetoid rather than to the screen.
                msg = new Message(graphicsDevice, "+ " + PlayerBonusTimeForExtraTime.ToString() + "SEC", 3000, 500, fontMed, new Vector2(150, -50), Planetoide.RotationMatrix * Matrix.CreateTranslation(Planetoide.Position));
                msg.Color = new Color(0, 240, 0);
                listMessage.Add(msg);

                interfaceNotifyTimer.Start(2.5f);
            }

            if(Player.changedMultiplier)
            {
                interfaceNotifyMultiplier.Start(4.0f);
            }

            if (Player.changedLives)
            {
                msg = new Message(graphicsDevice, "+ 1UP", 3000, 500, fontMed, new Vector2(180, 280), Planetoide.RotationMatrix * Matrix.CreateTranslation(Planetoide.Position));
                msg.Color = new Color(0, 240, 0);
                listMessage.Add(msg);
                interfaceNotifyLives.Start(3.0f);
            }

            if (Player.changedBombs)
            {
                msg = new Message(graphicsDevice, "+ 1 GIGA BOMB", 3000, 500, fontMed, new Vector2(180, 280), Planetoide.RotationMatrix * Matrix.CreateTranslation(Planetoide.Position));
                msg.Color = new Color(0, 240, 0);
                listMessage.Add(msg);
            }

            // Movement is updated before the general update and before fire, so shots start from
            // this frame's position.
            Player.UpdateMovement(gameTime);
            Player.Update(gameTime);
            Player.UpdateFire(gameTime);

            // ModelTypeIndex 0 uses the normal jet model and updates its particle trail; any other
            // value moves the huge jet model and updates no trail.
            if (Player.ModelTypeIndex == 0)
            {
                JetboyJet.Position = Player.Position;
                JetboyJet.RotationMatrix = Player.RotationMatrix;
                particlesPlayerJetEmitter.Update(gameTime, JetboyJet.Position, Player.RotationMatrix);
            }
            else
            {
                JetboyHugeJet.Position = Player.Position;
                JetboyHugeJet.RotationMatrix = Player.RotationMatrix;
            }

            // Every 8 ms of game time the jet flame switches between two scales, 0.89 and 1.0 for
            // the normal jet or 1.0 and 1.1 for the huge one; the exact float comparison works
            // because the scale is only ever set from these same literals.
            if (timerPlayerJetUpdate <= TimeSpan.Zero)
            {
                timerPlayerJetUpdate = TimeSpan.FromMilliseconds(8.0);

                if (Player.ModelTypeIndex == 0)
                {
                    if (JetboyJet.Scale == 0.89f)
                    {
                        JetboyJet.Scale = 1.0f;
                    }
                    else
                    {
                        JetboyJet.Scale = 0.89f;
                    }
                }
                else
                {
                    if (JetboyHugeJet.Scale == 1.0f)
                    {
                        JetboyHugeJet.Scale = 1.1f;
                    }
                    else
                    {
                        JetboyHugeJet.Scale = 1.0f;
                    }
                }
            }
            else
            {
                timerPlayerJetUpdate -= gameTime.ElapsedGameTime;
            }

            // Player.State selects this frame's behaviour: invulnerable blinking with the incoming
            // move, normal full opacity, or the killed pause that leads to a respawn.
            switch(Player.State)
            {
                case ePlayerState.Invulnerability:
                    //player invulnerability manager
                    PlayerBlink -= gameTime.ElapsedGameTime;

                    // Blinking uses the Milliseconds component of the countdown, not
                    // TotalMilliseconds; alpha is 0 between 0 and 100 ms and 0.9 between 100 ms
                    // and PlayerMsBlink, and exactly 100 leaves it unchanged.
                    if (PlayerBlink.Milliseconds > 0 && PlayerBlink.Milliseconds < 100)
                    {
                        Player.alpha = 0.0f;
                    }
                    if (PlayerBlink.Milliseconds > 100 && PlayerBlink.Milliseconds < PlayerMsBlink)
                    {
                        Player.alpha = 0.9f;
                    }

                    // Once the countdown reaches zero or goes negative, it is reloaded with the
                    // full blink interval.
                    if (PlayerBlink.Milliseconds <= 0)
                    {
                        PlayerBlink = TimeSpan.FromMilliseconds(PlayerMsBlink);
                    }

                    bool playerIncomingMoveDone = false;
                    // The incoming move eases the orbit radius toward PlayerOrbit_Far at rate
                    // ms/500, and it counts as arrived once the radius rounded to one decimal
                    // equals that value.
                    Player.OrbitRay = MathHelper.Lerp(Player.OrbitRay, PlayerOrbit_Far, elapsedGameTimeMs / 500.0f);

                    //Ship arrive condition
                    if (Math.Round(Player.OrbitRay, 1) == PlayerOrbit_Far)
                    {
                        playerIncomingMoveDone = true;
                    }

                    // Play resumes only when the invulnerability time has run out to exactly 0 and
                    // the incoming move has arrived; until then the player stays invulnerable.
                    if (Player.InvulnerabilityMilliseconds == 0)
                    {
                        if (playerIncomingMoveDone)
                        {
                            Player.State = ePlayerState.Play;
                            PlayerIncomingSequenceActive = false;
                        }
                    }
                break;
                case ePlayerState.Play:
                case ePlayerState.InvulnerabilityNoBlink:
                // Full opacity is forced only when no huge-mode transformation or level-end
                // sequence is controlling the player's alpha.
                if (comboState != eComboState.TransformationIn && comboState != eComboState.TransformationOut && endLevelState == 0)
                {
                    Player.alpha = 1.0f;
                }
                break;
                case ePlayerState.KilledPause:
                //Explosion now checked on main update
                PlayerKilledPause -= gameTime.ElapsedGameTime;
                    // For as long as more than 2500 ms of the killed pause remain, every frame
                    // adds one medium explosion and two point particles with random velocity and
                    // rotation components in the range 0 to 1.
                    if (PlayerKilledPause > TimeSpan.FromMilliseconds(2500))
                    {
                        //add medium particle at player destroy
                        particlesExplosionMed.AddParticle(Player.Position, new Vector3(0, 0, 0), Player.RotationMatrix);
                        for(int i=0;i<2;i++)
			            {
				            particlesPoint06.AddParticle(Player.Position, 
					            new Vector3((float)rnd.NextDouble(),
                                        (float)rnd.NextDouble(),
                                        (float)rnd.NextDouble()),
					            Matrix.CreateFromYawPitchRoll((float)rnd.NextDouble(),
                                        (float)rnd.NextDouble(),
                                        (float)rnd.NextDouble()));
			            }
                    }

                    // Respawn happens only when the pause has run out and the game is not on the
                    // continue, game-over or pause screens; on the continue screen the player
                    // stays killed until HandleInput's continue path sets invulnerability.
                    if (PlayerKilledPause <= TimeSpan.Zero &&
                        GameState != eGameState.Continue &&
                        GameState != eGameState.GameOver &&
                        GameState != eGameState.Pause)
                    {
                        Player.InvulnerabilityMilliseconds = PlayerInvulnerability_msec;
                        PlayerBlink = TimeSpan.FromMilliseconds(PlayerMsBlink);
                        Player.State = ePlayerState.Invulnerability;
                        Player.WeaponPowerup = false;

                        //message level start
                        msg = new Message(graphicsDevice, "LEVEL " + currentLevel.ToString("D2"), PlayerInvulnerability_msec, fontMed, new Vector2(0, -160) , Matrix.Identity);
                        msg.Color = levelMsgColor;
                        listMessage.Add(msg);
                        msg = new Message(graphicsDevice, "GET READY!", PlayerInvulnerability_msec, PlayerMsBlink, fontMed, new Vector2(0, -200), Matrix.Identity);
                        msg.Color = levelMsgColorHiLight;
                        listMessage.Add(msg);
                        audio.soundBank.PlayCue("Jetboy_Incoming");
                    }

                    // During the killed pause the orbit radius eases out to 3200 in outer space or
                    // 2500 otherwise, and the invulnerability case then eases it back to
                    // PlayerOrbit_Far, which makes the incoming move.
                    if(levelPhase == eLevelPhase.OuterSpace)
                    {
                        Player.OrbitRay = MathHelper.Lerp(Player.OrbitRay, 3200.0f, elapsedGameTimeMs / 500.0f);
                    }
                    else
                    {
                        Player.OrbitRay = MathHelper.Lerp(Player.OrbitRay, 2500.0f, elapsedGameTimeMs / 500.0f);
                    }
                break;
            }

            //Ufos flock bonus jetboy power-up load
            if (Player.WeaponPowerup == false && 
                UfosFlockEnemy != null && 
                UfosFlockEnemy[0].Active() == false && 
                bonusUfoPowerUp.Active == false &&
                UfosFlockEnemy[0].start == false)
            {
                UfosFlockEnemy[0].Start(3000.0, 112000.0, 
                    8000.0, 
                    1, 
                    new Vector2(0.02f, 0.002f), 
                    1.0f, 
                    0.9f);
            }

            // The alert is cleared each frame and set again if any active falling object with
            // alpha below 1 is within playerCollisionAlertMinDistance, or else if any killer
            // satellite slot is that close.
            JetboyCollisionAlert.Active = false;

            //asteroids collision alert
            for (int i = 0; i < FallObject.Length; i++)
            {
                if (FallObject[i] != null)
                {
                    if (FallObject[i].active)
                    {
                        float dist = Vector3.Distance(Player.Position, FallObject[i].GetBaseModel().Position);

                        if (dist < playerCollisionAlertMinDistance && FallObject[i].GetBaseModel().alpha < 1.0f)
                        {
                            JetboyCollisionAlert.Active = true;
                            break; //loop exit
                        }
                    }
                }
            }

            if (JetboyCollisionAlert.Active == false)
            {
                // Killer satellites are checked only when no falling object has already raised the
                // alert.
                for (int i = 0; i < maxSatellitesKiller; i++) //satellite killers 0..5
                {
                    float dist = Vector3.Distance(Player.Position, satelliteData[i].baseModel.Position);

                    if (dist < playerCollisionAlertMinDistance)
                    {
                        JetboyCollisionAlert.Active = true;
                        break; //loop exit
                    }
                }
            }

            if (JetboyCollisionAlert.Active)
            {
                JetboyCollisionAlert.Position = Player.Position;
                JetboyCollisionAlert.RotationMatrix = Player.RotationMatrix;
                JetboyCollisionAlert.timer -= gameTime.ElapsedGameTime;

                // The alert blinks on the Milliseconds component of its timer: alpha 0.1 between 0
                // and 150 ms and 1.0 from 150 ms up to collisionAlertBlinkInterval, and it reloads
                // at zero.
                if(JetboyCollisionAlert.timer.Milliseconds > 0 && JetboyCollisionAlert.timer.Milliseconds < 150)
                {
                    JetboyCollisionAlert.alpha = 0.1f;
                }
                if (JetboyCollisionAlert.timer.Milliseconds > 150 && JetboyCollisionAlert.timer.Milliseconds < collisionAlertBlinkInterval)
                {
                    JetboyCollisionAlert.alpha = 1.0f;
                }
                if (JetboyCollisionAlert.timer.Milliseconds <= 0)
                {
                    JetboyCollisionAlert.timer = TimeSpan.FromMilliseconds(collisionAlertBlinkInterval);
                }
            }

            //Bomb state machine
            JetboyBomb.Update();

            // The bomb follows the player and moves forward one state per step: state 0 uses up a
            // bomb and plays its sound, 1 starts the bloom, 2 grows the bomb, 3 grows and fades
            // it, and 4 waits for the bloom.
            if (JetboyBomb.Active)
            {
                JetboyBomb.Position = Player.Position;
                JetboyBomb.RotationMatrix = Player.RotationMatrix;

                switch (JetboyBomb.State)
                {
                    case 0:
                        JetboyBomb.Visible = true;
                        JetboyBomb.alpha = 1.0f;
                        JetboyBomb.Scale = 0.1f;
                        JetboyBomb.BoundingSphereRadiusAdjust = 6.0f;
                        Player.Bomb -= 1;
                        audio.soundBank.PlayCue("Jetboy_Explosion_Bomb");
                        JetboyBomb.State++;
                        break;
                    case 1:
                        bloom.StartDynamic(8, 0.006f, 0.0f, 0.003f, true);
                        JetboyBomb.State++;
                        break;
                    case 2:
                        // Scale eases toward 2.0 at rate ms/300, and collision and destruction run
                        // once, on the frame the scale first passes 1.0, because the state then
                        // moves on at once.
                        JetboyBomb.Scale = MathHelper.Lerp(JetboyBomb.Scale, 2.0f, elapsedGameTimeMs / 300f);
                        if(JetboyBomb.Scale > 1.0f)
                        {
                            JetboyBombCheckCollisionAndDestroy();
                            JetboyBomb.State++;
                        }
                        break;
                    case 3:
                        JetboyBomb.Scale = MathHelper.Lerp(JetboyBomb.Scale, 2.0f, elapsedGameTimeMs / 300f);

                        // Alpha fades at 0.001 per ms, about one second from 1 to 0; a step that
                        // goes below zero is clamped to exactly 0 on the next frame, and only then
                        // can the scale-and-alpha test pass.
                        if(JetboyBomb.alpha > 0.0f)
                        {
                            JetboyBomb.alpha = JetboyBomb.alpha - (elapsedGameTimeMs * 0.001f);
                        }
                        else
                        {
                            JetboyBomb.alpha = 0.0f;
                        }

                        if(JetboyBomb.Scale >= 1.6f && JetboyBomb.alpha == 0.0f )
                        {
                            JetboyBomb.State++;
                        }
                        break;
                    case 4:
                        //bomb end only if screen bloom end
                        if(bloom.dynamicState == 0)
                        {
                            JetboyBomb.Active = false;
                            JetboyBomb.Visible = false;
                        }
                        break;
                }
            }
        }

    }
}
