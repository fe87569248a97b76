/*
 * Keeps the game's players in a static list next to a lazily created singleton. Players are
 * appended with AddPlayer, cleared with Reset, and get their input sources set through Assign by
 * list position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ObneLin
{
    public class PlayerManager
    {
        private static PlayerManager instance;
        protected PlayerManager() { }

        public static PlayerManager Instance()
        {
            if (instance == null)
            {
                instance = new PlayerManager();
            }

            return instance;
        }

        public class Player
        {
            public PlayerIndex playerIndex;
            /// <summary>
            /// Each player gets its own InputSource when constructed.
            /// </summary>
            public InputSource inputSource = new InputSource();
        }

        public static void AddPlayer(Player newPlayer)
        {
            player.Add(newPlayer); 
        }

        public static void Reset()
        {
            player.Clear();
        }

        public static List<Player> player = new List<Player>();
        /// <summary>
        /// playerNum is a position in the list, not a PlayerIndex; a value outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void Assign(int playerNum, InputSource.InputSourceType type, int inputNum, Input input, Input oldInput)
        {
            player[playerNum].inputSource.Init(type, inputNum, input, oldInput);
        }
    }
}
