/*
 * Computes screen layout and draws text with the Microsoft.Xna.Framework SpriteBatch. A lazily
 * created shared instance holds a full viewport and its top and bottom halves. It splits that
 * viewport, or any rectangle, into a grid of cell rectangles from width and height strings. Static
 * helpers turn a PointAlignment into an anchor point inside a rectangle or an origin offset inside
 * measured text, and the text methods chain them: a region and alignment give a position, the text
 * size gives an origin, and SpriteBatch.DrawString draws there. Combo text draws pieces in two
 * fonts along one shared middle line, measuring the whole line first so it aligns as a unit; other
 * helpers fit a texture's aspect ratio into a region.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text.RegularExpressions;

namespace MiGMadness.Common
{
    /// <summary>
    /// Only the viewport and grid members need an instance; every text, alignment and fitting
    /// helper is static and can be called without Instance.
    /// </summary>
    public class LayoutManager
    {
        #region Instance
        /// <summary>
        /// Backing field for Instance; stays null until Instance is first read.
        /// </summary>
        private static LayoutManager _instance;

        public static LayoutManager Instance
        {
            get
            {
                // Created on first access and seeded with a 1280x720 viewport at the origin, so
                // TopViewport and BottomViewport hold usable values before anything calls
                // SetViewports.
                if (_instance == null)
                {
                    _instance = new LayoutManager();
                    _instance.SetViewports(new Viewport { X = 0, Y = 0, Width = 1280, Height = 720 });
                }
                return _instance;
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Leaves all three viewports at their default zero size; only Instance seeds them, so a
        /// separately constructed LayoutManager needs SetViewports before its viewport or grid
        /// values mean anything.
        /// </summary>
        public LayoutManager()
        {
            
        }
        #endregion

        #region Properties
        public Viewport EntireViewport
        {
            get { return _entireViewport; }
            // Setting goes through SetViewports so the two halves are always recomputed together
            // with the whole.
            set { SetViewports(value); }
        }

        public Viewport TopViewport
        {
            get { return _topViewport; }
        }

        public Viewport BottomViewport
        {
            get { return _bottomViewport; }
        }

        /// <summary>
        /// Viewport is a struct, so these hold copies; changing the viewport passed in afterwards
        /// does not change them.
        /// </summary>
        private Viewport _entireViewport;
        private Viewport _topViewport;
        private Viewport _bottomViewport;
        #endregion

        #region Public
        /// <summary>
        /// Splits the viewport into an upper and lower half: each gets Height / 2 by integer
        /// division, and the bottom half starts at Y equal to the top half's height. For 1280x720
        /// at (0,0) the top is (0,0,1280,360) and the bottom (0,360,1280,360); with an odd height
        /// such as 721 each half gets 360.
        /// </summary>
        public void SetViewports(Viewport entireViewport)
        {
            _entireViewport = entireViewport;
            // Copying the whole struct first carries X, Width, MinDepth and MaxDepth into both
            // halves before their heights and Y are overwritten.
            _topViewport = entireViewport;
            _bottomViewport = entireViewport;


            _topViewport.Height = _entireViewport.Height / 2;
            _bottomViewport.Height = _entireViewport.Height / 2;
            _bottomViewport.Y = _topViewport.Height;
        }
        /// <summary>
        /// Grid over an arbitrary region with no title-safe inset.
        /// </summary>
        public Rectangle[,] GetCellRectangles(string[] columnWidths, string[] rowHeights, Rectangle region)
        {            
            return GetCellRectangles(columnWidths, rowHeights, region, false);
        }        
        /// <summary>
        /// Grid over the full viewport; onlySafeZones trims 5% from each edge first.
        /// </summary>
        public Rectangle[,] GetCellRectangles(string[] columnWidths, string[] rowHeights, bool onlySafeZones)
        {
            return GetCellRectangles(columnWidths, rowHeights, new Rectangle(_entireViewport.X, _entireViewport.Y, _entireViewport.Width, _entireViewport.Height), onlySafeZones);
        }
        #endregion

        #region Private
        /// <summary>
        /// Builds an array indexed [column, row]. A spec starting with '*' shares what is left
        /// over, one starting with '0.' is a fraction of the available span, and any other is
        /// parsed as whole pixels, so '1.0' or an empty string throws FormatException. Column
        /// results are parked in row 0 and row results in column 0, then copied across, so both
        /// arrays must be non-empty. Sizes are not clamped: if fixed sizes exceed the space, star
        /// cells get a negative size.
        /// </summary>
        private Rectangle[,] GetCellRectangles(string[] columnWidths, string[] rowHeights, Rectangle region, bool onlySafeZones)
        {
            Rectangle[,] cellRectangles;

            int columnCount = columnWidths.Length;
            int rowCount = rowHeights.Length;

            cellRectangles = new Rectangle[columnCount, rowCount];

            int width = region.Width;
            int height = region.Height;

            int leftInset = 0;
            int rightInset = 0;
            int topInset = 0;
            int bottomInset = 0;

            // calculate title safe area values
            if (onlySafeZones)
            {
                // Title-safe trim of 5% per edge, truncated to int: a 1280x720 region gets insets
                // of 64 and 36, leaving 1152x648 to share out.
                leftInset = (int)(width * 0.05f);
                rightInset = (int)(width * 0.05f);
                topInset = (int)(height * 0.05f);
                bottomInset = (int)(height * 0.05f);
            }



            int widthAvail = width - leftInset - rightInset;
            int heightAvail = height - topInset - bottomInset;

            // Running remainders that every parsed size, including the -1 star placeholder, is
            // subtracted from; star cells split what is left.
            int widthAvailColumnRemaining = widthAvail;
            int heightAvailRowRemaining = heightAvail;

            Rectangle cellRectangle;

            //Figure out the width of each column
            int columnIndex = 0;
            int asteriskColumnCount = 0;

            // The first column pass only finds widths; X positions must wait because star widths
            // depend on the final remainder.
            foreach (string width0 in columnWidths)
            {
                string colWidth = width0.ToLower(Constants.SupportedCulture);
                int cw;
                if (colWidth.StartsWith("*"))
                {
                    // -1 marks a star column until the second pass replaces it with the shared
                    // width.
                    cw = -1;
                    asteriskColumnCount++;
                }
                else if (colWidth.StartsWith("0."))
                {
                    // Fraction of the width left after insets, truncated: '0.25' of 1152 gives
                    // 288.
                    float p = Convert.ToSingle(colWidth, Constants.SupportedCulture.NumberFormat);
                    cw = (int)(widthAvail * p);
                }
                else
                {
                    cw = Convert.ToInt32(colWidth, Constants.SupportedCulture.NumberFormat);
                }

                widthAvailColumnRemaining -= cw;
                // Only Width matters here; X, Y and Height are filled in by the later passes.
                cellRectangle = new Rectangle(0, 0, cw, 0);

                cellRectangles[columnIndex, 0] = cellRectangle;
                columnIndex++;
            }

            int asteriskWidth = 0;
            //scale * columns
            if (asteriskColumnCount > 0)
            {
                // Integer division leaves leftover pixels unassigned. For columns '*', '*', '400'
                // across 1280 with no inset, the remainder is 1280 + 1 + 1 - 400 = 882, so each
                // star column is 441.
                asteriskWidth = widthAvailColumnRemaining / asteriskColumnCount;
            }

            int x = region.X + leftInset;
            columnIndex = 0;

            // Lays columns left to right from the inset edge; star columns take the shared width,
            // the rest keep their first-pass width.
            for (columnIndex = 0; columnIndex < columnCount; columnIndex++)
            {
                cellRectangle = cellRectangles[columnIndex, 0];
                cellRectangle.X = x;

                int width0 = cellRectangle.Width;
                // The spec is read again because a star column's stored width is only the -1
                // placeholder.
                string s = columnWidths[columnIndex].ToLower(Constants.SupportedCulture);
                int cellWidth;

                if (s.StartsWith("*"))
                {
                    cellWidth = asteriskWidth;
                }
                else
                {
                    cellWidth = width0;
                }

                cellRectangle.Width = cellWidth;

                x += cellWidth;

                cellRectangles[columnIndex, 0] = cellRectangle;
            }

            //Figure out the height of each row

            int rowIndex = 0;
            int asteriskRowCount = 0;


            // Mirrors the column pass, parking heights in column 0. Every [0, row] cell takes its
            // X and Width from [0, 0], which the column pass has already set.
            foreach (string height0 in rowHeights)
            {
                string rowHeight = height0.ToLower(Constants.SupportedCulture);
                int rh;
                if (rowHeight.StartsWith("*"))
                {
                    rh = -1;
                    asteriskRowCount++;
                }
                else if (rowHeight.StartsWith("0."))
                {
                    float p = Convert.ToSingle(rowHeight, Constants.SupportedCulture.NumberFormat);
                    rh = (int)(heightAvail * p);
                }
                else
                {
                    rh = Convert.ToInt32(rowHeight, Constants.SupportedCulture.NumberFormat);
                }

                heightAvailRowRemaining -= rh;
                cellRectangle = cellRectangles[0, rowIndex];
                cellRectangle.Height = rh;
                cellRectangle.X = cellRectangles[0, 0].X;
                cellRectangle.Width = cellRectangles[0, 0].Width;
                cellRectangles[0, rowIndex] = cellRectangle;

                rowIndex++;
            }

            int asteriskHeight = 0;
            //scale * rows
            if (asteriskRowCount > 0)
            {
                // Same share-out as columns: 720 high with rows '100', '*' leaves 720 - 100 + 1 =
                // 621 for the star row.
                asteriskHeight = heightAvailRowRemaining / asteriskRowCount;
            }

            int y = region.Y + topInset;
            rowIndex = 0;

            // Sets each row's Y from top to bottom, then fills columns 1 onward of that row from
            // the X and Width stored in row 0.
            for (rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                cellRectangle = cellRectangles[0, rowIndex];
                cellRectangle.Y = y;
                int height0 = cellRectangle.Height;
                string s = rowHeights[rowIndex].ToLower(Constants.SupportedCulture);
                int cellHeight;

                if (s.StartsWith("*"))
                {
                    cellHeight = asteriskHeight;
                }
                else
                {
                    cellHeight = height0;
                }

                cellRectangle.Height = cellHeight;
                cellRectangles[0, rowIndex] = cellRectangle;

                for (columnIndex = 1; columnIndex < columnCount; columnIndex++)
                {
                    cellRectangle = cellRectangles[columnIndex, rowIndex];
                    cellRectangle.X = cellRectangles[columnIndex, 0].X;
                    cellRectangle.Width = cellRectangles[columnIndex, 0].Width;
                    cellRectangle.Y = y;
                    cellRectangle.Height = cellHeight;
                    cellRectangles[columnIndex, rowIndex] = cellRectangle;
                }

                y += cellHeight;
            }

            return cellRectangles;
        }
        #endregion

        #region Text
        #region Instance
        /// <summary>
        /// Draws with no sprite effects at layer depth 0, so the context's SpriteBatch must already
        /// be between Begin and End. The origin is in unscaled text units, because DrawString
        /// applies it before scale and rotation.
        /// </summary>
        public static void DrawText(TextContext textContext, float rotation, Vector2 position, Vector2 origin, string text)
        {
            SpriteBatch spriteBatch = textContext.SpriteBatch;
            SpriteFont font = textContext.Font;
            float scale = textContext.Scale;
            Color color = textContext.Color;

            spriteBatch.DrawString(font, text, position, color, rotation, origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Measures the unscaled string to choose the origin, since DrawString scales around it,
        /// then returns the scaled size so callers can advance by on-screen width. 'Go' measuring
        /// 40x20 at scale 2 with MiddleCenter uses origin (20,10) and returns (80,40).
        /// </summary>
        public static Vector2 DrawText(TextContext textContext, float rotation, Vector2 position, PointAlignment textOrigin, string text)
        {
            SpriteFont font = textContext.Font;
            float scale = textContext.Scale;

            Vector2 textSize = font.MeasureString(text);
            Vector2 origin = LayoutManager.GetOriginForTextSize(textSize, textOrigin);
            DrawText(textContext, rotation, position, origin, text);
            textSize *= scale;
            return textSize;
        }

        /// <summary>
        /// alignInRegion picks the point in the region and textOrigin picks which point of the text
        /// sits on it, so BottomRight for both puts the text in the lower right corner.
        /// </summary>
        public static Vector2 DrawText(TextContext textContext, float rotation, Rectangle region, PointAlignment alignInRegion, PointAlignment textOrigin, string text)
        {
            Vector2 position = LayoutManager.GetPositionInRegion(region, alignInRegion);
            return LayoutManager.DrawText(textContext, rotation, position, textOrigin, text);
        }


        /// <summary>
        /// Resolves the anchor point in the region; the drawn size is discarded.
        /// </summary>
        public static void DrawControlsTextOptimised(TextContext labelTextContext, TextContext controlTextContext, Rectangle region, PointAlignment alignInRegion, PointAlignment textOrigin, bool isControllerAttached, string label, string controllerControl, string keyboardKey)
        {
            Vector2 position = LayoutManager.GetPositionInRegion(region, alignInRegion);
            DrawControlsTextOptimised(labelTextContext, controlTextContext, position, textOrigin, isControllerAttached, label, controllerControl, keyboardKey);
        }

        public static void DrawControlsTextOptimised(TextContext labelTextContext, TextContext controlTextContext, Rectangle region, PointAlignment alignInRegion, PointAlignment textOrigin, string label, string controllerControl)
        {
            Vector2 position = LayoutManager.GetPositionInRegion(region, alignInRegion);
            DrawControlsTextOptimised(labelTextContext, controlTextContext, position, textOrigin, label, controllerControl);
        }

        /// <summary>
        /// Draws controllerControl in controlTextContext, then label to its right in
        /// labelTextContext, as one line aligned as a whole by textOrigin.
        /// </summary>
        public static Vector2 DrawControlsTextOptimised(TextContext labelTextContext, TextContext controlTextContext, Vector2 position, PointAlignment textOrigin, bool isControllerAttached, string label, string controllerControl, string keyboardKey)
        {
            return DrawComboTextOptimised(controlTextContext, position, textOrigin, controllerControl, labelTextContext, label);
        }

        public static Vector2 DrawControlsTextOptimised(TextContext labelTextContext, TextContext controlTextContext, Vector2 position, PointAlignment textOrigin, string label, string controllerControl)
        {
            return DrawComboTextOptimised(controlTextContext, position, textOrigin, controllerControl, labelTextContext, label);
        }

        /// <summary>
        /// Passes null for keyboardKey to the fuller overload.
        /// </summary>
        public static void DrawControlsText(TextContext actionTextContext, TextContext buttonsTextContext, Rectangle region, PointAlignment alignInRegion, PointAlignment textOrigin, bool isControllerAttached, string text, string controllerControl)
        {
            DrawControlsText(actionTextContext, buttonsTextContext, region, alignInRegion, textOrigin, isControllerAttached, text, controllerControl, null);
        }

        /// <summary>
        /// text is a format string whose {0} marker is replaced by controllerControl drawn in
        /// buttonsTextContext, with the other words in actionTextContext. Any higher marker would
        /// index past the one-element array and throw.
        /// </summary>
        public static Vector2 DrawControlsText(TextContext actionTextContext, TextContext buttonsTextContext, Vector2 position, PointAlignment textOrigin, bool isControllerAttached, string text, string controllerControl, string keyboardKey)
        {
            string[] texts = new string[] { controllerControl };
            return DrawComboText(actionTextContext, position, textOrigin, text, buttonsTextContext, texts);
        }

        public static void DrawControlsText(TextContext actionTextContext, TextContext buttonsTextContext, Rectangle region, PointAlignment alignInRegion, PointAlignment textOrigin, bool isControllerAttached, string text, string controllerControl, string keyboardKey)
        {
            Vector2 position = LayoutManager.GetPositionInRegion(region, alignInRegion);
            DrawControlsText(actionTextContext, buttonsTextContext, position, textOrigin, isControllerAttached, text, controllerControl, keyboardKey);
        }

        /// <summary>
        /// Region form of DrawComboText; parm supplies the strings for {0}, {1} and so on.
        /// </summary>
        public static Vector2 DrawComboText(TextContext textContext1, Rectangle region, PointAlignment alignInRegion, PointAlignment textOrigin, string formatText, TextContext textContext2, params string[] parm)
        {
            Vector2 position = LayoutManager.GetPositionInRegion(region, alignInRegion);
            return DrawComboText(textContext1, position, textOrigin, formatText, textContext2, parm);
        }

        /// <summary>
        /// The pattern has a capturing group, so Regex.Split keeps the markers as elements: 'Press
        /// {0} to jump' becomes 'Press ', '{0}', ' to jump'. Literal pieces draw in textContext1
        /// and each marker is replaced by parm[n] in textContext2. Markers take one or two digits,
        /// so '{100}' stays literal text, and a marker past the end of parm throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static Vector2 DrawComboText(TextContext textContext1, Vector2 position, PointAlignment textOrigin, string formatText, TextContext textContext2, params string[] parm)
        {
            string[] elements = _comboFormatTextRegex.Split(formatText);
            // The whole line is measured before drawing so textOrigin aligns the block as a unit
            // rather than piece by piece.
            Vector2 textSize = MeasureComboText(textContext1, formatText, textContext2, parm);

            Vector2 pt = position;

            Vector2 origin1 = LayoutManager.GetOriginForTextSize(textSize, textOrigin);
            // pt becomes the block's top-left corner; textSize is already scaled here, so the
            // offset is in screen units.
            pt -= origin1;

            //move back left
            Vector2 animationBackLeft = new Vector2(0, textSize.Y / 2.0f);
            // Each piece is drawn MiddleLeft at half the block height below its top, so pieces
            // from fonts of different heights share one middle line.
            Vector2 pt2 = pt + animationBackLeft;
            Vector2 nextOffset = Vector2.Zero;
            Vector2 textSize2;


            int ix;
            for (ix = 0; ix < elements.Length; ix++)
            {
                string element = elements[ix];

                // Split yields empty strings where a marker starts or ends the text or two markers
                // touch; these are skipped.
                if (!string.IsNullOrEmpty(element))
                {                    

                    // After Split no literal piece can hold a marker, so a match identifies a
                    // marker element.
                    if (_comboFormatTextRegex.IsMatch(element))
                    {
                        int formatIndex = Convert.ToInt32(element.Trim(new char[] { '{', '}' }), Constants.SupportedCulture.NumberFormat);

                        textSize2 = DrawText(textContext2, 0.0f, pt2, PointAlignment.MiddleLeft, parm[formatIndex]);
                    }
                    else
                    {
                        textSize2 = DrawText(textContext1, 0.0f, pt2, PointAlignment.MiddleLeft, element);
                    }

                    // Advances by the scaled width DrawText returns, matching the widths summed in
                    // MeasureComboText.
                    nextOffset.X += textSize2.X;

                    pt2 = pt + animationBackLeft + nextOffset;

                }
            }
            return textSize;
        }


        /// <summary>
        /// Fixed two-piece form of DrawComboText with no format parsing: text1 in textContext1,
        /// then text2 in textContext2 to its right.
        /// </summary>
        public static Vector2 DrawComboTextOptimised(TextContext textContext1, Vector2 position, PointAlignment textOrigin, string text1, TextContext textContext2, string text2)
        {
            Vector2 textSize = MeasureComboTextOptimised(textContext1, text1, textContext2, text2);
            Vector2 pt = position;

            Vector2 origin1 = LayoutManager.GetOriginForTextSize(textSize, textOrigin);
            pt -= origin1;

            //move back left
            Vector2 animationBackLeft = new Vector2(0, textSize.Y / 2.0f);
            Vector2 pt2 = pt + animationBackLeft;
            Vector2 nextOffset = Vector2.Zero;
            Vector2 textSize2;

            // A null or empty piece is neither measured nor drawn, so the other piece alone is
            // aligned.
            if (!string.IsNullOrEmpty(text1))
            {
                textSize2 = DrawText(textContext1, 0.0f, pt2, PointAlignment.MiddleLeft, text1);
                nextOffset.X += textSize2.X;
                pt2 = pt + animationBackLeft + nextOffset;
            }


            if (!string.IsNullOrEmpty(text2))
            {
                textSize2 = DrawText(textContext2, 0.0f, pt2, PointAlignment.MiddleLeft, text2);
                nextOffset.X += textSize2.X;
                pt2 = pt + animationBackLeft + nextOffset;
            }


            return textSize;
        }



        /// <summary>
        /// Shared by the draw and measure paths so both split format text into the same pieces.
        /// </summary>
        static Regex _comboFormatTextRegex = new Regex("(?<Index>{\\d{1,2}})", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        #endregion

        #region Static

        /// <summary>
        /// Width is the sum of the pieces' scaled widths and height the tallest scaled height;
        /// pieces are split and skipped exactly as DrawComboText does, so measured and drawn widths
        /// agree. A 40x20 piece at scale 1 and a 30x32 piece at scale 0.5 give (55, 20).
        /// </summary>
        private static Vector2 MeasureComboText(TextContext textContext1, string formatText, TextContext textContext2, params string[] parm)
        {
            SpriteFont font1 = textContext1.Font;
            float scale1 = textContext1.Scale;

            SpriteFont font2 = textContext2.Font;
            float scale2 = textContext2.Scale;

            Vector2 textSize = Vector2.Zero;

            string[] elements = _comboFormatTextRegex.Split(formatText);


            Vector2 textSize2;
            foreach (string element in elements)
            {

                if (!string.IsNullOrEmpty(element))
                {
                    if (_comboFormatTextRegex.IsMatch(element))
                    {
                        int formatIndex = Convert.ToInt32(element.Trim(new char[] { '{', '}' }), Constants.SupportedCulture.NumberFormat);

                        textSize2 = font2.MeasureString(parm[formatIndex]);
                        textSize2 *= scale2;

                    }
                    else
                    {
                        textSize2 = font1.MeasureString(element);
                        textSize2 *= scale1;

                    }

                    textSize.X += textSize2.X;
                    textSize.Y = MathHelper.Max(textSize.Y, textSize2.Y);
                }
            }

            return textSize;
        }

        /// <summary>
        /// Two-piece version; two null or empty texts measure Vector2.Zero.
        /// </summary>
        private static Vector2 MeasureComboTextOptimised(TextContext textContext1, string text1, TextContext textContext2, string text2)
        {
            SpriteFont font1 = textContext1.Font;
            float scale1 = textContext1.Scale;

            SpriteFont font2 = textContext2.Font;
            float scale2 = textContext2.Scale;

            Vector2 textSize = Vector2.Zero;

            Vector2 textSize2;
            if (!string.IsNullOrEmpty(text1))
            {
                textSize2 = font1.MeasureString(text1);
                textSize2 *= scale1;
                textSize.X += textSize2.X;
                textSize.Y = MathHelper.Max(textSize.Y, textSize2.Y);
            }


            if (!string.IsNullOrEmpty(text2))
            {
                textSize2 = font2.MeasureString(text2);
                textSize2 *= scale2;
                textSize.X += textSize2.X;
                textSize.Y = MathHelper.Max(textSize.Y, textSize2.Y);
            }




            return textSize;
        }

        #endregion
        #endregion
        #region Utility
        /// <summary>
        /// Halves use integer division before conversion to float, so region (100,50,301,200) with
        /// MiddleCenter gives (250,150). An alignment outside the nine cases returns Vector2.Zero.
        /// </summary>
        public static Vector2 GetPositionInRegion(Rectangle region, PointAlignment alignInRegion)
        {
            Vector2 position = Vector2.Zero;
            switch (alignInRegion)
            {
                case PointAlignment.TopLeft:
                    position = new Vector2(region.X, region.Y);
                    break;
                case PointAlignment.TopCenter:
                    position = new Vector2(region.X + (region.Width / 2), region.Y);
                    break;
                case PointAlignment.TopRight:
                    position = new Vector2(region.X + region.Width, region.Y);
                    break;
                case PointAlignment.MiddleLeft:
                    position = new Vector2(region.X, region.Y + (region.Height / 2));
                    break;
                case PointAlignment.MiddleCenter:
                    position = new Vector2(region.X + (region.Width / 2), region.Y + (region.Height / 2));
                    break;
                case PointAlignment.MiddleRight:
                    position = new Vector2(region.X + region.Width, region.Y + (region.Height / 2));
                    break;
                case PointAlignment.BottomLeft:
                    position = new Vector2(region.X, region.Y + region.Height);
                    break;
                case PointAlignment.BottomCenter:
                    position = new Vector2(region.X + (region.Width / 2), region.Y + region.Height);
                    break;
                case PointAlignment.BottomRight:
                    position = new Vector2(region.X + region.Width, region.Y + region.Height);
                    break;
            }

            return position;
        }
        /// <summary>
        /// Given the point where the textOrigin anchor of text of size textSize sits, returns the
        /// float rectangle the text covers. Size (80,40) anchored MiddleCenter at (400,300) covers
        /// (360,280,80,40). An unknown alignment keeps the size but leaves X and Y at 0.
        /// </summary>
        public static RectangleFloat GetBounds(Vector2 textSize, Vector2 position, PointAlignment textOrigin)
        {
            RectangleFloat rect = new RectangleFloat();

            float halfWidth = textSize.X / 2.0f;
            float halfHeight = textSize.Y / 2.0f;

            rect.Width = textSize.X;
            rect.Height = textSize.Y;

            switch (textOrigin)
            {
                case PointAlignment.TopLeft:
                    rect.X = position.X;
                    rect.Y = position.Y;
                    break;
                case PointAlignment.TopCenter:
                    rect.X = position.X - halfWidth;
                    rect.Y = position.Y;
                    break;
                case PointAlignment.TopRight:
                    rect.X = position.X - textSize.X;
                    rect.Y = position.Y;
                    break;
                case PointAlignment.MiddleLeft:
                    rect.X = position.X;
                    rect.Y = position.Y - halfHeight;
                    break;
                case PointAlignment.MiddleCenter:
                    rect.X = position.X - halfWidth;
                    rect.Y = position.Y - halfHeight;
                    break;
                case PointAlignment.MiddleRight:
                    rect.X = position.X - textSize.X;
                    rect.Y = position.Y - halfHeight;
                    break;
                case PointAlignment.BottomLeft:
                    rect.X = position.X;
                    rect.Y = position.Y - textSize.Y;
                    break;
                case PointAlignment.BottomCenter:
                    rect.X = position.X - halfWidth;
                    rect.Y = position.Y - textSize.Y;
                    break;
                case PointAlignment.BottomRight:
                    rect.X = position.X - textSize.X;
                    rect.Y = position.Y - textSize.Y;
                    break;
            }
            return rect;
        }
        /// <summary>
        /// Offset from the text's top-left to its anchor point, as DrawString's origin expects;
        /// unlike GetPositionInRegion the halves stay fractional. An unknown alignment gives zero,
        /// the top-left.
        /// </summary>
        public static Vector2 GetOriginForTextSize(Vector2 textSize, PointAlignment textOrigin)
        {
            Vector2 origin = Vector2.Zero;
            switch (textOrigin)
            {
                case PointAlignment.TopLeft:
                    origin = new Vector2(0, 0);
                    break;
                case PointAlignment.TopCenter:
                    origin = new Vector2(textSize.X / 2.0f, 0);
                    break;
                case PointAlignment.TopRight:
                    origin = new Vector2(textSize.X, 0);
                    break;
                case PointAlignment.MiddleLeft:
                    origin = new Vector2(0, textSize.Y / 2.0f);
                    break;
                case PointAlignment.MiddleCenter:
                    origin = new Vector2(textSize.X / 2.0f, textSize.Y / 2.0f);
                    break;
                case PointAlignment.MiddleRight:
                    origin = new Vector2(textSize.X, textSize.Y / 2.0f);
                    break;
                case PointAlignment.BottomLeft:
                    origin = new Vector2(0, textSize.Y);
                    break;
                case PointAlignment.BottomCenter:
                    origin = new Vector2(textSize.X / 2.0f, textSize.Y);
                    break;
                case PointAlignment.BottomRight:
                    origin = new Vector2(textSize.X, textSize.Y);
                    break;
            }


            return origin;
        }
        #endregion
        
        #region Transform
        /// <summary>
        /// Converts the viewport to a rectangle and uses the Rectangle overload.
        /// </summary>
        public static Rectangle GetAspectCorrectRectForTexture(Texture2D texture, PointAlignment alignInRegion, Viewport viewport)
        {
            return LayoutManager.GetAspectCorrectRectForTexture(texture, alignInRegion, new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height));
        }
        /// <summary>
        /// Scales the texture to fit inside the region with its aspect ratio kept, then places it
        /// by alignInRegion. A 1000x1000 texture in a 1280x720 region: the region aspect 1.78
        /// exceeds 1.0, so height and width are both 720, and MiddleCenter places it at x = 640 -
        /// 360 = 280, y = 0.
        /// </summary>
        public static Rectangle GetAspectCorrectRectForTexture(Texture2D texture, PointAlignment alignInRegion, Rectangle region)
        {
            Rectangle fitTexture = default(Rectangle);          

            float aspectRegion = (float)region.Width / (float)region.Height;
            float aspectTexture = (float)texture.Width / (float)texture.Height;

            Point position = Point.Zero;

            // A region proportionally no wider than the texture is filled across its width,
            // otherwise its full height is used; sizes truncate to int.
            if (aspectRegion <= aspectTexture)
            {              
                fitTexture.Width = region.Width;
                fitTexture.Height = (int)(region.Width / aspectTexture);
            }
            else
            {
                fitTexture.Width = (int)(region.Height * aspectTexture);
                fitTexture.Height = region.Height;              
            }


            switch (alignInRegion)
            {
                case PointAlignment.TopLeft:
                    position = new Point(region.X, region.Y);
                    break;
                case PointAlignment.TopCenter:
                    position = new Point(region.X + (region.Width / 2) - (fitTexture.Width / 2), region.Y);
                    break;
                case PointAlignment.TopRight:
                    position = new Point(region.X + region.Width - fitTexture.Width, region.Y);
                    break;
                case PointAlignment.MiddleLeft:
                    position = new Point(region.X, region.Y + (region.Height / 2) - (fitTexture.Height / 2));
                    break;
                case PointAlignment.MiddleCenter:
                    position = new Point(region.X + (region.Width / 2) - (fitTexture.Width / 2), region.Y + (region.Height / 2) - (fitTexture.Height / 2));
                    break;
                case PointAlignment.MiddleRight:
                    position = new Point(region.X + region.Width - fitTexture.Width, region.Y + (region.Height / 2) - (fitTexture.Height / 2));
                    break;
                case PointAlignment.BottomLeft:
                    position = new Point(region.X, region.Y + region.Height - fitTexture.Height);
                    break;
                case PointAlignment.BottomCenter:
                    position = new Point(region.X + (region.Width / 2) - (fitTexture.Width / 2), region.Y + region.Height - fitTexture.Height);
                    break;
                case PointAlignment.BottomRight:
                    position = new Point(region.X + region.Width - fitTexture.Width, region.Y + region.Height - fitTexture.Height);
                    break;
            }

            // fitTexture starts at (0,0), so Offset moves it to the computed position; an
            // alignment outside the nine cases leaves it at (0,0) rather than inside the region.
            fitTexture.Offset(position);

            return fitTexture;
        }
        /// <summary>
        /// Fits the texture's pixel size into toFitRect.
        /// </summary>
        public static Rectangle GetTextureToFitRectangle(Texture2D sourceTexture, Rectangle toFitRect)
        {
            Rectangle rect = new Rectangle(0, 0, sourceTexture.Width, sourceTexture.Height);
            return GetRectangleToFitRectangle(rect, toFitRect);
        }
        /// <summary>
        /// Scales rect to fit inside toFitRect with its aspect kept and centres it on the spare
        /// axis. The result's X and Y are relative to toFitRect's top-left, because toFitRect.X and
        /// Y are never added.
        /// </summary>
        public static Rectangle GetRectangleToFitRectangle(Rectangle rect, Rectangle toFitRect)
        {
            Rectangle fitScaleRect;

            float rectAspect = (float)rect.Width / (float)rect.Height;
            float toFitRectAspect = (float)toFitRect.Width / (float)toFitRect.Height;

            // This branch fills toFitRect's width; the local width holds the fitted height and
            // height the fitted width, which is why the constructor takes them as (height, width).
            // A 1600x900 rect in 800x800 gives scale 0.5, width 450, height 800, y 175, so
            // (0,175,800,450).
            if (rectAspect >= toFitRectAspect)
            {
                float aspectScale = (float)toFitRect.Width / (float)rect.Width;
                int width = (int)((float)rect.Width * aspectScale / rectAspect + 0.5f);
                int height = (int)((float)rect.Width * aspectScale);
                int y = (toFitRect.Height - width) / 2;

                fitScaleRect = new Rectangle(0, y, height, width);
            }
            else
            {
                // Fills the height and centres horizontally: 500x1000 in 800x600 gives scale 0.6,
                // width 300, x 250, so (250,0,300,600).
                float aspectScale = (float)toFitRect.Height / (float)rect.Height;
                int width = (int)((float)rect.Height * aspectScale * rectAspect + 0.5f);
                int height = (int)((float)rect.Height * aspectScale);
                int x = (toFitRect.Width - width) / 2;

                fitScaleRect = new Rectangle(x, 0, width, height);
            }

            return fitScaleRect;
        }
        #endregion
    }

    #region TextContext
    /// <summary>
    /// Bundles the batch, font, scale and colour a draw call needs. As a struct it is copied on
    /// assignment, and the default has null SpriteBatch and Font and Scale 0, so all four must be
    /// set before use; at Scale 0 the drawn sizes come back as zero.
    /// </summary>
    public struct TextContext
    {
        private SpriteBatch _spriteBatch;
        private SpriteFont _font;
        private float _scale;
        private Color _color;

        public SpriteBatch SpriteBatch
        {
            get { return _spriteBatch; }
            set { _spriteBatch = value; }
        }
        public SpriteFont Font
        {
            get { return _font; }
            set { _font = value; }
        }
        public float Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
    #endregion

    #region RectangleFloat 
    /// <summary>
    /// Float rectangle returned by GetBounds; its fields are public and mutable, and Right, Bottom
    /// and Center are computed from them on each read.
    /// </summary>
    public struct RectangleFloat
    {
        public float Height;
        public float Width;
        public float X;
        public float Y;

        public RectangleFloat(float x, float y, float width, float height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }
        public static RectangleFloat Empty
        {
            get { return new RectangleFloat(0, 0, 0, 0); }
        }

        public float Bottom
        {
            get { return this.Y + this.Height; }
        }

        public Vector2 Center
        {
            get { return new Vector2(this.X + (this.Width / 2f), this.Y + (this.Height / 2f)); }
        }

        public float Left
        {
            get { return this.X; }
        }

        public float Right
        {
            get { return this.X + this.Width; }
        }

        public float Top
        {
            get { return this.Y; }
        }
    }
    #endregion
}
