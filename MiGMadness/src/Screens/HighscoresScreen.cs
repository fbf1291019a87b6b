/*
 * Shows one page of a high-score table and lets the player switch between the Solo and Coop lists
 * and page through them. The constructor computes fixed screen regions and the page size from the
 * layout, then loads the first page. HandleInput changes _listType or _pageNumber and calls
 * LoadHighscores, which refreshes _currentPageScores, _pageCount and _pageNumber together. Draw
 * reads that state each frame, slides the table with the screen transition and pulses only the
 * arrows that lead to another list or page. A select or cancel input exits the screen.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using MiGMadness.Common;
using MiGMadness.Common.Extensions;
using MiGMadness.GameStateManagement;
using MiGMadness.Highscores;

namespace MiGMadness.Screens
{
    // Displays current set of high scores.
    class HighscoresScreen : GameScreen
    {
        /// <summary>
        /// Pixel spacing between score rows; the constructor also divides the score column height
        /// by it to get _pageSize.
        /// </summary>
        private int _lineHeight;
        /// <summary>
        /// One-based; LoadHighscoresPage passes _pageNumber - 1 as the zero-based page index.
        /// </summary>
        int _pageNumber = 1;
        /// <summary>
        /// The constructor overwrites the initial 10 with the number of rows that fit, before any
        /// page is loaded.
        /// </summary>
        int _pageSize = 10;
        /// <summary>
        /// Ceiling of list size over page size; it is 0 for an empty list, so the MenuDown branch
        /// never pages.
        /// </summary>
        int _pageCount = 1;
        /// <summary>
        /// Has _pageSize slots; any slot the fill leaves unset stays null, and Draw skips it but
        /// still advances a row.
        /// </summary>
        TopScoreEntry[] _currentPageScores;
        /// <summary>
        /// Starts at the enum's default value; HandleInput keeps it between Solo and Coop.
        /// </summary>
        HighscoreList _listType;

        // Textures...
        Texture2D _barTexture;
        Texture2D _horizontalLineTexture;
        Texture2D _arrowLeftTexture;
        Texture2D _arrowRightTexture;
        Texture2D _arrowUpTexture;
        Texture2D _arrowDownTexture;

        // Layout...
        Rectangle _titleRegion;
        /// <summary>
        /// Band under the title that holds the list name and the left and right arrows.
        /// </summary>
        Rectangle _listSelectionRegion;
        /// <summary>
        /// The four columns split _bodyRegion, and their shared top edge is where the header line
        /// is drawn.
        /// </summary>
        Rectangle _regionColumnRank;
        Rectangle _regionColumnName;
        Rectangle _regionColumnWaves;
        Rectangle _regionColumnScore;
        Rectangle _bodyRegion;
        Rectangle _footerRightRegion;

        /// <summary>
        /// The layout runs only here, so the regions stay fixed for the screen's lifetime. Scores
        /// load here too, before LoadContent runs.
        /// </summary>
        public HighscoresScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            LayoutManager lm = LayoutManager.Instance;
            // The first array describes columns and the second rows; the result is indexed
            // [column, row], so regions[1, 0] is the middle column of the top row.
            var regions = lm.GetCellRectangles(new string[] { "0.1", "*", "0.1" }, 
                                               new string[] { "0.1", "0.2", "*", "0.1" }, true);

            // Set regions...
            _titleRegion = regions[1, 0];
            _listSelectionRegion = regions[1, 1];
            // Only Width changes, so the band keeps its left edge; for example, 1080 becomes 540.
            _listSelectionRegion.Width = Convert.ToInt16(_listSelectionRegion.Width * 0.5F);
            _bodyRegion = regions[1, 2];

            lm = LayoutManager.Instance;
            // Splits the body into rank, name, waves and score columns over a short top row and a
            // main row; only the main row (index 1) is kept.
            regions = lm.GetCellRectangles(new string[] { "120", "*", "100", "200"}, 
                                           new string[] { "0.2", "*" }, _bodyRegion);
            _regionColumnRank = regions[0, 1];
            _regionColumnName = regions[1, 1];
            _regionColumnWaves = regions[2, 1];
            _regionColumnScore = regions[3, 1];

            lm = LayoutManager.Instance;
            regions = lm.GetCellRectangles(new string[] { "*", "0.15", "*" }, 
                                           new string[] { "0.1", "*", "0.1" }, true);
            // Bottom-right cell of a 3×3 grid, where the back-control hint is drawn.
            _footerRightRegion = regions[2, 2];

            _lineHeight = 34;
            // Integer division drops any partial row: a 400-pixel score column gives 400 / 34 = 11
            // rows per page.
            _pageSize = _regionColumnScore.Height / _lineHeight;

            LoadHighscores();
        }

        public override void LoadContent()
        {
            _horizontalLineTexture = ScreenManager.Content.Load<Texture2D>("Content/Textures/HorizontalLine");
            // A plain texture that is stretched and tinted to draw the list selection bar.
            _barTexture = ScreenManager.Content.Load<Texture2D>("Content/Textures/blank");
            _arrowUpTexture = ScreenManager.Content.Load<Texture2D>("Content/Textures/Arrow-Up");
            _arrowDownTexture = ScreenManager.Content.Load<Texture2D>("Content/Textures/Arrow-Down");
            _arrowLeftTexture = ScreenManager.Content.Load<Texture2D>("Content/Textures/Arrow-Left");
            _arrowRightTexture = ScreenManager.Content.Load<Texture2D>("Content/Textures/Arrow-Right");
        }

        /// <summary>
        /// Loads whatever _pageNumber holds now; HandleInput sets the page first and then calls
        /// this.
        /// </summary>
        private void LoadHighscores()
        {
            LoadHighscoresPage(_pageNumber);
        }

        /// <summary>
        /// For example, 23 entries with a page size of 10 give ceil(2.3) = 3 pages, and page 3 is
        /// requested as index 2. Each call allocates a fresh array, so no rows carry over from the
        /// previous page or list.
        /// </summary>
        private void LoadHighscoresPage(int pageNumber)
        {
            // Set (or reset) page number...
            _pageNumber = pageNumber;
                
            // Create new scores array...
            _currentPageScores = new TopScoreEntry[_pageSize];
                
            // Retrieve full list size for the current list type...
            int fullListSize = MiGMadnessGame.PlayerManager.Highscores.GetFullListSize((int)_listType);

            // Determine number of pages of data...
            _pageCount = (int)Math.Ceiling((float)fullListSize / (float)_pageSize);

            // Initial page load...
            MiGMadnessGame.PlayerManager.Highscores.FillPageFromFullList((int)_listType, 
                                                                         _pageNumber - 1, 
                                                                         _currentPageScores);
        }

        private void DoCancel()
        {
            ExitScreen();
        }

        /// <summary>
        /// Only the first matching branch runs on each call: exit wins over a list change, and a
        /// list change wins over paging.
        /// </summary>
        public override void HandleInput(GameControls input)
        {
            base.HandleInput(input);

            // Select and cancel both leave the screen, because there is nothing to pick here.
            if (Common.GameControls.Instance.MenuSelect || 
                Common.GameControls.Instance.MenuCancel)
                DoCancel();
            else if (Common.GameControls.Instance.MenuLeft && _listType > HighscoreList.Solo)
            {
                // Reset page number...
                _pageNumber = 1;

                // Enum arithmetic assumes Solo through Coop are consecutive values.
                _listType = _listType - 1;
                // The page resets to 1 before reloading because the new list may have fewer pages.
                LoadHighscores();
            }
            else if (Common.GameControls.Instance.MenuRight && _listType < HighscoreList.Coop)
            {
                // Reset page number...
                _pageNumber = 1;

                // The Coop bound in the condition keeps the enum from moving past the last list.
                _listType = _listType + 1;
                LoadHighscores();
            }
            else if (Common.GameControls.Instance.MenuUp && _pageNumber > 1)
            {
                // The condition stops at page 1, so index 0 is the lowest page ever requested.
                _pageNumber--;
                LoadHighscores();
            }
            else if (Common.GameControls.Instance.MenuDown && _pageNumber < _pageCount)
            {
                // Bounded by _pageCount, so the fill is never asked for a page past the end of the
                // list.
                _pageNumber++;
                LoadHighscores();
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Everything draws inside one SpriteBatch Begin/End pair with non-premultiplied blending,
        /// which matches the raw alpha values set on the colours below.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Squaring eases the slide. With TransitionPosition 0.5 this is 0.25, which gives an
            // xOffset of -64 while transitioning on and 128 otherwise; position 0 gives no offset.
            float transitionOffset = (float)Math.Pow(this.TransitionPosition, 2);
            int xOffset = 0;

            // While transitioning on, the table slides in from the left over up to 256 pixels; in
            // every other state it moves right over up to 512.
            if (this.ScreenState == GameStateManagement.ScreenState.TransitionOn)
                transitionOffset =  -(transitionOffset * 256F);
            else
                transitionOffset = transitionOffset * 512F;

            xOffset = (int)transitionOffset;

            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Set colour dependant on transition position...
            Color fontColor = Color.White;
            fontColor.A = this.TransitionAlpha;
            Color fontColorShadow = Color.White;
            // Colour for arrows that lead nowhere: the transition alpha capped at 128, so these
            // arrows are at most about half opaque.
            fontColorShadow.A = Convert.ToByte(Math.Min((int)this.TransitionAlpha, 128));

            double seconds = gameTime.TotalGameTime.TotalSeconds * 6D;
            // Sine of six times game time, plus one, so flashScale swings between 0 and 2 with a
            // period of about 1.05 seconds (2π/6).
            float flashScale = (float)Math.Sin(seconds) + 1F;

            // Title...
            TextContext textContext = new TextContext();
            textContext.SpriteBatch = ScreenManager.SpriteBatch;
            textContext.Font = MiGMadnessGame.FontManager.Title1;
            textContext.Color = fontColor;
            textContext.Scale = 1.0F;
            Vector2 size = LayoutManager.DrawText(textContext, 0, _titleRegion, 
                PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, "= Top Guns =");

            // Display current page of scores...
            TextContext textContextHeading = new TextContext();
            textContextHeading.SpriteBatch = ScreenManager.SpriteBatch;
            textContextHeading.Font = MiGMadnessGame.FontManager.Heading1;
            textContextHeading.Color = fontColor;
            textContextHeading.Scale = 1.0F;
            string sListName;
            // Any value other than Coop shows the Solo label.
            switch (_listType)
            {
                case HighscoreList.Coop:
                    sListName = "Co-op rankings";
                    break;
                case HighscoreList.Solo:
                default:
                    sListName = "Solo rankings";
                    break;
            }

            // List selection bar...
            Color colorWhite = Color.Black;
            // colorWhite holds Color.Black here; its alpha comes from PositionToAlpha applied to
            // the transition position.
            colorWhite.A = PositionToAlpha(this.TransitionPosition, 0.5F);
            Viewport viewport = MiGMadnessGame.EntireViewport;
            // The bar spans the whole viewport width at the band's height, not just the halved
            // band.
            Rectangle barRectangle = new Rectangle(viewport.X, _listSelectionRegion.Top, MiGMadnessGame.EntireViewport.Width, _listSelectionRegion.Height);
            // A negative inflate trims 16 pixels from the top and the bottom, 32 in total, and
            // keeps the bar centred.
            barRectangle.Inflate(0, -16);

            ScreenManager.SpriteBatch.Draw(_barTexture, barRectangle, colorWhite);

            // Pulses the list name between 0.66 and 0.68 scale.
            textContext.Scale = 0.66F + (flashScale * 0.01F);
            size = LayoutManager.DrawText(textContext, 0, _listSelectionRegion,
                PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, sListName);

            Vector2 position;

            // Left arrow...
            float scaleArrow = 1.0F;
            Color shade;

            // At Solo there is no list to the left, so the arrow is drawn dim and still; otherwise
            // it pulses between 1.0 and 1.3 scale.
            if (_listType == HighscoreList.Solo)
            {
                scaleArrow = 1.0F;
                shade = fontColorShadow;
            }
            else
            {
                scaleArrow = 1.0F + (flashScale * 0.15F);
                shade = fontColor;
            }

            position = LayoutManager.GetPositionInRegion(_listSelectionRegion, PointAlignment.MiddleLeft);
            // The origin is the texture's right edge at its vertical centre, so the arrow ends 20
            // pixels left of the band and grows leftwards as it scales.
            Vector2 center = _arrowLeftTexture.Bounds.Center.ToVector2();
            center.X = _arrowLeftTexture.Bounds.Right;
            position.X = position.X - 20;
            ScreenManager.SpriteBatch.Draw(_arrowLeftTexture, position, null, shade, 0F, center, scaleArrow, SpriteEffects.None, 0F);

            // Right arrow...
            if (_listType == HighscoreList.Coop)
            {
                // At Coop there is no list further right, so this arrow is dimmed.
                scaleArrow = 1.0F;
                shade = fontColorShadow;
            }
            else
            {
                scaleArrow = 1.0F + (flashScale * 0.15F);
                shade = fontColor;
            }

            position = LayoutManager.GetPositionInRegion(_listSelectionRegion, PointAlignment.MiddleRight);
            center = _arrowRightTexture.Bounds.Center.ToVector2();
            // The origin is at the left edge, so the right arrow starts 20 pixels right of the
            // band and grows rightwards.
            center.X = 0;
            position.X = position.X + 20;
            ScreenManager.SpriteBatch.Draw(_arrowRightTexture, position, null, shade, 0F, center, scaleArrow, SpriteEffects.None, 0F);

            // Table headings...
            TextContext textContextColumnHeadings = new TextContext();
            textContextColumnHeadings.SpriteBatch = ScreenManager.SpriteBatch;
            textContextColumnHeadings.Font = ScreenManager.Font;
            textContextColumnHeadings.Color = fontColor;
            textContextColumnHeadings.Scale = 0.8F;

            position = LayoutManager.GetPositionInRegion(_regionColumnRank, PointAlignment.BottomRight);
            // Headings sit 10 pixels above the columns' top edge and are bottom-aligned, so the
            // text grows upwards from there.
            position.Y = _regionColumnRank.Top - 10;

            // The rows below reuse these X values, so each value lines up under its heading;
            // xOffset slides both with the transition.
            position.X = _regionColumnRank.Right - 20 - 20 + xOffset;
            LayoutManager.DrawText(textContextColumnHeadings, 0, position, PointAlignment.BottomRight, "Rank");

            position.X = _regionColumnName.Left + 20 + xOffset;
            LayoutManager.DrawText(textContextColumnHeadings, 0, position, PointAlignment.BottomLeft, "Name");

            position.X = _regionColumnWaves.Right - 20 + xOffset;
            LayoutManager.DrawText(textContextColumnHeadings, 0, position, PointAlignment.BottomRight, "Waves");

            position.X = _regionColumnScore.Right - 20 + xOffset;
            LayoutManager.DrawText(textContextColumnHeadings, 0, position, PointAlignment.BottomRight, "Score");

            // Horizontal line...
            int lineWidth = _regionColumnScore.Right - _regionColumnRank.Left;
            // Centres the line vertically on the columns' top edge.
            Rectangle lineRectangle = new Rectangle(_regionColumnRank.Left + xOffset, _regionColumnRank.Top - (_horizontalLineTexture.Height / 2), lineWidth, _horizontalLineTexture.Height);
            int lineInflate = Convert.ToInt16(lineWidth * 0.1F);
            // Inflate adds lineInflate on both sides, so the line ends up 20% wider than the
            // columns; for example, 1000 becomes 1200.
            lineRectangle.Inflate(lineInflate, 0);
            ScreenManager.SpriteBatch.Draw(_horizontalLineTexture, lineRectangle, fontColor);

            // Display leader entries...
            TextContext textContextScores = new TextContext();
            textContextScores.SpriteBatch = ScreenManager.SpriteBatch;
            textContextScores.Font = ScreenManager.HintFont;
            textContextScores.Color = fontColor;
            textContextScores.Scale = 1.0F;

            // The first row starts 10 pixels below the header line.
            position.Y = _regionColumnRank.Top + 10;

            // Loops over every slot, not just the filled ones, so position.Y ends at the same
            // place on a short last page and the pager arrows stay put.
            for (int i = 0; i < _pageSize; i++)
            {
                TopScoreEntry leader = _currentPageScores[i];

                if (leader != null)
                {
                    position.X = _regionColumnRank.Right - 20 - 20 + xOffset;
                    // The rank comes from RankAtLastPageFill, set when the page was filled.
                    LayoutManager.DrawText(textContextScores, 0, position, PointAlignment.TopRight, leader.RankAtLastPageFill.ToString());

                    position.X = _regionColumnName.Left + 20 + xOffset;
                    LayoutManager.DrawText(textContextScores, 0, position, PointAlignment.TopLeft, leader.Gamertag);

                    position.X = _regionColumnWaves.Right - 20 + xOffset;
                    LayoutManager.DrawText(textContextScores, 0, position, PointAlignment.TopRight, leader.Waves.ToString());

                    position.X = _regionColumnScore.Right - 20 + xOffset;
                    LayoutManager.DrawText(textContextScores, 0, position, PointAlignment.TopRight, leader.Score.ToString());
                }

                position.Y += _lineHeight;
            }

            // Pager...
            Vector2 ctrlPosition = LayoutManager.GetPositionInRegion(_bodyRegion, PointAlignment.BottomCenter);

            // Down...
            position.Y = position.Y + 10;
            // Only the X value of ctrlPosition is used; Y continues from the row loop. The down
            // arrow's origin is its top-left corner, so it starts 20 pixels right of centre.
            position.X = ctrlPosition.X + 20;
            Vector2 ctrlCenter = Vector2.Zero;

            // Uses >= so that an empty list, where _pageCount is 0, also shows the down arrow as
            // disabled.
            if (_pageNumber >= _pageCount)
            {
                scaleArrow = 1.0F;
                shade = fontColorShadow;
            }
            else
            {
                scaleArrow = 1.0F + (flashScale * 0.15F);
                shade = fontColor;
            }

            ScreenManager.SpriteBatch.Draw(_arrowDownTexture, position, null, shade, 0F, ctrlCenter, scaleArrow, SpriteEffects.None, 0F);
            
            // Up...
            position.X = ctrlPosition.X - 20;
            ctrlCenter = Vector2.Zero; 
            // The origin is at the top-right corner, so the up arrow ends 20 pixels left of
            // centre, mirroring the down arrow.
            ctrlCenter.X = _arrowUpTexture.Bounds.Width;

            // Page 1 has nothing above it, so the up arrow is dimmed.
            if (_pageNumber <= 1)
            {
                scaleArrow = 1.0F;
                shade = fontColorShadow;
            }
            else
            {
                scaleArrow = 1.0F + (flashScale * 0.15F);
                shade = fontColor;
            }

            ScreenManager.SpriteBatch.Draw(_arrowUpTexture, position, null, shade, 0F, ctrlCenter, scaleArrow, SpriteEffects.None, 0F);

            // Text for menu controls (right)...
            TextContext textContextVerbose = new TextContext();
            textContextVerbose.SpriteBatch = ScreenManager.SpriteBatch;
            textContextVerbose.Font = ScreenManager.HintFont;
            
            TextContext textContextButton = new TextContext();
            textContextButton.SpriteBatch = ScreenManager.SpriteBatch;
            textContextButton.Font = ScreenManager.ButtonFont;
            textContextButton.Color = fontColor;
            textContextButton.Scale = Constants.ButtonsFontScale;
            
            textContextVerbose.Color = fontColor;
            textContextVerbose.Scale = Constants.ControlsFontScale;
            // Draws the back hint in the footer cell, using the hint font for the label and the
            // button font for the glyph string passed last.
            LayoutManager.DrawControlsTextOptimised(textContextVerbose, textContextButton, _footerRightRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, " Back", ")");

            // Closes the batch opened at the top of Draw; because the sort mode is Deferred, all
            // the sprites above are submitted here.
            ScreenManager.SpriteBatch.End();
        }
    }
}
