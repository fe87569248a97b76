/*
 * Menu screen offering room sizes 8, 4 and 2 that creates a network session of the type and
 * visibility chosen earlier. Choosing an entry starts NetworkSession.BeginCreate and pushes a
 * NetworkBusyScreen, whose OperationCompleted event calls CreateSessionOperationCompleted. That
 * handler finishes creation, registers the session with NetworkSessionComponent and moves on to
 * the lobby screen. Failures at either stage are shown on a NetworkErrorScreen rather than thrown
 * out of the menu.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using ObneLin.GameStateManagement;

namespace NetworkStateManagement
{
    public class RoomSizeMenuScreen : ObneLin.GameStateManagement.MenuScreen
    {
        NetworkSessionType sessionType;
        bool publicSession;

        public RoomSizeMenuScreen(NetworkSessionType sessionType, bool publicSession)
            : base("Choose Room Size")
        {
            this.sessionType = sessionType;
            this.publicSession = publicSession;

            // Add entries to the menu.
            AddMenuEntry("8 Players", OnEightPlayers);
            AddMenuEntry("4 Players", OnFourPlayers);
            AddMenuEntry("2 Players", OnTwoPlayers);
        }

        void OnEightPlayers(object sender, PlayerIndexEventArgs e) { CreateSession(8); }
        void OnFourPlayers(object sender, PlayerIndexEventArgs e) { CreateSession(4); }
        void OnTwoPlayers(object sender, PlayerIndexEventArgs e) { CreateSession(2); }

        void CreateSession(int roomSize)
        {
            try
            {
                // ControllingPlayer.Value throws when the screen has no controlling player; that
                // exception lands in the catch below and is shown as an error screen.
                IEnumerable<SignedInGamer> gamers =
                    NetworkSessionComponent.ChooseGamers(sessionType, ControllingPlayer.Value);

                // This code deals with matchmaking.
                //
                // If you would rather set up your own connection to your own matchmaking server,
                // you could replace this with something like:
                //    IAsyncResult result = MyMatchmakingServer.BeginQuickMatch(null,null);
                // And adjust a couple of places below to look for the result from your server
                // instead of expecting async results from the NetworkSession class.

                int privateGamerSlots = publicSession ? 0 : roomSize - 1;

                // A private session reserves every slot but the host's, so roomSize 4 gives 3
                // private slots, while a public one reserves none. The three nulls are the session
                // properties, callback and state; completion is reported through the busy screen
                // instead.
                IAsyncResult result = NetworkSession.BeginCreate(sessionType, gamers, roomSize, privateGamerSlots, null, null, null);

                var busyScreen = new NetworkBusyScreen(result);
                // The handler is attached before the busy screen is added, so it is in place
                // before the screen can report completion.
                busyScreen.OperationCompleted += CreateSessionOperationCompleted;
                ScreenManager.AddScreen(busyScreen, ControllingPlayer);
            }
            catch (Exception e)
            {
                var errorScreen = new NetworkErrorScreen(e);
                ScreenManager.AddScreen(errorScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// EndCreate rethrows any error from the asynchronous creation, which the catch turns into
        /// an error screen.
        /// </summary>
        protected virtual void CreateSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                NetworkSession session = NetworkSession.EndCreate(e.AsyncResult);

                // Lets the session continue under a new host if the current host leaves.
                session.AllowHostMigration = true;

                NetworkSessionComponent.Create(ScreenManager, session);

                // Start the lobby process
                if (CalypsoHelper.GameConstants.Instance().ClearScreensOnEnterLobby)
                {
                    // With ClearScreensOnEnterLobby set, the lobby is reached through
                    // LoadingScreen.Load; otherwise it is stacked over the current screens. Both
                    // paths hand it the new session.
                    ObneLin.GameStateManagement.LoadingScreen.Load(ScreenManager, true, null, ObneLin.GameStateManagement.ScreenManager.LobbyScreenType, session);
                }
                else
                {
                    ScreenManager.AddScreen(ObneLin.GameStateManagement.ScreenManager.LobbyScreenType, null, session);
                }
                
            }
            catch (Exception exception)
            {
                var errorScreen = new NetworkErrorScreen(exception);

                ScreenManager.AddScreen(errorScreen, ControllingPlayer);
            }
        }
    }
}
