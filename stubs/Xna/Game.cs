// Stand-in for the XNA Framework 3.1 game loop (Game, components, services, GameTime), headless:
// Run() initializes, then ticks Update/Draw/Present at about 60 frames a second until Exit().
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public class GameTime
    {
        public GameTime(TimeSpan total, TimeSpan elapsed)
        {
            TotalGameTime = total;
            ElapsedGameTime = elapsed;
        }

        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
    }

    public interface IGameComponent
    {
        void Initialize();
    }

    public class GameServiceContainer : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider) { services.Add(type, provider); }
        public object GetService(Type type)
        {
            object o;
            return services.TryGetValue(type, out o) ? o : null;
        }
    }

    public class GameComponentCollection : Collection<IGameComponent>
    {
        internal Game game;

        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            if (game.initialized)
                item.Initialize();
        }
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game)
        {
            Game = game;
            Enabled = true;
        }

        public Game Game { get; private set; }
        public bool Enabled { get; set; }
        public int UpdateOrder { get; set; }

        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Game != null)
                Game.Components.Remove(this);
        }
    }

    public class DrawableGameComponent : GameComponent
    {
        bool contentLoaded;

        public DrawableGameComponent(Game game)
            : base(game)
        {
            Visible = true;
        }

        public bool Visible { get; set; }
        public int DrawOrder { get; set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public override void Initialize()
        {
            base.Initialize();
            if (!contentLoaded && GraphicsDevice != null)
            {
                contentLoaded = true;
                LoadContent();
            }
        }

        public virtual void Draw(GameTime gameTime) { }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && contentLoaded)
            {
                contentLoaded = false;
                UnloadContent();
            }
            base.Dispose(disposing);
        }
    }

    public class Game : IDisposable
    {
        internal bool initialized;
        bool exiting;
        bool resetElapsed = true;
        TimeSpan totalTime;
        readonly Stopwatch clock = new Stopwatch();
        TimeSpan lastTick;

        public Game()
        {
            Services = new GameServiceContainer();
            Components = new GameComponentCollection();
            Components.game = this;
            Content = new ContentManager(Services);
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        }

        public GameServiceContainer Services { get; private set; }
        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; set; }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }
        /// <summary>
        /// Always true here; in XNA it is false while the game window lacks focus.
        /// </summary>
        public bool IsActive { get { return true; } }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = (IGraphicsDeviceService)Services.GetService(typeof(IGraphicsDeviceService));
                return service == null ? null : service.GraphicsDevice;
            }
        }

        /// <summary>Runs the game until Exit(), reading the player's input from standard input.</summary>
        public void Run()
        {
            InputQueue.ReadStandardInput();
            // The loop paces itself to a fixed 1/60 s per tick, whatever TargetElapsedTime or
            // IsFixedTimeStep say, and sleeps off the rest of each frame instead of running XNA's
            // window message loop.
            TimeSpan frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            while (!exiting)
            {
                TimeSpan start = clock.Elapsed;
                Tick();
                TimeSpan rest = frame - (clock.Elapsed - start);
                if (rest > TimeSpan.Zero)
                    Thread.Sleep(rest);
            }
        }

        public void RunOneFrame()
        {
            Tick();
        }

        /// <summary>One frame: the next input, Update, Draw, then the device presents.</summary>
        public void Tick()
        {
            if (!initialized)
                StartUp();
            InputQueue.NextFrame();

            TimeSpan now = clock.Elapsed;
            TimeSpan elapsed;
            // A fixed step always reports TargetElapsedTime, even when a tick runs late; XNA would
            // call Update more than once to catch up and set IsRunningSlowly, which this GameTime
            // lacks.
            if (IsFixedTimeStep)
                elapsed = TargetElapsedTime;
            else
                elapsed = resetElapsed ? TimeSpan.Zero : now - lastTick;
            resetElapsed = false;
            lastTick = now;
            totalTime += elapsed;

            GameTime gameTime = new GameTime(totalTime, elapsed);
            Update(gameTime);
            if (exiting)
                return;
            Draw(gameTime);
            if (GraphicsDevice != null)
                GraphicsDevice.Present();
        }

        void StartUp()
        {
            IGraphicsDeviceManager manager = (IGraphicsDeviceManager)Services.GetService(typeof(IGraphicsDeviceManager));
            if (manager != null)
                manager.CreateDevice();
            clock.Start();
            Initialize();
        }

        public void Exit()
        {
            exiting = true;
        }

        public bool IsExiting { get { return exiting; } }

        public void ResetElapsedTime()
        {
            resetElapsed = true;
        }

        protected virtual void Initialize()
        {
            initialized = true;
            foreach (IGameComponent component in Components.ToArray())
                component.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            // Only GameComponent subclasses are updated and only DrawableGameComponent ones drawn,
            // where XNA goes by the IUpdateable and IDrawable interfaces.
            foreach (GameComponent component in Components.OfType<GameComponent>().OrderBy(c => c.UpdateOrder).ToArray())
                if (component.Enabled)
                    component.Update(gameTime);
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (DrawableGameComponent component in Components.OfType<DrawableGameComponent>().OrderBy(c => c.DrawOrder).ToArray())
                if (component.Visible)
                    component.Draw(gameTime);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (IDisposable component in Components.OfType<IDisposable>().ToArray())
                    component.Dispose();
                if (initialized)
                    UnloadContent();
                Content.Unload();
            }
        }
    }
}
