using System;
using Microsoft.Xna.Framework;

namespace ObneLin
{
    /// <summary>
    /// One player's input for one frame, as an InputSource reads it from a controller or the
    /// keyboard: the buttons pressed, the thumbsticks and the triggers.
    /// </summary>
    public class Input
    {
        public readonly bool[] Buttons = new bool[Enum.GetValues(typeof(InputSource.Button)).Length];
        public Vector2 LeftStick;
        public Vector2 RightStick;
        public float LeftTrigger;
        public float RightTrigger;

        /// <summary>
        /// Clears the whole frame: buttons, sticks and triggers.
        /// </summary>
        public void ResetButtonPresses()
        {
            Array.Clear(Buttons, 0, Buttons.Length);
            LeftStick = Vector2.Zero;
            RightStick = Vector2.Zero;
            LeftTrigger = 0;
            RightTrigger = 0;
        }

        /// <summary>
        /// Makes this input a copy of other, as the previous frame's input is kept.
        /// </summary>
        public void Copy(Input other)
        {
            Array.Copy(other.Buttons, Buttons, Buttons.Length);
            LeftStick = other.LeftStick;
            RightStick = other.RightStick;
            LeftTrigger = other.LeftTrigger;
            RightTrigger = other.RightTrigger;
        }

        public void ThumbStickLeftX(float x) { LeftStick.X = x; }
        public void ThumbStickLeftY(float y) { LeftStick.Y = y; }
        public void ThumbStickRightX(float x) { RightStick.X = x; }
        public void ThumbStickRightY(float y) { RightStick.Y = y; }
        public void TriggerLeft(float value) { LeftTrigger = value; }
        public void TriggerRight(float value) { RightTrigger = value; }

        public void ButtonPressed(InputSource.Button button) { Buttons[(int)button] = true; }
        public void DPadUpPressed() { ButtonPressed(InputSource.Button.dPadUp); }
        public void DPadDownPressed() { ButtonPressed(InputSource.Button.dPadDown); }
        public void ButtonAPressed() { ButtonPressed(InputSource.Button.A); }
        public void ButtonBPressed() { ButtonPressed(InputSource.Button.B); }
        public void ButtonXPressed() { ButtonPressed(InputSource.Button.X); }
        public void ButtonYPressed() { ButtonPressed(InputSource.Button.Y); }
        public void ButtonStartPressed() { ButtonPressed(InputSource.Button.Start); }
        public void ButtonBackPressed() { ButtonPressed(InputSource.Button.Back); }
        public void ButtonLeftShoulderPressed() { ButtonPressed(InputSource.Button.LB); }
        public void ButtonRightShoulderPressed() { ButtonPressed(InputSource.Button.RB); }
        public void ButtonLeftStickPressed() { ButtonPressed(InputSource.Button.LS); }
        public void ButtonRightStickPressed() { ButtonPressed(InputSource.Button.RS); }
    }
}
