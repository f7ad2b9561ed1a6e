using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// The first screen: the logo, waiting for a press. The pad or keyboard that
    /// presses becomes the player of the whole game. Out of trial mode the storage
    /// device is chosen and the saved top score and level are read; then the main menu comes.
    /// </summary>
    class LogoMenuScreen : MenuScreen
    {
        #region Fields

        ContentManager content;
        Texture2D texLogo;

        #endregion

        #region Initialization

        public LogoMenuScreen()
            : base("ORBITROID")
        {
            MenuEntry pressStart = new MenuEntry("PRESS START");

            pressStart.Selected += PressStartSelected;

            MenuEntries.Add(pressStart);

            menuTitleVisible = false;
            positionEntry = new Vector2(0.5f, 0.8f);
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            texLogo = content.Load<Texture2D>(@"Textures\logo");
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Handle Input

        void PressStartSelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.playerIndex = e.PlayerIndex;

            if (!Guide.IsTrialMode)
            {
                ScreenManager.storageDevice = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));

                SaveGame.Init();
                SaveGame.Load(ScreenManager.storageDevice);
                SaveGameData data = SaveGame.GetDataLoaded();
                ScreenManager.topScore = data.TopScore;
                ScreenManager.topLevel = data.TopLevel;
            }

            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new MainMenuScreen());
        }

        /// <summary>
        /// There is nothing to go back to from the logo.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
        }

        #endregion

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Rectangle safeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 origin = new Vector2(texLogo.Width / 2, texLogo.Height / 2);

            spriteBatch.Begin();
            spriteBatch.Draw(texLogo, new Vector2(safeArea.Center.X, safeArea.Center.Y), null, new Color(255, 255, 255, TransitionAlpha),
                0, origin, safeArea.Width / 1280.0f, SpriteEffects.None, 0);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
