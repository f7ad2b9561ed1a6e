using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// Out fades the whole screen to a colour, In fades it back from that colour.
    /// </summary>
    public enum eFadeType
    {
        In,
        Out
    }

    /// <summary>
    /// A full screen colour overlay drawn over all the screens: it fades out to a colour
    /// and back in, at a rate per millisecond. The screen manager draws it while
    /// DrawingEnabled; the popups switch that off to be seen.
    /// </summary>
    public class FadeInOut
    {
        #region Fields

        SpriteBatch spriteBatch;
        Texture2D blankTexture;
        GraphicsDevice graphicsDevice;

        eFadeType fadeType;
        float rate;
        float alpha;
        Vector3 color;
        bool started;

        #endregion

        #region Properties

        public bool DrawingEnabled { get; set; }

        /// <summary>
        /// True while a fade is running.
        /// </summary>
        public bool Active { get; private set; }

        #endregion

        public FadeInOut(ContentManager content, GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            spriteBatch = new SpriteBatch(graphicsDevice);
            blankTexture = content.Load<Texture2D>("Textures/blank");
            DrawingEnabled = true;
        }

        public void Start(eFadeType type, float ratePerMs, Vector3 rgb)
        {
            fadeType = type;
            rate = ratePerMs;
            color = rgb;
            alpha = (type == eFadeType.Out) ? 0 : 1;
            Active = true;
            started = true;
        }

        /// <summary>
        /// True once the last fade started has finished.
        /// </summary>
        public bool End()
        {
            return started && !Active;
        }

        public void Update(GameTime gameTime)
        {
            if (!Active)
                return;

            float step = rate * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (fadeType == eFadeType.Out)
                alpha += step;
            else
                alpha -= step;

            if (alpha <= 0 || alpha >= 1)
            {
                alpha = MathHelper.Clamp(alpha, 0, 1);
                Active = false;
            }
        }

        public void Draw()
        {
            if (!DrawingEnabled || !started || alpha <= 0)
                return;

            Viewport viewport = graphicsDevice.Viewport;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(color.X, color.Y, color.Z, alpha));
            spriteBatch.End();
        }
    }
}
