/*
 * Drives a running level through GameDriver and checks what happens to the player: a satellite
 * placed on the orbit costs a life, a time-out with no lives offers a continue and then game over,
 * the giga bomb clears satellites and hits a boss, a combo swaps Jetboy's model for a while, and
 * bonuses print on the HUD. Private state is read and written by reflection through F,
 * PlaceSatellite and SetLevelParameter. Time only advances when the test runs frames, so each
 * assertion depends on the frame counts and limits passed just before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Orbitroid.Tests
{
    /// <summary>
    /// Death, continue and game over, the giga bomb, the combo and the bonuses, in a running level.
    /// </summary>
    public class PlayerFateTests
    {
        /// <summary>
        /// Shorthand that passes straight to GameDriver.Field, reading the field with that name
        /// from o as a T.
        /// </summary>
        static T F<T>(object o, string name) { return GameDriver.Field<T>(o, name); }

        /// <summary>Puts a satellite on the orbit at the given angles, standing still.</summary>
        static BaseModel PlaceSatellite(GameplayScreen gameplay, int index, float orbit, Vector3 angles)
        {
            // Each element of satelliteData is reached by name through reflection, so renaming any
            // of these fields breaks the test at run time, not at compile time.
            Array satellites = F<Array>(gameplay, "satelliteData");
            object satellite = satellites.GetValue(index);
            Type type = satellite.GetType();
            BaseModel model = (BaseModel)type.GetField("baseModel").GetValue(satellite);
            type.GetField("orbit").SetValue(satellite, orbit);
            type.GetField("addVel").SetValue(satellite, Vector2.Zero);
            type.GetField("orbitReverseAxes").SetValue(satellite, false);
            // The element is stored back into the array because, if the element type is a value
            // type, GetValue returned a boxed copy and the orbit, addVel and axis changes would
            // otherwise be lost.
            satellites.SetValue(satellite, index);
            // Both flags are set so that the satellite takes part in the level.
            model.Active = true;
            model.Visible = true;
            model._velocity = angles;
            return model;
        }

        static void SetLevelParameter(GameplayScreen gameplay, string name, object value)
        {
            object parameters = F<object>(gameplay, "levelParameters");
            parameters.GetType().GetField(name).SetValue(parameters, value);
            // The whole parameters object is written back, for the same reason as in
            // PlaceSatellite: a value-type copy would otherwise leave the screen unchanged.
            GameDriver.SetField(gameplay, "levelParameters", parameters);
        }

        [Fact]
        public void KillerSatelliteTakesALifeAndPlayGoesOn()
        {
            using (GameDriver game = new GameDriver())
            {
                GameplayScreen gameplay = game.Play();
                Chacacter player = F<Chacacter>(gameplay, "Player");
                game.Frames(400);
                Assert.Equal(ePlayerState.Play, player.State);

                // Satellite 0 is placed on orbit 1900 at angle 90, which the test expects to reach
                // the player within ten frames.
                PlaceSatellite(gameplay, 0, 1900, new Vector3(90, 0, 0));
                // The loop stops as soon as KilledPause is reached, so later frames cannot move
                // the state past it before the check.
                for (int i = 0; i < 10 && player.State != ePlayerState.KilledPause; i++)
                    game.Game.RunOneFrame();
                Assert.Equal(ePlayerState.KilledPause, player.State);
                Assert.Equal(2, player.Life);
                // The HUD life counter shows the remaining two lives, zero-padded, in this colour.
                Assert.Contains("02 #E1C832", game.Screen);

                // Up to 400 frames are allowed for the respawn message, after which the player is
                // invulnerable and play has resumed.
                game.UntilShown("GET READY!", 400);
                Assert.Equal(ePlayerState.Invulnerability, player.State);
                Assert.Equal("Play", F<object>(gameplay, "GameState").ToString());
            }
        }

        [Fact]
        public void WithNoLivesTheTimerOutOffersContinueThenGameOver()
        {
            using (GameDriver game = new GameDriver())
            {
                GameplayScreen gameplay = game.Play();
                Chacacter player = F<Chacacter>(gameplay, "Player");
                game.Frames(400);
                player.Score = 7000;
                game.Frames(2);
                // The score 7000 is drawn zero-padded to fifteen digits and must appear on exactly
                // two screen lines.
                Assert.Equal(2, game.Screen.Count(l => l == "000000000007000 #E1C832"));

                // A one-second level timer makes the time-out come within the 200 frames allowed.
                SetLevelParameter(gameplay, "Timer", TimeSpan.FromSeconds(1));
                game.UntilShown("CONTINUE", 200);
                Assert.Equal(0, player.Life);
                // Accepting the continue restores three lives, uses one continue (leaving 2) and
                // resets the score to 0, while a 7000 line stays on screen.
                game.Type("Keys.E");
                Assert.False(game.Shows("CONTINUE"));
                Assert.Equal(3, player.Life);
                Assert.Equal(2, player.Continue);
                Assert.Equal(0, player.Score);
                Assert.Contains("000000000007000 #E1C832", game.Screen);

                game.Frames(400);
                // With no continues left, the next time-out goes to game over and then back to the
                // main menu.
                player.Continue = 0;
                SetLevelParameter(gameplay, "Timer", TimeSpan.FromSeconds(1));
                game.UntilShown("GAME OVER", 2000);
                game.UntilShown("PLAY GAME", 2000);
            }
        }

        [Fact]
        public void GigaBombDestroysWhatItReachesUntilNoneIsLeft()
        {
            using (GameDriver game = new GameDriver())
            {
                GameplayScreen gameplay = game.Play();
                Chacacter player = F<Chacacter>(gameplay, "Player");
                game.Frames(400);
                BaseModel target = PlaceSatellite(gameplay, 6, 1400, new Vector3(90, 0, 0));
                int score = player.Score;

                // One press of B, followed by 60 frames, uses a bomb: the count falls to 2, the
                // HUD shows the matching icon, and the placed satellite is gone with points
                // scored.
                game.Type("Keys.B", 60);
                Assert.Equal(2, player.Bomb);
                Assert.Contains("[Textures/if_bomb_02]", game.Screen);
                Assert.False(target.Active);
                Assert.True(player.Score > score);

                // With no bombs, the X button only plays cue 13, the unavailable sound, and the
                // count stays at zero.
                player.Bomb = 0;
                game.Type("Buttons.X", 2);
                Cue unavailable = F<Cue[]>(gameplay, "cueSound")[13];
                Assert.Equal("Jetboy_Bomb_Unavailable", unavailable.Name);
                Assert.True(unavailable.IsPlaying);
                Assert.Equal(0, player.Bomb);
            }
        }

        [Fact]
        public void GigaBombHitsTheBossOnce()
        {
            using (GameDriver game = new GameDriver())
            {
                GameplayScreen gameplay = game.Play();
                Chacacter player = F<Chacacter>(gameplay, "Player");
                SetLevelParameter(gameplay, "bossIndex", 0);
                Boss boss = F<Boss[]>(gameplay, "boss")[0];
                // Each weak-point mesh starts with energy 1000, so the expected total is easy to
                // compute.
                boss.parameters.weakPointsEnergy = 1000;
                boss.Start();
                BaseModel weakPoints = boss.GetBaseModelPart(2);
                weakPoints.Draw(1, Matrix.Identity, Matrix.Identity);
                BaseModel bomb = F<BaseModel>(gameplay, "JetboyBomb");
                bomb.Active = true;
                // The bomb is centred on the weak points' first bounding sphere and its radius
                // adjustment is raised to 1000, so it overlaps them.
                bomb.Position = weakPoints.GetBoundingSphere(0).Center;
                bomb.BoundingSphereRadiusAdjust = 1000;
                bomb.Draw(1, Matrix.Identity, Matrix.Identity);

                // The private collision method is invoked exactly once, directly by reflection,
                // rather than letting frames run.
                typeof(GameplayScreen).GetMethod("JetboyBombCheckCollisionAndDestroy", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(gameplay, null);
                int count = weakPoints.GetModel().Meshes.Count;
                // The total energy must drop by FireHitPower times 50 across all meshes; for
                // example, 3 meshes and power 2 give 3000 - 100 = 2900.
                Assert.Equal(count * 1000 - player.FireHitPower * 50, Enumerable.Range(0, count).Sum(i => boss.part[2].meshData[i].energy));
            }
        }

        [Fact]
        public void ComboTurnsJetboyHugeForItsTimeThenBack()
        {
            using (GameDriver game = new GameDriver())
            {
                GameplayScreen gameplay = game.Play();
                Chacacter player = F<Chacacter>(gameplay, "Player");
                game.SkipShield(gameplay);

                // Fires at the Zolla target until comboCounter reaches 10, giving up after 20000
                // frames.
                game.FireUntil(player, () => GameDriver.ZollaTarget(gameplay), () => player.comboCounter == 10, 20000);
                game.UntilShown("[Textures/button_a]", 120);

                // Pressing A at the button prompt switches Jetboy to model index 1.
                game.Type("Keys.A", 120);
                Assert.Equal(1, player.ModelTypeIndex);
                // Fifteen seconds at 60 frames, then up to 600 more frames for the model to return
                // to index 0.
                game.Frames(15 * 60);
                for (int i = 0; i < 600 && player.ModelTypeIndex == 1; i++)
                    game.Game.RunOneFrame();
                Assert.Equal(0, player.ModelTypeIndex);
            }
        }

        [Fact]
        public void BonusesPayOnTheHud()
        {
            using (GameDriver game = new GameDriver())
            {
                GameplayScreen gameplay = game.Play();
                Chacacter player = F<Chacacter>(gameplay, "Player");
                game.Frames(400);
                // Starting at two bombs lets the giga bomb bonus be checked as a rise to exactly
                // three.
                player.Bomb = 2;
                Bonus bonus = F<Bonus>(gameplay, "bonusUfoPerfect");
                // The bonus is started 200 units in front of the player on the z axis, so the
                // player collects it within the 600 frames.
                bonus.Start(player.Position + new Vector3(0, 0, -200), Vector3.Up, Matrix.Identity, 0.01f, 0.01f, 0, 0, 5, 1, 5, 0, player);
                Rubbles rubbles = F<Rubbles[]>(gameplay, "planetoideDetriti")[0];
                rubbles.rubbleData[0].model.Position = player.Position + new Vector3(0, 0, -200);
                rubbles.rubbleData[0].model.Velocity = Vector3.Up;
                gameplay.RubbleBonusStart(ref rubbles.rubbleData, 0);

                // HUD texts last only a few frames, so every line seen over 600 frames is
                // collected and checked afterwards.
                HashSet<string> seen = new HashSet<string>();
                for (int i = 0; i < 600; i++)
                {
                    game.Game.RunOneFrame();
                    seen.UnionWith(game.Screen);
                }
                Assert.Contains("+ 1UP #00F000", seen);
                Assert.Contains("+ 5SEC #00F000", seen);
                Assert.Contains("+ 1 GIGA BOMB #00F000", seen);
                Assert.Equal(3, player.Bomb);
                Assert.Equal(3, player.Multiplier);
            }
        }
    }
}
