/*
 * Runs as a popup that checks the controlling player's profile on every Update while the guide is
 * hidden. A fit profile ends the screen and raises ProfileSignedIn. The first failed check opens
 * the sign-in guide, and a failure after that ends the screen without raising the event.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using ObneLin.GameStateManagement;

namespace NetworkStateManagement
{
    /// <summary>
    /// Makes sure the controlling player has a signed-in profile fit for the session type,
    /// showing the sign-in guide once, then raises ProfileSignedIn; exits if none comes.
    /// </summary>
    public class ProfileSignInScreen : GameScreen
    {
        NetworkSessionType sessionType;
        bool haveShownGuide;

        public event EventHandler ProfileSignedIn;

        public ProfileSignInScreen(NetworkSessionType sessionType)
        {
            this.sessionType = sessionType;
            IsPopup = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Waiting while the guide is up keeps the check from running until the player has
            // finished with it.
            if (IsExiting || Guide.IsVisible)
            {
                return;
            }
            // Value throws when ControllingPlayer is null, so this screen must be added with a
            // controlling player.
            SignedInGamer gamer = Gamer.SignedInGamers[ControllingPlayer.Value];
            // Only PlayerMatch and Ranked need the online privilege, and only then does the guide
            // ask for an online profile.
            bool online = sessionType == NetworkSessionType.PlayerMatch || sessionType == NetworkSessionType.Ranked;
            if (gamer != null && (!online || gamer.Privileges.AllowOnlineSessions))
            {
                ExitScreen();
                if (ProfileSignedIn != null)
                {
                    ProfileSignedIn(this, EventArgs.Empty);
                }
            }
            else if (!haveShownGuide)
            {
                Guide.ShowSignIn(1, online);
                haveShownGuide = true;
            }
            else
            {
                ExitScreen();
            }
        }
    }
}
