// Stand-in for the XNA Framework 3.1 graphics (device, viewport, colours, textures, fonts, sprites), headless:
// nothing is drawn; SpriteBatch records each frame's text (with its colour, #RRGGBB) and textures ([asset]), and the device prints a frame's
// record to standard output when it differs from the last one printed. That is the stand-in's monitor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public interface IGraphicsDeviceManager
    {
        void CreateDevice();
    }

    public class GraphicsDeviceManager : IGraphicsDeviceService, IGraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
            game.Services.AddService(typeof(IGraphicsDeviceManager), this);
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }
        public bool PreferMultiSampling { get; set; }
        public ShaderProfile MinimumVertexShaderProfile { get; set; }
        public ShaderProfile MinimumPixelShaderProfile { get; set; }

        /// <summary>The back buffer has the preferred size that the game sets.</summary>
        public void CreateDevice()
        {
            // Only the preferred width and height reach the device; IsFullScreen,
            // PreferMultiSampling and the shader profiles are kept but not applied, while XNA
            // applies them when it creates the device.
            if (GraphicsDevice == null)
                GraphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public enum ShaderProfile { PS_1_1, PS_2_0, PS_3_0, VS_1_1, VS_2_0, VS_3_0 }
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    public enum SaveStateMode { None, SaveState }
    [Flags]
    public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }

    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(float r, float g, float b, float a)
        {
            R = ToByte(r); G = ToByte(g); B = ToByte(b); A = ToByte(a);
        }

        static byte ToByte(float f) { return (byte)Math.Round(MathHelper.Clamp(f, 0, 1) * 255); }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
        public static Color Gold { get { return new Color(255, 215, 0); } }
        public static Color LightGreen { get { return new Color(144, 238, 144); } }
        public static Color LightSalmon { get { return new Color(255, 160, 122); } }

        public bool Equals(Color o) { return R == o.R && G == o.G && B == o.B && A == o.A; }
        public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
        public override int GetHashCode() { return R | (G << 8) | (B << 16) | (A << 24); }

        /// <summary>The colour as the printed screen shows it: #RRGGBB, alpha left out.</summary>
        public override string ToString() { return "#" + R.ToString("X2") + G.ToString("X2") + B.ToString("X2"); }
    }

    public struct Viewport
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public float MinDepth;
        public float MaxDepth;

        public float AspectRatio { get { return Height == 0 ? 0 : (float)Width / Height; } }

        /// <summary>Projects a point from object space into screen space (X, Y in pixels, Z the depth).</summary>
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix m = world * view * projection;
            Vector3 v = Vector3.Transform(source, m);
            float w = source.X * m.M14 + source.Y * m.M24 + source.Z * m.M34 + m.M44;
            v /= w;
            return new Vector3((v.X + 1) * 0.5f * Width + X, (-v.Y + 1) * 0.5f * Height + Y, v.Z * (MaxDepth - MinDepth) + MinDepth);
        }

        /// <summary>On Windows the whole viewport is title safe.</summary>
        public Rectangle TitleSafeArea { get { return new Rectangle(X, Y, Width, Height); } }
    }

    public class GraphicsDevice
    {
        readonly List<string> drawing = new List<string>();
        IList<string> lastPrinted;
        int frame;

        public GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport { Width = width, Height = height, MaxDepth = 1 };
            RenderState = new RenderState { DepthBufferEnable = true, DepthBufferWriteEnable = true, CullMode = CullMode.CullCounterClockwiseFace,
                SourceBlend = Blend.One, DestinationBlend = Blend.Zero };
            Vertices = new[] { new VertexStream() };
            LastFrame = new List<string>();
        }

        public Viewport Viewport { get; set; }
        public RenderState RenderState { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStream[] Vertices { get; private set; }

        /// <summary>Checks the arguments against the vertex declaration and the data, and draws nothing.</summary>
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
            if (VertexDeclaration == null)
                throw new InvalidOperationException("A vertex declaration must be set before drawing.");
            int perPrimitive = primitiveType == PrimitiveType.LineList ? 2 : primitiveType == PrimitiveType.TriangleList ? 3 : 1;
            if (vertexOffset < 0 || primitiveCount <= 0 || vertexOffset + primitiveCount * perPrimitive > vertexData.Length)
                throw new ArgumentOutOfRangeException("primitiveCount");
        }

        /// <summary>Checks the arguments against the vertices set and draws nothing.</summary>
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            if (VertexDeclaration == null || Vertices[0].VertexBuffer == null)
                throw new InvalidOperationException("A vertex declaration and a vertex stream must be set before drawing.");
            if (startVertex < 0 || primitiveCount <= 0)
                throw new ArgumentOutOfRangeException("primitiveCount");
        }

        /// <summary>The text and textures of the last frame presented, in drawing order.</summary>
        public IList<string> LastFrame { get; private set; }

        /// <summary>When false, frames are recorded but not printed (tests).</summary>
        public static bool PrintFrames = true;

        internal void Record(string item)
        {
            drawing.Add(item);
        }

        /// <summary>
        /// Empty here: nothing is cleared, unlike XNA, which fills the render target with the
        /// colour.
        /// </summary>
        public void Clear(Color color) { }

        public void Present()
        {
            frame++;
            LastFrame = drawing.ToList();
            drawing.Clear();
            if (lastPrinted != null && lastPrinted.SequenceEqual(LastFrame))
                return;
            lastPrinted = LastFrame;
            if (!PrintFrames)
                return;
            Console.WriteLine("--- frame " + frame);
            foreach (string line in LastFrame)
                Console.WriteLine(line);
            Console.Out.Flush();
        }
    }

    public abstract class GraphicsResource : IDisposable
    {
        public string Name { get; set; }
        public GraphicsDevice GraphicsDevice { get; protected set; }

        /// <summary>A headless resource holds nothing to release.</summary>
        public void Dispose() { }
    }

    public abstract class Texture : GraphicsResource
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice device, int width, int height)
        {
            GraphicsDevice = device;
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>Reads a PNG file's size from its IHDR chunk; the pixels are not needed headless.</summary>
        internal static Texture2D FromPng(string path, string asset)
        {
            byte[] head = new byte[24];
            using (FileStream stream = File.OpenRead(path))
                if (stream.Read(head, 0, 24) < 24 || head[1] != 'P' || head[12] != 'I')
                    throw new InvalidDataException(path + " is not a PNG file");
            Texture2D texture = new Texture2D(null, BigEndian(head, 16), BigEndian(head, 20));
            texture.Name = asset;
            return texture;
        }

        static int BigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
    }

    public class SpriteFont
    {
        readonly float advance;

        /// <summary>A font with a fixed advance per character, from the .spritefont's Size and Spacing.</summary>
        internal SpriteFont(string path)
        {
            string xml = File.ReadAllText(path);
            float size = float.Parse(Regex.Match(xml, "<Size>([^<]*)</Size>").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            Match spacing = Regex.Match(xml, "<Spacing>([^<]*)</Spacing>");
            Spacing = spacing.Success ? float.Parse(spacing.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
            // Every character gets the same width, where an XNA font measures each glyph and its
            // kerning: Size 14 and Spacing 0 give an advance of 8.4 and a LineSpacing of 19 (the
            // ceiling of 18.2), so MeasureString("ab\ncde") gives 25.2 by 38.
            advance = size * 0.6f + Spacing;
            LineSpacing = (int)Math.Ceiling(size * 1.3f);
        }

        public int LineSpacing { get; set; }
        public float Spacing { get; set; }

        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            return new Vector2(lines.Max(l => l.Length) * advance, lines.Length * LineSpacing);
        }
    }

    public class SpriteBatch : GraphicsResource
    {
        bool begun;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
                throw new ArgumentNullException("graphicsDevice");
            GraphicsDevice = graphicsDevice;
        }

        public void Begin() { Begin(SpriteBlendMode.AlphaBlend); }
        public void Begin(SpriteBlendMode blendMode) { Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None); }
        /// <summary>
        /// The blend, sort and state modes are ignored and the device's RenderState is left as it
        /// is, while XNA's Begin sets blending and other render states for sprites.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            if (begun)
                throw new InvalidOperationException("End must be called before Begin can be called again.");
            begun = true;
        }

        public void End()
        {
            if (!begun)
                throw new InvalidOperationException("Begin must be called before End can be called.");
            begun = false;
        }

        void DrawTexture(Texture2D texture, Color color)
        {
            if (texture == null)
                throw new ArgumentNullException("texture");
            if (!begun)
                throw new InvalidOperationException("Begin must be called before Draw can be called.");
            // Only the texture's name is recorded; the colour, position, source rectangle,
            // rotation, scale and effects passed to Draw are dropped.
            GraphicsDevice.Record("[" + texture.Name + "]");
        }

        public void Draw(Texture2D texture, Rectangle destination, Color color) { DrawTexture(texture, color); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? source, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { DrawTexture(texture, color); }

        void DrawText(SpriteFont font, string text, Color color)
        {
            if (font == null)
                throw new ArgumentNullException("spriteFont");
            if (text == null)
                throw new ArgumentNullException("text");
            if (!begun)
                throw new InvalidOperationException("Begin must be called before DrawString can be called.");
            // Position, rotation, scale and effects are dropped, and any character is accepted,
            // whereas XNA throws when the font has no glyph for a character and no
            // DefaultCharacter.
            GraphicsDevice.Record(text + " " + color);
        }

        public void DrawString(SpriteFont font, string text, Vector2 position, Color color) { DrawText(font, text, color); }
        public void DrawString(SpriteFont font, string text, Vector2 position, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { DrawText(font, text, color); }
    }
}
