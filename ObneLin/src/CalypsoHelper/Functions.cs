using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace CalypsoHelper
{
    /// <summary>
    /// A class for defining static functions that
    /// might be of us in any part of the program.
    /// </summary>
    public class Functions
    {
        /// <summary>
        /// A Random object for use with the Functions class.
        /// </summary>
        static Random random = new Random();

        /// <summary>
        /// Returns a value from 0 up to maxValue - 1, drawn from the one shared Random instance.
        /// </summary>
        public static int GetRandom(int maxValue)
        {
            return random.Next(maxValue);
        }

        // Stock the last ten signin/signout times
        private const int SignInChangeListSize = 10;

        /// <summary>
        /// Both queues act as rolling windows: each one holds at most SignInChangeListSize entries,
        /// and the oldest entry is dropped first.
        /// </summary>
        private static Queue<TimeSpan> signInsList = new Queue<TimeSpan>(SignInChangeListSize);
        private static Queue<TimeSpan> signOutsList = new Queue<TimeSpan>(SignInChangeListSize);

        /// <summary>
        /// The dequeue has to happen before the enqueue, or the queue would grow past its cap. For
        /// example, with ten times already stored, adding an eleventh drops the first one.
        /// </summary>
        public static void AddSignInTime(TimeSpan signInTime)
        {
            if (signInsList.Count == SignInChangeListSize)
            {
                signInsList.Dequeue();
            }

            signInsList.Enqueue(signInTime);
        }

        public static void AddSignOutTime(TimeSpan signOutTime)
        {
            if (signOutsList.Count == SignInChangeListSize)
            {
                signOutsList.Dequeue();
            }

            signOutsList.Enqueue(signOutTime);
        }

        /// <summary>
        /// Prepending each time reverses the queue order, so the most recent sign-in comes first.
        /// Every entry, including the last, is followed by ", ". An empty queue gives an empty
        /// string.
        /// </summary>
        public static string LastSignIn()
        {
            string times="";
            foreach (TimeSpan span in signInsList)
            {
                times = span.ToString() + ", " + times;
            }

            return times;
        }

        public static string LastSignOut()
        {
            string times = "";
            foreach (TimeSpan span in signOutsList)
            {
                times = span.ToString() + ", " + times;
            }

            return times;
        }

        /// <summary>
        /// Every gamer, including the last, is followed by ", ". With nobody signed in the result
        /// is an empty string.
        /// </summary>
        public static string SignedInGamerList()
        {
            string gamerText = "";
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamerText += gamer.ToString() + ", ";
            }

            return gamerText;
        }

        /// <summary>
        /// Returns false without showing anything when no gamer holds this controller or the gamer
        /// cannot buy content.
        /// </summary>
        public static bool MakeMarketplaceOffer(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = SignedInGamerAt(playerIndex);

            if ((gamer != null) && (gamer.Privileges.AllowPurchaseContent))
            {
                Guide.ShowMarketplace(playerIndex);
                return true;
            }

            return false;
        }

        /// <summary>
        /// When no gamer is signed in on that controller, this falls back to a label such as
        /// "Player One", built from the enum name.
        /// </summary>
        public static string GetGamertag(PlayerIndex playerIndex)
        {
            string tag = null;
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                if (Gamer.SignedInGamers[i].PlayerIndex == playerIndex)
                {
                    tag = Gamer.SignedInGamers[i].Gamertag;
                    break;
                }
            }

            return (tag != null) ? tag : "Player " + playerIndex.ToString();
        }

        /// <summary>
        /// Returns null when no signed-in gamer uses this controller. Callers must check for null
        /// before using the result.
        /// </summary>
        public static SignedInGamer SignedInGamerAt(PlayerIndex playerIndex)
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == playerIndex)
                {
                    return gamer;
                }
            }

            return null;
        }

        public static bool CheckIfSignedIn(PlayerIndex playerIndex)
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == playerIndex)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the lead controller's gamer gets the presence. The call does nothing if that gamer
        /// is not signed in.
        /// </summary>
        public static void SetRichPresence(GamerPresenceMode presenceMode)
        {
            SignedInGamer gamer = SignedInGamerAt(GameConstants.leadController);

            if (gamer != null)
            {
                gamer.Presence.PresenceMode = presenceMode;
            }
        }

        // Helper function to dig up the AvatarDescription for the given signed in gamer.
        public static AvatarDescription TryToLoadUserAvatar()
        {
            AvatarDescription avatarDescription;

            // Read the avatar properties if we are signed in.
            if (GameConstants.IsSignedIn)
            {
                // SignedInGamers is indexed here by the lead controller's PlayerIndex, not by its
                // position in the list. This relies on IsSignedIn implying that the indexer finds
                // that gamer.
                IAsyncResult asyncResult = AvatarDescription.BeginGetFromGamer(Gamer.SignedInGamers[GameConstants.leadController], null, null);

                // Blocking wait for the read to complete.
                asyncResult.AsyncWaitHandle.WaitOne();

                // This call blocks the calling thread until the avatar read finishes, so it stalls
                // a frame if it is called from Update or Draw.
                avatarDescription = AvatarDescription.EndGetFromGamer(asyncResult);

                // Clean up the AsyncWaitHandle.
                asyncResult.AsyncWaitHandle.Close();

                // The GetAvatar API may return an invalid description (e.g. if the user
                // does not have an avatar, or it failed to download). So we need to do an
                // extra check here, and fall back to using a default avatar in that case.
                if (!avatarDescription.IsValid)
                {
                    avatarDescription = AvatarDescription.CreateRandom();
                }
            }
            else
            {
                // The user is not signed in, so use a random visual appearance.
                avatarDescription = AvatarDescription.CreateRandom();
            }

            return avatarDescription;
        }

        // Helper to calculate which bones are influenced by the given avatar bone:
        // the bone itself and every bone whose parent is influenced.
        public static List<int> FindInfluencedBones(AvatarBone avatarBone, ReadOnlyCollection<int> parentBones)
        {
            List<int> influencedList = new List<int>();

            // A bone is influenced by itself.
            influencedList.Add((int)avatarBone);

            // The scan starts just after the given bone and moves forward. It depends on every
            // parent index being lower than its child's index, so that a child is tested only
            // after its parent has been decided.
            for (int index = influencedList[0] + 1; index < parentBones.Count; index++)
            {
                // If our parent was influenced, we must be influenced too.
                if (influencedList.Contains(parentBones[index]))
                {
                    influencedList.Add(index);
                }
            }

            return influencedList;
        }

        public static bool IsGamePad(PlayerIndex playerIndex)
        {
            return GamePad.GetCapabilities(playerIndex).GamePadType == GamePadType.GamePad;
        }

        /// <summary>
        /// Both drum kit types report DrawKit as DrumKit. Whether LeftStick reads as pressed is
        /// what separates them: not pressed means this kind.
        /// </summary>
        public static bool IsRockBandDrumKit(PlayerIndex playerIndex)
        {
            if (GamePad.GetCapabilities(playerIndex).GamePadType == GamePadType.DrumKit)
            {
                if (GamePad.GetState(playerIndex).IsButtonDown(Buttons.LeftStick))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This is the mirror of IsRockBandDrumKit: a DrumKit that reads LeftStick as pressed.
        /// </summary>
        public static bool IsGuitarHeroDrumKit(PlayerIndex playerIndex)
        {
            if (GamePad.GetCapabilities(playerIndex).GamePadType == GamePadType.DrumKit)
            {
                if (GamePad.GetState(playerIndex).IsButtonDown(Buttons.LeftStick))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        #region DebugText
        public static void ToggleDebugText()
        {
            GameConstants.displayDebugText = !GameConstants.displayDebugText;
            if (GameConstants.displayDebugText)
            {
                Text.DisplayMessage("Debug Text ON");
            }
            else
            {
                Text.DisplayMessage("Debug Text OFF");
            }
        }
        #endregion

        /// <summary>
        /// Returns the number of items in the enum it passes
        /// </summary>
        public static int GetEnumLength<Type>()
        {
            // This counts the public static fields, which for an enum are exactly its members.
            // Members that share the same value are each counted.
            return typeof(Type).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).Length;
        }

        /// <summary>
        /// Parses the value into the enum it passes, ignoring case.
        /// Returns the default value if it can't be parsed.
        /// </summary>
        public static Type EnumTryParse<Type>(string value)
        {
            // Any failure to parse gives default(Type): a null value, an unknown name, or a type
            // that is not an enum. For an enum the default is its zero value, even when no member
            // has zero.
            try
            {
                return (Type)Enum.Parse(typeof(Type), value, true);
            }
            catch
            {
                return default(Type);
            }
        }

        /// <summary>
        /// Returns an Array of the values of each item in the enum
        /// it passes, indexed by their numeric value.
        /// </summary>
        public static Type[] GetEnumValues<Type>()
        {
            System.Reflection.FieldInfo[] fields =
                typeof(Type).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

            Type[] values = new Type[fields.Length];

            foreach (var field in fields)
            {
                // Each value is stored at its numeric value as the index, so the enum must have
                // values 0..n-1 with no gaps. A value that is negative or n or above throws
                // IndexOutOfRangeException. The (int) cast also throws for an enum whose
                // underlying type is not int.
                values[(int)field.GetValue(0)] = (Type)field.GetValue(typeof(Type));
            }

            return values;
        }

        public static object CreateInstance(System.Type t, params object[] args)
        {
            System.Type[] argTypes = new System.Type[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // A null argument gives a null type, and GetConstructor throws
                // ArgumentNullException for that. So every argument must be non-null.
                argTypes[i] = (args[i] != null) ? args[i].GetType() : null;
            }

            // The match is made on the exact runtime types, so a constructor declared with a base
            // type or an interface parameter may not be found.
            System.Reflection.ConstructorInfo con = t.GetConstructor(argTypes);
            if (con == null)
            {
                throw new MissingMethodException();
            }
            else
            {
                return con.Invoke(args);
            }
        }

        /// <summary>
        /// When nothing matches, this returns default(T), which is null or zero. For a value type
        /// that cannot be told apart from a match equal to the default.
        /// </summary>
        public static T Find<T>(IList<T> list, Predicate<T> match)
        {
            foreach (T value in list)
            {
                if (match(value))
                {
                    return value;
                }
            }

            return default(T);
        }

        public static int CenterX
        {
            get
            {
                return GameConstants.Instance().ActualScreenWidth / 2;
            }
        }

        public static int CenterY
        {
            get
            {
                return GameConstants.Instance().ActualScreenHeight / 2;
            }
        }

        public static Vector2 ScreenCenter
        {
            get
            {
                return new Vector2(CenterX, CenterY);
            }
        }

        /// <summary>
        /// Returns the X as a percentage of the ScreenWidth
        /// </summary>
        public static int PercentOfWidth(float percent)
        {
            // ScreenWidth and ScreenHeight can differ from the ActualScreen sizes. Use the Actual
            // variants for real pixel positions. For example, 0.25 with a width of 1280 gives 320,
            // and fractions are truncated.
            return (int)(percent * GameConstants.Instance().ScreenWidth);
        }

        /// <summary>
        /// Returns the X as a percentage of the ScreenWidth
        /// </summary>
        public static int PercentOfWidth(double percent)
        {
            return (int)(percent * GameConstants.Instance().ScreenWidth);
        }

        /// <summary>
        /// Returns the X as a percentage of the ActualScreenWidth
        /// </summary>
        public static int PercentOfActualWidth(double percent)
        {
            return (int)(percent * GameConstants.Instance().ActualScreenWidth);
        }

        /// <summary>
        /// Returns the Y as a percentage of the ScreenHeight
        /// </summary>
        public static int PercentOfHeight(float percent)
        {
            return (int)(percent * GameConstants.Instance().ScreenHeight);
        }

        /// <summary>
        /// Returns the Y as a percentage of the ScreenHeight
        /// </summary>
        public static int PercentOfHeight(double percent)
        {
            return (int)(percent * GameConstants.Instance().ScreenHeight);
        }

        /// <summary>
        /// Returns the Y as a percentage of the ActualScreenHeight
        /// </summary>
        public static int PercentOfActualHeight(double percent)
        {
            return (int)(percent * GameConstants.Instance().ActualScreenHeight);
        }

        /// <summary>
        /// The title-safe area is the middle 80% of the actual screen, with a 10% margin on each
        /// side. For example, 1280x720 gives (128, 72, 1024, 576).
        /// </summary>
        public static int TitleSafeX
        {
            get
            {
                return (int)(GameConstants.Instance().ActualScreenWidth * 0.1);
            }
        }

        public static int TitleSafeY
        {
            get
            {
                return (int)(GameConstants.Instance().ActualScreenHeight * 0.1);
            }
        }

        public static int TitleSafeWidth
        {
            get
            {
                return PercentOfActualWidth(.8);
            }
        }

        public static int TitleSafeHeight
        {
            get
            {
                return PercentOfActualHeight(.8);
            }
        }

        public static Rectangle TitleSafeRectangle
        {
            get
            {
                return new Rectangle(TitleSafeX, TitleSafeY, TitleSafeWidth, TitleSafeHeight);
            }
        }

        /// <summary>
        /// Returns a shimmering color whose brightness oscillates at 1 Hz.
        /// </summary>
        public static Color Shimmer(GameTime gameTime)
        {
            return Shimmer(gameTime, 1000);
        }

        /// <summary>
        /// Returns a cycling color whose brightness oscillates over the given cycle time.
        /// </summary>
        public static Color Shimmer(GameTime gameTime, int cycleTime)
        {
            // The phase restarts every cycleTime milliseconds, and sin(t*pi/cycleTime) covers half
            // a wave in that time, so brightness rises from 0.6 to 1.0 and back once a cycle.
            float time = (float)(gameTime.TotalGameTime.TotalMilliseconds % cycleTime);
            float brightness = .6f + 0.4f * (float)Math.Sin(time * Math.PI / cycleTime);

            return new Color(brightness, brightness, brightness, 1);
        }

        /// <summary>
        /// Returns a graphics effect that makes something pulsate in size.
        /// </summary>
        public static float Pulsate(GameTime gameTime)
        {
            double time = gameTime.TotalGameTime.TotalSeconds;
            // Sin lies in -1..1, so pulsate is 0..2 and the result is a scale of 1.0 to 1.1. It
            // repeats about every 1.05 seconds (2*pi/6).
            float pulsate = (float)Math.Sin(time * 6) + 1;

            return 1 + (pulsate * 0.05f);
        }

        public static Color Color(Color color, float alpha)
        {
            // The alpha is expected in 0..1, so 0.5 gives 127. Values outside that range wrap
            // around when cast to a byte instead of being clamped.
            byte newAlpha = (byte)(alpha * 255);

            return new Color(color.R, color.G, color.B, newAlpha);
        }

        public static Color Color(Color color, byte alpha)
        {
            return new Color(color.R, color.G, color.B, alpha);
        }

        /// <summary>
        /// Gets a storage container using the game's container name
        /// </summary>
        /// <param name="storageDevice">Parent device container</param>
        /// <returns>A StorageContainer</returns>
        public static StorageContainer OpenContainer(StorageDevice storageDevice)
        {
            return OpenContainer(storageDevice, GameConstants.Instance().SaveGameContainerName);
        }

        /// <summary>
        /// Gets a storage container using the given name
        /// </summary>
        /// <param name="storageDevice">Parent device container</param>
        /// <param name="fileName">File name</param>
        /// <returns>A StorageContainer</returns>
        public static StorageContainer OpenContainer(StorageDevice storageDevice, string fileName)
        {
            // This blocks until the container opens. The caller owns the returned container and
            // must dispose it.
            IAsyncResult result = storageDevice.BeginOpenContainer(fileName, null, null);

            result.AsyncWaitHandle.WaitOne();

            StorageContainer container = storageDevice.EndOpenContainer(result);
            result.AsyncWaitHandle.Close();

            return container;
        }

        /// <summary>
        /// Returns an empty suffix only for exactly one item. Zero items still give "s".
        /// </summary>
        public static string Pluralizer<T>(List<T> list)
        {
            if (list.Count == 1)
            {
                return string.Empty;
            }
            else
            {
                return "s";
            }
        }

        public static string StripHtml(string text)
        {
            // Only these exact lower-case tags are handled. The <br> tag becomes a newline, and
            // any other markup is left in place.
            return text.Replace("<br>", "\n")
                .Replace("<i>", "")
                .Replace("<b>", "")
                .Replace("</i>", "")
                .Replace("</b>", "")
                .Replace("<big>", "")
                .Replace("</big>", "")
                .Replace("<center>", "")
                .Replace("</center>", "");
        }

        /// <summary>
        /// Wrap the text to fit within the max line width at the current font size
        /// </summary>
        /// <returns>The wrapped text</returns>
        public static string WrapText(SpriteFont spriteFont, string text, float maxLineWidth, float scale, bool preserveLineBreaks)
        {  
            // The line-break markers are kept attached to the end of the word before them, so that
            // the loop below can spot words that end a line.
            if (!preserveLineBreaks)
            {
                // normalize line breaks to space characters
                text = text.Replace("\n", " ").Replace("<br>", "<br> ");
                text = text.TrimEnd();
            }
            else
            {
                // ensure the line break characters stay exactly in place
                text = text.Replace("\n", "\n ");
            }

            // Runs of spaces make empty words. These measure zero width but still add a space to
            // the line.
            string[] words = text.Split(new[] { ' ' });
 
            StringBuilder sb = new StringBuilder();
            float lineWidth = 0f;
            float spaceWidth = spriteFont.MeasureString(" ").X;

            foreach (string word in words)
            {
                // Only the visible text is measured, so tags do not count toward the width. The
                // word is still appended with its tags.
                Vector2 size = spriteFont.MeasureString(StripHtml(word));

                // A line that is empty always takes the next word, even if that word alone is
                // wider than maxLineWidth. This stops an endless loop of empty lines. The scale is
                // applied to the measured width before comparing it with maxLineWidth.
                if (scale * (lineWidth + size.X) < maxLineWidth || lineWidth == 0)
                {
                    if (word.EndsWith("\n") || word.EndsWith("<br>"))
                    {
                        sb.Append(word);
                        lineWidth = 0;
                    }
                    else
                    {
                        sb.Append(word + " ");
                        lineWidth += size.X + spaceWidth;
                    }
                }
                else
                {
                    if (word.Contains("\n") || word.Contains("<br>"))
                    {
                        sb.Append("\n" + word);
                        lineWidth = 0;
                    }
                    else
                    {
                        sb.Append("\n" + word + " ");
                        lineWidth = size.X + spaceWidth;
                    }
                }
            }

            return sb.ToString();
        }
    }
}
