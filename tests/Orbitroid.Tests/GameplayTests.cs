/*
 * Drives a fresh game from the logo screen into level one and checks its HUD, its countdown,
 * movement and fire, and the pause menu. Each test builds its own GameDriver, so its saves go to a
 * temporary folder that is removed on Dispose. Screen lines are compared as text, with a colour
 * tag after a space. Private state is read by reflection through GameDriver.Field, and the tests
 * run one at a time because the driver resets static input, trial and sign-in state.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace Orbitroid.Tests
{
    public class GameplayTests
    {
        [Fact]
        public void LevelOneStartsFromTheMainMenuWithItsHud()
        {
            using (GameDriver game = new GameDriver())
            {
                GameplayScreen gameplay = game.Play();
                Assert.Contains("LEVEL 01 #00FFFF", game.Screen);
                Assert.Contains("PLAYER SCORE #63E9FF", game.Screen);
                Assert.Contains("OVERTOP SCORE #63E9FF", game.Screen);
                Assert.Contains("05:00 #E1D228", game.Screen);
                Assert.Contains("[Textures/if_bomb_03]", game.Screen);
                Assert.Contains("03 #E1C832", game.Screen);
                Assert.Contains("01 #E1D228", game.Screen);
                // Both fifteen-digit counters start at zero, so the same line must appear exactly
                // twice; Contains would pass with only one of them.
                Assert.Equal(2, game.Screen.Count(l => l == "000000000000000 #E1C832"));
                Assert.Equal(eLevelPhase.Skud, gameplay.levelPhase);
                // The field must hold 4, checked here after doubling.
                Assert.Equal(8, GameDriver.Field<int>(gameplay, "skudCellSequenceNum") * 2);
                Assert.True(GameDriver.Field<ParticleSystem>(gameplay, "particlesPlayerJet").ActiveParticles > 0);
            }
        }

        [Fact]
        public void TimerCountsDownTheLevel()
        {
            using (GameDriver game = new GameDriver())
            {
                game.Play();
                game.Frames(200);
                // After 200 frames the countdown may or may not have taken its first second, so
                // either reading passes.
                Assert.True(game.Shows("05:00") || game.Shows("04:59"));
                game.Frames(120);
                // 120 more frames must move the reading into the 04:5x range and away from 05:00.
                Assert.True(game.Shows("04:5"));
                Assert.False(game.Shows("05:00"));
            }
        }

        [Fact]
        public void ThumbstickMovesThePlayerAndFireHitsTheShield()
        {
            using (GameDriver game = new GameDriver())
            {
                GameplayScreen gameplay = game.Play();
                Chacacter player = GameDriver.Field<Chacacter>(gameplay, "Player");
                // Waits past the level's opening before the player can be moved.
                game.Frames(200);
                Vector3 start = player.Position;
                game.Type("Buttons.LeftThumbstickRight 20");
                Assert.True(Vector3.Distance(start, player.Position) > 100);
                // The player moved but stayed on its orbit, whose radius is near 1900.
                Assert.InRange(player.Position.Length(), 1850, 1950);

                game.Type("Buttons.LeftThumbstickLeft 20");
                int score = player.Score;
                BaseModel skud = GameDriver.Field<BaseModel>(gameplay, "Skud");
                // Fires at the first shield cell until the score rises; FireUntil fails the test
                // if 600 frames pass first.
                game.FireUntil(player, () => GameDriver.Cell(skud, "Cell_Seq_01"), () => player.Score > score, 600);
            }
        }

        [Fact]
        public void PauseMenuResumesOrQuitsToTheMainMenu()
        {
            using (GameDriver game = new GameDriver())
            {
                game.Play();
                game.Frames(200);
                game.Type("Keys.Escape");
                Assert.Contains("PAUSED #C0C0C0", game.Screen);
                Assert.Contains("RESUME GAME #FFFF00", game.Screen);
                game.Frames(100);
                // The timer is the only line that starts with a digit and holds a colon, so Single
                // picks it.
                string timer = game.Screen.Single(l => l.StartsWith("0") && l.Contains(":"));
                game.Type("Keys.Enter");
                Assert.False(game.Shows("PAUSED"));
                game.Frames(100);
                // The captured timer line is gone once play has resumed for 100 frames.
                Assert.DoesNotContain(timer, game.Screen);

                game.Type("Buttons.Start");
                Assert.Contains("QUIT GAME #FFFFFF", game.Screen);
                game.Type("Keys.Down");
                game.Type("Keys.Enter", 10);
                Dictionary<string, float> volumes = GameDriver.Field<Dictionary<string, float>>(game.ScreenManager.AudioObjects.audioEngine, "volumes");
                // While quitting, the default volume is part-way, neither silent nor full.
                Assert.InRange(volumes["Default"], 0.1f, 0.9f);
                game.Until("PLAY GAME #FFFF00");
                // Back at the main menu the default volume is full again.
                Assert.Equal(1, volumes["Default"]);
            }
        }
    }
}
