// Stands in for XNA 4.0's Microsoft.Xna.Framework.Net session creation, which MonoGame lacks.
// A session is an object held in this process: Local and SystemLink sessions are created;
// PlayerMatch and Ranked need Xbox LIVE, which is not here, so EndCreate throws
// NetworkNotAvailableException (or GamerPrivilegeException if a gamer may not play online).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;
using XnaStandIns;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked,
    }

    // Only a parameter type: sessions here carry no searchable properties.
    public class NetworkSessionProperties
    {
    }

    public sealed class NetworkSession : IDisposable
    {
        const string CreateOperation = "Create";

        NetworkSession(NetworkSessionType sessionType, IList<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots)
        {
            SessionType = sessionType;
            LocalGamers = new ReadOnlyCollection<SignedInGamer>(localGamers);
            MaxGamers = maxGamers;
            PrivateGamerSlots = privateGamerSlots;
        }

        public NetworkSessionType SessionType { get; }
        /// <summary>
        /// XNA types this as a GamerCollection of LocalNetworkGamer; this stub hands back the
        /// signed-in gamers themselves, copied into an array when the session is made.
        /// </summary>
        public ReadOnlyCollection<SignedInGamer> LocalGamers { get; }
        public int MaxGamers { get; }
        public int PrivateGamerSlots { get; }
        public bool AllowHostMigration { get; set; }
        internal bool IsDisposed { get; private set; }

        // Bad arguments throw here; a session that cannot be made is reported by EndCreate.
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties,
            AsyncCallback callback, object asyncState)
        {
            if (!Enum.IsDefined(sessionType))
            {
                throw new ArgumentOutOfRangeException(nameof(sessionType));
            }
            if (localGamers == null)
            {
                throw new ArgumentNullException(nameof(localGamers));
            }
            if (maxGamers < 2 || maxGamers > 31)
            {
                throw new ArgumentOutOfRangeException(nameof(maxGamers), "maxGamers must be 2 to 31.");
            }
            if (privateGamerSlots < 0 || privateGamerSlots > maxGamers)
            {
                throw new ArgumentOutOfRangeException(nameof(privateGamerSlots), "privateGamerSlots must be 0 to maxGamers.");
            }
            var gamers = new List<SignedInGamer>(localGamers);
            if (gamers.Count == 0 || gamers.Count > maxGamers || gamers.Contains(null))
            {
                throw new ArgumentException("A session needs 1 to maxGamers signed-in local gamers.", nameof(localGamers));
            }

            NetworkSession session = null;
            Exception error = null;
            if (sessionType == NetworkSessionType.PlayerMatch || sessionType == NetworkSessionType.Ranked)
            {
                error = gamers.Exists(g => !g.Privileges.AllowOnlineSessions)
                    ? new GamerPrivilegeException("A local gamer may not play online sessions.")
                    : new NetworkNotAvailableException("Xbox LIVE is not available.");
            }
            else
            {
                session = new NetworkSession(sessionType, gamers.ToArray(), maxGamers, privateGamerSlots);
            }
            return CompletedAsyncResult.Complete(CreateOperation, session, error, callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return CompletedAsyncResult.End<NetworkSession>(result, CreateOperation);
        }

        public void Dispose()
        {
            // In this stub Dispose only sets a flag, while XNA's Dispose also leaves the network
            // session.
            IsDisposed = true;
        }
    }

    public class NetworkException : Exception
    {
        public NetworkException() : base("A network error occurred.") { }
        public NetworkException(string message) : base(message) { }
        public NetworkException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class NetworkNotAvailableException : NetworkException
    {
        public NetworkNotAvailableException() : base("The network is not available.") { }
        public NetworkNotAvailableException(string message) : base(message) { }
        public NetworkNotAvailableException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException() : base("The session could not be joined.") { }
        public NetworkSessionJoinException(string message) : base(message) { }
        public NetworkSessionJoinException(string message, Exception innerException) : base(message, innerException) { }

        public NetworkSessionJoinException(string message, NetworkSessionJoinError joinError)
            : base(message)
        {
            JoinError = joinError;
        }

        public NetworkSessionJoinError JoinError { get; }
    }

    public enum NetworkSessionJoinError
    {
        SessionNotFound,
        SessionNotJoinable,
        SessionFull,
    }
}
