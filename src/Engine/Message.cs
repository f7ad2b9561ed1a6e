using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// A text shown for a time, blinking or not: with the world matrix Identity it stands at the centre
    /// of the screen plus the offset (in a 1280x720 frame), otherwise at the projected point of the world matrix.
    /// </summary>
    class Message
    {
        GraphicsDevice graphicsDevice;
        string text;
        TimeSpan timer;
        double blinkMs;
        SpriteFont font;
        Vector2 offset;
        Matrix world;

        public Color Color = Color.White;
        public bool active = true;

        public Message(GraphicsDevice graphics_device, string text, double duration_ms, SpriteFont font, Vector2 offset, Matrix world)
            : this(graphics_device, text, duration_ms, 0, font, offset, world)
        {
        }

        public Message(GraphicsDevice graphics_device, string text, double duration_ms, double blink_ms, SpriteFont font, Vector2 offset, Matrix world)
        {
            graphicsDevice = graphics_device;
            this.text = text;
            timer = TimeSpan.FromMilliseconds(duration_ms);
            blinkMs = blink_ms;
            this.font = font;
            this.offset = offset;
            this.world = world;
        }

        public void Draw(SpriteBatch spriteBatch, Matrix view, Matrix projection, GameTime gameTime)
        {
            if (!active)
                return;

            timer -= gameTime.ElapsedGameTime;
            if (timer <= TimeSpan.Zero)
            {
                active = false;
                return;
            }

            // blinking: shown in the first half of each period
            if (blinkMs > 0 && (timer.TotalMilliseconds % blinkMs) < blinkMs / 2)
                return;

            Viewport viewport = graphicsDevice.Viewport;
            float scale = viewport.Width / 1280f;
            Vector2 position;

            if (world == Matrix.Identity)
            {
                position = new Vector2(viewport.Width / 2, viewport.Height / 2) + offset * scale;
            }
            else
            {
                Vector3 projected = viewport.Project(world.Translation, projection, view, Matrix.Identity);
                if (projected.Z < 0 || projected.Z > 1)
                    return;
                position = new Vector2(projected.X, projected.Y) + offset * scale;
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.DrawString(font, text, position, Color, 0, font.MeasureString(text) / 2, scale, SpriteEffects.None, 0);
            spriteBatch.End();
        }
    }
}
