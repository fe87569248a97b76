/*
 * Runs a controller-selection screen: on each controller, A activates it, B deactivates it, and
 * Start on an activated controller publishes the selection to InputState.IsActive and closes the
 * screen. The constructor fills a local selection array, either copied from the current global
 * flags or all false, and sets every global flag to true while the screen is open. HandleInput
 * edits that local array and refreshes the cached pad types. Draw reads both to lay out four
 * status panels in a two-by-two grid, and shows a "Press Start" prompt once any controller is
 * activated. When GoldOnly is set, activation also depends on the signed-in gamer's privileges.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    public class ControllerSelectScreen : GameScreen
    {
        /// <summary>
        /// Same as passing existingDefault = false: the selection starts empty and GoldOnly is off.
        /// </summary>
        public ControllerSelectScreen() : this(false) { }
        /// <summary>
        /// When true, A activates a controller only if the gamer there is missing, is a guest, or
        /// may join online sessions. Otherwise a notification is shown instead.
        /// </summary>
        public bool GoldOnly = false;


        public ControllerSelectScreen(bool existingDefault) : this(existingDefault, false) { }

        /// <summary>
        /// Both constructor branches set every InputState.IsActive entry to true. They differ only
        /// in the starting local selection: with existingDefault it is a copy of the previous
        /// global flags, taken before they are overwritten; without it, every entry is false.
        /// </summary>
        public ControllerSelectScreen(bool existingDefault, bool goldOnly)
        {
            this.GoldOnly = goldOnly;

            // set our defaults
            this.activatedControllers = new bool[InputState.MaxInputs];
            // Until HandleInput first runs, these entries hold the enum's default value, and
            // DrawPlayerStatus reads them as they are.
            this.gamePadTypes = new GamePadType[InputState.MaxInputs];

            // CopyTo must run before the loop below, or the copy would pick up the all-true values
            // instead of the previous selection.
            if (existingDefault)
            {
                // use the provided existing defaults

                // copy the blocked out array to our local array
                InputState.IsActive.CopyTo(activatedControllers, 0);

                for (int i = 0; i < InputState.MaxInputs; i++)
                {
                    InputState.IsActive[i] = true;
                }
            }
            else
            {
                // all false by default
                for (int i = 0; i < InputState.MaxInputs; i++)
                {
                    InputState.IsActive[i] = true;
                    activatedControllers[i] = false;
                }
            }
        }

        // the background texture
        private Texture2D background;

        // the controller texture
        private Texture2D controllerTexture;

        // the drum texture
        private Texture2D RBdrumTexture;

        // the gh drum texture
        private Texture2D GHdrumTexture;

        /// <summary>
        /// Static, so it applies to every instance. When true, DrawPlayerStatus hands off to
        /// DrawFakePlayerStatus, which shows a fixed drum and controller layout no matter which
        /// pads are attached.
        /// </summary>
        public static bool DrawFakeDrums = false;

        private Texture2D AbuttonTexture;
                                

        // the controllers that are activated
        private bool[] activatedControllers;
        /// <summary>
        /// True as soon as any slot in the local selection is set. Draw uses it to decide whether
        /// to show the "Press Start to continue" prompt.
        /// </summary>
        private bool AControllerIsActivated
        {
            get
            {
                for (int i = 0; i < this.activatedControllers.Length; ++i)
                {
                    if (activatedControllers[i])
                        return true;
                }

                return false;
            }
        }

        // our cached values of the gamepad types
        private GamePadType[] gamePadTypes;

        public override void LoadContent()
        {
            ContentManager contentManager = ScreenManager.Game.Content;

            background =
                ScreenManager.Game.Content.Load<Texture2D>("gradient");
            controllerTexture = contentManager.Load<Texture2D>(
                "Textures/ControllerIcons/Controller");

            RBdrumTexture = contentManager.Load<Texture2D>(
                "Textures/ControllerIcons/RBDrums");

            GHdrumTexture = contentManager.Load<Texture2D>(
                "Textures/ControllerIcons/GHDrums");

            AbuttonTexture = contentManager.Load<Texture2D>(
                "Textures/Buttons/AButton");
            
            base.LoadContent();
        }

        /// <summary>
        /// Each controller slot is checked in a fixed order: A, then B, then Start. If A and B are
        /// both new presses in the same frame, the controller ends up deactivated. Start only takes
        /// effect if that controller is activated by the time it is checked. The playerIndex out
        /// value is not read; the loop index i selects the controller throughout.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // look for any key where a controller has been pressed
            for (int i = 0; i < InputState.MaxInputs; i++)
            {
                // set the controller activated on the A button
                PlayerIndex playerIndex;
                if (input.IsNewButtonPress(Buttons.A, (PlayerIndex)i, out playerIndex))
                {
                    // don't activate Gold controllers if requested
                    if (!GoldOnly)
                    {
                        activatedControllers[i] = true;
                    }
                    else
                    {
                        // Check if player has gold membership
                        SignedInGamer s = Functions.SignedInGamerAt((PlayerIndex)i);
                        // With GoldOnly set, a slot is refused only when a non-guest gamer is
                        // signed in there without online-session privileges. An empty slot (null)
                        // is allowed.
                        if ((s == null) || (s.IsGuest) || (s.Privileges.AllowOnlineSessions))
                        {
                            activatedControllers[i] = true;
                        }
                        else
                        {
                            String name = Functions.GetGamertag((PlayerIndex)i);
                            // The message uses the enum name for the controller number, for
                            // example "One" for PlayerIndex.One.
                            ScreenManager.AddNotificationBox(name + " does not have an Xbox LIVE Gold membership.\n\nYou must sign " + name + " out of Controller " + ((PlayerIndex)i).ToString() + " to use\nController " + ((PlayerIndex)i).ToString() + ".");
                        }
                    }
                }
                
                // deactivate the controller on the B button
                if (input.IsNewButtonPress(Buttons.B, (PlayerIndex)i, out playerIndex))
                {
                    activatedControllers[i] = false;
                }
                
                // is this the start button?
                if (input.IsNewButtonPress(Buttons.Start, (PlayerIndex)i, out playerIndex))
                {
                    // Assigning the array, not copying it, makes InputState.IsActive and
                    // activatedControllers the same array object from here on. ExitScreen is
                    // reached only from an activated controller, so at least one entry is true at
                    // that point.
                    if (activatedControllers[i])
                    {
                        // set the global active controllers
                        InputState.IsActive = activatedControllers;
                        ExitScreen();
                    }
                }

                // update our idea of what the controllers are
                gamePadTypes[i] = GamePad.GetCapabilities((PlayerIndex)i).GamePadType;
            }

            // gamePadTypes is refreshed above every time input is handled, so Draw shows the types
            // as of the latest input pass.
            base.HandleInput(input);
        }

        /// <summary>
        /// White at half alpha, used to draw the drum and controller icons faded behind the panel
        /// text.
        /// </summary>
        private static Color halfTransparent = new Color(1, 1, 1, 0.5f);
        
        /// <summary>
        /// The layout is fixed: Two shows Guitar Hero-style drums, One and Four show Rock
        /// Band-style drums, and Three shows a gamepad. Each is labelled with the matching
        /// GamePadType name. Unlike DrawPlayerStatus, it never shows "Not connected".
        /// </summary>
        private void DrawFakePlayerStatus(PlayerIndex playerIndex, Rectangle window, GameTime gameTime)
        {
            String s;
            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;

            if (playerIndex == PlayerIndex.Two)
            {
                // draw the drums
                Vector2 drumLocation = new Vector2(
                    window.Center.X - GHdrumTexture.Width / 2,
                    window.Center.Y - GHdrumTexture.Height / 2);

                DrawFunctions.Draw(spriteBatch, GHdrumTexture, drumLocation, halfTransparent);

                s = GamePadType.DrumKit.ToString();
            }
            else if (playerIndex == PlayerIndex.One || playerIndex == PlayerIndex.Four)
            {
                // draw the drums
                Vector2 drumLocation = new Vector2(
                    window.Center.X - RBdrumTexture.Width / 2,
                    window.Center.Y - RBdrumTexture.Height / 2);

                DrawFunctions.Draw(spriteBatch, RBdrumTexture, drumLocation, halfTransparent);

                s = GamePadType.DrumKit.ToString();
            }
            else
            {
                // draw the controller
                Vector2 controllerLocation = new Vector2(
                    window.Center.X - controllerTexture.Width / 2,
                    window.Center.Y - controllerTexture.Height / 2);

                DrawFunctions.Draw(spriteBatch, controllerTexture, controllerLocation, halfTransparent);

                s = GamePadType.GamePad.ToString();
            }

            // draw text below
            Vector2 location = new Vector2(
                window.X + Functions.PercentOfActualWidth(0.02),
                window.Y);

            DrawFunctions.DrawString(
                spriteBatch,
                ScreenManager.Font,
                s,
                new Vector2(location.X, location.Y + Functions.PercentOfActualHeight(0.12)),
                Color.White);

            DrawFunctions.DrawString(
                spriteBatch,
                ScreenManager.Font,
                Functions.GetGamertag(playerIndex),
                location,
                Color.White);

            // adjust the y value for the next line
            location.Y += Functions.PercentOfActualHeight(0.06);

            if (activatedControllers[(int)playerIndex])
            {
                // controller has been activated
                DrawFunctions.DrawString(
                    spriteBatch,
                    ScreenManager.Font,
                    "Activated",
                    location,
                    Color.White);
            }
            else
            {
                // Milliseconds is only the 0–999 part of the total time, so the angle runs from 0
                // to π each second. The sine then rises from 0 to 1 and back, giving a brightness
                // that pulses from 0.6 up to 1.0 (at 500 ms) and down again.
                float shimmer = 0.6f + 0.4f * (float)Math.Sin(gameTime.TotalGameTime.Milliseconds / 1000.0 * Math.PI);
                Color shimmerColor = new Color(shimmer, shimmer, shimmer, 1.0f);

                string s2 = "Press  A  to activate";

                // render that the controller is not yet activated
                DrawFunctions.DrawString(
                    spriteBatch,
                    ScreenManager.Font,
                    s2,
                    location,
                    shimmerColor);


                DrawFunctions.Draw(
                    spriteBatch,
                    AbuttonTexture,
                    new Vector2(location.X + ScreenManager.Font.MeasureString("Press ").X, location.Y),
                    shimmerColor);
            }
        }


        private void DrawPlayerStatus(PlayerIndex playerIndex, Rectangle window, GameTime gameTime)
        {
            if (DrawFakeDrums)
            {
                DrawFakePlayerStatus(playerIndex, window, gameTime);
                return;
            }

            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;

            String s = gamePadTypes[(int)playerIndex].ToString();

            // Is it a GH drum controller
            if (gamePadTypes[(int)playerIndex] == GamePadType.DrumKit)
            {
                // A drum kit is drawn as Guitar Hero-style drums only while its LeftStick button
                // reads as down in the current state. Otherwise the Rock Band-style image is used.
                GamePadState gps = GamePad.GetState(playerIndex);
                if (gps.IsButtonDown(Buttons.LeftStick))
                {
                    // draw the drums
                    Vector2 drumLocation = new Vector2(
                        window.Center.X - GHdrumTexture.Width / 2,
                        window.Center.Y - GHdrumTexture.Height / 2);

                    DrawFunctions.Draw(spriteBatch, GHdrumTexture, drumLocation, halfTransparent);              
                }
                else
                {
                    // draw the drums
                    Vector2 drumLocation = new Vector2(
                        window.Center.X - RBdrumTexture.Width / 2,
                        window.Center.Y - RBdrumTexture.Height / 2);

                    DrawFunctions.Draw(spriteBatch, RBdrumTexture, drumLocation, halfTransparent);
                }
            }
            else
            {
                GamePadCapabilities gpc = GamePad.GetCapabilities(playerIndex);
                // A non-drum slot gets the gamepad icon only while it reports as connected, so
                // empty slots show no icon.
                if (gpc.IsConnected)
                {
                    // draw the controller
                    Vector2 controllerLocation = new Vector2(
                        window.Center.X - controllerTexture.Width / 2,
                        window.Center.Y - controllerTexture.Height / 2);

                    DrawFunctions.Draw(spriteBatch, controllerTexture, controllerLocation, halfTransparent);
                }
            }

            // draw text below
            Vector2 location = new Vector2(
                window.X + Functions.PercentOfActualWidth(0.02),
                window.Y);
       
            // The type label is skipped for Unknown, so a slot without a recognized pad shows only
            // its gamertag and status.
            if (gamePadTypes[(int)playerIndex] != GamePadType.Unknown)
            { 

                DrawFunctions.DrawString(
                    spriteBatch,
                    ScreenManager.Font,
                    s,
                    new Vector2(location.X, location.Y + Functions.PercentOfActualHeight(0.12)),
                    Color.White);

            }

            DrawFunctions.DrawString(
                spriteBatch,
                ScreenManager.Font,
                Functions.GetGamertag(playerIndex),
                location,
                Color.White);

            // adjust the y value for the next line
            location.Y += Functions.PercentOfActualHeight(0.06);

            // An activated controller always reads "Activated", even if it is now disconnected. An
            // inactive one shows a pulsing A prompt when connected, or "Not connected" when not.
            if (activatedControllers[(int)playerIndex])
            {
                // controller has been activated
                DrawFunctions.DrawString(
                    spriteBatch,
                    ScreenManager.Font,
                    "Activated",
                    location,
                    Color.White);
            }
            else
            {
                // is the controller connected?
                if (GamePad.GetCapabilities(playerIndex).IsConnected)
                {
                    // Same pulse as in DrawFakePlayerStatus: brightness goes 0.6 → 1.0 → 0.6 once
                    // per second.
                    float shimmer = 0.6f + 0.4f * (float)Math.Sin(gameTime.TotalGameTime.Milliseconds / 1000.0 * Math.PI);
                    Color shimmerColor = new Color(shimmer, shimmer, shimmer, 1.0f);

                    string s2 = "Press  A  to activate";

                    // render that the controller is not yet activated
                    DrawFunctions.DrawString(
                        spriteBatch,
                        ScreenManager.Font,
                        s2,
                        location,
                        shimmerColor);


                    DrawFunctions.Draw(
                        spriteBatch,
                        AbuttonTexture,
                        new Vector2(location.X + ScreenManager.Font.MeasureString("Press ").X, location.Y),
                        shimmerColor);
                }
                else
                {
                    // render that the controller is not connected
                    DrawFunctions.DrawString(
                        spriteBatch,
                        ScreenManager.Font,
                        "Not connected",
                        location,
                        Color.White);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
            // Everything on this screen is drawn inside this one Begin/End pair, so the helper
            // draw methods must not begin or end the batch themselves.
            spriteBatch.Begin();

            // A translucent dark blue tint (alpha 196 of 255) over the gradient texture, stretched
            // across the title-safe area.
            Color backgroundColor = new Color(0, 32, 64, 196);
            DrawFunctions.Draw(spriteBatch, background, Functions.TitleSafeRectangle, backgroundColor);

            DrawFunctions.DrawString(
                spriteBatch,
                ScreenManager.Font,
                "Controller Select",
                new Vector2(Functions.CenterX, Functions.TitleSafeY),
                Color.White,
                0,
                new Vector2(ScreenManager.Font.MeasureString("Controller Select").X / 2, 0),
                1.5f,
                SpriteEffects.None,
                0);

            // Each panel is 40% of the screen width by 35% of its height. The top row starts 10%
            // below the title-safe top; the bottom row starts 5% below the vertical centre. Left
            // panels sit at the title-safe X, right panels at the horizontal centre.
            Rectangle window = new Rectangle(
                Functions.TitleSafeX,
                Functions.TitleSafeY + Functions.PercentOfHeight(0.1),
                Functions.PercentOfActualWidth(0.4),
                Functions.PercentOfActualHeight(0.35));

            DrawPlayerStatus(PlayerIndex.One, window, gameTime);
            
            window.X = Functions.CenterX;
            DrawPlayerStatus(PlayerIndex.Two, window, gameTime);

            // second row
            window.X = Functions.TitleSafeX;
            window.Y = Functions.CenterY + Functions.PercentOfHeight(0.05);
            DrawPlayerStatus(PlayerIndex.Three, window, gameTime);

            window.X = Functions.CenterX;
            DrawPlayerStatus(PlayerIndex.Four, window, gameTime);

            if (AControllerIsActivated)
            {
                // "Press start to continue" text
                Vector2 pressStartLocation = new Vector2(Functions.CenterX, Functions.PercentOfHeight(0.8));
                // The background colour variable is reused here as the pulsing text colour for the
                // prompt.
                backgroundColor= Functions.Shimmer(gameTime);

                DrawFunctions.DrawString(
                    spriteBatch,
                    ScreenManager.Font,
                    "Press Start to continue",
                    pressStartLocation,
                    backgroundColor,
                    0,
                    ScreenManager.Font.MeasureString("Press Start to continue") / 2,
                    1.5f,
                    SpriteEffects.None,
                    0);
            }

            ScreenManager.SpriteBatch.End();

            // base.Draw runs after End, so anything it draws is outside this screen's sprite batch
            // pass.
            base.Draw(gameTime);
        }
    }
}
