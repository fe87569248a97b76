// Stands in for XNA 4.0's Microsoft.Xna.Framework.GamerServices profile, Guide and trial services
// (Xbox LIVE), which MonoGame lacks. Signing in gives a local profile named after the OS user (no
// credentials, no network). The title always runs as a trial: only a test may flip
// Guide.SimulatedFullVersion, and the marketplace never completes a purchase. Guide dialogs have no
// UI here and complete at once. Environment variables (read at each call):
//   XNA_SIGNIN_NONE=1|true      the sign-in dialog is cancelled, nobody signs in
//   XNA_KEYBOARD_CANCEL=1|true  the on-screen keyboard is cancelled, EndShowKeyboardInput gives null
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework;
using XnaStandIns;

namespace Microsoft.Xna.Framework.GamerServices
{
    // Raises the sign-in/sign-out events queued from any thread during its Update, so they surface
    // on the game thread. While none exists the events are raised at once, on the signing thread.
    public class GamerServicesComponent : GameComponent
    {
        static volatile GamerServicesComponent current;

        internal static bool Exists => current != null;

        public GamerServicesComponent(Game game)
            : base(game)
        {
            current = this;
        }

        public override void Update(GameTime gameTime)
        {
            SignedInGamer.RaisePendingEvents();
            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            if (current == this)
            {
                current = null;
            }
            base.Dispose(disposing);
        }
    }

    public static class Guide
    {
        // Test hook: the only way to leave trial mode. Nothing public, no setting, no date sets it.
        internal static bool SimulatedFullVersion;
        // Test hooks: how often the marketplace offer was shown, and to whom last.
        internal static int MarketplaceShownCount;
        internal static PlayerIndex? LastMarketplacePlayer;
        // Test hook: the keyboard is cancelled (as XNA_KEYBOARD_CANCEL does).
        internal static bool SimulateKeyboardCancel;

        const string KeyboardOperation = "ShowKeyboardInput";
        static int dialogsShown;

        public static bool IsTrialMode => !SimulatedFullVersion;

        // True only while a stand-in dialog is running; they complete at once, so normally false.
        public static bool IsVisible => Volatile.Read(ref dialogsShown) > 0;

        // Signs a local profile in on the first controller without one, unless XNA_SIGNIN_NONE
        // cancels. onlineOnly is moot: local profiles here may play online sessions.
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (paneCount != 1 && paneCount != 2 && paneCount != 4)
            {
                throw new ArgumentOutOfRangeException(nameof(paneCount), "paneCount must be 1, 2 or 4.");
            }
            SignedInGamer gamer = null;
            Interlocked.Increment(ref dialogsShown);
            try
            {
                if (!EnvironmentFlag.IsSet("XNA_SIGNIN_NONE"))
                {
                    gamer = SignedInGamer.AddToFirstFreeController();
                }
            }
            finally
            {
                Interlocked.Decrement(ref dialogsShown);
            }
            if (gamer != null)
            {
                SignedInGamer.PostSignedIn(gamer);
            }
        }

        // The marketplace stand-in only records that the offer was shown; no purchase ever completes.
        public static void ShowMarketplace(PlayerIndex player)
        {
            LastMarketplacePlayer = player;
            Interlocked.Increment(ref MarketplaceShownCount);
        }

        // No keyboard UI: completes at once with defaultText (or null when cancelled), invoking
        // callback synchronously on the calling thread.
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            string text;
            Interlocked.Increment(ref dialogsShown);
            try
            {
                bool cancelled = SimulateKeyboardCancel || EnvironmentFlag.IsSet("XNA_KEYBOARD_CANCEL");
                text = cancelled ? null : (defaultText ?? string.Empty);
            }
            finally
            {
                Interlocked.Decrement(ref dialogsShown);
            }
            return CompletedAsyncResult.Complete(KeyboardOperation, text, null, callback, state);
        }

        // The entered text, or null when the keyboard was cancelled.
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return CompletedAsyncResult.End<string>(result, KeyboardOperation);
        }
    }

    public abstract class Gamer
    {
        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public static SignedInGamerCollection SignedInGamers => SignedInGamer.Snapshot;

        public string Gamertag { get; }

        public override string ToString() => Gamertag;
    }

    // An immutable snapshot, in controller order; sign-in changes publish a new one.
    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        // The gamer on that controller, or null.
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                    {
                        return gamer;
                    }
                }
                return null;
            }
        }
    }

    public class SignedInGamer : Gamer
    {
        static readonly object sync = new object();
        static volatile SignedInGamerCollection snapshot = new SignedInGamerCollection(new SignedInGamer[0]);
        static readonly ConcurrentQueue<Action> pendingEvents = new ConcurrentQueue<Action>();

        internal SignedInGamer(PlayerIndex playerIndex, string gamertag, GamerPrivileges privileges, bool isGuest)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
            Privileges = privileges;
            IsGuest = isGuest;
        }

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex { get; }
        public GamerPrivileges Privileges { get; }
        public GamerPresence Presence { get; } = new GamerPresence();
        public bool IsGuest { get; }

        internal static SignedInGamerCollection Snapshot => snapshot;

        // Test hook: signs a profile in on a given controller (e.g. one without online privileges).
        internal static SignedInGamer SignIn(PlayerIndex playerIndex, string gamertag,
            bool allowOnlineSessions = true, bool allowPurchaseContent = true, bool isGuest = false)
        {
            var gamer = new SignedInGamer(playerIndex, gamertag,
                new GamerPrivileges(allowOnlineSessions, allowPurchaseContent), isGuest);
            lock (sync)
            {
                if (snapshot[playerIndex] != null)
                {
                    throw new InvalidOperationException("A profile is already signed in on controller " + playerIndex + ".");
                }
                Publish(gamer, null);
            }
            PostSignedIn(gamer);
            return gamer;
        }

        // Test hook: signs out the profile on that controller; false when there was none.
        internal static bool SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer;
            lock (sync)
            {
                gamer = snapshot[playerIndex];
                if (gamer == null)
                {
                    return false;
                }
                Publish(null, gamer);
            }
            PostSignedOut(gamer);
            return true;
        }

        // Test hook: signs everybody out.
        internal static void SignOutAll()
        {
            foreach (SignedInGamer gamer in snapshot)
            {
                SignOut(gamer.PlayerIndex);
            }
        }

        // Used by Guide.ShowSignIn: a local profile on the first free controller, or null if all are taken.
        internal static SignedInGamer AddToFirstFreeController()
        {
            lock (sync)
            {
                for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                {
                    if (snapshot[index] == null)
                    {
                        var gamer = new SignedInGamer(index, LocalGamertag(index), new GamerPrivileges(true, true), false);
                        Publish(gamer, null);
                        return gamer;
                    }
                }
            }
            return null;
        }

        // The OS user name ("Player2" etc. if there is none); made unique among the signed-in tags.
        static string LocalGamertag(PlayerIndex index)
        {
            string name = Environment.UserName;
            string number = ((int)index + 1).ToString();
            if (string.IsNullOrWhiteSpace(name))
            {
                return "Player" + number;
            }
            foreach (SignedInGamer other in snapshot)
            {
                if (string.Equals(other.Gamertag, name, StringComparison.OrdinalIgnoreCase))
                {
                    return name + number;
                }
            }
            return name;
        }

        // Call under sync: publishes a new snapshot with added and without removed.
        static void Publish(SignedInGamer added, SignedInGamer removed)
        {
            var list = new List<SignedInGamer>(snapshot);
            list.Remove(removed);
            if (added != null)
            {
                list.Add(added);
            }
            list.Sort((a, b) => a.PlayerIndex.CompareTo(b.PlayerIndex));
            snapshot = new SignedInGamerCollection(list.ToArray());
        }

        internal static void PostSignedIn(SignedInGamer gamer)
        {
            Post(() => SignedIn?.Invoke(null, new SignedInEventArgs(gamer)));
        }

        static void PostSignedOut(SignedInGamer gamer)
        {
            Post(() => SignedOut?.Invoke(null, new SignedOutEventArgs(gamer)));
        }

        // Queues the event for GamerServicesComponent.Update; raises it (and any queued before it) now if there is no component.
        static void Post(Action raise)
        {
            pendingEvents.Enqueue(raise);
            if (!GamerServicesComponent.Exists)
            {
                RaisePendingEvents();
            }
        }

        internal static void RaisePendingEvents()
        {
            while (pendingEvents.TryDequeue(out Action raise))
            {
                raise();
            }
        }
    }

    public class GamerPrivileges
    {
        internal GamerPrivileges(bool allowOnlineSessions, bool allowPurchaseContent)
        {
            AllowOnlineSessions = allowOnlineSessions;
            AllowPurchaseContent = allowPurchaseContent;
        }

        public bool AllowOnlineSessions { get; }
        public bool AllowPurchaseContent { get; }
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public enum GamerPresenceMode
    {
        None,
        AtMenu,
        WaitingInLobby,
        Paused,
        WatchingCredits,
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException() : base("The gamer lacks the privilege for this operation.") { }
        public GamerPrivilegeException(string message) : base(message) { }
        public GamerPrivilegeException(string message, Exception innerException) : base(message, innerException) { }
    }
}
