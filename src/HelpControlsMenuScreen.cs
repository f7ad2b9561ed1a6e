/*
 * Menu screen that shows the controls picture centered in the title-safe area, with a single NEXT
 * entry that loads the next help screen; cancelling returns to the main menu. LoadContent creates
 * the content manager, sprite batch and texture that Draw uses, and Release disposes the sprite
 * batch and texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitroid
{
    class HelpControlsMenuScreen : MenuScreen
    {
        #region Fields

        ContentManager content;
        SpriteBatch spriteBatch;
        Texture2D texControls;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
    public HelpControlsMenuScreen()
        : base("CONTROLS")
        {
            // Create our menu entries.
            MenuEntry mainMenu = new MenuEntry("NEXT");

            // Hook up menu event handlers.
            mainMenu.Selected += NextMenuEntrySelected;

            MenuEntries.Add(mainMenu);

            // The title is hidden and the NEXT entry is placed at a fixed screen position.
            menuTitleVisible = false;
            positionTitle = Vector2.Zero;
            positionEntry = new Vector2(1110, 604);
        }

        public override void LoadContent()
        {
            // The content manager is created only when missing, so loading the screen again reuses
            // it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);
            texControls = content.Load<Texture2D>(@"Textures\menu_controls");
        }
		
		public override void UnloadContent()
        {
            // Unloading the content manager releases the texture it loaded.
            content.Unload();
        }

        public override void Release()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the sprite batch and texture created in LoadContent; Release calls it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (spriteBatch != null)
                {
                    spriteBatch.Dispose();
                }
                if (texControls != null)
                {
                    texControls.Dispose();
                    texControls = null;
                }
            }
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

        private void NextMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Loads the next help screen over a fresh background.
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new HelpInterfaceBonusMenuScreen());
        }


        public override void Draw(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            var viewport = ScreenManager.GraphicsDevice.Viewport;
            var viewportSafeArea = viewport.TitleSafeArea;
            // Scale factor relative to a 1280-pixel-wide layout, for example 1.5 on a 1920-wide
            // viewport; the image is scaled uniformly by it.
            float xRatio = (ScreenManager.GraphicsDevice.Viewport.Width) / 1280.0f;
            float XPos = viewportSafeArea.Center.X;
            float YPos = viewportSafeArea.Center.Y;

            // SaveState makes End restore the device render state, so drawing that follows is
            // unaffected.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            // TransitionAlpha fades the picture in and out with the screen transition.
            Color color = new Color(255, 255, 255, TransitionAlpha);

            Rectangle? sourceRect = null;
            // The origin at the texture's center keeps the image centered on the safe-area center
            // at any scale.
            spriteBatch.Draw(texControls, new Vector2(XPos, YPos), sourceRect, color, 0, new Vector2(texControls.Width / 2, texControls.Height / 2), xRatio, SpriteEffects.None, 0);
            
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
