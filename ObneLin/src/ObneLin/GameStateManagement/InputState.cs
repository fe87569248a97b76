using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        #region Fields

        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        public bool[] GamePadWasConnected;

        public static bool[] IsActive;

        private static List<Buttons> menuUpButtons = new List<Buttons>() { Buttons.DPadUp };
        private static List<Buttons> menuDownButtons = new List<Buttons>() { Buttons.DPadDown };

        private const int firstScroll = 30;
        private const int scrollIncrement = 8;

        static Dictionary<Buttons, int> repeatCheckDictionary;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
            // IsActive is static, so constructing any InputState resets all four players to active
            // for every instance.
            IsActive = new bool[MaxInputs];

            for (int i = 0; i < MaxInputs; i++)
            {
                IsActive[i] = true;
            }
        }

        public static void SetActiveControllers(bool[] isActive)
        {
            // This stores the caller's array itself, so later changes to it take effect at once.
            // It needs at least MaxInputs entries, since lookups index it by player 0 to 3.
            IsActive = isActive;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // The previous state must be copied before reading, or every new-press check would
                // compare a state with itself and never fire. On the first call the Last arrays
                // hold default states with nothing down, so anything held at start-up reads as a
                // new press.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // This flag is only ever set, never cleared here. A pad counts only if it was
                // connected while its player was active.
                if (CurrentGamePadStates[i].IsConnected && IsActive[i])
                {
                    GamePadWasConnected[i] = true;
                }
            }
       }

        #endregion



        #region NEW INPUT HANDLING METHODS - APR 2010

        /// <summary>
        /// Helper for checking if a key was pressed during this update. The
        /// controlling player specifies which keyboard to read, or null reads all keyboards.
        /// </summary>

        public bool IsNewKeyPress(Keys key)
        {
            PlayerIndex player;
            // Null checks all four keyboards, stopping at the first new press.
            return IsNewKeyPress(key, null, out player);

        }

        /// <summary>
        /// Helper for checking if a key was pressed during this update. The
        /// controlling player specifies which keyboard to read, or null reads all keyboards.
        /// </summary>

        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                  out PlayerIndex playerIndex)
        {
            // When null, players One to Four are tried and the search stops at the first new
            // press. playerIndex ends as Four if none pressed.
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        LastKeyboardStates[i].IsKeyUp(key));
            }
            else
            {
                // Accept input from any player.
                return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) || IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) || IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
            }
        }


        // Helper for checking if a button was newly pressed during this update.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                     out PlayerIndex playerIndex)
        {
            // This passes true, so this overload and everything built on it accept presses from
            // inactive controllers.
            return IsNewButtonPress(button, controllingPlayer, out playerIndex, true);
        }



        public bool IsNewButtonPress(params Buttons[] buttonArray)
        {
            PlayerIndex playerIndex;

            bool newButton = false;
            foreach (Buttons button in buttonArray)
            {

                // Buttons are checked in order, each across all four players with inactive pads
                // included. The search stops at the first hit.
                newButton = IsNewButtonPress(button, null, out playerIndex);
                if(newButton)
                    break;
            }
            return newButton;
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(button, controllingPlayer, out playerIndex);
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                     out PlayerIndex playerIndex, bool overrideInactive)
        {
            // With no controlling player, players One to Four are tried in order and the first new
            // press wins. playerIndex names that player, or Four when nobody pressed.
            if (controllingPlayer.HasValue)
            {
                // When overrideInactive is true, an inactive controller still reports new presses.
                // Only callers passing false, such as IsPauseGame, honour IsActive.
                if (IsActive[(int)controllingPlayer.Value]||overrideInactive)
                {
                    // read input from the specified player
                    playerIndex = controllingPlayer.Value;
                    int i = (int)playerIndex;
                    // Every new press resets the repeat counter for that button, whichever query
                    // detects it. RepeatCheck later counts from that reset.
                    if (CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button))
                    {
                        //haven't yet checked for repeat inputs, need to check for these now
                        StartRepeatCheck(controllingPlayer, button);
                        return true;
                    }
                    return false;
                }
                else
                {
                    // playerIndex is still assigned for an inactive player, so the out parameter
                    // is always set.
                    playerIndex = controllingPlayer.Value;
                    return false;
                }
            }
            else
            {
                //accept input from any player
                return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex,overrideInactive) || 
                    IsNewButtonPress(button, PlayerIndex.Two, out playerIndex, overrideInactive) ||
                    IsNewButtonPress(button, PlayerIndex.Three, out playerIndex, overrideInactive) || 
                    IsNewButtonPress(button, PlayerIndex.Four, out playerIndex, overrideInactive));
            }
                
        }

        // Checks to see if the player is holding down any of the listed buttons

        public bool IsButtonHeldDown(PlayerIndex? controllingPlayer, params Buttons[] buttonList)
        {
            PlayerIndex index;
            foreach (Buttons button in buttonList)
            {
                // The first held button in the list decides the result. The index of that holder
                // is discarded.
                if (IsButtonHeldDown(button, controllingPlayer, out index))
                {
                    return true;
                }
            }
            return false;
        }



        // Helper for checking if a button is currently being held down.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.

        public bool IsButtonHeldDown(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // No override exists here: inactive controllers report nothing held. With no
            // controlling player, the first active holder in player order wins, or Four when none.
            if (controllingPlayer.HasValue)
            {
                //only accept the input if the gamepad is active
                if (IsActive[(int)controllingPlayer.Value])
                {
                    // read input from the specified player
                    playerIndex = controllingPlayer.Value;
                    int i = (int)playerIndex;
                    return CurrentGamePadStates[i].IsButtonDown(button);
                }
                else
                {
                    playerIndex = controllingPlayer.Value;
                    return false;
                }
            }
            else
            {
            //accept the input from any player
            return (IsButtonHeldDown(button, PlayerIndex.One, out playerIndex) ||
                IsButtonHeldDown(button, PlayerIndex.Two, out playerIndex) ||
                IsButtonHeldDown(button, PlayerIndex.Three, out playerIndex) ||
                IsButtonHeldDown(button, PlayerIndex.Four, out playerIndex));
            }
        }



        public bool IsNewButtonPressLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // The checks run in order keyboard, D-pad, thumbstick and stop at the first hit.
            // playerIndex comes from whichever check ran last.
            return (IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) || 
                IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
            IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex));
        }



        // Checks if the player has flicked right on the D-Pad or Left Thumbstick.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.

        public bool IsNewButtonPressRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return (IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) || 
                IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
            IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex));
        }


        // Checks if the player has flicked up on the D-Pad or Left Thumbstick.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.

        public bool IsNewButtonPressUp(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return (IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) || 
                IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex));
        }


        // Checks if the player has flicked down on the D-Pad or Left Thumbstick.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.

        public bool IsNewButtonPressDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return (IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) || 
                IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
            IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex));
        }


        // Checks if the player is currently pressing up on the D-Pad or Left Thumbstick.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.

        public bool IsUpDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // A controlling player that is inactive falls through to the scan of all four. The
            // result and playerIndex may then come from another player.
            if (controllingPlayer.HasValue && IsActive[(int)controllingPlayer])
            {
                playerIndex = controllingPlayer.Value;

                // Any thumbstick deflection left after the dead zone applied by GamePad.GetState
                // counts as pressing up.
                return (CurrentKeyboardStates[(int)controllingPlayer].IsKeyDown(Keys.Up) || 
                CurrentGamePadStates[(int)controllingPlayer].DPad.Up == ButtonState.Pressed ||
                    CurrentGamePadStates[(int)controllingPlayer].ThumbSticks.Left.Y > 0);
            }
            else
            {
                int i;
                bool isDown = false;
                // When nothing matches, playerIndex defaults to One.
                for (i = 0; i < MaxInputs; i++)
                {
                    isDown = (CurrentKeyboardStates[i].IsKeyDown(Keys.Up) || 
                        CurrentGamePadStates[i].DPad.Up == ButtonState.Pressed || 
                        CurrentGamePadStates[i].ThumbSticks.Left.Y > 0);
                    if (isDown)
                    {
                        playerIndex = (PlayerIndex)i;
                        return true;
                    }
                }
                playerIndex = PlayerIndex.One;
                return false;
            }
        }


        // Checks if the player is currently pressing down on the D-Pad or Left Thumbstick.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.

        public bool IsDownDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue && IsActive[(int)controllingPlayer])
            {
                playerIndex = controllingPlayer.Value;
                return (CurrentKeyboardStates[(int)controllingPlayer].IsKeyDown(Keys.Down) || 
                CurrentGamePadStates[(int)controllingPlayer].DPad.Down == ButtonState.Pressed ||
                    CurrentGamePadStates[(int)controllingPlayer].ThumbSticks.Left.Y < 0);
            }
            else
            {
                int i;
                bool isDown = false;
                for (i = 0; i < MaxInputs; i++)
                {
                    isDown = (CurrentKeyboardStates[i].IsKeyDown(Keys.Down) || 
                        CurrentGamePadStates[i].DPad.Down == ButtonState.Pressed ||
                        CurrentGamePadStates[i].ThumbSticks.Left.Y < 0);
                    if (isDown)
                    {
                        playerIndex = (PlayerIndex)i;
                        return true;
                    }
                }
                playerIndex = PlayerIndex.One;
                return false;
            }
        }


        // Checks if the player is currently pressing left on the D-Pad or Left Thumbstick.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.

        public bool IsLeftDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue && IsActive[(int)controllingPlayer])
            {
                playerIndex = controllingPlayer.Value;
                return (CurrentKeyboardStates[(int)controllingPlayer].IsKeyDown(Keys.Left) || 
                CurrentGamePadStates[(int)controllingPlayer].DPad.Left == ButtonState.Pressed ||
                    CurrentGamePadStates[(int)controllingPlayer].ThumbSticks.Left.X < 0);
            }
            else
            {
                int i;
                bool isDown = false;
                for (i = 0; i < MaxInputs; i++)
                {
                    isDown = (CurrentKeyboardStates[i].IsKeyDown(Keys.Left) || 
                        CurrentGamePadStates[i].DPad.Left == ButtonState.Pressed ||
                        CurrentGamePadStates[i].ThumbSticks.Left.X < 0);
                    if (isDown)
                    {
                        playerIndex = (PlayerIndex)i;
                        return true;
                    }
                }
                playerIndex = PlayerIndex.One;
                return false;
            }
        }


        // Checks if the player is currently pressing right on the D-Pad or Left Thumbstick.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.

        public bool IsRightDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // This check reads the given player whether or not it is active.
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                return (CurrentKeyboardStates[(int)controllingPlayer].IsKeyDown(Keys.Right) || 
                    CurrentGamePadStates[(int)controllingPlayer].DPad.Right == ButtonState.Pressed ||
                CurrentGamePadStates[(int)controllingPlayer].ThumbSticks.Left.X > 0);
            }
            else
            {
                int i;
                bool isDown = false;
                for (i = 0; i < MaxInputs; i++)
                {
                    isDown = (CurrentKeyboardStates[i].IsKeyDown(Keys.Right) || 
                        CurrentGamePadStates[i].DPad.Right == ButtonState.Pressed ||
                        CurrentGamePadStates[i].ThumbSticks.Left.X > 0);
                    if (isDown)
                    {
                        playerIndex = (PlayerIndex)i;
                        return true;
                    }
                }
                playerIndex = PlayerIndex.One;
                return false;
            }
        }


        // Checks for a "menu select" input action.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Space, Enter or A is accepted. A comes through the override, so it is accepted from
            // inactive pads.
            return (IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex));
        }


        // Checks for a "menu cancel" input action.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // B comes through the override, so inactive pads can cancel.
            return (IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// The list is static, so an added button applies to every InputState for the life of the
        /// process. Duplicates are not rejected.
        /// </summary>
        public static void AddMenuUpButton(Buttons button)
        {
            menuUpButtons.Add(button);
        }

        #region public bool IsMenuUp(PlayerIndex? controllingPlayer)
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {

            //cycle through and see if any of the buttons have been pressed
            PlayerIndex index;
            // menuUpButtons is static and shared by all instances. These checks go through the
            // override, so inactive pads count.
            foreach(Buttons button in menuUpButtons)
            {
                if(IsNewButtonPress(button,controllingPlayer,out index))
                    return true;
            }


            //if there wasn't a specific player specified, we need to check every controller.
            if (!controllingPlayer.HasValue)
            {
                PlayerIndex[] players = CalypsoHelper.Functions.GetEnumValues<PlayerIndex>();
                foreach (PlayerIndex P in players)
                {
                    // The thumbstick is consulted only for players that IsGamePad accepts. The Up
                    // key is checked last in every case.
                    if (CalypsoHelper.Functions.IsGamePad(P))
                    {
                        if (IsNewButtonPress(Buttons.LeftThumbstickUp, P))
                            return true;
                    }
                }
            }
            else
            {
                if (CalypsoHelper.Functions.IsGamePad(controllingPlayer.Value))
                {
                    PlayerIndex playerIndex;
                    if (IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex))
                        return true;
                    }
                }
            PlayerIndex p3;
            return (IsNewKeyPress(Keys.Up, controllingPlayer, out p3));
        }
        #endregion//IsMenuUp
        public bool CheckDPadLeftRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex p3;
            // Only new D-pad presses count here. The thumbstick and arrow keys are not checked.
            return (IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out p3) || IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out p3));
        }

        public bool CheckLeftRight(PlayerIndex? controllingPlayer)
        {
            // This checks held state, not new presses, so it stays true every frame a direction is
            // down. Inactive pads are ignored.
            return IsButtonHeldDown(controllingPlayer, Buttons.DPadLeft, Buttons.DPadRight, Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickRight);
        }

        public bool CheckUpDown(PlayerIndex? controllingPlayer)
        {
            // This checks held state, not new presses, so it stays true every frame a direction is
            // down. Inactive pads are ignored.
            return IsButtonHeldDown(controllingPlayer, Buttons.DPadUp, Buttons.DPadDown, Buttons.LeftThumbstickUp, Buttons.LeftThumbstickDown);
        }


        // Checks if the left thumbstick was newly pushed in any direction.
        // The controlling player specifies which controller to read, or null to accept
        // input from any controller.
        #region public bool CheckLeftThumbstick(PlayerIndex? controllingPlayer)
        public bool CheckLeftThumbstick(PlayerIndex? controllingPlayer)
        {
            if (!controllingPlayer.HasValue)
            {
                PlayerIndex[] players = CalypsoHelper.Functions.GetEnumValues<PlayerIndex>();
                foreach (PlayerIndex P in players)
                {
                    if (CalypsoHelper.Functions.IsGamePad(P))
                    {
                        PlayerIndex controller;
                        if (IsNewButtonPress(Buttons.LeftThumbstickDown, P, out controller))
                            return true;
                        if (IsNewButtonPress(Buttons.LeftThumbstickRight, P, out controller))
                            return true;
                        if (IsNewButtonPress(Buttons.LeftThumbstickUp, P, out controller))
                            return true;
                        if (IsNewButtonPress(Buttons.LeftThumbstickLeft, P, out controller))
                            return true;
                    }
                }
            }
            else
            {
                if (CalypsoHelper.Functions.IsGamePad(controllingPlayer.Value))
                {
                    PlayerIndex controller;
                    if (IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out controller))
                        return true;
                    if (IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out controller))
                        return true;
                    if (IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out controller))
                        return true;
                    if (IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out controller))
                        return true;
                }
            }
            return false;
        }
        #endregion//CheckLeftThumbstick
        #region public static void AddMenuDownButton(Buttons button)
        /// <summary>
        /// The list is static, so an added button applies to every InputState for the life of the
        /// process. Duplicates are not rejected.
        /// </summary>
        public static void AddMenuDownButton(Buttons button)
        {
            menuDownButtons.Add(button);
        }
        #endregion//AddMenuDownButton
        #region public bool IsMenuDown(PlayerIndex? controllingPlayer)

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            // cycle through and see if any of the buttons have been pressed
            PlayerIndex index;
            // This uses the same order as IsMenuUp: registered buttons first, then the thumbstick
            // for IsGamePad players, then the Down key.
            foreach (Buttons button in menuDownButtons)
            {
                if (IsNewButtonPress(button, controllingPlayer, out index))
                    return true;
            }

            //if there wasn't a specific player specified, we need to check every controller.
            if (!controllingPlayer.HasValue)
            {
                PlayerIndex[] players = CalypsoHelper.Functions.GetEnumValues<PlayerIndex>();
                foreach (PlayerIndex P in players)
                {
                    if (CalypsoHelper.Functions.IsGamePad(P))
                    {
                        if (IsNewButtonPress(Buttons.LeftThumbstickDown, P))
                            return true;
                    }
                }
            }
            else
            {
                if (CalypsoHelper.Functions.IsGamePad(controllingPlayer.Value))
                {
                    PlayerIndex playerIndex;
                    if (IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex))
                        return true;
                }
            }
            //if we're here, then we still haven't found anything, so cycle through the keyboards
            PlayerIndex pZ;
            // Keyboards are checked last, so a pad press wins when both happen in the same frame.
            return (IsNewKeyPress(Keys.Down, controllingPlayer, out pZ));




        }

        #endregion//IsMenuDown


        // Checks for a "menu pause" input action.

        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            // Escape is also menu cancel, so one press can satisfy both queries in the same frame.
            // Start passes false, so an inactive pad cannot pause.
            return (IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
            IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex,false));
        }



        public bool IsButtonPressed(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex, params Buttons[] buttonList)
        {
            bool pressed = false;
            foreach (Buttons button in buttonList)
            {
                pressed = IsNewButtonPress(button, controllingPlayer, out playerIndex);
                if(pressed)
                    return true;
            }
            // On no press playerIndex is reset to One, whatever the last check wrote.
            playerIndex = PlayerIndex.One;
            return false;
        }


        /// <summary>
        /// Checks if any button on a gamepad was pressed (ignores thumbstick!)
        /// </summary>
        /// <param name="controllingPlayer">optional, checks for specific player</param>
        /// <returns>true if one of the buttons was newly pressed</returns>
        public bool IsAnyButtonPressed(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Back, the triggers, stick clicks, the D-pad and thumbstick directions are not in
            // this list.
            return IsButtonPressed(controllingPlayer, out playerIndex, Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.Start);
        }


        /// <summary>
        /// returns true if it's due to let them increment
        /// i.e., if button has been held for at least first scroll updates
        /// and the counter has reached the next scroll increment
        /// </summary>
        bool TimeToIncrement(int counter)
        {
            // Repeats fire when the counter is at least 30 and a multiple of 8. Since 30 % 8 is 6,
            // the first repeat lands on 32, then 40, 48 and so on. With one call per frame that
            // gives a 32-frame delay followed by one repeat every 8 frames.
            return (counter >= firstScroll && counter % scrollIncrement == 0);

        }


        /// <summary>
        /// Starts checking for repeat calls from the arrays of buttons using timing methods
        /// </summary>
        /// <param name="controllingPlayer">the player that pressed the buttons</param>
        /// <param name="buttonList">a list of buttons to check for</param>
        void StartRepeatCheck(PlayerIndex? controllingPlayer, params Buttons[] buttonList)
        {
            // The dictionary is static and keyed by button alone, so all instances and all players
            // share one counter per button.
            if (repeatCheckDictionary == null)
                repeatCheckDictionary = new Dictionary<Buttons, int>();
            //first add all the keys to the dictionary
            // We start them at zero b/c that is "before it is 30"
            foreach(Buttons B in buttonList)
            {
            // Each new press restarts its button's counter at zero. Releasing the button leaves
            // the counter as it was until the next press.
            if(repeatCheckDictionary.ContainsKey(B))
                repeatCheckDictionary[B] = 0;
            else
                repeatCheckDictionary.Add(B,0);
            }
        }


        /// <summary>
        /// Continues the repeat check for the current frame
        /// will increment the counter for the first listed button currently held down
        /// Then will check to see if it's time to let the scroll be done.
        /// </summary>
        /// <param name="controllingPlayer">the player to check, or null for any player</param>
        /// <param name="buttonList">a list of buttons to check and increment for</param>
        /// <returns>true if it's time to scroll</returns>
        public bool RepeatCheck(PlayerIndex? controllingPlayer, params Buttons[] buttonList)
        {
            if(repeatCheckDictionary == null)
                return false;
            foreach(Buttons B in buttonList)
            {
                // Held-down checks honour IsActive, so an inactive pad's counter never advances
                // even though its new press created one.
                if (IsButtonHeldDown(controllingPlayer, B))
                {
                    // A held button that has never been newly pressed has no entry, so it never
                    // repeats.
                    if (repeatCheckDictionary != null && repeatCheckDictionary.ContainsKey(B))
                    {
                        repeatCheckDictionary[B]++;
                        // The counter advances once per call, so calling this more than once a
                        // frame for the same button shortens the delay. Only the first held button
                        // in the list is counted, and later ones are skipped that frame.
                        return TimeToIncrement(repeatCheckDictionary[B]);
                    }
                    return false;
                }
            }
            return false;
        }

        #endregion



    }
}
