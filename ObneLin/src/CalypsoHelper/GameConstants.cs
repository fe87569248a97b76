/*
 * Holds the engine-wide settings (screen size, menu layout, message and debug text placement,
 * player-facing strings) in one shared object reached through Instance(). On first use, Instance()
 * builds a default object and runs Init, which derives MessageY and DebugTextYPosition from
 * ScreenHeight. Load replaces the shared object with one deserialized from the title location as a
 * caller-chosen derived type, and Save writes the current object back. Because Load and
 * SetInstance swap the reference without running Init, any reference taken from Instance() earlier
 * keeps pointing at the old values.
 */
using System;
using System.Linq;

using ObneLin;
using ObneLin.GameStateManagement;
using System.IO.IsolatedStorage;
using CalypsoHelper;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace CalypsoHelper
{
    [XmlType(TypeName = "ObneLin.GameConstants")]
    public class GameConstants
    {
        public const String WindowBackgroundImage = "Textures/roundCorners";
        /// <summary>
        /// Text for unavailable options
        /// </summary>
        public const String UnavailableOptionText = "You must sign in to a profile and \nrestart the title to save or load data.";
        public const String TrialModeSecondaryText = "Only available in\nthe full version.";
        public const String TrialModePromptText = "Sign in to an Xbox LIVE profile to purchase the full version.";

        public const String SignInChangeDetected = "A profile sign-in change has been detected on \nthe lead controller.  \nYou will now be returned to the title screen.";
        #region Variables
        /// <summary>
        /// Shared object returned by Instance(); it stays null until Instance(), SetInstance or a
        /// successful Load assigns it.
        /// </summary>
        protected static GameConstants instance;
        public string GameTitleName = "*Your Game Name Here";
        public string SaveGameContainerName = "ObneLin Game";

        public string TitleLocationSubfolder;

        public string gameLogoFileName;

        public float DisplayScale = 1;
        public int ScreenWidth = 1920;
        public int ScreenHeight = 1080;
        public int ActualScreenWidth = 1920;
        public int ActualScreenHeight = 1080;

        public bool FullScreen;
        public bool ScreenForceFourByThree;
        public bool ScreenLetterbox;
        public float CameraHeight = 30000;

        public int DebugTextX = 0;
        /// <summary>
        /// The -1 is replaced by Init with a quarter of ScreenHeight, so 1080 gives 270.
        /// </summary>
        public int DebugTextYPosition = -1;
        public int DebugTextYSpacing = 20;
        public Color DebugTextColor = Color.White;
        /// <summary>
        /// Static fields such as this one, leadController and IsSignedIn are not written by
        /// XmlSerializer, so Load and Save never carry them.
        /// </summary>
        public static bool displayDebugText;
        
        /// <summary>
        /// Variable to store the first player to sign in. 
        /// </summary>
        public static PlayerIndex leadController;
        public bool PurchaseDetected;

        public bool Booted;

        public int MessageBufferSize = 3;
        public int MessageDisplayTime = 2000;
        /// <summary>
        /// The -1 is replaced by Init with 80% of ScreenHeight, so 1080 gives 864.
        /// </summary>
        public int MessageY = -1;
        public int MessageX = 192;

        public int MenuTitleXPos = 400;
        public int MenuTitleYPos = 200;
        public int MenuX = 440;
        public int MenuY = 220;
        public int MenuOptionSpacing = 30;

        public String MenuFont = "Fonts/menufont";

        public bool ClearScreensOnEnterLobby;

        public string SellScreen;
        public string TrailerFile;

        public int MinStorageBytes = 0;
        public string ContinueWithoutSavingText = "No storage device selected.  \nAre you sure you want to continue without saving?";

        public bool DisplayFileSize = true;
        #endregion
        #region Getters/Setters

        public float MenuSecondaryTextOffset
        {
            get
            {
                // Recomputed on every read from Functions.PercentOfWidth(0.15). Because the
                // property is get-only, XmlSerializer skips it and it is never stored in the saved
                // file.
                return Functions.PercentOfWidth(0.15);
            }
        }
        public static bool IsSignedIn = true;
        #endregion

        /// <summary>
        /// Protected, so callers obtain the object through Instance() or through a subclass passed
        /// to SetInstance or Load.
        /// </summary>
        protected GameConstants()
        {
        }

        /// <summary>
        /// Init is not run here, so MessageY and DebugTextYPosition keep whatever values the given
        /// object already holds.
        /// </summary>
        public static void SetInstance(GameConstants instance)
        {
            GameConstants.instance = instance;
        }

        public static GameConstants Instance()
        {
            // Lazy creation happens only while nothing has been assigned yet; a later Load still
            // replaces the object made here.
            if (instance == null)
            {
                instance = new GameConstants();
                instance.Init();
            }

            return instance;
        }

        public void Init()
        {
            SetSuggestedMessageY();
            SetSuggestedDebugTextYPosition();
        }

        /// <summary>
        /// Writes to the shared instance rather than to this object, using the shared instance's
        /// ScreenHeight.
        /// </summary>
        public void SetSuggestedMessageY()
        {
            instance.MessageY = (int)(0.8 * instance.ScreenHeight);
        }
        public void SetSuggestedDebugTextYPosition()
        {
            instance.DebugTextYPosition = instance.ScreenHeight / 4;
        }
        #region Static methods
            /// <summary>
            /// Loads the constants from game storage.
            /// </summary>
            /// <param name="fileName"> The name of the file to be loaded.</param>
            /// <returns> A value indicating whether or not the loading succeeded (i.e. the file passed existed in game storage).</returns>
            public static bool Load(string fileName, Type derivedType)
            {
                // A null result leaves the current instance untouched and reports false. A
                // non-null object that is not a GameConstants makes the cast throw.
                object save = FileManager.LoadFromTitleLocation(fileName, derivedType);
                if (save != null)
                {
                    instance = (GameConstants)save;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Saves the constants to game storage.
            /// </summary>
            /// <param name="fileName"> The name of the file in which to save the constants.</param>
            public static void Save(string fileName)
            {
                // Serializes whatever object Instance(), SetInstance or Load last installed.
                FileManager.SaveToTitleLocation(fileName, instance);
            }
        #endregion

        public void MakeDebugTextTitleSafe()
        {
            // Replaces the position set by Init with a 2% margin, so 1920x1080 gives (38, 21).
            DebugTextX = (int)(0.02 * ScreenWidth);
            DebugTextYPosition = (int)(0.02 * ScreenHeight);
        }


        #region Events
        #endregion
    }
}
