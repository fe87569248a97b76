/*
 * Keeps the texts of the network screens as constants so that those screens share one wording.
 * Being internal, they can only be reached from inside this assembly.
 */
namespace NetworkStateManagement
{
    /// <summary>
    /// Menu and error texts of the network screens.
    /// </summary>
    internal static class Resources
    {
        public const string NetworkBusy = "Networking...";
        public const string ErrorTrialMode = "This is not available in the trial version.";
        public const string ErrorGamerPrivilege = "Sign in a profile that may play online to use this.";
        public const string ErrorSessionFull = "This session is already full.";
        public const string ErrorSessionNotFound = "The session was not found. It may have ended.";
        public const string ErrorSessionNotJoinable = "This session cannot be joined now.";
        public const string ErrorNetworkNotAvailable = "The network is not available. Check your connection.";
        public const string ErrorNetwork = "There was a network error.";
        public const string ErrorUnknown = "An unknown error occurred.";
        /// <summary>
        /// MainMenu, PlayerMatch and SystemLink serve as screen titles: CreateOrFindSessionScreen
        /// uses SystemLink for system link sessions and PlayerMatch for every other type.
        /// </summary>
        public const string MainMenu = "Online";
        public const string PlayerMatch = "Player Match";
        public const string SystemLink = "System Link";
        public const string Exit = "Exit";
    }
}
