/*
 * Each create entry passes only its public flag on, and choosing one stacks a RoomSizeMenuScreen
 * above this menu for the same controlling player; Back leaves through OnCancel.
 */
using Microsoft.Xna.Framework.Net;
using ObneLin.GameStateManagement;

namespace NetworkStateManagement
{
    /// <summary>
    /// Lets the player create a public or private session, choosing its size next.
    /// </summary>
    public class CreateOrFindSessionScreen : MenuScreen
    {
        NetworkSessionType sessionType;

        /// <summary>
        /// SystemLink gets the System Link title, and any other session type, Ranked included, gets
        /// Player Match.
        /// </summary>
        public CreateOrFindSessionScreen(NetworkSessionType sessionType)
            : base(sessionType == NetworkSessionType.SystemLink ? Resources.SystemLink : Resources.PlayerMatch)
        {
            this.sessionType = sessionType;
            AddMenuEntry("Create Public Session", delegate(object sender, PlayerIndexEventArgs e) { CreateSession(true); });
            AddMenuEntry("Create Private Session", delegate(object sender, PlayerIndexEventArgs e) { CreateSession(false); });
            AddMenuEntry("Back", OnCancel);
        }

        void CreateSession(bool publicSession)
        {
            ScreenManager.AddScreen(new RoomSizeMenuScreen(sessionType, publicSession), ControllingPlayer);
        }
    }
}
