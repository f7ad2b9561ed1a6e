using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Orbitroid
{
    /// <summary>
    /// The main menu: play, the game mode, the level to start from, help and exit.
    /// The mode is kept across instances: gameplay reads it from menuEntries[1]
    /// of a new main menu.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Fields

        static readonly string[] gameModes = { "ARCADE MODE", "ONE SHOT MODE", "FORWARD MODE" };
        static int gameMode;

        MenuEntry modeMenuEntry;
        MenuEntry levelMenuEntry;

        #endregion

        #region Initialization

        public MainMenuScreen()
            : base("ORBITROID")
        {
            MenuEntry playMenuEntry = new MenuEntry("PLAY GAME");
            modeMenuEntry = new MenuEntry(gameModes[gameMode]);
            levelMenuEntry = new MenuEntry("");
            MenuEntry helpMenuEntry = new MenuEntry("HELP");
            MenuEntry exitMenuEntry = new MenuEntry("EXIT");

            playMenuEntry.Selected += PlayMenuEntrySelected;
            modeMenuEntry.Selected += ModeMenuEntrySelected;
            levelMenuEntry.Selected += LevelMenuEntrySelected;
            helpMenuEntry.Selected += HelpMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(playMenuEntry);
            MenuEntries.Add(modeMenuEntry);
            MenuEntries.Add(levelMenuEntry);
            MenuEntries.Add(helpMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        public override void LoadContent()
        {
            SetLevelMenuEntryText();
        }

        /// <summary>
        /// The level entry shows the level to start from, in ONE SHOT and FORWARD mode.
        /// </summary>
        void SetLevelMenuEntryText()
        {
            levelMenuEntry.Text = (gameMode == 0) ? "START LEVEL 01" : "START LEVEL " + ScreenManager.levelStart.ToString("D2");
        }

        #endregion

        #region Handle Input

        void PlayMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen());
        }

        void ModeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            gameMode = (gameMode + 1) % gameModes.Length;

            modeMenuEntry.Text = gameModes[gameMode];
            SetLevelMenuEntryText();
        }

        /// <summary>
        /// Cycles the level to start from, up to the highest level reached.
        /// </summary>
        void LevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (gameMode == 0)
                return;

            ScreenManager.levelStart = ScreenManager.levelStart % ScreenManager.topLevel + 1;
            SetLevelMenuEntryText();
        }

        void HelpMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new HelpControlsMenuScreen());
        }

        /// <summary>
        /// Exits the game; in trial mode the purchase screen comes first.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            if (Guide.IsTrialMode)
                ScreenManager.AddScreen(new PurchaseMenuScreen(), playerIndex);
            else
                ScreenManager.Game.Exit();
        }

        #endregion
    }
}
