/*
 * Shows a full-viewport credits image behind a single "MAIN MENU" entry. Choosing that entry or
 * cancelling hands a new MainMenuScreen to LoadingScreen.Load. The image lives in this screen's
 * own content manager, which UnloadContent releases.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// The credits, shown after the last level; its entry and cancel return to the main menu.
    /// </summary>
    class CreditsMenuScreen : MenuScreen
    {
        ContentManager content;
        Texture2D texCredits;

        public CreditsMenuScreen()
            : base("CREDITS")
        {
            MenuEntry mainMenu = new MenuEntry("MAIN MENU");

            // The entry goes through the OnCancel(object, PlayerIndexEventArgs) helper to the
            // override below, so selecting and backing out leave the same way.
            mainMenu.Selected += OnCancel;

            MenuEntries.Add(mainMenu);

            // Both values are at most 1, so MenuScreen treats them as viewport fractions; on
            // 1280x720 the entry lands at y = 648.
            positionTitle = new Vector2(0.5f, 0.1f);
            positionEntry = new Vector2(0.5f, 0.9f);
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            texCredits = content.Load<Texture2D>(@"Textures\menu_credits");
            // The global fade overlay is switched off so it cannot cover the credits; nothing here
            // switches it back on.
            ScreenManager.fadeInOutOverall.DrawingEnabled = false;
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            LoadingScreen.Load(ScreenManager, false, null, null, new MainMenuScreen());
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            ScreenManager.SpriteBatch.Begin();
            // Alpha follows TransitionAlpha, so the stretched image fades in step with the menu
            // text.
            ScreenManager.SpriteBatch.Draw(texCredits, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(255, 255, 255, TransitionAlpha));
            ScreenManager.SpriteBatch.End();

            // Runs after End because the base Draw begins its own SpriteBatch for the title and
            // entry.
            base.Draw(gameTime);
        }
    }
}
