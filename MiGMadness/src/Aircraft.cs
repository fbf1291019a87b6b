/*
 * Draws a player aircraft as a scene item. The parameterized constructor picks a shape from the
 * PlayerVehicle through ConstructPlayerShape and hands it to the SceneItem base, then sets the
 * scale, initial rotation, collision radius and life. Each frame, Update recomputes the
 * orientation matrix before the base update runs. Render copies the world matrix, vehicle,
 * opacity, desaturation and render style onto the AircraftShape before the base draws it.
 */
using System;
using Microsoft.Xna.Framework;

using MiGMadness.Common;
using MiGMadness.Shapes;


namespace MiGMadness
{
    public class Aircraft : SceneItem
    {
        #region constants
        private const float PLAYER_RADIUS = 4f;
        #endregion
        #region constructors

        private static Random random = new Random();

        private PlayerVehicle _playerVehicle;

        /// <summary>
        /// Sets no fields, so a caller using this constructor must assign the vehicle and other
        /// state itself.
        /// </summary>
        public Aircraft()
        {
            // leave all var initialization to methods that call either the default constructor or construct with params (below)
        }

        public Aircraft(World world, PlayerVehicle playerVehicle, Vector3 initialPosition)
            : base(ConstructPlayerShape(playerVehicle), initialPosition)
        {
            _playerVehicle = playerVehicle;

            Shape.Visible = true;

            Scale = new Vector3(Constants.SpitfireScale);

            InitialCenter = new Vector3(0.0f, 0.0f, 0.0f);
            // Turns the model by minus 90 degrees in the Y component of the initial rotation.
            InitialRotation = new Vector3(0, -MathHelperExtended.RadiansFor90Degrees, 0);
            
            RotationalCenter = new Vector3(0, 0, 0);
            Rotation = new Vector3(0, 0, 0);

            Radius = PLAYER_RADIUS;
            Life = 1f;
        }

        #endregion
        #region properties

        public AircraftShape AircraftShape
        {
            get
            {
                // The "as" cast yields null when the current Shape is not an AircraftShape, which
                // is why Render checks it before writing to it.
                return Shape as AircraftShape;
            }
        }

        public RenderStyle RenderStyle { get; set; }

        #endregion
        #region public methods

        public override MiGMadness.Shapes.Shape GetShape()
        {
            // Asks the shape factory again for the current vehicle rather than returning the Shape
            // already held.
            return Aircraft.ConstructPlayerShape(_playerVehicle);
        }

        public PlayerVehicle PlayerVehicle
        {
            get
            {
                return _playerVehicle;
            }
            set
            {
                // Only stores the value and does not rebuild Shape; the new vehicle reaches the
                // existing shape as SkinVehicle on the next Render.
                _playerVehicle = value;
            }
        }

        public static Shape ConstructPlayerShape(PlayerVehicle playerVehicle)
        {
            Shape shape = null;
            // All three MIG15 variants get the same MIG15 shape; every other vehicle value falls
            // back to the F86 Sabre shape.
            switch (playerVehicle)
            {
                case PlayerVehicle.MIG15:
                    shape = MiGMadnessGame.ShapeFactory.GetMIG15Shape();
                    break;
                case PlayerVehicle.MIG15b:
                    shape = MiGMadnessGame.ShapeFactory.GetMIG15Shape();
                    break;
                case PlayerVehicle.MIG15USA:
                    shape = MiGMadnessGame.ShapeFactory.GetMIG15Shape();
                    break;

                default:
                    shape = MiGMadnessGame.ShapeFactory.GetF86SabreShape();
                    break;
            }

            return shape;
        }
        
        public override void Render()
        {
            if (AircraftShape != null)
            {
                // These values are pushed every frame before base.Render, so the shape draws with
                // this frame's transform and appearance.
                AircraftShape.WorldMatrix = WorldMatrix;
                AircraftShape.SkinVehicle = _playerVehicle;
                AircraftShape.Opacity = Opacity;
                AircraftShape.Desaturation = Desaturation;
                AircraftShape.RenderStyle = this.RenderStyle;
            }
            base.Render();
        }

        public override void Update(GameTime gameTime)
        {
            // Runs before base.Update, so the base update sees the orientation computed for this
            // frame.
            OrientationMatrix = CalcOrientationMatrix();

            base.Update(gameTime);
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        protected override void Dispose(bool all)
        {
            base.Dispose(all);
        }

        #endregion

    }
}
