using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Orbitroid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Orbitroid.Tests
{
    /// <summary>
    /// Builds the game as Program does, runs it a frame at a time and types into it.
    /// </summary>
    public class GameDriver : IDisposable
    {
        public readonly GameStateManagementGame Game;
        public readonly string Storage;
        readonly bool ownsStorage;

        /// <summary>A new game; its saves go to a new folder, or to the one given (kept on Dispose).</summary>
        public GameDriver(string storage = null)
        {
            // The driver owns the folder only when it made the folder itself; Dispose deletes only
            // folders it owns.
            ownsStorage = storage == null;
            Storage = storage ?? Path.Combine(Path.GetTempPath(), "orbitroid-tests-" + Guid.NewGuid().ToString("N"));
            // This is set before the game is constructed, so saves made by this game land in
            // Storage.
            Environment.SetEnvironmentVariable("ORBITROID_STORAGE", Storage);
            GraphicsDevice.PrintFrames = false;
            // The queue is static and outlives a driver, so keys left over from an earlier test
            // would otherwise be typed here. This shared state is also why test parallelization is
            // off for the assembly.
            InputQueue.Clear();
            // Every game starts in trial mode. Tests that need the full version turn this off
            // after construction.
            Guide.SimulateTrialMode = true;
            Gamer.SignedInGamers.SetSignedIn(Microsoft.Xna.Framework.PlayerIndex.One, true);
            // gameMode is static, so a mode chosen in an earlier test would carry into this game
            // without the reset to 0.
            typeof(MainMenuScreen).GetField("gameMode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
            Game = new GameStateManagementGame();
            // With a fixed time step, each RunOneFrame is one tick, so a frame count in a test
            // stands for a fixed span of game time.
            Game.IsFixedTimeStep = true;
        }

        /// <summary>From the logo screen to the main menu.</summary>
        public void ToMainMenu()
        {
            Frames(2);
            Type("Keys.Enter");
            Until("EXIT");
        }

        /// <summary>From the logo screen to the first frames of the level, past its loading.</summary>
        internal GameplayScreen Play()
        {
            ToMainMenu();
            // Only one settle frame here: Until then allows up to 2000 frames for the level to
            // load.
            Type("Keys.Enter", 1);
            Until("GET READY!", 2000);
            return ScreenManager.GetScreens().OfType<GameplayScreen>().Single();
        }

        /// <summary>Turns the player on its orbit to face a point of the planetoid, as the thumbstick would.</summary>
        public static void Aim(Chacacter player, Vector3 target)
        {
            // The target becomes the back axis. For example, target (0,0,5) gives back (0,0,1),
            // right (1,0,0) and up (0,1,0): the identity rotation.
            Vector3 back = Vector3.Normalize(target);
            Vector3 right = Vector3.Cross(Vector3.Up, back);
            // Up × back nears zero when the target lies on the Up axis, so Forward gives the right
            // axis instead.
            if (right.Length() < 0.01f)
                right = Vector3.Cross(Vector3.Forward, back);
            right = Vector3.Normalize(right);
            // back × right completes an orthonormal basis. Its rows right, up and back form the
            // orbit rotation.
            Vector3 up = Vector3.Cross(back, right);
            SetField(player, "orbitRotation", new Matrix(right.X, right.Y, right.Z, 0, up.X, up.Y, up.Z, 0, back.X, back.Y, back.Z, 0, 0, 0, 0, 1));
        }

        /// <summary>Aims at the target and, once the player stands in front of it, holds the primary fire, until done.</summary>
        public void FireUntil(Chacacter player, Func<Vector3?> target, Func<bool> done, int frames = 6000)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                Vector3? point = target();
                if (point.HasValue)
                    Aim(player, point.Value);
                // "In front" means within 100 units of the orbit point straight above the target,
                // the target's direction scaled to OrbitRay.
                bool inFront = point.HasValue && Vector3.Distance(player.Position, Vector3.Normalize(point.Value) * player.OrbitRay) < 100;
                // A new press is queued only after the last one is consumed, so presses never pile
                // up.
                if (!InputQueue.Pending && inFront)
                    InputQueue.Enqueue("Keys.Q 10");
                Game.RunOneFrame();
            }
            // Clearing stops a pending press from leaking into the next step of the test.
            InputQueue.Clear();
            Assert.True(done(), "not done after " + frames + " frames: " + string.Join(" | ", Screen));
        }

        /// <summary>Runs until the screen has shown the text, in any frame.</summary>
        public void UntilShown(string text, int frames = 6000)
        {
            for (int i = 0; i < frames && !Shows(text); i++)
                Game.RunOneFrame();
            Assert.True(Shows(text), "the screen never showed " + text);
        }

        /// <summary>Past the shield phase: the level goes on to the attack on the plates.</summary>
        internal void SkipShield(GameplayScreen gameplay)
        {
            Frames(200);
            // The shield is switched off and the phase set by hand, with the sub-phase at 0, so
            // the attack starts from its first step.
            Field<BaseModel>(gameplay, "Skud").Active = false;
            gameplay.levelPhase = eLevelPhase.Attack;
            gameplay.levelSubPhase = 0;
        }

        /// <summary>The centre of a shield cell, or null once it is gone.</summary>
        internal static Vector3? Cell(BaseModel skud, string name)
        {
            int i = skud.GetMeshIndex(name);
            // A missing cell gives null. FireUntil then neither aims nor fires.
            return skud.GetMeshActive(i) ? skud.GetBoundingSphere(i).Center : (Vector3?)null;
        }

        /// <summary>The plate that the TARGET marks, or null when none is left.</summary>
        internal static Vector3? ZollaTarget(GameplayScreen gameplay)
        {
            object data = Field<object>(gameplay, "planetoideData");
            // A negative meshIndexTarget means no plate is left.
            int target = (int)data.GetType().GetField("meshIndexTarget").GetValue(data);
            return target < 0 ? (Vector3?)null : Field<BaseModel>(gameplay, "Planetoide").GetBoundingSphere(target).Center;
        }

        /// <summary>A private field of the gameplay screen.</summary>
        public static T Field<T>(object owner, string name)
        {
            // Only instance fields are found. A wrong name makes GetField return null, so the call
            // throws.
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).SetValue(owner, value);
        }

        /// <summary>
        /// Text lines read "TEXT #RRGGBB" and textures read "[path]".
        /// </summary>
        public IList<string> Screen { get { return Game.GraphicsDevice.LastFrame; } }

        public ScreenManager ScreenManager { get { return Game.Components.OfType<ScreenManager>().Single(); } }

        public void Frames(int count)
        {
            // The loop stops early once the game is exiting.
            for (int i = 0; i < count && !Game.IsExiting; i++)
                Game.RunOneFrame();
        }

        /// <summary>Types a line, runs until it is consumed, then lets the screens settle.</summary>
        public void Type(string line, int settle = 40)
        {
            InputQueue.Enqueue(line);
            // The exit check keeps a key that closes the game from looping here forever.
            while (InputQueue.Pending && !Game.IsExiting)
                Game.RunOneFrame();
            Frames(settle);
        }

        /// <summary>Runs until the screen shows the text, or fails after the given frames.</summary>
        public void Until(string text, int frames = 600)
        {
            for (int i = 0; i < frames; i++)
            {
                if (Shows(text))
                    return;
                Game.RunOneFrame();
            }
            Assert.Fail("the screen never showed " + text + ": " + string.Join(" | ", Screen));
        }

        public bool Shows(string text)
        {
            // This is a prefix match: "05:00" matches "05:00 #E1D228", and "" matches any line.
            return Screen.Any(l => l.StartsWith(text));
        }

        public string Line(string text)
        {
            return Screen.FirstOrDefault(l => l.StartsWith(text));
        }

        public void Dispose()
        {
            Game.Dispose();
            // A folder passed in by the caller is left in place.
            if (ownsStorage && Directory.Exists(Storage))
                Directory.Delete(Storage, true);
        }
    }
}
