/*
 * Shows a help picture scaled to the viewport width and centred in the title-safe area, with one
 * menu entry. Choosing that entry or cancelling goes through OnCancel, which loads a new main
 * menu. The screen uses its own content manager and sprite batch, which it loads and frees with
 * the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// The second help page: the interface and the bonuses. Its entry and cancel lead back to the main menu.
    /// </summary>
    class HelpInterfaceBonusMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Owned by this screen, so unloading it frees only this screen's texture.
        /// </summary>
        ContentManager content;
        SpriteBatch spriteBatch;
        Texture2D texInterfaceBonus;

        #endregion

        #region Initialization

        public HelpInterfaceBonusMenuScreen()
            : base("INTERFACE AND BONUS")
        {
            MenuEntry mainMenu = new MenuEntry("MAIN MENU");

            mainMenu.Selected += OnCancel;

            MenuEntries.Add(mainMenu);

            menuTitleVisible = false;
            positionTitle = Vector2.Zero;
            positionEntry = new Vector2(1080, 604);
        }

        public override void LoadContent()
        {
            // Created only once, so a repeated LoadContent reuses the same manager.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);
            texInterfaceBonus = content.Load<Texture2D>(@"Textures\menu_interface_bonus");
        }

        public override void UnloadContent()
        {
            spriteBatch.Dispose();
            content.Unload();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Returns to the main menu when the screen is cancelled.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            LoadingScreen.Load(ScreenManager, false, null, null, new MainMenuScreen());
        }

        #endregion

        public override void Draw(GameTime gameTime)
        {
            Rectangle safeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // The scale follows the width against a 1280-wide layout: a 1920-pixel viewport gives
            // 1.5 and a 640-pixel one gives 0.5.
            float xRatio = ScreenManager.GraphicsDevice.Viewport.Width / 1280.0f;
            Vector2 origin = new Vector2(texInterfaceBonus.Width / 2, texInterfaceBonus.Height / 2);

            // SaveState makes End restore the device states that the batch changed.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            spriteBatch.Draw(texInterfaceBonus, new Vector2(safeArea.Center.X, safeArea.Center.Y), null, new Color(255, 255, 255, TransitionAlpha),
                0, origin, xRatio, SpriteEffects.None, 0);
            spriteBatch.End();

            // Called last, so whatever the base class draws lands on top of the picture.
            base.Draw(gameTime);
        }
    }
}
