/*
 * Walks from the logo into the main menu and checks that the highlighted entry is drawn in FFFF00
 * and the others in FFFFFF, that Enter on the mode entry changes its text, and that the menu wraps
 * upward to the entry that exits the game.
 */
using Xunit;

namespace Orbitroid.Tests
{
    public class StartTests
    {
        [Fact]
        public void LogoThenMainMenuWhoseSelectionModeAndExitWork()
        {
            using (GameDriver game = new GameDriver())
            {
                game.Frames(2);
                Assert.Contains("[Textures/logo]", game.Screen);

                // Pressing Start on pad one makes it the controlling player.
                game.Type("Buttons.Start");
                game.Until("EXIT");
                Assert.Equal(Microsoft.Xna.Framework.PlayerIndex.One, game.ScreenManager.playerIndex);
                Assert.Equal("PLAY GAME #FFFF00", game.Screen[0]);
                string mode = game.Screen[1];
                Assert.EndsWith("MODE #FFFFFF", mode);

                game.Type("Keys.Down");
                Assert.EndsWith("#FFFFFF", game.Screen[0]);
                Assert.EndsWith("MODE #FFFF00", game.Screen[1]);
                // Pad up then pad down leaves the cursor on the mode entry again.
                game.Type("Buttons.DPadUp");
                game.Type("Buttons.DPadDown");
                game.Type("Keys.Enter");
                Assert.NotEqual(mode.Replace("FFFFFF", "FFFF00"), game.Screen[1]);
                Assert.EndsWith("MODE #FFFF00", game.Screen[1]);
                // A newly built MainMenuScreen shows the same mode text, so the chosen mode is
                // kept outside the screen instance.
                Assert.Equal(game.Screen[1].Replace(" #FFFF00", ""), new MainMenuScreen().menuEntries[1].Text);

                game.Type("Keys.Up");
                Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = false;
                // A second Up from the first entry wraps to the last one, where Enter makes the
                // game exit.
                game.Type("Keys.Up");
                game.Type("Keys.Enter");
                Assert.True(game.Game.IsExiting);
            }
        }
    }
}
