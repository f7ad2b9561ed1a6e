/*
 * Sets up a fullscreen 1280x720 multisampled window that needs shader model 3.0, and loads the
 * XACT audio engine with its wave and sound banks. It then registers the gamer services component
 * and the screen manager, and starts the screen stack with the logo screen. Each frame clears to
 * black before the components draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;


namespace Orbitroid
{
    public class GameStateManagementGame : Game
    {
        /// <summary>
        /// Filled field by field in the constructor and then handed to the screen manager.
        /// </summary>
        AudioObjects audio;
        public GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public GameStateManagementGame()
        {

            Content.RootDirectory = "Content";
            graphics = new GraphicsDeviceManager(this);

            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.IsFullScreen = true;
            graphics.PreferMultiSampling = true;
            graphics.MinimumVertexShaderProfile = Microsoft.Xna.Framework.Graphics.ShaderProfile.VS_3_0;
            graphics.MinimumPixelShaderProfile = Microsoft.Xna.Framework.Graphics.ShaderProfile.PS_3_0;

            // With a variable time step, each Update receives the real elapsed frame time, which
            // drives time-based code such as the particle emitter and the save screen countdown.
            IsFixedTimeStep = false;
            // The engine has to exist before the wave and sound banks, because both are
            // constructed from it.
            audio.audioEngine = new AudioEngine("Content/Audio/Orbitroid.xgs");
            audio.waveBank = new WaveBank(audio.audioEngine, "Content/Audio/Wave Bank.xwb");
            audio.soundBank = new SoundBank(audio.audioEngine, "Content/Audio/Sound Bank.xsb");

            // For Xbox, creates the service object and manages console interactions.
            Components.Add(new GamerServicesComponent(this));

            // Create the ScreenManager component.
            screenManager = new ScreenManager(this, graphics, audio);

            // Add screens to the game.
            Components.Add(screenManager);

            // Activate the first screens.
            screenManager.AddScreen(new LogoMenuScreen(), null);
        }

        /// <summary>
        /// Draws the game.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Clearing first means base.Draw, which draws the registered components including the
            // screen manager, starts from a black frame.
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}
