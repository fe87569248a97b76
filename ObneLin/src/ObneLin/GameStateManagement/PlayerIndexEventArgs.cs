using System;
using Microsoft.Xna.Framework;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Event arguments that say which player raised the event.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }
    }
}
