// Stand-in for the XNA Framework 3.1 content pipeline: ContentManager.Load<T> reads <root>/<asset> with the
// ending of its type (Texture2D .png, SpriteFont .spritefont, ...), taken from the program's own folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception inner) : base(message, inner) { }
    }

    public class ContentManager
    {
        internal delegate object Loader(ContentManager manager, string path, string asset);

        /// <summary>The ending and the reader of each type that Load&lt;T&gt; knows.</summary>
        internal static readonly Dictionary<Type, KeyValuePair<string, Loader>> Loaders = new Dictionary<Type, KeyValuePair<string, Loader>>
        {
            { typeof(Texture2D), new KeyValuePair<string, Loader>(".png", (m, p, a) => Texture2D.FromPng(p, a)) },
            { typeof(SpriteFont), new KeyValuePair<string, Loader>(".spritefont", (m, p, a) => new SpriteFont(p)) },
            { typeof(Model), new KeyValuePair<string, Loader>(".obj", (m, p, a) => Model.FromObj(m.Device, p)) },
            { typeof(Effect), new KeyValuePair<string, Loader>(".fx", (m, p, a) => new Effect(m.Device, a)) },
            { typeof(SoundEffect), new KeyValuePair<string, Loader>(".wav", (m, p, a) => new SoundEffect(a)) },
        };

        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }

        internal GraphicsDevice Device
        {
            get
            {
                IGraphicsDeviceService service = ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                return service == null ? null : service.GraphicsDevice;
            }
        }
        public string RootDirectory { get; set; }

        /// <summary>The full path of an asset, without its ending.</summary>
        internal string FullPath(string assetName)
        {
            return Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName.Replace('\\', '/'));
        }

        public virtual T Load<T>(string assetName)
        {
            string key = assetName.Replace('\\', '/');
            object asset;
            if (loaded.TryGetValue(key, out asset))
                return (T)asset;

            KeyValuePair<string, Loader> loader;
            if (!Loaders.TryGetValue(typeof(T), out loader))
                loader = new KeyValuePair<string, Loader>(".txt", (m, p, a) => ContentTypeReader<T>.ReadWithGameReader(m, p));
            string path = FullPath(assetName) + loader.Key;
            if (!File.Exists(path))
                throw new ContentLoadException("File not found: " + path);
            try
            {
                asset = loader.Value(this, path, key);
            }
            catch (Exception e)
            {
                throw new ContentLoadException("Error loading " + assetName, e);
            }
            loaded[key] = asset;
            return (T)asset;
        }

        public virtual void Unload()
        {
            foreach (object asset in loaded.Values)
            {
                IDisposable disposable = asset as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            loaded.Clear();
        }
    }

    /// <summary>
    /// Reads a .txt asset one value a line, in the order the reader asks for them.
    /// </summary>
    public sealed class ContentReader
    {
        readonly ContentManager manager;
        readonly Queue<string> lines;

        internal ContentReader(ContentManager manager, string path)
        {
            this.manager = manager;
            lines = new Queue<string>(File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        string Next()
        {
            if (lines.Count == 0)
                throw new ContentLoadException("The asset ends before the reader does.");
            return lines.Dequeue();
        }

        public string ReadString() { return Next(); }
        public int ReadInt32() { return int.Parse(Next(), CultureInfo.InvariantCulture); }
        public float ReadSingle() { return float.Parse(Next(), CultureInfo.InvariantCulture); }

        /// <summary>An Effect is an asset name that is loaded; a TimeSpan is "hh:mm:ss.f"; an enum is a member name.</summary>
        public T ReadObject<T>()
        {
            // In this stub each call uses up one text line, and a type other than TimeSpan or an
            // enum is loaded as a separate asset named by that line, unlike XNA, where ReadObject
            // reads the object inline from the binary stream.
            string text = Next();
            if (typeof(T) == typeof(TimeSpan))
                return (T)(object)TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (typeof(T).IsEnum)
                return (T)Enum.Parse(typeof(T), text);
            return manager.Load<T>(text);
        }
    }

    public abstract class ContentTypeReader<T>
    {
        protected abstract T Read(ContentReader input, T existingInstance);

        /// <summary>Finds the game's reader for T and runs it over the file.</summary>
        internal static object ReadWithGameReader(ContentManager manager, string path)
        {
            // Unlike XNA, which takes the reader named in the header of the .xnb file, this stub
            // uses the first non-abstract ContentTypeReader<T> it finds in any loaded assembly, so
            // with two readers for one type the choice depends on assembly and type order.
            Type readerType = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => !t.IsAbstract && typeof(ContentTypeReader<T>).IsAssignableFrom(t));
            if (readerType == null)
                throw new ContentLoadException("No ContentTypeReader for " + typeof(T).Name);
            ContentTypeReader<T> reader = (ContentTypeReader<T>)Activator.CreateInstance(readerType, true);
            return reader.Read(new ContentReader(manager, path), default(T));
        }
    }
}
