// Stand-in for the XNA Framework 3.1 gamer services (Xbox LIVE, the Guide, the Marketplace): it is not rebuilt.
// The stand-in Marketplace always answers "not purchased": Guide.IsTrialMode is true unless a test's own call
// sets Guide.SimulateTrialMode to false. ShowMarketplace shows the guide for a second and buys nothing.
// One profile is signed in on PlayerIndex.One.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GuideAlreadyVisibleException : Exception
    {
        public GuideAlreadyVisibleException(string message) : base(message) { }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            Guide.Update();
        }
    }

    public static class Guide
    {
        const int framesShown = 60;
        static int shownFor;

        static Guide()
        {
            // XNA starts SimulateTrialMode at false, so a game there is not in trial mode until it
            // is set.
            SimulateTrialMode = true;
        }

        public static bool SimulateTrialMode { get; set; }
        public static bool IsTrialMode { get { return SimulateTrialMode; } }
        public static bool IsVisible { get; private set; }

        public static void ShowMarketplace(PlayerIndex player)
        {
            if (IsVisible)
                throw new GuideAlreadyVisibleException("The guide is already visible.");
            if (Gamer.SignedInGamers[player] == null)
                throw new InvalidOperationException("No profile is signed in on " + player);
            IsVisible = true;
            shownFor = 0;
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            // The callback runs at once, on the caller's thread, before this returns, and no
            // selector is shown; XNA's call shows the selector and completes asynchronously.
            StorageResult result = new StorageResult(state);
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        internal static void Update()
        {
            if (IsVisible && ++shownFor >= framesShown)
                IsVisible = false;
        }

        class StorageResult : IAsyncResult
        {
            public StorageResult(object state) { AsyncState = state; }
            public object AsyncState { get; private set; }
            public System.Threading.WaitHandle AsyncWaitHandle { get { return new System.Threading.ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedIn = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return signedIn; } }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer() { }
    }

    public class SignedInGamerCollection
    {
        readonly Dictionary<PlayerIndex, SignedInGamer> gamers = new Dictionary<PlayerIndex, SignedInGamer>();

        internal SignedInGamerCollection()
        {
            gamers[PlayerIndex.One] = new SignedInGamer();
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                SignedInGamer gamer;
                return gamers.TryGetValue(index, out gamer) ? gamer : null;
            }
        }

        /// <summary>The stand-in's own: signs the profile on a pad out (tests) or back in.</summary>
        public void SetSignedIn(PlayerIndex index, bool signedIn)
        {
            if (signedIn)
                gamers[index] = new SignedInGamer();
            else
                gamers.Remove(index);
        }
    }
}
