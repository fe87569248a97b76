using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using CalypsoHelper;

namespace SaveLoad
{
    /// <summary>
    /// Object containing all the save-load data for each individual save file.
    /// </summary>
    public class SaveGameDescription
    {
        #region Fields and Methods
        /// <summary>
        /// Name of the file the data is saved to.
        /// </summary>
        public string FileName;
        /// <summary>
        /// Name of the chapter that is displayed on the save select screen.
        /// </summary>
        public string ChapterName;
        /// <summary>
        /// Description of the game (not necesary).  Appears onscreen.
        /// </summary>
        public string Description;
        /// <summary>
        /// File size of the save.
        /// </summary>
        public string FileSize;
        /// <summary>
        /// Time the save was last written.
        /// </summary>
        public DateTime Timestamp;
        #endregion
    }
}
