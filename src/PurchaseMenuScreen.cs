/*
 * Full-screen purchase prompt driven by a small state machine in HandleInput. Pressing A fades the
 * music and exits the game. Pressing Start opens the marketplace guide for a signed-in profile and
 * exits once the guide closes. If no profile is signed in, or the guide call throws, an error cue
 * plays. The timer field is then set, and Draw uses it to show a "signed in profile required"
 * message for three seconds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;

namespace Orbitroid
{
    class PurchaseMenuScreen : MenuScreen
    {
        private ContentManager content;

        private SpriteBatch spriteBatch;
        private Texture2D texBackground;

        /// <summary>
        /// Current step of the flow. 0 waits for a button, 1 and 5 exit, 2 and 6 do nothing, 3
        /// opens the marketplace and 4 waits for the guide to close.
        /// </summary>
        private int purchaseState;
        private bool GuideShownMarketPlace;

        private SpriteFont font;

        /// <summary>
        /// Remaining display time for the sign-in message; set in HandleInput and counted down in
        /// Draw.
        /// </summary>
        TimeSpan timer;

        /// <summary>
        /// Defaults to PlayerIndex.One (enum value 0) until an out parameter in HandleInput
        /// overwrites it.
        /// </summary>
        PlayerIndex playerIndex = new PlayerIndex();

        public PurchaseMenuScreen()
            : base("PURCHASE")
        {
            // Only the title flag is cleared; "PURCHASE" is still passed to the base constructor.
            this.menuTitleVisible = false;
        }

        public override void LoadContent()
        {
            // The manager is created only once, so a later LoadContent call reuses it rather than
            // making a second one.
            if (content == null) content = new ContentManager(ScreenManager.Game.Services, "Content");

            this.spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

            texBackground = content.Load<Texture2D>("Textures\\screen_purchase");
            
            this.font = content.Load<SpriteFont>(@"Fonts\Calibri_Big");

            // Resets the flow so a reloaded screen starts back at the waiting state.
            purchaseState = 0;

            timer = TimeSpan.Zero;

            GuideShownMarketPlace = false;
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Release()
        {
            // Disposes this screen's graphics objects and then suppresses finalization, since
            // nothing is left for a finalizer to do.
            Dispose(true);

            // Remove from finalization queue
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (spriteBatch != null) { spriteBatch.Dispose(); }

                if (texBackground != null)
                {
                    this.texBackground.Dispose();
                    this.texBackground = null;
                }
               
                // The font is only dereferenced here, not disposed.
                this.font = null;


            }
        }

        public override void HandleInput(InputState input, GameTime gameTime)
        {
            float elapsedMilliseconds = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            switch (purchaseState)
            {
                case 0://nothing pressed
                    // The Start check runs only when the A check returns false, and either call
                    // sets playerIndex through its out parameter. The lines below then index the
                    // gamepad state arrays with that player.
                    if (!input.IsNewButtonPress(Buttons.A, this.ControllingPlayer, out playerIndex)) { input.IsNewButtonPress(Buttons.Start, this.ControllingPlayer, out playerIndex); }
                    // A fresh A press (down now, up last frame) moves to state 1, which exits the
                    // game.
                    if (input.CurrentGamePadStates[(int) playerIndex].IsButtonDown(Buttons.A) && !input.LastGamePadStates[(int) playerIndex].IsButtonDown(Buttons.A))
                    {
                        purchaseState++;
                    }
                    if (input.CurrentGamePadStates[(int)playerIndex].IsButtonDown(Buttons.Start) && !input.LastGamePadStates[(int)playerIndex].IsButtonDown(Buttons.Start))
                    {
                        // Start jumps past state 2 straight to the marketplace step.
                        purchaseState = 3;
                    }
                    break;
                case 1:
                    // Music fade and exit happen once, then the state advances to 2, which has no
                    // work, so Exit is not requested again.
                    this.ScreenManager.music.FadeOutAndStop(elapsedMilliseconds, 0.000001f);
                    ScreenManager.Game.Exit();
                    purchaseState++;
                    break;
                case 3:
                    if (!GuideShownMarketPlace)
                    {
                        // While another guide is already visible the state stays at 3, and the
                        // attempt repeats on the next input pass.
                        if (!Guide.IsVisible)
                        {
                            try
                            {
                                if (Gamer.SignedInGamers[playerIndex] != null)
                                {
                                    Guide.ShowMarketplace(playerIndex);
                                    // The flag lets state 4 tell the marketplace closing apart
                                    // from a guide that was never opened.
                                    GuideShownMarketPlace = true;
                                    purchaseState++;
                                    break;
                                }
                                else
                                {
                                    // wrong
                                    ScreenManager.AudioObjects.soundBank.PlayCue("Skud_Seq_Wrong");
                                    // Draw shows the sign-in message while this timer is above
                                    // zero, which here means about 3000 ms of frames.
                                    timer = TimeSpan.FromMilliseconds(3000);
                                    purchaseState = 0;
                                    break;
                                }
                            }
                            catch
                            {
                                // wrong
                                ScreenManager.AudioObjects.soundBank.PlayCue("Skud_Seq_Wrong");
                                timer = TimeSpan.FromMilliseconds(3000);
                                // Any exception from the sign-in check or the marketplace call is
                                // treated the same as having no signed-in profile.
                                purchaseState = 0;
                                break;
                            }
                        }
                    }
                    break;
                case 4://waiting for the guide to close
                    // Advances only after the marketplace guide has been shown and has since
                    // closed.
                    if (GuideShownMarketPlace && !Guide.IsVisible)
                    {
                        GuideShownMarketPlace = false;
                        purchaseState++;
                    }
                    break;
                case 5://exiting
                    this.ScreenManager.music.FadeOutAndStop(elapsedMilliseconds, 0.000001f);
                    ScreenManager.Game.Exit();
                    // Moves to 6, which matches no case, so later input passes do nothing.
                    purchaseState++;
                    break;
                case 2:
                    break;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            
            Rectangle TitleSafeRec = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // Scales text against a 1280-pixel-wide layout, so a 640-wide viewport gives 0.5.
            float scale = this.ScreenManager.GraphicsDevice.Viewport.Width / 1280f;

            // Calculate the alpha value
            Color chosenColor = new Color(255, 255, 255, this.TransitionAlpha);

            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            spriteBatch.Draw(texBackground, fullscreen, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

            // The countdown lives in Draw, so it advances by each drawn frame's elapsed time. Once
            // it reaches zero or below it is clamped to zero.
            if (timer > TimeSpan.Zero)
            {
                timer -= gameTime.ElapsedGameTime;

                Rectangle safeArea = Utils.GetSafeArea(this.ScreenManager.GraphicsDevice, 95);
                
                chosenColor = new Color(50, 255, 000, this.TransitionAlpha);
                Color shadowColor = new Color(0, 0, 0, this.TransitionAlpha);
                String text = "A valid signed in profile";
                float X, Y;
                X = safeArea.Center.X;
                Y = safeArea.Center.Y + (60 * scale);
                // Each line is drawn twice: a black shadow offset by one scaled pixel, then the
                // green text. The origin is half the measured size, so the text centres on (X, Y).
                this.spriteBatch.DrawString(this.font, text, new Vector2(X, Y) + new Vector2(1 * scale, 1 * scale), shadowColor, 0.0f, this.font.MeasureString(text) / 2, scale, SpriteEffects.None, 0);
                this.spriteBatch.DrawString(this.font, text, new Vector2(X, Y), chosenColor, 0.0f, this.font.MeasureString(text) / 2, scale, SpriteEffects.None, 0);
                text = "is required to unlock the full version.";
                // The second line drops by the unscaled measured height of the string, not by a
                // scaled height.
                Y += this.font.MeasureString(text).Y;
                this.spriteBatch.DrawString(this.font, text, new Vector2(X, Y) + new Vector2(1 * scale, 1 * scale), shadowColor, 0.0f, this.font.MeasureString(text) / 2, scale, SpriteEffects.None, 0);
                this.spriteBatch.DrawString(this.font, text, new Vector2(X, Y), chosenColor, 0.0f, this.font.MeasureString(text) / 2, scale, SpriteEffects.None, 0);
            }
            else
            {
                timer = TimeSpan.Zero;
            }

            spriteBatch.End();

            


            // Drawn after this screen's own sprite batch has ended, so the base menu renders on
            // top of the background.
            base.Draw(gameTime);
        }
    }
}
