/*
 * Turns one player's gamepad or keyboard into button, stick and trigger calls on an Input object.
 * After Init, GetInput reads the device chosen by ChangeType and fills that object in place. Flip
 * then hands the input to oldInput.Copy, so it needs the public Init or ChangeInput to have set
 * oldInput. In keyboard mode a list indexed by Button values maps buttons to keys, while the arrow
 * keys drive the triggers and left stick directly.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Reflection;

namespace ObneLin
{
    public class InputSource
    {
        /// <summary>
        /// All the buttons that can be linked to a keyboard key
        /// </summary>
        public enum Button
        {
            dPadUp,
            dPadDown,
            A,
            B,
            X,
            Y,
            LB,
            RB,
            Start,
            Back,
            LS,
            RS
        }

        public enum InputSourceType
        {
            Keyboard,
            GamePad
        }

        InputSourceType inputSourceType;
        /// <summary>
        /// Player slot passed to GamePad.GetState as a PlayerIndex; keyboard mode doesn't use it.
        /// </summary>
        int inputNum;
        public Input input;
        public Input oldInput;
        /// <summary>
        /// One key per Button slot in keyboard mode, null in gamepad mode.
        /// </summary>
        List<Keys> keyMapping;

        public void Init(InputSourceType type, int inputNumber, Input input, Input oldInput)
        {
            this.oldInput = oldInput;
            Init(type, inputNumber, input);
        }
        private void Init(InputSourceType type, int inputNumber, Input input)
        {
            this.input = input;
            SetSource(type, inputNumber);
        }
        public void SetSource(InputSourceType type, int inputNumber)
        {
            inputNum = inputNumber;
            ChangeType(type);
        }
        public void ChangeType(InputSourceType type)
        {
            inputSourceType = type;
            if (type == InputSourceType.Keyboard)
            {
                SetKeyboardToDefault();
            }
            else if (type == InputSourceType.GamePad)
            {
                // Dropping the list means ConfigureKeyboard throws until keyboard mode is chosen
                // again.
                keyMapping = null;
            }
        }
        public void ChangeInput(Input newInput, Input newOldInput)
        {
            input = newInput;
            oldInput = newOldInput;
        }
        public void Flip()
        {
            if (oldInput == null)
            {
                throw new Exception("oldInput still null!  Use the other initializer!");
            }
            oldInput.Copy(input);
        }

        private Input GetGamePadInput()
        {
            GamePadState newGPState = GamePad.GetState((PlayerIndex)inputNum);
            // Button presses are cleared before reading, so a button released since the last call
            // isn't left set; when the pad is disconnected nothing else is written.
            input.ResetButtonPresses();

            if (newGPState.IsConnected)
            {
                input.ThumbStickLeftX(newGPState.ThumbSticks.Left.X);
                input.ThumbStickRightX(newGPState.ThumbSticks.Right.X);
                input.ThumbStickLeftY(newGPState.ThumbSticks.Left.Y);
                input.ThumbStickRightY(newGPState.ThumbSticks.Right.Y);

                if (newGPState.DPad.Up == ButtonState.Pressed)
                {
                    input.DPadUpPressed();
                }
                if (newGPState.DPad.Down == ButtonState.Pressed)
                {
                    input.DPadDownPressed();
                }

                if (newGPState.Buttons.A == ButtonState.Pressed)
                {
                    input.ButtonAPressed();
                }
                if (newGPState.Buttons.B == ButtonState.Pressed)
                {
                    input.ButtonBPressed();
                }
                if (newGPState.Buttons.X == ButtonState.Pressed)
                {
                    input.ButtonXPressed();
                }
                if (newGPState.Buttons.Y == ButtonState.Pressed)
                {
                    input.ButtonYPressed();
                }
                if (newGPState.Buttons.Start == ButtonState.Pressed)
                {
                    input.ButtonStartPressed();
                }
                if (newGPState.Buttons.Back == ButtonState.Pressed)
                {
                    input.ButtonBackPressed();
                }
                if (newGPState.Buttons.LeftShoulder == ButtonState.Pressed)
                {
                    input.ButtonLeftShoulderPressed();
                }
                if (newGPState.Buttons.RightShoulder == ButtonState.Pressed)
                {
                    input.ButtonRightShoulderPressed();
                }
                if (newGPState.Buttons.LeftStick == ButtonState.Pressed)
                {
                    input.ButtonLeftStickPressed();
                }
                if (newGPState.Buttons.RightStick == ButtonState.Pressed)
                {
                    input.ButtonRightStickPressed();
                }

                input.TriggerRight(newGPState.Triggers.Right);
                input.TriggerLeft(newGPState.Triggers.Left);
            }
            // The same Input object is returned on every call.
            return input;
        }
        public void ConfigureKeyboard(Button button, Keys key)
        {
            keyMapping[(int)button] = key;
        }
        /// <summary>
        /// Creates the list only once, with one Keys.None slot per field reflection reports for
        /// Button. It then overwrites just five defaults, so other slots keep any keys set earlier
        /// by ConfigureKeyboard.
        /// </summary>
        private void SetKeyboardToDefault()
        {
            if (keyMapping == null)
            {
                keyMapping = new List<Keys>();
                FieldInfo[] fields = typeof(Button).GetFields();
                foreach (FieldInfo info in fields)
                {
                    keyMapping.Add(Keys.None);
                }
            }
            keyMapping[(int)Button.dPadUp] = Keys.Up;
            keyMapping[(int)Button.dPadDown] = Keys.Down;
            keyMapping[(int)Button.A] = Keys.LeftControl;
            keyMapping[(int)Button.Start] = Keys.Space;
            keyMapping[(int)Button.Back] = Keys.Escape;
        }

        private Input GetKeyboardInput()
        {
            KeyboardState newKBState = Keyboard.GetState();
            input.ResetButtonPresses();

            
            // Up and Down set the right and left triggers fully, and Right and Left set the left
            // stick's X. Left is checked last, so holding both gives -1.
            if (newKBState.IsKeyDown(Keys.Up))
	        {
		        input.TriggerRight(1);
	        }
            if (newKBState.IsKeyDown(Keys.Down))
	        {
		        input.TriggerLeft(1);
	        }
            if (newKBState.IsKeyDown(Keys.Right))
	        {
		        input.ThumbStickLeftX(1);
	        }
            if (newKBState.IsKeyDown(Keys.Left))
            {
                input.ThumbStickLeftX(-1);
            }

            Button button;
            // Each mapped key that is down reports its Button through ButtonPressed.
            foreach (FieldInfo info in typeof(Button).GetFields())
            {
                button = (Button)info.GetValue(Button.dPadUp);
                if (newKBState.IsKeyDown(keyMapping[(int)button]))
                {
                    input.ButtonPressed(button);
                }
            }

            return input;
        }

        /// <summary>
        /// Any type other than GamePad reads the keyboard.
        /// </summary>
        public Input GetInput()
        {
            if (inputSourceType == InputSourceType.GamePad)
            {
                return GetGamePadInput();
            }
            else
            {
                return GetKeyboardInput();
            }
        }
    }
}
