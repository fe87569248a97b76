using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using ObneLin.GameStateManagement;

namespace NetworkStateManagement
{
    /// <summary>
    /// Holds the game's network session as a component and a service (NetworkSession) until the
    /// game drops it.
    /// </summary>
    public class NetworkSessionComponent : GameComponent
    {
        const int MaxLocalGamers = 4;
        NetworkSession networkSession;

        NetworkSessionComponent(ScreenManager screenManager, NetworkSession networkSession)
            : base(screenManager.Game)
        {
            this.networkSession = networkSession;
        }

        public static void Create(ScreenManager screenManager, NetworkSession networkSession)
        {
            Game game = screenManager.Game;
            game.Services.AddService(typeof(NetworkSession), networkSession);
            game.Components.Add(new NetworkSessionComponent(screenManager, networkSession));
        }

        /// <summary>
        /// The controlling player's profile first, then the other signed-in profiles that may
        /// play this session type. Throws GamerPrivilegeException if the player has none.
        /// </summary>
        public static IEnumerable<SignedInGamer> ChooseGamers(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
            SignedInGamer primaryGamer = Gamer.SignedInGamers[playerIndex];
            if (primaryGamer == null)
            {
                throw new GamerPrivilegeException();
            }
            bool online = sessionType == NetworkSessionType.PlayerMatch || sessionType == NetworkSessionType.Ranked;
            List<SignedInGamer> gamers = new List<SignedInGamer>();
            gamers.Add(primaryGamer);
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamers.Count < MaxLocalGamers && gamer != primaryGamer && (!online || gamer.Privileges.AllowOnlineSessions))
                {
                    gamers.Add(gamer);
                }
            }
            return gamers;
        }
    }
}
