/*
 * Holds the player's music volume, effects volume and full-screen flag, stored as options.xml in
 * an "options" storage container. Volumes are kept on a 0 to 100 scale and forwarded to the audio
 * manager divided by 100 whenever their properties are set. That includes when XmlSerializer fills
 * a loaded instance. LoadFromFile always returns an instance, falling back to the field defaults
 * when nothing can be read.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Audio;
using GUI2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace PuzzleSetupInfo
{
    public class PuzzleWorldOptions
    {
        private bool fullScreen = false;

        /// <summary>
        /// The default 100 reaches the audio manager as 1.0, and 50 would reach it as 0.5.
        /// </summary>
        private float musicVolume = 100;
        private float fxVolume = 100;

        public float MusicVolume
        {
            get
            {
                return musicVolume;
            }
            set
            {
                musicVolume = value;
                GUIAudioManager.Instance.SetMusicVolume(musicVolume / 100);
            }
        }

        public float FXVolume
        {
            get
            {
                return fxVolume;
            }
            set
            {
                fxVolume = value;
                GUIAudioManager.Instance.SetFXVolume(fxVolume / 100);
            }
        }

        public bool FullScreen
        {
            get
            {
                return fullScreen;
            }
            set
            {
                fullScreen = value;
            }
        }

        private PuzzleWorldOptions()
        {
        }

        /// <summary>
        /// Writes the fields directly, so unlike the property setters it does not update the audio
        /// manager.
        /// </summary>
        public void SetDefaults()
        {
            musicVolume = 100;
            fxVolume = 100;
            fullScreen = false;
        }

        /// <summary>
        /// Copies the fields without the setters, so the audio manager keeps its previous volumes
        /// until MusicVolume or FXVolume is set.
        /// </summary>
        public void Set(PuzzleWorldOptions options)
        {
            this.musicVolume = options.musicVolume;
            this.fxVolume = options.fxVolume;
            this.fullScreen = options.fullScreen;
        }

        //
        // Save - Load
        //

        public static void SaveToFile(PuzzleWorldOptions options, StorageDevice device)
        {
            // With no device, or a removed one, the options are simply not saved.
            if (device == null || !device.IsConnected)
            {
                return;
            }

            StorageContainer storageContainer = null;
            StreamWriter output = null;

            try
            {
                storageContainer = device.OpenContainer("options");
                string filename = storageContainer.Path + "options.xml";

                output = new StreamWriter(filename);

                XmlSerializer serializer = new XmlSerializer(typeof(PuzzleWorldOptions));
                serializer.Serialize(output, options);
                output.Close();
                storageContainer.Dispose();
            }
            catch (System.Exception)
            {
                // Any failure is swallowed once the writer and container are released, and the
                // caller gets no sign that the save failed.
                if (output != null)
                {
                    output.Close();
                }
                if (storageContainer != null)
                {
                    storageContainer.Dispose();
                }
            }
        }

        public static PuzzleWorldOptions LoadFromFile(StorageDevice device)
        {
            PuzzleWorldOptions ret = null;

            if (device != null)
            {
                StorageContainer storageContainer = null;
                StreamReader sr = null;
                try
                {
                    storageContainer = device.OpenContainer("options");

                    string filename = storageContainer.Path + "options.xml";
                    sr = new StreamReader(filename);

                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.IgnoreComments = true;
                    XmlReader xmlReader = XmlReader.Create(sr, readerSettings);

                    XmlSerializer serializer = new XmlSerializer(typeof(PuzzleWorldOptions));
                    // A document whose root is not a serialized options object is skipped, leaving
                    // ret null.
                    if (serializer.CanDeserialize(xmlReader))
                    {
                        PuzzleWorldOptions options = serializer.Deserialize(xmlReader) as PuzzleWorldOptions;
                        if (options != null)
                        {
                            ret = options;
                        }
                    }
                }
                catch (System.Exception)
                {
                    ret = null;
                }

                if (sr != null)
                {
                    sr.Close();
                }
                if (storageContainer != null)
                {
                    storageContainer.Dispose();
                }
            }

            // A fresh instance carries the field defaults: both volumes at 100 and full screen
            // off.
            if (ret == null)
                ret = new PuzzleWorldOptions();

            return ret;

        }
    }
}
