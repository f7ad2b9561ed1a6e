/*
 * Runs one frame of gameplay. Update advances the player, planetoid, core, rubble, camera, Skud,
 * satellites, jumpgate, boss, barrier, sky, UFO flocks, bonuses, falling objects, messages and
 * interface in a fixed order, then drives the end-of-level sequence and the game-state timers, and
 * finally calls UpdateCombo. Most animations are small state machines kept in integer State fields
 * of the models, stepped once per frame and chained by setting another model's State to 1.
 * endLevelState ties them together: the boss code sets it to 1, and its own switch carries it
 * through the jumpgate, the player's dive, and the screen and sound fades to the save screen and
 * the next level. Fades use either MathHelper.Lerp with a factor of ms divided by a time constant,
 * or fixed per-ms steps clamped at the end.
 */
#region Using Statements
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Orbitroid
{
    internal partial class GameplayScreen : GameScreen
    {
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Nothing below runs while content is loading or after the screen is disposed.
            if (loadingContent)
                return;
            if (disposed)
                return;

            // While the screen is inactive the world is frozen: only the background sounds of
            // active flocks fade, at rate 0.0003, and vibration is reset on each call.
            if (!IsActive)
            {
                for (int i = 0; i < UfosFlockEnemy.Length; i++)
                {
                    if (UfosFlockEnemy[i].Active())
                    {
                        UfosFlockEnemy[i].SoundBackgroundFadeOff(gameTime, 0.0003f);
                    }
                }
                ResetVibration(ScreenManager.playerIndex);
                return;
            }
            // Elapsed milliseconds of this frame; every per-ms rate below is multiplied by it, so
            // at 60 fps ms is about 16.7.
            float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            UpdatePlayer(gameTime);

            // The accumulated angles are kept in degrees in planetoideData.rot and converted here;
            // with rotVel.Y at 0.002 from LevelSetup, a 16.7 ms frame adds about 0.033°, about 2°
            // per second. The += inside each call both advances and reads the angle.
            Planetoide.RotationMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(planetoideData.rot.X += ms * planetoideData.rotVel.X)) *
                                                   Matrix.CreateRotationY(MathHelper.ToRadians(planetoideData.rot.Y += ms * planetoideData.rotVel.Y)) *
                                                   Matrix.CreateRotationZ(MathHelper.ToRadians(planetoideData.rot.Z += ms * planetoideData.rotVel.Z));

            // The planetoid always spins, but its own update runs only in the Skud and Attack
            // phases.
            if (levelPhase == eLevelPhase.Skud || levelPhase == eLevelPhase.Attack)
                UpdatePlanetoide(gameTime);
            // The mantle copies the planetoid's rotation after it has been computed, so the two
            // stay aligned.
            PlanetoideMantle.RotationMatrix = Planetoide.RotationMatrix;
            PlanetoideMantle.Update();

            UpdatePlanetoideCore(gameTime);

            // For each rubble of an active pool whose explosion timer is still running, one medium
            // explosion and two point particles are emitted on every frame of that timer.
            for (int i = 0; i < planetoideDetriti.Length; i++)
            {
                planetoideDetriti[i].Update(gameTime);
                if (planetoideDetriti[i].Active)
                    for (int j = 0; j < planetoideDetriti[i].GetNumRubbles(); j++)
                    {
                        if (planetoideDetriti[i].GetBaseModel(j) != null && planetoideDetriti[i].GetTimerExplosion(j) > TimeSpan.Zero)
                        {
                            particlesExplosionMed2.AddParticle(planetoideDetriti[i].GetBaseModel(j).Position, new Vector3(0f, 0f, 0f), planetoideDetriti[i].GetBaseModel(j).RotationMatrix);
                            for (int k = 0; k < 2; k++)
                                particlesPoint03.AddParticle(planetoideDetriti[i].GetBaseModel(j).Position, new Vector3(0f, 0f, 0f), planetoideDetriti[i].GetBaseModel(j).RotationMatrix);
                        }
                    }
            }

            // The camera offsets are applied before the player's rotation, so the camera turns
            // with the player.
            Camera.RotationMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(cameraOffsetRotationX)) *
                                    Matrix.CreateRotationY(MathHelper.ToRadians(cameraOffsetRotationY)) *
                                    Player.RotationMatrix;
            Camera.TargetObject = Player;
            // Camera distance is left alone during the Skud phase and whenever
            // cameraUpdateDistance is false.
            if (levelPhase != eLevelPhase.Skud && cameraUpdateDistance)
                UpdateCameraDistance(gameTime);

            UpdateSkud(gameTime);

            UpdateSatellites(gameTime);

            // Jumpgate angles are in radians here, unlike the planetoid's degrees.
            if (Jumpgate.Active)
            {
                Jumpgate.Update();
                Jumpgate.RotationMatrix = Matrix.CreateRotationZ(Jumpgate._rotationZ += ms * Jumpgate._velocity_rotation.Z) *
                                          Matrix.CreateRotationX(Jumpgate._rotationX += ms * Jumpgate._velocity_rotation.X);
            }

            // Jumpgate sequence: 0 idle, 1 show, 2 fade in, 3 fade and shrink away, 4 hide. State
            // 1 moves to 2 in the same frame it is read, so the fade starts on the next frame.
            switch (Jumpgate.State)
            {
                case 0:
                    break;
                case 1:
                    Jumpgate.Active = true;
                    Jumpgate.Visible = true;
                    Jumpgate.State++;
                    break;
                case 2:
                    // Lerp with factor ms / 800 closes that share of the remaining gap each frame:
                    // at 16 ms about 2%, so the alpha nears 1 after about 2.5 s.
                    Jumpgate.alpha = MathHelper.Lerp(Jumpgate.alpha, 1f, ms / 800);
                    // Rounded to one decimal, so the alpha counts as full once it is near 1; the
                    // step also waits for the end sequence (endLevelState 2 or more) and for the
                    // player's orbit ray to reach 0 or below.
                    if (Math.Round(Jumpgate.alpha, 1) == 1 && endLevelState >= 2 && Player.OrbitRay <= 0)
                    {
                        Jumpgate.State++;
                    }
                    break;
                case 3:
                    Jumpgate.alpha = MathHelper.Lerp(Jumpgate.alpha, 0f, ms / 600);
                    Jumpgate.Scale = MathHelper.Lerp(Jumpgate.Scale, 0.01f, ms / 500);
                    // Once the gate is mostly faded, its light is started, only from state 0.
                    if (Jumpgate.alpha < 0.3f && JumpgateLight.State == 0)
                    {
                        JumpgateLight.State = 1;
                    }
                    // Alpha rounding to 0.0 ends the shrink, and the gate is hidden in state 4 on
                    // the next frame.
                    if (Math.Round(Jumpgate.alpha, 1) == 0)
                    {
                        Jumpgate.State++;
                    }
                    break;
                case 4:
                    Jumpgate.Active = false;
                    Jumpgate.Visible = false;
                    break;
            }
            // From endLevelState 2 on, the gate's spin speeds up each frame: Z gains ms × 0.000003
            // and X gains ms × 0.0000004.
            if (endLevelState >= 2)
            {
                if (Jumpgate.Active)
                {
                    Jumpgate._velocity_rotation += new Vector3(ms * 0.0000004f, 0f, ms * 0.000003f);
                }

                // The light is aligned with the player on every frame.
                JumpgateLight.RotationMatrix = Player.RotationMatrix;
                switch (JumpgateLight.State)
                {
                    case 0:
                        break;
                    case 1:
                        JumpgateLight.Active = true;
                        JumpgateLight.Visible = true;
                        JumpgateLight.State++;
                        break;
                    case 2:
                        JumpgateLight.alpha = MathHelper.Lerp(JumpgateLight.alpha, 1f, ms / 100);
                        // Scale heads toward 7 with factor ms / 250, so it passes 6 and triggers
                        // the fade-out of state 3.
                        JumpgateLight.Scale = MathHelper.Lerp(JumpgateLight.Scale, 7, ms / 250);
                        if (JumpgateLight.Scale > 6)
                        {
                            JumpgateLight.State++;
                        }
                        break;
                    case 3:
                        JumpgateLight.alpha = MathHelper.Lerp(JumpgateLight.alpha, 0f, ms / 500);
                        break;
                }
            }

            // Boss code runs only in the Boss phase of a level that has a boss; bossIndex -1 (odd
            // levels) means none.
            if (levelPhase == eLevelPhase.Boss && levelParameters.bossIndex != -1)
            {
                boss[levelParameters.bossIndex].Update(gameTime);
                // Each mesh of each present part with a running explosion timer emits a large
                // explosion and two points; the call returns the mesh position and rotation
                // through its out parameters.
                for (int part = 0; part < boss[levelParameters.bossIndex].GetParts(); part++)
                {
                    if (boss[levelParameters.bossIndex].GetBaseModelPart(part) != null)
                    {
                        for (int mesh = 0; mesh < boss[levelParameters.bossIndex].GetBaseModelPart(part).GetModel().Meshes.Count; mesh++)
                        {
                            Vector3 ptemp;
                            Matrix rottemp;
                            if (boss[levelParameters.bossIndex].GetTimerExplosionForMesh(part, mesh, out ptemp, out rottemp, gameTime) > TimeSpan.Zero)
                            {
                                particlesExplosionLarge.AddParticle(ptemp, new Vector3(0f, 0f, 0f), rottemp);
                                for (int p = 0; p < 2; p++)
                                    particlesPoint04.AddParticle(ptemp, new Vector3(0f, 0f, 0f), rottemp);
                            }
                        }
                    }
                }
                // The final explosion is drawn at part 0 and starts BossLight, only from state 0.
                if (boss[levelParameters.bossIndex].GetTimerExplosionFinal() > TimeSpan.Zero)
                {
                    particlesExplosionLarge.AddParticle(boss[levelParameters.bossIndex].GetBaseModelPart(0).Position, new Vector3(0f, 0f, 0f), boss[levelParameters.bossIndex].GetBaseModelPart(0).RotationMatrix);
                    for (int i2 = 0; i2 < 2; i2++)
                    {
                        particlesPoint05.AddParticle(boss[levelParameters.bossIndex].GetBaseModelPart(0).Position, new Vector3((float)rnd.NextDouble(), (float)rnd.NextDouble(), (float)rnd.NextDouble()), Matrix.CreateFromYawPitchRoll((float)rnd.NextDouble(), (float)rnd.NextDouble(), (float)rnd.NextDouble()));
                    }
                    if (BossLight.State == 0)
                    {
                        BossLight.State = 1;
                    }
                }
                // Once the boss is killed and the incoming sequence is over, the player is made
                // invulnerable with no end (Int32.MaxValue ms) and without blinking.
                if (boss[levelParameters.bossIndex].killed && !PlayerIncomingSequenceActive)
                {
                    Player.InvulnerabilityMilliseconds = Int32.MaxValue;
                    Player.State = ePlayerState.InvulnerabilityNoBlink;
                }
                // Sub-phase 0 waits for the boss to go inactive, 1 ends the level according to the
                // game mode, and 2 just waits.
                switch (levelSubPhase)
                {
                    case 0:
                        if (!boss[levelParameters.bossIndex].active)
                        {
                            // The boss reward scales with the multiplier: a multiplier of 3 gives
                            // 30000 pts, shown in a 3500 ms message placed at the mantle.
                            int temppoint = 10000 * Player.Multiplier;
                            Player.Score += temppoint;
                            msg = new Message(graphicsDevice, temppoint.ToString() + " pts.", 3500, fontMed, new Vector2(200, 200), PlanetoideMantle.RotationMatrix * Matrix.CreateTranslation(PlanetoideMantle.Position));
                            listMessage.Add(msg);
                            levelSubPhase++;
                        }
                        break;
                    case 1:
                        switch (GameMode)
                        {
                            case eGameMode.ForwardMode:
                            case eGameMode.ArcadeMode:
                                // Forward and arcade modes pull the player in on every frame until
                                // the incoming sequence ends; endLevelState 1 then starts the
                                // end-of-level sequence below.
                                PlayerForceIncoming(ms);
                                if (!PlayerIncomingSequenceActive)
                                {
                                    endLevelState = 1;
                                    levelSubPhase++;
                                }
                                break;
                            // In one-shot mode, killing the boss ends the game.
                            case eGameMode.OneShotMode:
                                SetGameOver();
                                levelSubPhase++;
                                break;
                        }
                        break;
                    case 2:
                        break;
                    default:
                        break;
                }

                // BossLight runs once started; its scale lerps toward 2 in every state, and state
                // 2 waits for it to pass 1.5 before fading out in state 3.
                if (BossLight.State > 0)
                {
                    BossLight.Update();
                    BossLight.RotationMatrix = Player.RotationMatrix;
                    BossLight.Scale = MathHelper.Lerp(BossLight.Scale,2f, ms / 250);
                    switch (BossLight.State)
                    {
                        case 0:
                            break;
                        case 1:
                            BossLight.Active = true;
                            BossLight.Visible = true;
                            // The music stops at the moment the light appears.
                            ScreenManager.music.Stop();
                            BossLight.State++;
                            break;
                        case 2:
                            BossLight.alpha = MathHelper.Lerp(BossLight.alpha, 1f, ms / 100);
                            if (BossLight.Scale > 1.5f)
                            {
                                BossLight.State++;
                            }
                            break;
                        case 3:
                            BossLight.alpha = MathHelper.Lerp(BossLight.alpha, 0f, ms / 500);
                            break;
                    }
                }
            }

            UpdateBarriera(gameTime);

            // Sky layers rotate about Z in radians, each at its own speed.
            SkyBox_LayerA.RotationMatrix = Matrix.CreateRotationZ(SkyBoxA_rot += ms * SkyBoxA_rotVel);
            SkyBox_LayerB.RotationMatrix = Matrix.CreateRotationZ(SkyBoxB_rot += ms * SkyBoxB_rotVel);

            UpdateMirino(gameTime);
            UpdateParticlesManager(gameTime);
            int i_;
            // Every flock is updated, active or not; each mine whose explosion timer is running
            // emits a large explosion on each frame.
            for (int i = 0; i < UfosFlockEnemy.Length; i++)
            {
                UfosFlockEnemy[i].Update(gameTime, Player.Position, Player);
                for (i_ = 0; i_ < UfosFlockEnemy[i].mines.arrayMineData.Length; i_++)
                {
                    if (UfosFlockEnemy[i].mines.arrayMineData[i_].explosion.timer > TimeSpan.Zero)
                    {
                        particlesExplosionLarge.AddParticle(UfosFlockEnemy[i].mines.arrayMineData[i_].mine.Position, new Vector3(0f, 0f, 0f), UfosFlockEnemy[i].mines.arrayMineData[i_].mine.RotationMatrix);
                    }
                }
                // Killed UFOs of active flocks emit a small explosion while their timer runs.
                if (UfosFlockEnemy[i].Active())
                    for (int u = 0; u < UfosFlockEnemy[i].GetNumUfos(); u++)
                    {
                        if (UfosFlockEnemy[i].GetBaseModel(u).Active)
                            if (UfosFlockEnemy[i].Killed(u) && UfosFlockEnemy[i].TimerExplosion(u) > TimeSpan.Zero)
                            {
                                particlesExplosionSmall.AddParticle(UfosFlockEnemy[i].GetBaseModel(u).Position, new Vector3(0f, 0f, 0f), UfosFlockEnemy[i].GetBaseModel(u).RotationMatrix);
                            }
                    }
            }

            // Bonuses are updated on every frame, whatever the phase.
            for (i_ = 0; i_ < bonusUfoMina.Length; i_++)
            {
                bonusUfoMina[i_].Update(gameTime);
            }
            for (i_ = 0; i_ < bonusRubble.Length; i_++)
            {
                bonusRubble[i_].Update(gameTime);
            }
            bonusUfoPerfect.Update(gameTime);
            bonusUfoPowerUp.Update(gameTime);

            UpdateFallObjects(gameTime);

            UpdateMessage(gameTime);

            UpdateInterface(gameTime);


            // End-of-level sequence: 1 waits for the incoming sequence, 2 fades the mirino models,
            // 3 posts the message, 4 fades the player as the orbit shrinks, 5 starts the screen
            // fade, 6 waits for the sound to die, 7 is a one-frame gap, and 8 loads the next level
            // or the credits.
            switch (endLevelState)
            {
                case 1:
                    if (!PlayerIncomingSequenceActive)
                    {
                        // The player's alpha is restored before the jumpgate opens.
                        Player.alpha = 1f;
                        endLevelState++;
                    }
                    break;
                case 2:
                    // Jumpgate.State is set to 1 on each frame of this state.
                    Jumpgate.State = 1;
                    // At 0.001 per ms the two models fade from 1 to 0 in about one second; both
                    // must reach 0 before the music fade and the Jumpgate cue start, once.
                    mirino.model[0].alpha -= ms * 0.001f;
                    mirino.model[1].alpha -= ms * 0.001f;
                    if (mirino.model[0].alpha <= 0f && mirino.model[1].alpha <= 0f)
                    {
                        mirino.model[0].alpha = 0;
                        mirino.model[1].alpha = 0;
                        ScreenManager.music.StartFadeOut(0.001f);
                        audio.soundBank.PlayCue("Jumpgate");
                        endLevelState++;
                    }
                    break;
                case 3:
                    // Posted only once, because state 3 advances in the same frame.
                    msg = new Message(graphicsDevice, "LEVEL COMPLETED", 3000, fontMed, new Vector2(0, -200), Matrix.Identity);
                    msg.Color = levelMsgColorHiLight;
                    listMessage.Add(msg);
                    endLevelState++;
                    break;
                case 4:
                    // Below orbit 1500 the player fades at 0.0005 per ms, about 2 s from 1 to 0; a
                    // negative overshoot is set to 0 on the next frame, which the == 0 check below
                    // needs.
                    if (Player.OrbitRay < 1500f)
                    {
                        if (Player.alpha > 0f)
                        {
                            Player.alpha -= ms * 0.0005f;
                        }
                        else
                        {
                            Player.alpha = 0f;
                        }
                    }
                    // The sequence moves on only after the player has passed orbit -1000 and is
                    // fully transparent.
                    if (Player.OrbitRay < -1000f && Player.alpha == 0f)
                    {
                        endLevelState++;
                    }
                    break;
                case 5:
                    // Starts the overall screen fade-out, once, since the state advances at once.
                    ScreenManager.fadeInOutOverall.Start(eFadeType.Out, 0.0003f, new Vector3(0, 0, 0));
                    endLevelState++;
                    break;
                case 6:
                    // soundFadeOff stays true only if no active flock reports its background sound
                    // still fading; flocks that are done have all their sounds stopped.
                    bool soundFadeOff = true;
                    for (int i = 0; i < UfosFlockEnemy.Length; i++)
                    {
                        if (UfosFlockEnemy[i].Active())
                        {
                            if (UfosFlockEnemy[i].SoundBackgroundFadeOff(gameTime, 0.00005f))
                                soundFadeOff = false;
                            else
                                UfosFlockEnemy[i].StopAllSounds();
                        }
                    }
                    // Master volume lerps toward 0 with factor ms / 400 and is clamped to 0..1
                    // before it is applied to the sound category.
                    masterVolumeSounds = MathHelper.Lerp(masterVolumeSounds, 0, ms / 400);
                    masterVolumeSounds = MathHelper.Clamp(masterVolumeSounds, 0, 1);
                    soundCategory.SetVolume(masterVolumeSounds);

                    if (ScreenManager.fadeInOutOverall.End())
                    {
                        // Leaving needs the screen fade done, all flock sounds faded, the volume
                        // rounded to 0.00 and the music stopped; the save screen then gets the
                        // score and level.
                        if (soundFadeOff && Math.Round(masterVolumeSounds, 2) == 0 && ScreenManager.music.Stopped())
                        {
                            soundCategory.Stop(AudioStopOptions.AsAuthored);
                            ScreenManager.AddScreen(new SaveGameMenuScreen(Player.Score, currentLevel, MaxLevels), ScreenManager.playerIndex); 
                            endLevelState++;
                        }
                    }
                    break;
                case 7:
                    endLevelState++;
                    break;
                case 8:
                    // The next level is normally current + 1; in demo mode level 2 jumps to 5 and
                    // level 5 to 9, and any other demo level repeats itself. StartLevel begins in
                    // the Skud phase.
                    int NextLevel = currentLevel;
                    if (currentLevel < MaxLevels)
                    {
                        ScreenManager.fadeInOutOverall.Start(eFadeType.In, 0.0003f, new Vector3(0, 0, 0));
                        if (demoMode)
                        {
                            if (currentLevel == 2)
                                NextLevel = 5;
                            if (currentLevel == 5)
                                NextLevel = 9;
                        }
                        else
                            if (NextLevel < MaxLevels)
                                NextLevel++;
                        StartLevel(NextLevel,eLevelPhase.Skud);
                    }
                    else
                    {
                        TransitionPosition = 1f;
                        if (GameMode != eGameMode.OneShotMode)
                            LoadingScreen.Load(ScreenManager, false, null, new CreditsMenuScreen());
                        else
                            SetGameOver();
                    }
                    break;
                default:
                    break;
            }

            // These steps happen per Update call and are not scaled by ms: the orbit ray drops by
            // 10 each frame, and the camera closes in by 5 each frame until it is at or below 100.
            if (endLevelState >= 2)
            {
                Player.OrbitRay -= 10f;
                if (Camera.OrbitDistance > 100f)
                {
                    Camera.OrbitDistance -= 5f;
                }
            }

            switch (GameState)
            {
                case eGameState.Play:
                    // The level timer runs down only before the end sequence, and only in the Skud
                    // and Attack phases or in the Core phase before sub-phase 2.
                    if (levelParameters.Timer > TimeSpan.Zero)
                    {
                        if (endLevelState == 0)
                        {
                            if (levelPhase == eLevelPhase.Skud || levelPhase == eLevelPhase.Attack || (levelPhase == eLevelPhase.Core && levelSubPhase < 2))
                                levelParameters.Timer -= gameTime.ElapsedGameTime;
                        }
                        // In the last 15 seconds the countdown cue plays once per change of the
                        // seconds component, tracked in levelTimerLastSeconds.
                        if (levelParameters.Timer.TotalSeconds <= 15 && levelParameters.Timer.Seconds != levelTimerLastSeconds)
                        {
                            levelTimerLastSeconds = levelParameters.Timer.Seconds;
                            audio.soundBank.PlayCue("Timer_Countdown");
                        }

                    }
                    else
                    {
                        // Running out of time kills the player outright through PlayerDeathSetup,
                        // with the timer pinned at zero.
                        levelParameters.Timer = TimeSpan.Zero;
                        Player.Life = 0;
                        PlayerDeathSetup();
                    }
                    break;
                case eGameState.StartIntro:
                    // The intro pause counts down, then play starts.
                    if (restartIntroPauseTimer > TimeSpan.Zero)
                        restartIntroPauseTimer -= gameTime.ElapsedGameTime;
                    else
                    {
                        restartIntroPauseTimer = TimeSpan.Zero;
                        GameState = eGameState.Play;
                    }
                    break;
                case eGameState.Continue:
                    // The continue countdown runs on to -1000 ms, one second past zero, before the
                    // game ends.
                    if (timerContinueCountDown > TimeSpan.FromMilliseconds(-1000))
                        timerContinueCountDown -= gameTime.ElapsedGameTime;
                    else
                    {
                        timerContinueCountDown = TimeSpan.Zero;
                        SetGameOver();
                    }
                    break;
                case eGameState.GameOver:
                    // After timerGameOver runs out, the volume fades as at the end of a level, and
                    // the main menu loads once sound and music are silent.
                    if (timerGameOver > TimeSpan.Zero)
                        timerGameOver -= gameTime.ElapsedGameTime;
                    else
                    {
                        masterVolumeSounds = MathHelper.Lerp(masterVolumeSounds, 0, ms / 400);
                        masterVolumeSounds = MathHelper.Clamp(masterVolumeSounds, 0, 1);
                        soundCategory.SetVolume(masterVolumeSounds);
                        if (Math.Round(masterVolumeSounds, 2) == 0 && ScreenManager.music.Stopped())
                        {
                            soundCategory.Stop(AudioStopOptions.AsAuthored);
                            timerGameOver = TimeSpan.Zero;
                            LoadingScreen.Load(ScreenManager, false, null, null, new MainMenuScreen());
                        }
                    }
                    break;
            }

            UpdateCombo(gameTime);

            // HiScore follows the score live, so it rises during play.
            if (Player.Score >= HiScore)
            {
                HiScore = Player.Score;
            }
            // The overall fade is advanced last, after any Start call made this frame.
            ScreenManager.fadeInOutOverall.Update(gameTime);
        }

        /// <summary>
        /// Advances the combo state machine once per frame: Load drains comboCounter,
        /// TransformationIn turns the player into the huge model, Activated times that form,
        /// TransformationOut turns it back, and Unload drains the counter again before returning to
        /// Load. Ready does nothing here.
        /// </summary>
        public void UpdateCombo(GameTime gameTime)
        {
            float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            switch (comboState)
            {
                case eComboState.Load:
                    // Every comboStepDuration_msec the counter loses one point, and it never goes
                    // below 0.
                    if (comboTimer_ms > TimeSpan.Zero)
                    {
                        comboTimer_ms -= gameTime.ElapsedGameTime;
                    }
                    else
                    {
                        comboTimer_ms = TimeSpan.FromMilliseconds(comboStepDuration_msec);
                        if (Player.comboCounter > 0)
                        {
                            Player.comboCounter--;
                        }
                    }
                    break;
                case eComboState.TransformationIn:
                    // TransformationIn steps: 0 waits for the incoming sequence to end, 1 fades
                    // the player out, 2 swaps to model 1 with small hidden balls, 3 fades the
                    // player and balls in, and 4 starts the combo timer.
                    switch (jetboyHugeTransformState)
                    {
                        case 0: 
                            if (!PlayerIncomingSequenceActive)
                            {
                                JetboyHugeLight.State = 0;
                                // The player stays invulnerable during the transformation;
                                // TransformationOut clears this.
                                Player.InvulnerabilityMilliseconds = Int32.MaxValue;
                                Player.State = ePlayerState.InvulnerabilityNoBlink;
                                audio.soundBank.PlayCue("Jetboy_Huge_Transformation_In");
                                jetboyHugeTransformState++;
                            }
                            break;
                        case 1:
                            // At 0.003 per ms the fade takes about 333 ms.
                            Player.alpha -= ms * 0.003f;
                            if (Player.alpha <= 0f)
                            {
                                Player.alpha = 0f;
                                jetboyHugeTransformState++;
                            }
                            break;
                        case 2:
                            Player.ModelTypeIndex = 1;  //jetboy huge
                            JetboyHugeBalls.alpha = 0f;
                            JetboyHugeBalls.Scale = 0.1f;
                            jetboyHugeTransformState++;
                            break;
                        case 3:
                            // Each value steps up and, once it has passed its limit, is set
                            // exactly to it on the next frame, which the equality checks below
                            // rely on; the balls' alpha takes about 1 s at 0.001 per ms, and their
                            // scale about 180 ms from 0.1 to 1 at 0.005.
                            if (Player.alpha < 1f)
                                Player.alpha += ms * 0.003f;
                            else
                                Player.alpha = 1f;
                            if (JetboyHugeBalls.alpha < 1f)
                                JetboyHugeBalls.alpha += 0.001f * ms;
                            else
                                JetboyHugeBalls.alpha = 1f;
                            if (JetboyHugeBalls.Scale < 1f)
                                JetboyHugeBalls.Scale += 0.005f * ms;
                            else
                                JetboyHugeBalls.Scale = 1f;
                            // The step also waits for JetboyHugeLight to finish its flash and go
                            // inactive.
                            if (JetboyHugeBalls.alpha == 1f && JetboyHugeBalls.Scale == 1f && Player.alpha == 1f && !JetboyHugeLight.Active)
                            {
                                jetboyHugeTransformState++;
                            }
                            break;
                        case 4:
                            // Step 4 is not left here; the switch to Activated ends it.
                            comboTimer_ms = TimeSpan.FromMilliseconds(comboDuration_msec);
                            comboState = eComboState.Activated;
                            break;
                    }
                    // The light flash runs beside the transformation: 0 resets it small and
                    // transparent, 1 grows it by 0.004 per ms while alpha rises to 1, 2 fades it
                    // at 0.001 per ms (about 1 s), and 3 makes it inactive. Setting its State to 0
                    // restarts the flash.
                    switch (JetboyHugeLight.State)
                    {
                        case 0:
                            JetboyHugeLight.alpha = 0f;
                            JetboyHugeLight.Scale = 0.3f;
                            JetboyHugeLight.Active = true;
                            JetboyHugeLight.State++;
                            break;
                        case 1:
                            JetboyHugeLight.Scale += ms * 0.004f; 
                            if (JetboyHugeLight.alpha < 1f)
                                JetboyHugeLight.alpha += ms * 0.003f;
                            else
                            {
                                JetboyHugeLight.alpha = 1f;
                                JetboyHugeLight.State++;
                            }
                            break;
                        case 2:
                            if (JetboyHugeLight.alpha > 0f)
                                JetboyHugeLight.alpha -= ms * 0.001f;
                            else
                            {
                                JetboyHugeLight.alpha = 0f;
                                JetboyHugeLight.State++;
                            }
                            break;
                        case 3:
                            JetboyHugeLight.Active = false;
                            break;
                    }
                    break;
                case eComboState.TransformationOut:
                    // TransformationOut mirrors the way in, but it does not wait for the incoming
                    // sequence, swaps back to model 0 and fades the balls out.
                    switch (jetboyHugeTransformState)
                    {
                        case 0:
                            JetboyHugeLight.State = 0; 
                            audio.soundBank.PlayCue("Jetboy_Huge_Transformation_Out");
                            jetboyHugeTransformState++;
                            break;
                        case 1:
                            Player.alpha -= ms * 0.003f;
                            if (Player.alpha <= 0f)
                            {
                                Player.alpha = 0f;
                                jetboyHugeTransformState++;
                            }
                            break;
                        case 2:
                            Player.ModelTypeIndex = 0;  //jetboy
                            jetboyHugeTransformState++;
                            break;
                        case 3:
                            if (Player.alpha < 1f)
                                Player.alpha += ms * 0.003f;
                            else
                                Player.alpha = 1f;
                            if (JetboyHugeBalls.alpha > 0f)
                                JetboyHugeBalls.alpha -= 0.001f * ms;
                            else
                                JetboyHugeBalls.alpha = 0f;
                            // Ball scale shrinks at 0.0005 per ms and stops once it is at or below
                            // 0.1; only the balls' alpha, the player's alpha and the light gate
                            // the next step.
                            if (JetboyHugeBalls.Scale > 0.1f)
                                JetboyHugeBalls.Scale -= 0.0005f * ms;
                            if (JetboyHugeBalls.alpha == 0f && Player.alpha == 1f && !JetboyHugeLight.Active)
                            {
                                jetboyHugeTransformState++;
                            }
                            break;
                        case 4:
                            // The player leaves invulnerability and returns to Play as the combo
                            // unloads.
                            comboState = eComboState.Unload;
                            Player.InvulnerabilityMilliseconds = 0;
                            Player.State = ePlayerState.Play;
                            break;
                    }
                    switch (JetboyHugeLight.State)
                    {
                        case 0:
                            JetboyHugeLight.alpha = 0f;
                            JetboyHugeLight.Scale = 0.3f;
                            JetboyHugeLight.Active = true;
                            JetboyHugeLight.State++;
                            break;
                        case 1:
                            JetboyHugeLight.Scale += ms * 0.004f;
                            if (JetboyHugeLight.alpha < 1f)
                                JetboyHugeLight.alpha += ms * 0.003f;
                            else
                            {
                                JetboyHugeLight.alpha = 1f;
                                JetboyHugeLight.State++;
                            }
                            break;
                        case 2:
                            if (JetboyHugeLight.alpha > 0f)
                                JetboyHugeLight.alpha -= ms * 0.001f;
                            else
                            {
                                JetboyHugeLight.alpha = 0f;
                                JetboyHugeLight.State++;
                            }
                            break;
                        case 3:
                            JetboyHugeLight.Active = false;
                            break;
                    }
                    break;
                case eComboState.Activated:
                    // The huge form lasts comboDuration_msec, then the way out starts from
                    // sub-state 0.
                    if (comboTimer_ms > TimeSpan.Zero)
                    {
                        comboTimer_ms -= gameTime.ElapsedGameTime;
                    }
                    else
                    {
                        comboState = eComboState.TransformationOut;
                        jetboyHugeTransformState = 0;
                    }
                    break;
                case eComboState.Unload:
                    // Unload pauses while the incoming sequence runs, then removes one counter
                    // point every 700 ms; only when the counter is 0 and the balls are fully faded
                    // does the combo go back to Load, with the timer at zero.
                    if (!PlayerIncomingSequenceActive)
                    {
                        if (comboTimer_ms > TimeSpan.Zero)
                        {
                            comboTimer_ms -= gameTime.ElapsedGameTime;
                        }
                        else
                        {
                            if (Player.comboCounter > 0)
                            {
                                Player.comboCounter--;
                            }
                            comboTimer_ms = TimeSpan.FromMilliseconds(700);
                            if (Player.comboCounter == 0 && JetboyHugeBalls.alpha == 0f)
                            {
                                comboTimer_ms = TimeSpan.Zero;
                                comboState = eComboState.Load;
                                Player.comboCounter = 0;
                            }
                        }
                    }
                    break;
                case eComboState.Ready:
                    break;
                default:
                    break;
            }
        }
    }
}
