// Stand-in of XNA 3.1's Microsoft.Xna.Framework.GamerServices.Guide: never visible; the game is a
// trial unless a test sets SimulateTrialMode to false; the marketplace buys nothing; sign-in
// does nothing (the gamer is already signed in); the storage device selector completes at once
// with the storage folder's device.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsVisible
        {
            get { return false; }
        }

        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            StorageDeviceSelectorResult result = new StorageDeviceSelectorResult(new StorageDevice(), state);
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((StorageDeviceSelectorResult)result).Device;
        }

        sealed class StorageDeviceSelectorResult : IAsyncResult
        {
            internal StorageDeviceSelectorResult(StorageDevice device, object state)
            {
                Device = device;
                AsyncState = state;
            }

            internal StorageDevice Device { get; private set; }

            public object AsyncState { get; private set; }

            public WaitHandle AsyncWaitHandle
            {
                get { return new ManualResetEvent(true); }
            }

            public bool CompletedSynchronously
            {
                get { return true; }
            }

            public bool IsCompleted
            {
                get { return true; }
            }
        }
    }
}
