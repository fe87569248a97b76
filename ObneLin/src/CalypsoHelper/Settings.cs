#region Using Statements
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices; 
#endregion

using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;

namespace CalypsoHelper
{
    /// <summary>
    /// Custom data class for manging custom user game settings.  Built for PC, low convenience member methods provided, but done in a way where they can be overriden.
    /// 
    /// To use, declare your settings class extending this class, in a new file.  You must declare the same static object, but it can be any type, or not statically intialized.
    /// The settings object itself can have some management functions of it's own.  Use the load, save and restoreDefaults functions to manage the static options object.
    /// 
    /// To Add a new Option:
    /// 
    /// In your SettingXML.cs file, add custom member variable.  Something like:
    /// 
    /// public bool myDefaulOption = true;
    /// 
    /// That's it.  Your settings file should load/save match and load based on it's file name.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// The file name is static and is shared by every Settings instance and subclass.
        /// </summary>
        public static string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        protected static string fileName = "settings.xml";

        public static string saveString = "Save successful";
        
        //declare your static instance like this
        protected static Settings instance;
        public static Settings Instance
        {
            get
            {
                // A lazily created base instance; subclasses must assign instance themselves to
                // get their own type.
                if (instance == null)
                {
                    instance = new Settings();
                }
                return instance;
            }
        }

        /// <summary>
        /// Set up some default values.  Has no effect on disk unless save is called.
        /// </summary>
        public virtual void RestoreDefaults()
        {
            // This also resets the shared static file name, not just this object's values.
            fileName = "settings.xml";
            // The widescreen value is read from the default graphics adapter at the moment of the
            // call.
            widescreen = GraphicsAdapter.DefaultAdapter.IsWideScreen;
            autosave = true;
        }

        public System.Nullable<bool> widescreen = null;
        public bool autosave = true;

        protected Settings()
        {
            //set up defaults here in your overriden protected constructor
        }

        public virtual bool Load()
        {
            //bool to see if we found the data
            bool returnVal=false;

            // The file is deserialized as the runtime type, so a subclass loads its own fields.
            object o = FileManager.LoadFile(fileName, this.GetType());
            if (o != null)
            {
                // A successful load replaces the static instance; the object Load was called on is
                // not changed.
                instance = (Settings)o;
                returnVal = true;
            }

            return returnVal;
        }

        //This method represents the method that gets called after we select a storage device.
        private void OnSaveResultSilent(StorageDevice storageDevice)
        {
            // This saves the static instance, not this object, and the result is discarded.
            FileManager.SaveFile(fileName, instance);
        }

        //This method represents the method that gets called after we select a storage device.
        //StorageContainers can be a resource consuming opperation so you should hold off 
        //opening a storage container until you really need one.
        private void OnSaveResult(StorageDevice storageDevice)
        {
            bool savedGame = FileManager.SaveFile(fileName, instance);
            if (savedGame)
            {
                Text.DisplayMessage(saveString);
            }
            else
            {
                Text.DisplayMessage("Save aborted.");
            }
        }

        /// <summary>
        /// Allows you to suppress the ability to be promted for a notice.  Be sure these is some port information about if the save succeeded or failed somewhere.
        /// </summary>
        /// <param name="silent"></param>
        /// <returns></returns>
        public bool Save(bool silent)
        {
            if (silent)
            {
                // The return value reports whether the storage device request started; the save
                // itself finishes later in the callback.
                return FileManager.GetStorageDevice(OnSaveResultSilent, false);
            }
            else
            {
                return FileManager.GetStorageDevice(OnSaveResult, false);
            }
        }

        /// <summary>
        /// Saves using the non-silent method by default
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            return Save(false);
        }
    }
}
