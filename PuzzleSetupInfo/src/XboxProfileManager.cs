/*
 * Tracks the signed-in gamer at the active player index, that gamer's storage device and their
 * PlayerProfile. The profile is kept as "<gamertag>_Profile.xml" in a container named after the
 * gamertag. Initialize must be called first to hook the sign-in and sign-out events, then Update
 * every frame. Update collects an asynchronous storage selector result, shows a queued dialog when
 * the Guide is closed, notices a removed device and runs a load deferred until a usable device
 * exists. Sign-in, sign-out and device selection raise their event after the profile state is
 * updated.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using GUI2D;
using Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace PuzzleSetupInfo
{
    public class XboxProfileManager : IProfileManager
    {
        private enum DialogType
        {
            SignIn,
            SelectStorage,
            None
        };

        PlayerIndex activePlayerIndex = PlayerIndex.One;
        StorageDevice storageDevice = null;
        /// <summary>
        /// Pending storage-selector call; while it is set and unfinished, Update does nothing else.
        /// </summary>
        IAsyncResult result = null;

        PlayerProfile activeProfile = null;

        PuzzleGameSetupInfo puzzleGameSetupInfo;
        PuzzleMenuSetupInfo puzzleMenuSetupInfo;

        /// <summary>
        /// Set when a load has to wait for a storage device; Update performs the load once the
        /// device is valid.
        /// </summary>
        bool pendingToLoadProfileFromDisk = true;

        /// <summary>
        /// nextDialog is queued and shown by Update when the Guide is closed. currentDialog is the
        /// one on screen, so a device loss is not acted on while the selector is open.
        /// </summary>
        DialogType nextDialog = DialogType.None;
        DialogType currentDialog = DialogType.None;

        public virtual PlayerProfile ActiveProfile
        {
            get { return activeProfile; }
        }

        public virtual bool IsTrialVersion
        {
            get { return Guide.IsTrialMode; }
        }

        public PlayerIndex ActivePlayerIndex
        {
            get { return activePlayerIndex; }
        }

        public StorageDevice StorageDevice
        {
            // Null whenever no gamer is signed in at the active index, so every validity check
            // that goes through this property fails while signed out.
            get { return SignedInGamer == null ? null : storageDevice; }
        }

        public SignedInGamer SignedInGamer
        {
            get { return Gamer.SignedInGamers[activePlayerIndex]; }
        }

        public void Initialize(PuzzleGameSetupInfo puzzleGameSetupInfo, PuzzleMenuSetupInfo puzzleMenuSetupInfo)
        {
            this.puzzleGameSetupInfo = puzzleGameSetupInfo;
            this.puzzleMenuSetupInfo = puzzleMenuSetupInfo;

            activeProfile = null;

            // Register with the SignedInGamer events
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(OnSignedIn);
            // These are static events, so each call to Initialize subscribes the handlers once
            // more.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(OnSignedOut);

            nextDialog = DialogType.None;
            currentDialog = DialogType.None;
        }

        public event XboxProfileManagerDelegate UserSignedInEvent;
        public event XboxProfileManagerDelegate UserSignedOutEvent;
        public event XboxProfileManagerDelegate StorageDeviceChangedEvent;

        public void Update()
        {
            // While the selector is still open nothing else is checked, so no second dialog is
            // queued over it.
            if (result != null && !result.IsCompleted)
                return;

            // Check for device selected
            if (result != null && result.IsCompleted)
            {
                StorageDeviceSelected(result);
                result = null;
                currentDialog = DialogType.None;
            }

            // Check for pending sign-in or storage dialogs
            if (!Guide.IsVisible)
            {
                switch (nextDialog)
                {
                    case DialogType.SignIn:	// Note: NEVER USED
                        Guide.ShowSignIn(1, false);
                        currentDialog = DialogType.SignIn;
                        nextDialog = DialogType.None;
                        break;
                    case DialogType.SelectStorage:
                        result = Guide.BeginShowStorageDeviceSelector(null, null);
                        nextDialog = DialogType.None;
                        currentDialog = DialogType.SelectStorage;
                        break;
                    case DialogType.None:
                    default:
                        break;
                }

                // Check for a lost storage device
                if (storageDevice != null && !storageDevice.IsConnected && currentDialog != DialogType.SelectStorage)
                {
                    // A removed device is dropped and the selector queued again, unless a sign-in
                    // dialog is already queued.
                    storageDevice = null;
                    if (nextDialog != DialogType.SignIn)
                        nextDialog = DialogType.SelectStorage;
                }
            }

            // Uses the property, so a deferred load waits for both a signed-in gamer and a device
            // with enough room.
            if (pendingToLoadProfileFromDisk && IsStorageDeviceValid(StorageDevice))
            {
                LoadProfileFromDisk();
            }
        }

        //
        // Methods to handle the state of players and storage devices
        //
        public bool IsStorageDeviceValid(StorageDevice storageDevice)
        {
            // A device needs at least 16384 bytes (1024 * 16) free to count as valid, and this
            // applies to loading as well as saving.
            if (storageDevice == null || !storageDevice.IsConnected || storageDevice.FreeSpace < (1024 * 16))
            {
                return false;
            }

            return true;
        }

        private void UpdateAfterSignInOrOut()		// Update profiles, storage devices, dialog, etc
        {
            if (SignedInGamer != null)
            {
                // The profile is created first, so the load below has a name to build the
                // container and file name from.
                CreatePlayerProfile();

                // Without a device the selector is queued and the load deferred to Update;
                // otherwise the profile is loaded at once.
                if (activeProfile != null && storageDevice == null)
                {
                    nextDialog = DialogType.SelectStorage;
                    pendingToLoadProfileFromDisk = true;
                }
                else
                {
                    LoadProfileFromDisk();
                }
            }
            else
            {
                activeProfile = null;
            }
           
            currentDialog = DialogType.None;
        }

        private void CreatePlayerProfile()
        {
            if (SignedInGamer == null)
            {
                activeProfile = null;
                return;
            }

            // The same gamertag keeps the current profile, so progress already loaded is not
            // replaced by a blank one.
            if (activeProfile != null && activeProfile.Name == SignedInGamer.Gamertag)
                return;

            activeProfile = new PlayerProfile(this, SignedInGamer.Gamertag);
        }

        /// <summary>
        /// Changing the index switches SignedInGamer and with it the profile. The stored device is
        /// kept, and the load happens only if that device is usable.
        /// </summary>
        public virtual void SetActivePlayerIndex(PlayerIndex playerIndex)
        {
            activePlayerIndex = playerIndex;
            CreatePlayerProfile();

            if (IsStorageDeviceValid(StorageDevice))
            {
                LoadProfileFromDisk();
            }
        }

        //
        // Methods to handle profiles from and to disk
        //

        public void LoadProfileFromDisk()
        {
            // Cleared before loading, so a failed load is not retried by Update every frame.
            pendingToLoadProfileFromDisk = false;
            bool succeeded = LoadActivePlayerProfile();
            // A device judged unusable refuses the load; saving then would write a fresh profile
            // over the saved one.
            if (succeeded == false && IsStorageDeviceValid(StorageDevice))
            {
                SaveActivePlayerProfile();
            }
        }

        /// <summary>
        /// The save result is discarded, so a failure gives the caller no sign.
        /// </summary>
        public virtual void SaveToFile()
        {
            if (!IsStorageDeviceValid(StorageDevice))
            {
                return;
            }

            {
                // Save to file if necessary. Will save not only Player Profiles, but also puzzle Saved Games
                bool succeeded = SaveActivePlayerProfile();
            }
       }

        private bool LoadActivePlayerProfile()
        {
            if (!IsStorageDeviceValid(StorageDevice) || activeProfile == null)
            {
                return false;
            }

            bool ret = true;

            StorageContainer storageContainer = storageDevice.OpenContainer(activeProfile.Name);

            string filename = storageContainer.Path + activeProfile.Name + "_Profile.xml";

            StreamReader sr = null;

            try
            {
                sr = new StreamReader(filename);

                XmlReaderSettings readerSettings = new XmlReaderSettings();
                readerSettings.IgnoreComments = true;
                XmlReader xmlReader = XmlReader.Create(sr, readerSettings);

                XmlSerializer serializer = new XmlSerializer(typeof(PlayerProfile));
                // Only an exception, such as a missing file, makes the result false. Content the
                // serializer cannot read as a profile leaves the current profile unchanged and
                // still returns true.
                if (serializer.CanDeserialize(xmlReader))
                {
                    PlayerProfile profile = serializer.Deserialize(xmlReader) as PlayerProfile;
                    if (profile != null)
                    {
                        activeProfile = profile;
                        // The deserialized profile is given this manager again before
                        // CheckAndFixProfile runs on it.
                        activeProfile.Manager = this;
                        activeProfile.CheckAndFixProfile();
                    }
                }
            }
            catch (System.Exception)
            {
                ret = false;
            }

            if (sr != null)
            {
                sr.Close();
            }
            storageContainer.Dispose();

            return ret;
        }

        private bool SaveActivePlayerProfile()
        {
            // Tests the field rather than IsStorageDeviceValid, so callers check connection and
            // space first, as SaveToFile and LoadProfileFromDisk do.
            if (storageDevice == null || activeProfile == null)
            {
                return false;
            }

            StorageContainer storageContainer = storageDevice.OpenContainer(activeProfile.Name);

            string filename = storageContainer.Path + activeProfile.Name + "_Profile.xml";

            StreamWriter output = null;

            try
            {
                output = new StreamWriter(filename);

                XmlSerializer serializer = new XmlSerializer(typeof(PlayerProfile));
                serializer.Serialize(output, activeProfile);
                output.Close();
            }
            catch (System.Exception)
            {
                if (output != null)
                {
                    output.Close();
                }
                storageContainer.Dispose();
                return false;
            }

            storageContainer.Dispose();

            return true;
        }

        //
        // Device selected Event
        //
        public void StorageDeviceSelected(IAsyncResult result)
        {
            // The chosen device replaces the old one, and the profile is reloaded from it before
            // listeners are told the device changed.
            storageDevice = Guide.EndShowStorageDeviceSelector(result);

            LoadProfileFromDisk();

            if (StorageDeviceChangedEvent != null)
                StorageDeviceChangedEvent(this);
        }

        //
        // Sign-in/ Sign out Events
        //
        public void OnSignedIn(Object sender, SignedInEventArgs args)
        {
            // Profile and device state are updated before UserSignedInEvent fires, so handlers see
            // the new gamer's profile.
            UpdateAfterSignInOrOut();

            if (UserSignedInEvent != null)
                UserSignedInEvent(this);
        }

        public void OnSignedOut(Object sender, SignedOutEventArgs args)
        {
            UpdateAfterSignInOrOut();

            if (UserSignedOutEvent != null)
                UserSignedOutEvent(this);
        }

    }
}
