/*
 * Checks the main menu's side paths: the help pages, the purchase screen that trial mode shows on
 * exit, and saving. The save tests push a SaveGameMenuScreen directly, then read topScore,
 * topLevel and the storage folder, which the driver names through the ORBITROID_STORAGE variable.
 * GameDriver sets trial mode and a signed-in player; single tests change these to reach the other
 * branches.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Orbitroid.Tests
{
    public class MenuTests
    {
        [Fact]
        public void HelpPagesLeadOnAndBackToTheMainMenu()
        {
            using (GameDriver game = new GameDriver())
            {
                game.ToMainMenu();
                // Two steps up land on HELP, shown in the highlight colour.
                game.Type("Keys.Up");
                game.Type("Keys.Up");
                Assert.Contains("HELP #FFFF00", game.Screen);
                game.Type("Keys.Enter");
                game.Until("[Textures/menu_controls]");
                game.Type("Keys.Enter");
                // The second help page is drawn over the common background, and Enter on it
                // returns to the main menu.
                game.Until("[Textures/menu_interface_bonus]");
                Assert.Contains("[Textures/background]", game.Screen);
                game.Type("Keys.Enter");
                game.Until("EXIT");

                game.Type("Keys.Up");
                game.Type("Keys.Up");
                game.Type("Keys.Enter");
                game.Until("[Textures/menu_controls]");
                // B leaves the help pages from the first page.
                game.Type("Buttons.B");
                game.Until("EXIT");
            }
        }

        [Fact]
        public void ExitInTrialShowsThePurchaseScreenWhoseMarketplaceBuysNothing()
        {
            using (GameDriver game = new GameDriver())
            {
                game.ToMainMenu();
                // In trial mode Escape on the main menu shows the purchase screen and does not
                // exit.
                game.Type("Keys.Escape");
                Assert.Contains("[Textures/screen_purchase]", game.Screen);
                Assert.False(game.Game.IsExiting);

                // Start opens the Guide; 80 frames later it is closed, trial mode is unchanged and
                // the game is exiting.
                game.Type("Buttons.Start", 1);
                Assert.True(Guide.IsVisible);
                game.Frames(80);
                Assert.False(Guide.IsVisible);
                Assert.True(Guide.IsTrialMode);
                Assert.True(game.Game.IsExiting);
            }
        }

        [Fact]
        public void PurchaseScreenExitsOnAAndNeedsASignedInProfileForTheMarketplace()
        {
            using (GameDriver game = new GameDriver())
            {
                game.ToMainMenu();
                game.Type("Keys.Escape");
                // With no signed-in player Start shows a message instead of the Guide.
                Gamer.SignedInGamers.SetSignedIn(PlayerIndex.One, false);
                game.Type("Buttons.Start", 2);
                Assert.False(Guide.IsVisible);
                Assert.Contains("A valid signed in profile #32FF00", game.Screen);
                Assert.Contains("is required to unlock the full version. #32FF00", game.Screen);
                // The message goes away after 200 frames and the game keeps running.
                game.Frames(200);
                Assert.False(game.Shows("A valid signed in profile"));
                Assert.False(game.Game.IsExiting);

                // A on the purchase screen exits the game.
                game.Type("Buttons.A");
                Assert.True(game.Game.IsExiting);
            }
        }

        /// <summary>
        /// Gives the screen manager a new fade object, pushes the save screen for the given score
        /// and level, and runs 30 frames so the tests can check its first effects.
        /// </summary>
        static void Save(GameDriver game, int score, int level)
        {
            ScreenManager screenManager = game.ScreenManager;
            screenManager.fadeInOutOverall = new FadeInOut(game.Game.Content, game.Game.GraphicsDevice);
            screenManager.AddScreen(new SaveGameMenuScreen(score, level, 8), screenManager.playerIndex);
            game.Frames(30);
        }

        [Fact]
        public void SaveWritesTheTopScoreAndLevelThatTheNextStartReads()
        {
            // A fixed folder is passed in, so the driver keeps it on Dispose and the second driver
            // reads the save the first one wrote; it is emptied first so no earlier run's save is
            // read.
            string storage = Path.Combine(Path.GetTempPath(), "orbitroid-save-test");
            if (Directory.Exists(storage))
                Directory.Delete(storage, true);
            using (GameDriver game = new GameDriver(storage))
            {
                // Without trial mode a storage device is used and the file is written.
                Guide.SimulateTrialMode = false;
                game.ToMainMenu();
                // With no save yet the top level is 1.
                Assert.Equal(1, game.ScreenManager.topLevel);
                Save(game, 12345, 3);
                Assert.True(game.Shows("Saving."));
                Assert.True(game.Shows("Please, do not turn off your Console, now."));
                // The save file lies in an OrbitroidStorage folder under the storage path.
                Assert.True(File.Exists(Path.Combine(storage, "OrbitroidStorage", "orbitroid.sav")));
                game.Frames(200);
                Assert.False(game.Shows("Saving"));

                // A lower score and level leave the saved top values alone; saving level 3 gave a
                // top level of 4.
                Save(game, 100, 1);
                Assert.Equal(12345, game.ScreenManager.topScore);
                Assert.Equal(4, game.ScreenManager.topLevel);
            }

            // A new game on the same folder reads the saved top score and level when it starts.
            using (GameDriver game = new GameDriver(storage))
            {
                Guide.SimulateTrialMode = false;
                game.ToMainMenu();
                Assert.Equal(12345, game.ScreenManager.topScore);
                Assert.Equal(4, game.ScreenManager.topLevel);
                // The driver does not delete a folder it was given, so the test does it.
                Directory.Delete(storage, true);
            }
        }

        [Fact]
        public void SaveInTrialModeHasNoDeviceAndSaysSo()
        {
            using (GameDriver game = new GameDriver())
            {
                game.ToMainMenu();
                Save(game, 500, 8);
                // In trial mode there is no storage device and the screen says auto save is off.
                Assert.Null(game.ScreenManager.storageDevice);
                Assert.Contains("TRIAL MODE #FFFFFF", game.Screen);
                Assert.Contains("Auto save game disabled #FFFFFF", game.Screen);
                // The top level still changes in memory, yet nothing is written: the storage
                // folder is never created.
                Assert.Equal(8, game.ScreenManager.topLevel);
                Assert.False(Directory.Exists(game.Storage));
            }
        }
    }
}
