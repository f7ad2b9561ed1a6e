using Microsoft.Xna.Framework;

namespace Orbitroid
{
    /// <summary>
    /// The main menu: the game mode, the level to start from and exit.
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
            modeMenuEntry = new MenuEntry(gameModes[gameMode]);
            levelMenuEntry = new MenuEntry("");
            MenuEntry exitMenuEntry = new MenuEntry("EXIT");

            modeMenuEntry.Selected += ModeMenuEntrySelected;
            levelMenuEntry.Selected += LevelMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(modeMenuEntry);
            MenuEntries.Add(levelMenuEntry);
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

        /// <summary>
        /// Exits the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.Game.Exit();
        }

        #endregion
    }
}
