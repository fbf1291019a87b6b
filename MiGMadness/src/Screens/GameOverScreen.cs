/*
 * Shows the end-of-game results as a popup over a 3D scene of the players' aircraft. The
 * constructor lays out the text regions, restarts the main theme, points the camera and places one
 * aircraft per active ranked player at a fixed angle around the camera, recording the best score
 * and kill count. Draw writes the summary lines, projects each aircraft to the screen to anchor
 * that player's name and stats, and fades in the controls text once the input delay has run out.
 * Update advances the camera and scene. HandleInput either loads the main menu or raises OnRestart
 * and closes the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Common;
using MiGMadness.GameStateManagement;

namespace MiGMadness.Screens
{
    //  GameOverScreen class
    internal class GameOverScreen : GameScreen
    {
        #region Constants

        const float SCORE_FONT_SCALE = 1.75f;
        const float PLAYER_HEADING_SCALE = 1.5f;
        const float PLAYER_STATS_SCALE = 1.0f;

        /// <summary>
        /// At 1.0, each stats line moves down by exactly the measured height of the line above it.
        /// </summary>
        const float STATS_FONT_LINE_SPACING_FACTOR = 1.0f;

        #endregion

        #region Fields

        /// <summary>
        /// Built once in the constructor, this ranking drives aircraft creation and the per-player
        /// stats drawn in Draw.
        /// </summary>
        private List<Player> _rankedPlayers;

        /// <summary>
        /// Best score and kills among active players only, compared in DrawPlayerStats to decide
        /// which co-op player gets a trophy.
        /// </summary>
        private int _topScore;
        private int _topKills;

        private World _world;

        /// <summary>
        /// Pixel offsets from each aircraft's projected screen position to its stats block, one
        /// entry per rank position.
        /// </summary>
        private Point[] _playerStatsOffset = new Point[] { 

            new Point(-30, 110), 
            new Point(50, 80),
            new Point(-30, 80),
            new Point(130, -100),
        };

        /// <summary>
        /// Text scale per rank position; the leader's stats are full size and lower ranks are drawn
        /// smaller.
        /// </summary>
        private float[] _playerStatsScale = new float[] {

            1.0f, 
            0.9f,
            0.9f,
            0.8f,
        };

        private Rectangle _resultRect;
        private Rectangle _controls1Rect;
        private Rectangle _controls2Rect;

        /// <summary>
        /// Starts at 1 and is lowered toward 0 in Draw once input is allowed, then kept within 0 to
        /// 1.
        /// </summary>
        private float _controlsTransitionPosition = 1f;
        #endregion
        
        #region Properties

        private Microsoft.Xna.Framework.Graphics.SpriteFont _valueFont { get; set; }

        public int WavesDefeated { get; set; }

        public int TimeBonusAwardsAchieved { get; set; }

        public int TimeBonusAwardsPossible { get; set; }

        private byte ControlsAlpha
        {
            // The controls fade is multiplied by how far the screen has transitioned on; for
            // example, fully on screen (TransitionPosition 0) with the fade at 0.25 passes 0.25 to
            // PositionToAlpha.
            get { return PositionToAlpha(((1f - TransitionPosition) * _controlsTransitionPosition)); }
        }

        public Color FadeColor { get; set; }

        /// <summary>
        /// Aircraft are added in ranked order, and Draw reads them back by rank index.
        /// </summary>
        private SceneItem _scene;
        #endregion

        #region Events

        public event EventHandler OnRestart;

        #endregion

        #region Initialization

        //  GameOverScreen constructor
        public GameOverScreen(World world, int wavesDefeated, int timeBonusAwardsAchieved, int timeBonusAwardsPossible)
        {
            _world = world;
            WavesDefeated = wavesDefeated;

            TimeBonusAwardsAchieved = timeBonusAwardsAchieved;
            TimeBonusAwardsPossible = timeBonusAwardsPossible;

            FadeColor = Color.White;

            IsPopup = true;

            // Draw shows the controls text only once this delay has reached zero or below.
            TimeToHandleInput = new TimeSpan(0, 0, 5);

            Rectangle[,] matrix;

            //  Create regions in which we're going to perform the various layout operations 
            //  Rectangles in the grid

            //  Layout for result
            matrix = LayoutManager.Instance.GetCellRectangles(
                new string[] {  "*" },

                new string[] {  "*",
                            "0.1"},
                true);

            // The first layout is one column over two rows: the upper row ("*") holds the result
            // text, and the lower row is 0.1 of the height.
            _resultRect = matrix[0, 0];

            // The lower row becomes the parent area that the second layout splits.
            Rectangle matrixPosition = matrix[0, 1];

            matrix = LayoutManager.Instance.GetCellRectangles(
            new string[] {  "*", "*"},

            new string[] {  "*" },
            matrixPosition);

            // The second layout cuts that row into two equal columns, so index [1, 0] is the
            // right-hand cell.
            _controls1Rect = matrix[0, 0];
            _controls2Rect = matrix[1, 0];

            #region Background scene

            MiGMadnessGame.MusicManager.PlayFromBeginning(MusicThemeCues.MainTheme, Microsoft.Xna.Framework.Audio.AudioStopOptions.AsAuthored);

            _scene = new SceneItem();

            // The centre keeps the camera's current look-at in X and Y but moves Z to the aircraft
            // plane.
            Vector3 centre = (new Vector3(MiGMadnessGame.PlayerManager.Camera.LookAt.X, MiGMadnessGame.PlayerManager.Camera.LookAt.Y, Constants.AircraftPositionCentreZ));
            Vector3 cameraPosition = centre + new Vector3(0.0f, -3.41f, -92.0f);

            // The camera is placed at a fixed offset from that centre, and the aircraft are
            // positioned around this camera position.
            MiGMadnessGame.PlayerManager.Camera.SetView(centre, cameraPosition, true);

            _rankedPlayers = MiGMadnessGame.PlayerManager.GetPlayersRanked();

            // One heading in degrees per rank position, so each ranked aircraft sits in a
            // different direction from the camera.
            float[] cameraAngles = new float[]
            {
                180.0f - 3.0f,
                180.0f + 87.0f,
                87.0f,
                180.0f + 180.0f - 3.0f
            };

            float angle = 180.0f;
            float distance = 10;

            for (int playerIndex = 0; playerIndex < _rankedPlayers.Count; playerIndex++)
            {
                angle = cameraAngles[playerIndex];

                Player player = _rankedPlayers[playerIndex];

                if (player.Active)
                {
                    // Only active players count towards the top score and kills, and only they get
                    // an aircraft.
                    if (player.Stats.Score > _topScore)
                        _topScore = player.Stats.Score;

                    if (player.Stats.Kills > _topKills)
                        _topKills = player.Stats.Kills;

                    PlayerVehicle playerVehicle = player.Vehicle;

                    // This builds a unit direction in the XZ plane; for example, 180 degrees gives
                    // (0, 0, -1), so the aircraft is placed 10 units along -Z from the camera.
                    float dirX = (float)Math.Sin(MathHelper.ToRadians(angle));
                    float dirY = 0.0f;
                    float dirZ = (float)Math.Cos(MathHelper.ToRadians(angle));

                    Vector3 dirVector = new Vector3(dirX, dirY, dirZ);

                    Vector3 startPosition = new Vector3(cameraPosition.X, cameraPosition.Y, cameraPosition.Z);

                    startPosition += dirVector * distance;

                    //  Done - create the object
                    AircraftInGameBase aircraft = new AircraftInGameBase(_world, playerVehicle, startPosition, 0, 1.0f, 0);
                    // Every aircraft gets the same fixed rotation and zero speed for the display.
                    aircraft.Rotation = new Vector3(0.0f, -0.95f, 0.0f);
                    aircraft.Speed = 0.0f;

                    aircraft.RenderStyle = RenderStyle.DayNightCycle;

                    _scene.Add(aircraft);
                }
            }
            
            #endregion
        }

        #endregion
       
        #region Load Content

        //  LoadContent method
        public override void LoadContent()
        {
            base.LoadContent();
        }
        #endregion
        #region Unload Content

        #endregion
        #region Handle Input
        //  HandleInput method
        public override void HandleInput(GameControls input)
        {
            // Input is read from GameControls.Instance rather than the input argument; cancel is
            // checked first, so it wins if both cancel and select are pressed.
            if (GameControls.Instance.EscapePressed || GameControls.Instance.MenuCancel)
            {
                Quit();
                return;
            }
            
            else if (GameControls.Instance.MenuSelect)
            {
                // OnRestart is raised before the screen exits, so subscribers can act while this
                // screen is still present.
                if (OnRestart != null)
                    OnRestart(this, EventArgs.Empty);

                ExitScreen();
                return;
            }
        }

        private void Quit()
        {

            // The main menu screens are not added here directly; they are created in the
            // LoadMainMenuScreen callback that the loading screen invokes.
            LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(LoadMainMenuScreen), false);
        }

        private void LoadMainMenuScreen(object sender, EventArgs e)
        {

            // The menu screens are added in this order: static background, then animated
            // background, then the menu itself.
            ScreenManager.AddScreen(new BackgroundScreen());
            ScreenManager.AddScreen(new AnimatedBackgroundScreen());
            ScreenManager.AddScreen(new MainMenuScreen());
        }
        #endregion

#region Draw
        //  Draw method
        public override void Draw(GameTime gameTime)
        {
            // The alpha of FadeColor scales the fade; with the default White (alpha 255) this is
            // 1.0, so a TransitionAlpha of 128 fades by 128.
            float masterOpacity = this.FadeColor.A / 255f;

            ScreenManager.FadeBackBufferToColor(FadeColor, System.Convert.ToInt32(TransitionAlpha * masterOpacity));
             
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            TextContext headingTextContext = new TextContext();
            headingTextContext.SpriteBatch = ScreenManager.SpriteBatch;

            TextContext titleTextContext = new TextContext();
            titleTextContext.SpriteBatch = ScreenManager.SpriteBatch;
            titleTextContext.Font = MiGMadnessGame.FontManager.Heading2;
            titleTextContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
            titleTextContext.Scale = 1.25f;

            TextContext textContext = new TextContext();
            textContext.SpriteBatch = ScreenManager.SpriteBatch;
            textContext.Font = MiGMadnessGame.FontManager.Title1;
            textContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
            textContext.Scale = 1.0f;

            TextContext statsTextContext = new TextContext();
            statsTextContext.SpriteBatch = ScreenManager.SpriteBatch;
            statsTextContext.Font = MiGMadnessGame.FontManager.Heading2;
            statsTextContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
            statsTextContext.Scale = 1.0f;
          
            //  Game over
            {
                Vector2 position = LayoutManager.GetPositionInRegion(_resultRect, PointAlignment.TopLeft);
                string text = "Game Over";
                Vector2 size = LayoutManager.DrawText(textContext, 0, position, PointAlignment.TopLeft, text);
                // Each summary line moves the pen down by the measured height of the text just
                // drawn.
                position.Y += size.Y;

                text = "Defeated " + WavesDefeated + " waves";
                size = LayoutManager.DrawText(statsTextContext, 0, position, PointAlignment.TopLeft, text);
                position.Y += size.Y;

                // The time bonus line appears only if any awards were possible, and the percentage
                // only if at least one was achieved; for example, 3 of 4 gives "Time Bonuses: 3 of
                // 4    75 %", and 2 of 3 rounds 66.67 to 67.
                if (TimeBonusAwardsPossible > 0)
                {
                    string awardResult = String.Empty;

                    if (TimeBonusAwardsAchieved > 0)
                    {
                        awardResult = "    " + Convert.ToInt32((float)((float)TimeBonusAwardsAchieved / (float)TimeBonusAwardsPossible * 100f)) + " %";
                    }

                    text = "Time Bonuses: " + TimeBonusAwardsAchieved + " of " + TimeBonusAwardsPossible + awardResult;

                    size = LayoutManager.DrawText(statsTextContext, 0, position, PointAlignment.TopLeft, text);

                    position.Y += size.Y;
                }

                for (int index = 0; index < _rankedPlayers.Count; index++)
                {
                    Player player = _rankedPlayers[index];

                    // The scene index is assumed to match the ranked index, because aircraft were
                    // added in ranked order.
                    AircraftInGameBase aircraft = _scene[index] as AircraftInGameBase;

                    // The aircraft's 3D position is projected through the current camera, so each
                    // stats block follows its aircraft on screen.
                    Vector3 projectedPosition = MiGMadnessGame.EntireViewport.Project(aircraft.WorldPosition, MiGMadnessGame.PlayerManager.Camera.Projection, MiGMadnessGame.PlayerManager.Camera.View, Matrix.Identity);

                    Vector2 v2 = new Vector2(projectedPosition.X, projectedPosition.Y);

                    // A 1x1 region at the projected point is shifted by the rank's offset; the
                    // stats are aligned to this point rather than laid out inside a box.
                    Rectangle statsRegion = new Rectangle((int)v2.X, (int)v2.Y, 1, 1);

                    //  Move
                    Point offset = _playerStatsOffset[index];

                    statsRegion.Offset(offset);

                    float statsScaleFactor = _playerStatsScale[index];

                    DrawPlayerStats(gameTime, player, headingTextContext, statsScaleFactor, statsRegion);
                }


                #region  Controls Text
                //  Countdown controls text here
                if (TimeToHandleInput <= TimeSpan.Zero)
                {
                    //  Tween the alpha for controls text

                    _controlsTransitionPosition -= (float)(gameTime.ElapsedGameTime.TotalSeconds * Constants.ControlsTextFadeInSeconds);

                    // The fade is kept within 0 to 1 so that ControlsAlpha stays in range after
                    // the countdown passes zero.
                    if (_controlsTransitionPosition <= 0 ||
                         _controlsTransitionPosition >= 1)
                    {
                        _controlsTransitionPosition = MathHelper.Clamp(
                                 _controlsTransitionPosition, 0, 1);
                    }

                    TextContext buttonTextContext = new TextContext();
                    buttonTextContext.SpriteBatch = headingTextContext.SpriteBatch;
                    buttonTextContext.Font = MiGMadnessGame.FontManager.XboxControllerSpriteFont;
                    buttonTextContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, (int)ControlsAlpha);
                    buttonTextContext.Scale = Constants.ButtonsFontScale;

                    headingTextContext.Font = MiGMadnessGame.FontManager.Heading2;
                    headingTextContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, (int)ControlsAlpha);
                    headingTextContext.Scale = Constants.ControlsFontScale;

                    // Each control hint is drawn with its button glyph, using the controller font,
                    // next to the label in the heading font.
                    LayoutManager.DrawControlsTextOptimised(headingTextContext, buttonTextContext, _controls1Rect, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, " to Play again", "'");

                    headingTextContext.Font = MiGMadnessGame.FontManager.Heading2;
                    headingTextContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, (int)ControlsAlpha);
                    headingTextContext.Scale = Constants.ControlsFontScale;

                    LayoutManager.DrawControlsTextOptimised(headingTextContext, buttonTextContext, _controls2Rect, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, " back to the menu", ")");

                }
                #endregion

                // The sprite batch is ended before the 3D scene renders, so the scene is drawn
                // after the queued text.
                ScreenManager.SpriteBatch.End();

                if (_scene != null)
                    _scene.Render();

                base.Draw(gameTime);
            }
        }

        #endregion

        #region Update
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The camera is updated each frame alongside the scene so that the projection used in
            // Draw stays current.
            MiGMadnessGame.PlayerManager.Camera.Update(gameTime);

            if (_scene != null)
            {
                _scene.Update(gameTime);
            }

        }
        #endregion
        
        #region Draw Player

        /// Draws the player 
        private void DrawPlayerStats(GameTime gameTime, Player player, TextContext headingTextContext, float statsScaleFactor, Rectangle region)
        {
            //  Score
            bool topScore = (MiGMadnessGame.PlayerManager.IsCoop && player.Stats.Score > 0 && player.Stats.Score == _topScore);
            // Trophies appear only in co-op, only for a non-zero value, and for every player tied
            // at the top.
            bool topKills = (MiGMadnessGame.PlayerManager.IsCoop && player.Stats.Kills > 0 && player.Stats.Kills == _topKills);

            Color statsColor = new Color(Color.White.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
            

            float amplitude = 0.1f;

            // The trophy rocks between -π/8 and +π/8 radians at 8 radians per second of game time.
            float topScoreRotation = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 8) * MathHelper.Pi / 8f;
            // amplitude is used here as a 0.1 second time shift, so the kills trophy swings
            // slightly out of step with the score trophy.
            float topKillsRotation = (float)Math.Sin((gameTime.TotalGameTime.TotalSeconds + amplitude * 1f) * 8) * MathHelper.Pi / 8f;


              float buttonScaleFactor2 = Constants.ButtonsFontScale * statsScaleFactor;
                //  Normal text

                float scaleFactor = 1f * statsScaleFactor;

              
                #region Player heading

                TextContext playerTextContext = new TextContext();
                playerTextContext.SpriteBatch = ScreenManager.SpriteBatch;
                playerTextContext.Font = MiGMadnessGame.FontManager.SmallFont;

                Vector2 playerPoint = Vector2.Zero;

                  // The name is centred on the top centre of the 1x1 region, which is the offset
                  // projected point.
                  Vector2 position = LayoutManager.GetPositionInRegion(region, PointAlignment.TopCenter);

                 string text = player.Name;
                playerTextContext.Color = player.HUDColor;
                playerTextContext.Scale = scaleFactor;
                Vector2 size = LayoutManager.DrawText(playerTextContext, 0, position, PointAlignment.MiddleCenter, text);

                // playerPoint collects the vertical offset of each line below the name, measured
                // from the region's top-right corner.
                playerPoint.Y += (size.Y * STATS_FONT_LINE_SPACING_FACTOR);

                #endregion

                TextContext buttonTextContext = new TextContext();
                buttonTextContext.SpriteBatch = headingTextContext.SpriteBatch;
                buttonTextContext.Font = MiGMadnessGame.FontManager.XboxControllerSpriteFont;
                buttonTextContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
                buttonTextContext.Scale = buttonScaleFactor2;

                // Half the scaled width of the trophy glyph, used to leave a gap between the
                // trophy and the stat text.
                Vector2 playerSizeMeasurement = buttonTextContext.Font.MeasureString(".") * (buttonTextContext.Scale / 2f);

                // Stats lines are right-aligned to this point, so longer values extend leftwards.
                Vector2 rightAlignedPoint = LayoutManager.GetPositionInRegion(region, PointAlignment.TopRight);
                    Vector2 point = Vector2.Add(rightAlignedPoint, playerPoint);

                    //  Score line
                

                headingTextContext.Font = MiGMadnessGame.FontManager.Heading3;
                headingTextContext.Color = statsColor;
                headingTextContext.Scale = 1f * statsScaleFactor;

                text = "Score";
                text += "    ";
                text += player.Stats.Score;

                size = LayoutManager.DrawText(headingTextContext, 0, point, PointAlignment.TopRight, text);
                playerPoint.Y += (size.Y * STATS_FONT_LINE_SPACING_FACTOR);

                if (topScore)
                {
                    string trophyText = ".";

                    // The trophy sits left of the text and is vertically centred on the line; for
                    // example, point.X 400, text width 120 and half-glyph 10 put it at X 270.
                    Vector2 trophyPoint = new Vector2(point.X - size.X - playerSizeMeasurement.X, point.Y + (size.Y / 2));
                    LayoutManager.DrawText(buttonTextContext, topScoreRotation, trophyPoint, PointAlignment.MiddleCenter, trophyText);
                }

                    // The next line starts at the right-aligned point, moved down by every line
                    // drawn so far.
                    point = Vector2.Add(rightAlignedPoint, playerPoint);

                    //  Kills line
                headingTextContext.Font = MiGMadnessGame.FontManager.Heading3;
                headingTextContext.Color = statsColor;
                headingTextContext.Scale = 1f * statsScaleFactor;

                text = "Kills";
                text += "    ";
                text += player.Stats.Kills;

                size = LayoutManager.DrawText(headingTextContext, 0, point, PointAlignment.TopRight, text);
                // The trophy for kills uses the kills line's own width and position, so it lines
                // up with that line rather than the score line.
                playerPoint.Y += (size.Y * STATS_FONT_LINE_SPACING_FACTOR);

                if (topKills)
                {
                    string trophyText = ".";

                    Vector2 trophyPoint = new Vector2(point.X - size.X - playerSizeMeasurement.X, point.Y + (size.Y / 2));
                    LayoutManager.DrawText(buttonTextContext, topKillsRotation, trophyPoint, PointAlignment.MiddleCenter, trophyText);
                }



            
        }

        #endregion
    }
}
