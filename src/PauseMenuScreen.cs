/*
 * Shows a popup pause menu over the game that pauses the music cue while open and resumes it when
 * the screen unloads. Resume closes the menu and restarts the music at once. Quit stops the music,
 * loads the main menu through the loading screen, and fades the Default audio category with the
 * screen's transition, stopping it completely on unload.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace Orbitroid {
    class PauseMenuScreen : MenuScreen {
        private bool fadingOut;

        public PauseMenuScreen() : base("PAUSED") {
            IsPopup = true;

            MenuEntry resumeGameMenuEntry = new MenuEntry("RESUME GAME");
            MenuEntry quitGameMenuEntry   = new MenuEntry("QUIT GAME");

            resumeGameMenuEntry.Selected += OnCancel;
            // Resumes the music here so that UnloadContent, finding paused false, does not resume
            // it a second time.
            resumeGameMenuEntry.Selected += OnCancelEvent;
            quitGameMenuEntry.Selected   += QuitGameMenuEntrySelected; 
            quitGameMenuEntry.Selected   += AudioFadeOut;

            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);

            positionTitle = new Vector2(0.5f, 0.5f); 
            positionEntry = new Vector2(0.5f, 0.5f);             
            offsetEntry   = new Vector2(0, 200);
        }

        public override void LoadContent() {
            if (!ScreenManager.music.paused) {
                ScreenManager.music.paused = true;
                ScreenManager.music.cue.Pause();
            }
        }

        public override void UnloadContent() {
            if (ScreenManager.music.paused) {
                ScreenManager.music.paused = false;
                ScreenManager.music.cue.Resume();
            }
            if (fadingOut) {
                AudioCategory audioCategory = ScreenManager.AudioObjects.audioEngine.GetCategory("Default");
                // Volume is zeroed before the immediate stop and restored afterwards, so later
                // sounds in the category play at full level.
                audioCategory.SetVolume(0);
                audioCategory.Stop(AudioStopOptions.Immediate);
                audioCategory.SetVolume(1.0f);
            }
        }

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            ScreenManager.music.Stop();
            LoadingScreen.Load(ScreenManager, false, null, null, new MainMenuScreen());
        }

        void OnCancelEvent(object sender, PlayerIndexEventArgs e) {
            ScreenManager.fadeInOutOverall.DrawingEnabled = true;
            if (ScreenManager.music.paused) {
                ScreenManager.music.cue.Resume();
                ScreenManager.music.paused = false;
            }
        }

        // The sounds fade out while the menu closes, and stop once it is gone
        private void AudioFadeOut(object sender, PlayerIndexEventArgs e) {
            fadingOut = true;
        }

        public override void Draw(GameTime gameTime) {
            // Volume follows the transition: a TransitionPosition of 0.25 gives a volume of 0.75.
            if (fadingOut)
                ScreenManager.AudioObjects.audioEngine.GetCategory("Default").SetVolume(1 - TransitionPosition);

            // Darkens the screen behind by two thirds of TransitionAlpha; 255, for example, gives
            // 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha*2/3);
            
            base.Draw(gameTime);
        }
    }
}
