// Stand-in for the XNA Framework 3.1 content pipeline: ContentManager.Load<T> reads <root>/<asset> with the
// ending of its type (Texture2D .png, SpriteFont .spritefont, ...), taken from the program's own folder.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception inner) : base(message, inner) { }
    }

    public class ContentManager : IDisposable
    {
        internal delegate object Loader(ContentManager manager, string path, string asset);

        /// <summary>The ending and the reader of each type that Load&lt;T&gt; knows.</summary>
        internal static readonly Dictionary<Type, KeyValuePair<string, Loader>> Loaders = new Dictionary<Type, KeyValuePair<string, Loader>>
        {
            { typeof(Texture2D), new KeyValuePair<string, Loader>(".png", (m, p, a) => Texture2D.FromPng(p, a)) },
            { typeof(SpriteFont), new KeyValuePair<string, Loader>(".spritefont", (m, p, a) => new SpriteFont(p)) },
        };

        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }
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
                throw new ContentLoadException("No reader for " + typeof(T).Name + " (" + assetName + ")");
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

        public void Dispose()
        {
            Unload();
        }
    }
}
