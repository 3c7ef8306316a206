// Stand-in of XNA 3.1: Game, the game loop. Run calls Initialize (which initializes the components) and
// LoadContent, then runs frames of 1/60 s game time until Exit(): each frame takes at most one console command
// (Input/ConsoleInput.cs), calls FrameworkDispatcher.Update, Update, Draw and GraphicsDevice.Present; then
// OnExiting and UnloadContent.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        static readonly TimeSpan FrameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        readonly GameComponentCollection components = new GameComponentCollection();
        readonly GameServiceContainer services = new GameServiceContainer();
        bool exitRequested;

        public Game()
        {
            Content = new ContentManager(services);
        }

        public GameComponentCollection Components
        {
            get { return components; }
        }

        public GameServiceContainer Services
        {
            get { return services; }
        }

        public ContentManager Content { get; set; }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                return service == null ? null : service.GraphicsDevice;
            }
        }

        // The stand-in's window always has the focus.
        public bool IsActive
        {
            get { return true; }
        }

        public bool IsMouseVisible { get; set; }

        public void Run()
        {
            exitRequested = false;
            ConsoleInput.Attach();

            // As XNA makes the device when the game starts: the back buffer takes the preferred size.
            GraphicsDeviceManager graphics = services.GetService(typeof(IGraphicsDeviceService)) as GraphicsDeviceManager;
            if (graphics != null)
            {
                graphics.ApplyChanges();
            }

            Initialize();
            LoadContent();

            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan deadline = TimeSpan.Zero;
            TimeSpan totalGameTime = TimeSpan.Zero;
            TimeSpan lastRealTime = TimeSpan.Zero;
            while (!exitRequested)
            {
                // Real time between commands: a frame with no command queued waits for one until its deadline.
                // A frame that starts late (after commands ran at once, or a slow frame) does not catch up, and
                // frames run at once (wait) do not push the deadline ahead: no frame waits longer than one frame.
                TimeSpan now = clock.Elapsed;
                deadline += FrameTime;
                if (deadline < now || deadline > now + FrameTime)
                {
                    deadline = now;
                }
                ConsoleInput.BeginFrame(this, deadline - now);
                if (exitRequested)
                {
                    break;
                }

                FrameworkDispatcher.Update();

                TimeSpan realTime = clock.Elapsed;
                totalGameTime += FrameTime;
                GameTime gameTime = new GameTime(realTime, realTime - lastRealTime, totalGameTime, FrameTime);
                lastRealTime = realTime;

                Update(gameTime);
                if (!exitRequested && BeginDraw())
                {
                    Draw(gameTime);
                    EndDraw();
                }
            }

            OnExiting(this, EventArgs.Empty);
            UnloadContent();
        }

        public void Exit()
        {
            exitRequested = true;
        }

        protected virtual void Initialize()
        {
            foreach (IGameComponent component in components.ToList())
            {
                component.Initialize();
            }
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            List<IUpdateable> updateables = components.OfType<IUpdateable>().Where(u => u.Enabled).OrderBy(u => u.UpdateOrder).ToList();
            foreach (IUpdateable updateable in updateables)
            {
                updateable.Update(gameTime);
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        protected virtual bool BeginDraw()
        {
            return true;
        }

        protected virtual void EndDraw()
        {
            GraphicsDevice.Present();
        }

        protected virtual void OnExiting(object sender, EventArgs args)
        {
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
                foreach (IDisposable component in components.OfType<IDisposable>().ToList())
                {
                    component.Dispose();
                }
            }
        }
    }
}
