/*
 * Shows a popup that records a new best score and furthest unlocked level in the screen manager.
 * When a storage device is present it writes them through SaveGame, and it shows a saving or
 * no-storage message for at least three seconds. LoadContent does the bookkeeping and the save
 * once. Draw darkens the screens beneath and animates trailing dots from the countdown. Update
 * runs the countdown and exits once it has expired and, with a device, once SaveGame reports the
 * data saved; input is ignored, so that is the only way the screen closes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Orbitroid
{
    class SaveGameMenuScreen : MenuScreen
    {
        /// <summary>
        /// Minimum display time, counted down in Update; it also drives the dot animation in Draw.
        /// </summary>
        private TimeSpan timer;
        private int playerScore;
        private int currentLevel;
        private int maxLevels;
        private SaveGameData data;

        public SaveGameMenuScreen(int player_score, int current_level, int max_levels)
            : base("Save Game")
        {
            this.IsPopup = true;

            this.positionTitle = new Vector2(0.5f, 0.5f);
            this.positionEntry = new Vector2(0.5f, 0.5f);
            this.offsetEntry = new Vector2(0.0f, 200.0f);

            this.menuTitleVisible = false;
            this.timer = TimeSpan.FromMilliseconds(3000.0f);
            this.playerScore = player_score;
            this.currentLevel = current_level;
            this.maxLevels = max_levels;
        }

        public override void LoadContent()
        {
            data = new SaveGameData();
            // Called before the data is handed to SaveGame.Save below.
            SaveGame.Init();

            data.PlayerName = "player";
            // Score and level default to the stored bests, so a weaker run never lowers them.
            data.TopScore = this.ScreenManager.topScore;
            data.TopLevel = this.ScreenManager.topLevel;
            
            if (playerScore > ScreenManager.topScore)
            {
                data.TopScore = playerScore;
                this.ScreenManager.topScore = playerScore;
            }

            // The stored level is the one after currentLevel, capped at maxLevels: with maxLevels
            // 5, currentLevel 3 stores 4 and currentLevel 5 stores 5.
            if (currentLevel + 1 > ScreenManager.topLevel)
            {
                int n = (currentLevel + (int)1 <= maxLevels) ? currentLevel + (int)1 :
                    maxLevels;

                data.TopLevel = n;
                this.ScreenManager.topLevel = n;
            }

            // A failed save clears the storage device, so Draw then shows the no-storage message
            // and Update exits on the timer alone.
            if (ScreenManager.storageDevice != null)
                if (!SaveGame.Save(ScreenManager.storageDevice, data))
                    ScreenManager.storageDevice = null;
        }

        /// <summary>
        /// Left empty so the player cannot dismiss the popup.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
        }

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            double timeLeft = gameTime.ElapsedGameTime.TotalMilliseconds;

            // Darken down any other screens that were drawn beneath the popup.
            this.ScreenManager.FadeBackBufferToBlack(this.TransitionAlpha);
            // Once the popup is fully shown, the overall fade overlay is switched off; Update
            // switches it back on just before the screen exits.
            if (this.TransitionAlpha == 255)
                this.ScreenManager.fadeInOutOverall.DrawingEnabled = false;

            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            SpriteFont font = this.ScreenManager.font;
            SpriteFont fontSmall = this.ScreenManager.fontSmall;
            SpriteFont fontMed = this.ScreenManager.fontMed;

            // Center the message text in the viewport.
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Rectangle titleSafeArea = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 textPosition = new Vector2(0.0f, 0.0f);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            // This branch is the device-present case, where the save was attempted in LoadContent.
            if (ScreenManager.storageDevice != null)
            {
                String text = "Please, do not turn off your Console, now.";
                Vector2 textSize = fontMed.MeasureString(text);

                textPosition.X = titleSafeArea.Center.X - textSize.X / 2;
                textPosition.Y = titleSafeArea.Center.Y;

                Color textColor = new Color(100, 100, 100, this.TransitionAlpha);

                spriteBatch.DrawString(fontMed, text, textPosition, textColor);

                text = "Saving";

                // The dots grow as the countdown falls: timer.Seconds of 3 gives none, 2 gives
                // one, 1 gives two and 0 gives three.
                for (int i = 0; i < 3 - timer.Seconds; ++i)
                    text += ".";

                textSize = font.MeasureString(text);

                // Right-aligned inside the title safe area with two spaces of padding, and raised
                // one and a half line heights above its bottom edge.
                textPosition.X = titleSafeArea.Right - font.MeasureString(text).X - font.MeasureString("  ").X;
                textPosition.Y = titleSafeArea.Bottom - textSize.Y * 1.5f;

                textColor = new Color(255, 255, 255, this.TransitionAlpha);

                spriteBatch.DrawString(font, text, textPosition, textColor);
            }
            else
            {
                string text;

                // In trial mode the message names the trial instead of a missing device, but auto
                // save stays disabled either way.
                if (Guide.IsTrialMode)
                    text = "TRIAL MODE";
                else
                    text = "No storage device selected or not available";

                Vector2 textSize = fontMed.MeasureString(text);

                textPosition.X = titleSafeArea.Center.X - textSize.X / 2;
                textPosition.Y = titleSafeArea.Center.Y;

                Color textColor = new Color(255, 255, 255, this.TransitionAlpha);

                spriteBatch.DrawString(fontMed, text, textPosition, textColor);

                text = "Auto save game disabled";

                textSize = fontMed.MeasureString(text);

                textPosition.X = titleSafeArea.Center.X - textSize.X / 2;
                // The second line sits one line height below the centered first line.
                textPosition.Y = textPosition.Y + fontMed.MeasureString(text).Y;

                textColor = new Color(255, 255, 255, this.TransitionAlpha);

                spriteBatch.DrawString(fontMed, text, textPosition, textColor);
                
                text = "Waiting";

                for (int i = 0; i < 3 - timer.Seconds; ++i)
                    text += ".";

                textSize = font.MeasureString(text);

                // Placed the same way as the saving indicator in the other branch, at the bottom
                // right of the title safe area.
                textPosition.X = titleSafeArea.Right - font.MeasureString(text).X - font.MeasureString("  ").X;
                textPosition.Y = titleSafeArea.Bottom - textSize.Y * 1.5f;

                textColor = new Color(255, 255, 255, this.TransitionAlpha);

                spriteBatch.DrawString(font, text, textPosition, textColor);
            }

            spriteBatch.End();

            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            
            // Counting stops at or below zero, so the timer only overshoots by at most one frame.
            if (timer > TimeSpan.Zero)
                timer -= gameTime.ElapsedGameTime;
            
            // The condition reduces to: the timer has expired and either there is no device or
            // SaveGame.dataSaved is set.
            if ((ScreenManager.storageDevice != null && SaveGame.dataSaved &&
                timer <= TimeSpan.Zero) || (ScreenManager.storageDevice == null &&
                timer <= TimeSpan.Zero))
            {
                // Restores the fade overlay that Draw switched off, before the screen leaves.
                this.ScreenManager.fadeInOutOverall.DrawingEnabled = true;
                this.ExitScreen();
            }
        }
    }
}
