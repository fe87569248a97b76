using System;

namespace NetworkStateManagement
{
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Net;
    using ObneLin.GameStateManagement;


    /// <summary>
    /// Represents a message box screen that encapsulates logic for displaying
    /// an exception as a network error.
    /// </summary>
    public class NetworkErrorScreen : NotificationBoxScreen
    {
        #region Initialization


        /// <summary>
        /// Constructs a new NetworkErrorScreen based on an exception.
        /// </summary>
        public NetworkErrorScreen(Exception exception)
            : base(GetErrorMessage(exception))
        {
        }


        /// <summary>
        /// Converts a network exception into an appropriate error message string.
        /// </summary>
        static string GetErrorMessage(Exception exception)
        {
            // Privilege errors map to the trial-mode text while in trial, and to the privilege
            // text otherwise.
            if (exception is GamerPrivilegeException)
            {
                if (Guide.IsTrialMode)
                    return Resources.ErrorTrialMode;
                else
                    return Resources.ErrorGamerPrivilege;
            }

            NetworkSessionJoinException joinException = exception as NetworkSessionJoinException;

            if (joinException != null)
            {
                // Join errors not listed here fall through to the checks below.
                switch (joinException.JoinError)
                {
                    case NetworkSessionJoinError.SessionFull:
                        return Resources.ErrorSessionFull;

                    case NetworkSessionJoinError.SessionNotFound:
                        return Resources.ErrorSessionNotFound;

                    case NetworkSessionJoinError.SessionNotJoinable:
                        return Resources.ErrorSessionNotJoinable;
                }
            }

            // Tested before the broader NetworkException check so it keeps its own message.
            if (exception is NetworkNotAvailableException)
                return Resources.ErrorNetworkNotAvailable;

            if (exception is NetworkException)
                return Resources.ErrorNetwork;

            // Anything else, including a null exception, gets the unknown-error text.
            return Resources.ErrorUnknown;
        }


        #endregion
    }
}
