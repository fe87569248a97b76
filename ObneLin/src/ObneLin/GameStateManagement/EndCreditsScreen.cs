/*
 * Plays the end credits in two phases driven by elapsed game time. LoadContent reads both credit
 * lists from credits.xml and starts the music. Update fades each titlesList entry in and out in
 * turn, then switches to a phase that scrolls scrollingList upward. Draw renders the current phase
 * from the index, alpha and scroll position Update computed, and sets endFlag once the list has
 * scrolled off the top, so the next Update loads the background and main menu screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;
using ObneLin.GameStateManagement;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace ObneLin.GameStateManagement
{
    public class EndCreditsScreen : GameScreen
    {
        public enum Styling
        {
            Column,
            Centered
        }

        private enum CreditsSection
        {
            PartOne,
            PartTwo
        }

        /// <summary>
        /// Public fields and a parameterless constructor let XML serialization rebuild both lists
        /// from the credits file.
        /// </summary>
        public class StoredCreditsData : SaveGame
        {
            public List<Credit> titlesList = new List<Credit>();
            public List<Credit> scrollingList = new List<Credit>();

            public StoredCreditsData() { }
        }

        /// <summary>
        /// One credit block: a title, its names, an optional line after the names, a flag for
        /// larger drawing in the title phase, and its scroll layout; Styling defaults to Column,
        /// the enum's first member.
        /// </summary>
        public class Credit
        {
            public Credit(){ }
            public Credit(string title, params string[] name)
            {
                this.Title = title;
                this.Names = name;
                this.Big = false;
                PostNameTitle = null;
            }
            public Credit(bool big, string title, params string[] name)
            {
                this.Title = title;
                this.Names = name;
                this.Big = big;
                PostNameTitle = null;
            }
            public string Title;
            public string PostNameTitle;
            public string[] Names;
            public bool Big;
            public Styling Styling;

            public Credit SetStyling(Styling styling)
            {
                this.Styling = styling;
                return this;
            }
        }

        List<Credit> titlesList = new List<Credit>();
        List<Credit> scrollingList = new List<Credit>();
        int currentCreditPos;
        float currentAlpha;
        CreditsSection creditsSection;
        Cue music;

        SpriteFont titlesFont;
        SpriteFont scrollFont;

        float scrollCoord;
        bool endFlag;
        /// <summary>
        /// Null until the first Update, so timing starts when the screen first updates rather than
        /// when it is built; it is reset at each new title and at the switch to scrolling.
        /// </summary>
        TimeSpan? startTime = null;

        float titlesScale = 1.0f;
        float scrollScale = 1.2f;

        public EndCreditsScreen()
        {
            CalypsoHelper.Functions.SetRichPresence(GamerPresenceMode.WatchingCredits);
        }

        public override void LoadContent()
        {
            StoredCreditsData data = (StoredCreditsData)FileManager.LoadFromTitleLocation("Content/credits.xml", typeof(StoredCreditsData));

            titlesList = data.titlesList;
            scrollingList = data.scrollingList;

            scrollFont = ScreenManager.Font;
            titlesFont = FontManager.GetFont(FontManager.FontName.AutomaticaBig);

            music = Audio.GetMusicCue("EndCreditsMusic");
            music.Play();

            base.LoadContent();
        }

        private void SaveCreditsFile()
        {
            StoredCreditsData data = new StoredCreditsData();
            data.titlesList = titlesList;
            data.scrollingList = scrollingList;
            CalypsoHelper.FileManager.SaveFile("credits.xml", data);
        }

        public override void ExitScreen()
        {
            music.Stop(AudioStopOptions.AsAuthored);
            base.ExitScreen();
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsPauseGame(ControllingPlayer))
            {
                ScreenManager.AddScreen(ScreenManager.PauseMenuType, ControllingPlayer);
            }

            base.HandleInput(input);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (startTime == null) startTime = gameTime.TotalGameTime;

            double seconds = (gameTime.TotalGameTime.TotalSeconds - ((TimeSpan)startTime).TotalSeconds);

            if (creditsSection == CreditsSection.PartOne)
            {
                #region First Part

                // Each title gets 2.5 seconds: hidden until 0.5, fading in until 1.0, fully
                // visible until 2.0, fading out until 2.5. At 0.75 seconds alpha is (0.75 - 0.5) *
                // 2 = 0.5; at 2.25 it is 2 * (2.5 - 2.25) = 0.5.
                if (seconds < 0.5) // 1st half of a second
                {
                    currentAlpha = 0f;
                }
                else if (seconds < 1.0) // 2nd half of a second
                {
                    currentAlpha = (float)((seconds - 0.5) * 2);
                }
                else if (seconds < 2.0) // 1 second
                {
                    currentAlpha = 1f;
                }
                else if (seconds < 2.5) // half a second
                {
                    currentAlpha = (float)((2.0) * (2.5 - seconds));
                }
                else
                {
                    // Advancing the index and restarting the clock together gives the next title
                    // its own cycle starting from zero.
                    currentCreditPos++;
                    startTime = gameTime.TotalGameTime;

                    // After the last title the scroll phase begins with the clock already reset,
                    // so it starts at PercentOfHeight(1).
                    if (currentCreditPos == titlesList.Count)
                    {
                        creditsSection = CreditsSection.PartTwo;
                        scrollCoord = Functions.PercentOfHeight(1);
                    }
                }

                #endregion
            }
            else
            {
                #region Second Part

                if (endFlag)
                {
                    LoadingScreen.Load(ScreenManager, false, null, (GameScreen)Activator.CreateInstance(ScreenManager.BackgroundScreenType), (GameScreen)Activator.CreateInstance(ScreenManager.MainMenuType));
                }
                else
                {
                    // The factor falls by 0.07 per second, reaching 0 after about 14.3 seconds and
                    // continuing below 0 as the list moves up.
                    scrollCoord = Functions.PercentOfHeight(1 - (seconds * 0.07)); //Speed divider
                }
                #endregion

            }

            Audio.Update();
            base.UpdateHalf(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            SpriteBatchWrapper sb = ScreenManager.SpriteBatch;
            sb.Begin();

            if (creditsSection == CreditsSection.PartOne)
            {
                Credit credit = titlesList[currentCreditPos];
                // Big credits are drawn at 1.5 times the normal scale, and the title above the
                // names at 0.6 of that.
                float scale = credit.Big ? titlesScale * 1.5f : titlesScale;

                // The title sits 0.9 line heights above center; with a LineSpacing of 40 and scale
                // 1 it is drawn 36 pixels above CenterY.
                DrawFunctions.DrawStringCentered(sb, titlesFont, credit.Title, new Vector2(Functions.CenterX, Functions.CenterY - titlesFont.LineSpacing * scale * 0.9f), Functions.Color(Color.White, currentAlpha), scale * 0.6f);

                float y = Functions.CenterY;
                Vector2 pos = new Vector2(Functions.CenterX, y);

                foreach (string s in credit.Names)
                {
                    DrawFunctions.DrawStringCentered(sb, titlesFont, s, pos, Functions.Color(Color.White, currentAlpha), scale);
                    pos.Y += titlesFont.LineSpacing * scale * 1.1f;
                }

                if (credit.PostNameTitle != null)
                {
                    // Raises the trailing line by 0.2 of a line, partly undoing the 1.1 line step
                    // taken after the last name.
                    pos.Y -= titlesFont.LineSpacing * scale * 0.2f;
                    DrawFunctions.DrawStringCentered(sb, titlesFont, credit.PostNameTitle, pos, Functions.Color(Color.White, currentAlpha), scale * 0.6f);
                }
            }
            else
            {
                // The whole list is laid out again from scrollCoord every frame, so pos.Y ends
                // just below the last credit drawn.
                Vector2 pos = new Vector2(Functions.CenterX, scrollCoord);

                foreach (Credit credit in scrollingList)
                {
                    if (credit.Styling == Styling.Column)
                    {
                        // The title is right-justified at center with two spaces as a gap, and the
                        // names start at center on the same line; a Column credit with no names
                        // adds no height.
                        DrawFunctions.DrawStringRightJustified(sb, scrollFont, credit.Title + "  ", pos, Color.White, scrollScale);

                        //0.15f fine tunning
                        foreach (string s in credit.Names)
                        {
                            // Names are drawn at 1.2 times scrollScale and shifted up by 0.15 of a
                            // line relative to the title.
                            DrawFunctions.DrawString(sb, scrollFont, s, new Vector2(pos.X, pos.Y - scrollFont.LineSpacing * scrollScale * 0.15f), Color.White, 0, Vector2.Zero, scrollScale * 1.2f, SpriteEffects.None, 0);
                            pos.Y += scrollFont.LineSpacing * scrollScale * 1.5f;
                        }
                    }
                    else
                    {
                        DrawFunctions.DrawStringCentered(sb, scrollFont, credit.Title, pos, Color.White, scrollScale);
                        pos.Y += scrollFont.LineSpacing * scrollScale * 1.5f;
                        foreach (string s in credit.Names)
                        {
                            DrawFunctions.DrawStringCentered(sb, scrollFont, s, pos, scrollScale * 1.2f);
                            pos.Y += scrollFont.LineSpacing * scrollScale * 1.5f;
                        }
                    }
                }

                // Once the bottom of the laid-out list is above minus PercentOfHeight(0.1),
                // endFlag makes the next Update leave the credits.
                if (pos.Y < -Functions.PercentOfHeight(0.1)) endFlag = true;
            }

            sb.End();
            base.Draw(gameTime);
        }
    }
}
