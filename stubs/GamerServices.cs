// Stand-in for Microsoft.Xna.Framework.GamerServices, the Xbox LIVE services (sign-in, marketplace,
// the storage device selector's UI), which MonoGame does not have. Only the members the game calls.
// Nobody is signed in, the billing side answers unpaid (trial), and the marketplace cannot be reached.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        public string Gamertag;

        // Nobody is signed in on any controller.
        public static SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
    }

    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        // The guide never shows itself here.
        public static bool IsVisible
        {
            get { return false; }
        }

        // The billing stand-in answers unpaid. Only a test's own call switches it to the full game.
        public static bool IsTrialMode = true;

        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("The marketplace needs a gamer signed in to Xbox LIVE.");
        }

        // The one storage device is handed over at once.
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new StorageSelectorResult(state);
            callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        class StorageSelectorResult : IAsyncResult
        {
            object state;

            public StorageSelectorResult(object state)
            {
                this.state = state;
            }

            public object AsyncState { get { return state; } }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
