/*
 * Draws the save or load screen: background, plank title, button callouts, a window of up to six
 * save-game rows taken from SaveLoadManager.SaveGameDescriptions, a scroll bar and status
 * messages. The constructor fixes the mode. LoadContent must run before Draw, since it loads the
 * textures and computes most positions. Each Draw call receives the caller's currentSlot, and
 * between calls the drawer keeps only firstDrawnSlot, the save index in the top row, which Draw
 * moves so the current slot stays visible. In Save mode, index -1 stands for a New Save row placed
 * above the first save.
 */
#region Using Statements
using System;
using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using ObneLin.GameStateManagement;
#endregion

namespace SaveLoad
{
    class SaveLoadScreenDrawer
    {
        /// <summary>
        /// Save index shown in the top row; -1 means the New Save row is on top. Draw moves it so
        /// currentSlot stays within numSlotsToDisplay rows of it.
        /// </summary>
        int firstDrawnSlot = 0;

        SaveLoadScreen.SaveLoadScreenMode mode;

        /// <summary>
        /// Switches the first-slot position, the highlight width and the placement of the time and
        /// timestamp columns.
        /// </summary>
        bool wide = true; // used for creating two column versions
        /// <summary>
        /// Row count of the visible window, the New Save row included when it is shown; also the
        /// visible share used to size the scroll-bar thumb.
        /// </summary>
        int numSlotsToDisplay = 6;

        string saveTypeName;
        #region Texture and Position Data
        Texture2D backgroundTexture;
        Vector2 backgroundPosition;
        Texture2D plankTexture;
        Vector2 plankPosition;
        Texture2D backTexture;
        Vector2 backPosition;
        Texture2D deleteTexture;
        Vector2 deletePosition;
        Vector2 deleteTextPosition;
        Texture2D selectTexture;
        Vector2 selectPosition;
        Texture2D highlightTexture;
        Texture2D arrowTexture;
        Vector2 titleTextPosition;
        Vector2 backTextPosition;
        Vector2 selectTextPosition;
        Color buttonCalloutsColor = Color.Black;
        #endregion
        Texture2D scrollBarTexture;

        public SaveLoadScreenDrawer(SaveLoadScreen.SaveLoadScreenMode mode, String saveTypeName)
        {
            this.mode = mode;
            this.saveTypeName = saveTypeName;

            // Starting the window at -1 puts the New Save row on screen from the first Draw.
            if ((mode == SaveLoadScreen.SaveLoadScreenMode.Save) && IsNewSaveAvailable)
            {
                firstDrawnSlot = -1;
            }
        }

        /// <summary>
        /// Returns true in every case, so Save mode always adds the New Save row to the window and
        /// to the scroll-bar count.
        /// </summary>
        bool IsNewSaveAvailable
        {
            get
            {
                return true;
            }
        }
        #region Content Load

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public void LoadContent(ScreenManager screenManager)
        {
            ContentManager content = screenManager.Game.Content;

            // Load the scroll bar
            scrollBarTexture = content.Load<Texture2D>("gradient");
            backgroundTexture = content.Load<Texture2D>(@"Textures\MainMenu\MainMenu");
            plankTexture = content.Load<Texture2D>(@"Textures\MainMenu\MainMenuPlank03");
            backTexture = content.Load<Texture2D>(@"Textures\Buttons\BButton");
            selectTexture = content.Load<Texture2D>(@"Textures\Buttons\AButton");
            deleteTexture = content.Load<Texture2D>(@"Textures\button_back");
            highlightTexture = content.Load<Texture2D>(@"Textures\GameScreens\HighlightLarge");
            arrowTexture = content.Load<Texture2D>(@"Textures\GameScreens\SelectionArrow");

            deletePosition = new Vector2(Functions.CenterX - 240, Functions.CenterY + 245);
            deleteTextPosition = new Vector2(Functions.CenterX - 230, Functions.CenterY + 255);
            // Centers the background on the actual screen; most other positions are offsets from
            // its top-left corner.
            backgroundPosition = new Vector2((GameConstants.Instance().ActualScreenWidth - backgroundTexture.Width) / 2,
                                             (GameConstants.Instance().ActualScreenHeight - backgroundTexture.Height) / 2);
            // Centers the plank horizontally over the background, 60 pixels below its top.
            plankPosition = new Vector2(backgroundPosition.X + (backgroundTexture.Width) / 2 - plankTexture.Width / 2, backgroundPosition.Y + 60);
            
            backPosition = new Vector2(backgroundPosition.X + 225, backgroundPosition.Y + 610);
            selectPosition = new Vector2(backgroundPosition.X + 1120, backgroundPosition.Y + 610);

            // Centers "Load" inside the plank; Draw later replaces X with a centering for the real
            // title and keeps this Y.
            titleTextPosition = new Vector2(plankPosition.X +
                    (plankTexture.Width - FontManager.GetFont(FontManager.FontName.HeaderFont).MeasureString("Load").X) / 2,
                    plankPosition.Y + (plankTexture.Height - FontManager.GetFont(FontManager.FontName.HeaderFont).MeasureString("Load").Y) / 2);
         
            backTextPosition = new Vector2(backPosition.X + 55, backPosition.Y + 5);
            // Moves the delete label past the delete button image.
            deleteTextPosition.X += deleteTexture.Width;
            // Right-aligns "Select" so it ends 5 pixels left of the A button.
            selectTextPosition = new Vector2(selectPosition.X - FontManager.GetFont(FontManager.FontName.ButtonNamesFont).MeasureString("Select").X - 5, selectPosition.Y + 5);
        }

        /// <summary>
        /// Returns the position at which to draw the first slot description.
        /// </summary>
        Vector2 firstSlotPosition
        {
            get
            {
                if (wide)
                {
                    return new Vector2(Functions.CenterX - Functions.PercentOfWidth(.30) + 100, Functions.CenterY - 160);
                }
                else
                {
                    return new Vector2(Functions.CenterX - 345, Functions.CenterY - 160);
                }
            }
        }

        #endregion

        #region Drawing
        /// <summary>
        /// Draws Save or Load screen.
        /// </summary>
        /// <param name="currentSlot"></param>
        public void Draw(int currentSlot, SpriteBatch spriteBatch)
        {
            // Begin spriteBatch
            spriteBatch.Begin();

            // Draw background
            DrawFunctions.Draw(spriteBatch, backgroundTexture, backgroundPosition, Color.White);
            DrawFunctions.Draw(spriteBatch, plankTexture, plankPosition, Color.White);
            DrawFunctions.Draw(spriteBatch, backTexture, backPosition, Color.White);
            DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.ButtonNamesFont), "Back", backTextPosition, buttonCalloutsColor);
       

            // Draw the title for the page
            String title = mode == SaveLoadScreen.SaveLoadScreenMode.Load ? "Load" : "Save";
            title += " " + saveTypeName; // append the save type name to the screen
            // Centers the full title on the screen, such as "Save" followed by the save type name,
            // while keeping the Y from LoadContent.
            titleTextPosition.X = Functions.CenterX - FontManager.GetFont(FontManager.FontName.HeaderFont).MeasureString(title).X / 2;
            DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.HeaderFont), title, titleTextPosition, FontManager.TitleColor);

            // Draw the gamer tag and the storage device
            if (!SaveLoadManager.UsingTitleLocation)
            {
                SpriteFont font = FontManager.GetFont(FontManager.FontName.CaptionFont);
                string gamertag = Functions.GetGamertag(GameConstants.leadController) + "'s";
                String storageDevice = CalypsoHelper.FileManager.DeviceTypeString;
                // Both strings are drawn with their own width as origin, so each ends at CenterX +
                // 540 instead of starting there, the device line one LineSpacing below the
                // gamertag.
                Vector2 gamertagWidth = new Vector2(font.MeasureString(gamertag).X, 0);
                Vector2 storageDeviceWidth = new Vector2(font.MeasureString(storageDevice).X, 0);
                Vector2 gamertagLocation = new Vector2(Functions.CenterX + 540, titleTextPosition.Y);
                Vector2 onLocation = new Vector2(gamertagLocation.X, gamertagLocation.Y + font.LineSpacing);

                DrawFunctions.DrawString(spriteBatch, font, gamertag, gamertagLocation, Color.Black, 0f, gamertagWidth, 1f, SpriteEffects.None, 0f);
                DrawFunctions.DrawString(spriteBatch, font, storageDevice, onLocation, Color.Black, 0f, storageDeviceWidth, 1f, SpriteEffects.None, 0f);
            }

            // do not show the list of saves if we're in the middle of checking it
            // or if the storage device is currently unavailable
            if (SaveLoadManager.SaveGameDescriptions != null && !SaveLoadManager.WaitForActivity)
            {
                // Number of top rows taken by the New Save entry; it stays 0 unless that row is
                // drawn below.
                int saveGameOffset = 0;

                // check for valid ranges
                if (currentSlot == SaveLoadManager.SaveGameDescriptions.Count)
                {
                    // A currentSlot equal to Count is one past the last save. Save mode wraps it
                    // to the New Save row and Load mode pulls it back to the last save, so with 3
                    // saves, 3 becomes -1 in Save mode and 2 in Load mode. Only this local copy
                    // changes; the caller's value is untouched.
                    if (mode == SaveLoadScreen.SaveLoadScreenMode.Save)
                    {
                        // set to (-1) because "New Save" is in the list of save games
                        currentSlot = -1;
                    }
                    else
                    {
                        // otherwise, set currentSlot to a valid range
                        currentSlot--;
                    }
                }

                // Establish firstDrawnSlot variable
                if (currentSlot >= firstDrawnSlot + numSlotsToDisplay)
                {
                    // Scrolls down just enough to make currentSlot the bottom row: with
                    // firstDrawnSlot 0 and currentSlot 6, the window becomes saves 1 to 6.
                    firstDrawnSlot = (currentSlot - numSlotsToDisplay + 1);
                }
                else if (currentSlot < firstDrawnSlot)
                {
                    // Scrolls up so currentSlot becomes the top row. In Load mode with no saves,
                    // currentSlot 0 was turned into -1 above and lands here.
                    firstDrawnSlot = currentSlot;
                }

                // Establish "New Save " title in save menu
                if ((mode == SaveLoadScreen.SaveLoadScreenMode.Save) && (firstDrawnSlot == -1))
                {
                    // The New Save row is drawn only while it is at the top of the window, in the
                    // first row position.
                    Vector2 position = firstSlotPosition;

                    Color color = Color.Black;
                    if (-1 == currentSlot)
                    {
                        color = FontManager.HighlightColor;

                        DrawFunctions.Draw(spriteBatch, highlightTexture, position + new Vector2(-100, -23), Color.White);
                        DrawFunctions.Draw(spriteBatch, arrowTexture, position + new Vector2(-75, -15), Color.White);
                        DrawFunctions.Draw(spriteBatch, selectTexture, selectPosition, Color.White);
                        DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.ButtonNamesFont), "Select", selectTextPosition, buttonCalloutsColor);

                    }
                    // The New Save row shows placeholder dashes in the description column and near
                    // the center.
                    DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.GearInfoFont), "-------empty------", position, color);

                    position.X = Functions.CenterX - 70;
                    DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.GearInfoFont), "-----", position, color);

                    // Makes the loop start at row 1, since row 0 now holds New Save.
                    saveGameOffset = 1;
                }

                // Iterate through SaveGameDescriptions to display all the information, from the
                // first drawn slot to the last save. Rows start at save 0 at the earliest: in Load
                // mode a first drawn slot of -1 (the emptied list) has no New Save row.
                for (int numSaveGamesDisplayed = Math.Max(saveGameOffset, -firstDrawnSlot);
                    numSaveGamesDisplayed < Math.Min(numSlotsToDisplay, SaveLoadManager.SaveGameDescriptions.Count - firstDrawnSlot); numSaveGamesDisplayed++)
                {

                    // Row r shows save r + firstDrawnSlot, placed LineSpacing + 40 pixels below
                    // the row before it. In Save mode with firstDrawnSlot -1 and 10 saves, rows 1
                    // to 5 show saves 0 to 4. With firstDrawnSlot 2, rows 0 to 5 show saves 2 to
                    // 7.
                    Vector2 position = new Vector2(firstSlotPosition.X, firstSlotPosition.Y);
                    position.Y += numSaveGamesDisplayed * (FontManager.GetFont(FontManager.FontName.GearInfoFont).LineSpacing + 40);

                    Color color = Color.Black;
                    // Highlight the appropriate option selected based on the currentSlot index
                    if (numSaveGamesDisplayed == currentSlot - firstDrawnSlot)
                    {
                        // This row holds currentSlot, so it gets the highlight colour, highlight
                        // bar, arrow and button callouts.
                        color = FontManager.HighlightColor;

                        if (wide)
                        {
                            // The wide layout stretches the highlight to 60% of screen width
                            // instead of the texture's own width.
                            Rectangle highlightRectangle = new Rectangle((int)(position.X - 100), (int)(position.Y - 23), Functions.PercentOfWidth(.6), highlightTexture.Height);
                            DrawFunctions.Draw(spriteBatch, highlightTexture, highlightRectangle, Color.White);
                        }
                        else
                        {
                            DrawFunctions.Draw(spriteBatch, highlightTexture, position + new Vector2(-100, -23), Color.White);
                        }

                        DrawFunctions.Draw(spriteBatch, arrowTexture, position + new Vector2(-75, -15), Color.White);

                        // Delete is offered only when saves are not kept in the title location.
                        if (!SaveLoadManager.UsingTitleLocation)
                        {
                            DrawFunctions.Draw(spriteBatch, deleteTexture, deletePosition, Color.White);
                            DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.ButtonNamesFont), "Delete", deleteTextPosition, buttonCalloutsColor);
                        }
                        DrawFunctions.Draw(spriteBatch, selectTexture, selectPosition, Color.White);
                        DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.ButtonNamesFont), "Select", selectTextPosition, buttonCalloutsColor);
                      
                    }

                    // Display the chapter name first
                    int offsetY = -Functions.PercentOfHeight(0.0075);
                    // The chapter name is raised by 0.75% of screen height relative to the other
                    // columns.
                    DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.ButtonNamesFont), SaveLoadManager.SaveGameDescriptions[numSaveGamesDisplayed + firstDrawnSlot].ChapterName, new Vector2(position.X, position.Y+offsetY), color);

                    // Then display the time info (which includes day number)
                    if (!wide)
                        position.X = Functions.CenterX - Functions.PercentOfWidth(.04f);
                    else
                        position.X = Functions.CenterX + Functions.PercentOfWidth(.08);


                    bool fileSizeExists = GameConstants.Instance().DisplayFileSize;
                    // When file sizes are shown, the description moves left by 3% of width; the
                    // size is right-justified 7% of width to its right.
                    if (fileSizeExists)
                        position.X -= Functions.PercentOfWidth(.03);
                    // A null description or a null file size skips that column for the row.
                    if (SaveLoadManager.SaveGameDescriptions[numSaveGamesDisplayed + firstDrawnSlot].Description != null)
                        DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.GearInfoFont), SaveLoadManager.SaveGameDescriptions[numSaveGamesDisplayed + firstDrawnSlot].Description, position, color);

                    if (fileSizeExists)
                    {
                        if (SaveLoadManager.SaveGameDescriptions[numSaveGamesDisplayed + firstDrawnSlot].FileSize != null)
                            DrawFunctions.DrawStringRightJustified(spriteBatch, FontManager.GetFont(FontManager.FontName.GearInfoFont), SaveLoadManager.SaveGameDescriptions[numSaveGamesDisplayed + firstDrawnSlot].FileSize, new Vector2(position.X + Functions.PercentOfWidth(.07), position.Y), color);
                    }

                    // In the wide layout the timestamp is right-aligned to CenterX plus 26% of
                    // width by subtracting its measured width.
                    if (wide)
                        position.X = Functions.CenterX + Functions.PercentOfWidth(.26) - FontManager.GetFont(FontManager.FontName.GearInfoFont).MeasureString(SaveLoadManager.SaveGameDescriptions[numSaveGamesDisplayed + firstDrawnSlot].Timestamp.ToString()).X;
                    else
                        position.X = Functions.CenterX + Functions.PercentOfWidth(.04f);

                    DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.GearInfoFont), SaveLoadManager.SaveGameDescriptions[numSaveGamesDisplayed + firstDrawnSlot].Timestamp.ToString(), position, color);
                }

                //calculate numbers for the scroll bar
                int firstStoryNum = firstDrawnSlot;
                int numStories = SaveLoadManager.SaveGameDescriptions.Count;
                // Counting New Save as one more item, and shifting the first index by one, maps
                // the -1 top row to scroll position 0.
                if ((mode == SaveLoadScreen.SaveLoadScreenMode.Save) && IsNewSaveAvailable)
                {
                    firstStoryNum += 1;
                    // New save is out of range until you change modes!  Bold assumption of Load and Save mode having access
                    // to different offset numbers!
                    numStories += 1;
                }

                //Determine if there are enough saves for a scroll bar to be needed
                if (numSlotsToDisplay < numStories)
                {
                    //Display the scroll bar
                    int left = Functions.CenterX + 540;
                    int top = Functions.CenterY - 200;
                    int height = 400;
                    // The track is a 20 by 400 pixel strip at CenterX + 540, CenterY - 200, drawn
                    // only when there are more items than rows.
                    DrawFunctions.Draw(spriteBatch, scrollBarTexture, new Rectangle(left, top, 20, height), Color.White);

                    //This part defines the dimensions of the scroll bar itself
                    float newtop = ((float)firstStoryNum / numStories) * height + top; //changes the top of the scroll bar according to saves
                    // The thumb's top and length are the window's share of all items. In Save mode
                    // with 10 saves and firstDrawnSlot 2, firstStoryNum 3 and numStories 11 put
                    // the top 3/11 * 400 ≈ 109 below the track top. The length is then 6/11 * 400
                    // ≈ 218.
                    float horzSpace = ((float)numSlotsToDisplay / numStories) * height; //changes how much of the scroll bar goes dark
                    // The thumb is inset by this many pixels on every side, so the example above
                    // draws it 12 wide and 210 tall.
                    int horzSize = 4; //changes the horizontal space between the light and dark parts of the scroll bar
                    //Draw the sroll bar
                    DrawFunctions.Draw(spriteBatch, scrollBarTexture, new Rectangle(left + horzSize, (int)newtop + horzSize, 20 - (2 * horzSize), (int)horzSpace - (2 * horzSize)), Color.Gray);
                }
            }

            // Shown whenever a file operation is pending, in either mode, over whatever else has
            // been drawn.
            if (SaveLoadManager.waitForFileOperation)
            {
                DrawFunctions.DrawStringCentered(spriteBatch, FontManager.GetFont(FontManager.FontName.GearInfoFont), "Save in Progress...",
                    new Vector2(Functions.CenterX, Functions.CenterY), Color.Black, 1.5f);
            }

            // Null descriptions mean no storage device; the save list block above was skipped in
            // that case.
            if ((SaveLoadManager.SaveGameDescriptions == null))
            {

                DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.GearInfoFont), "No Storage Device Available", firstSlotPosition, Color.Black);
            }
            else if ((!SaveLoadManager.waitForFileOperation) &&
                (mode == SaveLoadScreen.SaveLoadScreenMode.Load) &&
                (SaveLoadManager.SaveGameDescriptions.Count <= 0))
            {
                // Only Load mode reports an empty list; in Save mode the New Save row stands in
                // for it.
                DrawFunctions.DrawString(spriteBatch, FontManager.GetFont(FontManager.FontName.GearInfoFont), "No Save Games Available", firstSlotPosition, Color.Black);
            }

            spriteBatch.End();
        }
        #endregion
    }
}
