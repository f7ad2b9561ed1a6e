using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// Helpers shared by the screens and the game objects.
    /// </summary>
    static class Utils
    {
        /// <summary>
        /// How a game object is drawn: with BasicEffect, with the normal map, or additive.
        /// </summary>
        public enum eDrawMethod
        {
            BasicEffect,
            NormalMap,
            Additive
        }

        /// <summary>
        /// The rectangle centred in the viewport that covers the given percent of its width and height.
        /// </summary>
        public static Rectangle GetSafeArea(GraphicsDevice graphicsDevice, int percent)
        {
            Viewport viewport = graphicsDevice.Viewport;
            int width = viewport.Width * percent / 100;
            int height = viewport.Height * percent / 100;

            return new Rectangle(viewport.X + (viewport.Width - width) / 2, viewport.Y + (viewport.Height - height) / 2, width, height);
        }
    }
}
