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

                game.Type("Buttons.Start");
                game.Until("EXIT");
                Assert.Equal(Microsoft.Xna.Framework.PlayerIndex.One, game.ScreenManager.playerIndex);
                string mode = game.Screen[0];
                Assert.EndsWith("MODE #FFFF00", mode);

                game.Type("Keys.Down");
                Assert.EndsWith("#FFFFFF", game.Screen[0]);
                game.Type("Buttons.DPadUp");
                game.Type("Keys.Enter");
                Assert.NotEqual(mode, game.Screen[0]);
                Assert.EndsWith("MODE #FFFF00", game.Screen[0]);
                Assert.Equal(game.Screen[0].Replace(" #FFFF00", ""), new MainMenuScreen().menuEntries[0].Text);

                Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = false;
                game.Type("Keys.Up");
                game.Type("Keys.Enter");
                Assert.True(game.Game.IsExiting);
            }
        }
    }
}
