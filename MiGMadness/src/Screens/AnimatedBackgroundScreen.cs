/*
 * Shows a menu backdrop of animated aircraft. The constructor sets up the camera, and LoadContent
 * reads the backgroundScene layout and builds aircraft from it. Each Update advances the scene and
 * then the camera before running the base screen logic, and Draw only renders the scene. When the
 * layout has a camera, it replaces the view that InitCamera set.
 */
#region Using Statements
using System;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiGMadness.GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using MiGMadness.ContentTypes;
#endregion

namespace MiGMadness.Screens
{
    public class AnimatedBackgroundScreen : GameScreen
    {
        /// <summary>
        /// _scene holds every aircraft built by LoadScene; its Count also marks whether the scene
        /// was already built.
        /// </summary>
        SceneItem _scene;

        /// <summary>
        /// One World is shared by all aircraft created here.
        /// </summary>
        World _world;

        SceneLayout _sceneLayout;

        GeoGridItems _gridItems;

        public AnimatedBackgroundScreen()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
            _scene = new SceneItem();

            _world = new World();

            InitCamera();
        }

        private void LoadScene()
        {
            // Building only into an empty scene means a repeated LoadContent adds no duplicate
            // aircraft.
            if (_scene.Count <= 0)
            {
                // position is reused: first for the camera, then overwritten for each actor before
                // it is passed to the aircraft constructor.
                Vector3 position = Vector3.Zero;
                if (_sceneLayout.SceneLayoutCamera != null)
                {
                    Vector3 lookAt = Vector3.Zero;

                    position.X = _sceneLayout.SceneLayoutCamera.Position.X;
                    position.Y = _sceneLayout.SceneLayoutCamera.Position.Y;
                    position.Z = _sceneLayout.SceneLayoutCamera.Position.Z;
                    lookAt.X = _sceneLayout.SceneLayoutCamera.LookAt.X;
                    lookAt.Y = _sceneLayout.SceneLayoutCamera.LookAt.Y;
                    lookAt.Z = _sceneLayout.SceneLayoutCamera.LookAt.Z;

                    MiGMadnessGame.PlayerManager.SetView(position, lookAt);
                }

                if (_sceneLayout.SceneLayoutActors != null)
                {
                    foreach (SceneLayoutActor sceneActor in _sceneLayout.SceneLayoutActors)
                    {
                        // Any other TypeName is skipped, and all three listed names produce the
                        // same AircraftInBackground.
                        switch (sceneActor.TypeName)
                        {
                            case "AircraftInGameBase":
                            case "AircraftInBackground":
                            case "AircraftInGame":
                                string playerVehicle = sceneActor.PlayerVehicle;

                                Vector3 aircraftRotation = Vector3.Zero;

                                position.X = sceneActor.Position.X;
                                position.Y = sceneActor.Position.Y;
                                position.Z = sceneActor.Position.Z;
                                aircraftRotation.X = sceneActor.Rotation.X;
                                aircraftRotation.Y = sceneActor.Rotation.Y;
                                aircraftRotation.Z = sceneActor.Rotation.Z;

                                // The vehicle defaults to F86Sabre; only a PlayerVehicle string
                                // equal to the MIG15 enum name picks the MiG, so any other value
                                // or null gives a Sabre.
                                PlayerVehicle vehicle = PlayerVehicle.F86Sabre;
                                if (playerVehicle == PlayerVehicle.MIG15.ToString())
                                {
                                    vehicle = PlayerVehicle.MIG15;
                                }
                                // Backdrop aircraft get 0 bullets, bullet scale 1 and 0 rockets,
                                // and start animating before they are added to the scene.
                                AircraftInBackground aircraft = new AircraftInBackground(_world, vehicle, position, 0, 1.0f, 0);
                                aircraft.Rotation = aircraftRotation;
                                aircraft.RenderStyle = RenderStyle.HighContrast;
                                aircraft.StartAnimation();
                                _scene.Add(aircraft);
                                break;
                        };
                    }

                }
            }
        }

        public void InitCamera()
        {
            // This is a perspective of 45 degrees with a near plane of 1 and a far plane of 1000;
            // anything outside that depth range is clipped.
            float fov = MathHelper.ToRadians(45f);
            float aspectRatio = (float)MiGMadnessGame.EntireViewport.AspectRatio;
            float nearPlane = 1f;
            float farPlane = 1000.0f;

            MiGMadnessGame.PlayerManager.SetCameraPositionPhysicsDefault();

            MiGMadnessGame.PlayerManager.SetProjections(fov, aspectRatio, nearPlane, farPlane);
            // The default view looks from the origin toward (-5.64, 25.26,
            // AircraftPositionCentreZ) and is used unless the layout supplies a camera.
            MiGMadnessGame.PlayerManager.SetView(new Vector3(0f, 0f, 0f), new Vector3(-5.64f, 25.26f, Constants.AircraftPositionCentreZ));
            MiGMadnessGame.PlayerManager.Camera.CameraStyle = CameraStyle.Default;
            MiGMadnessGame.PlayerManager.Camera.RenderCameraMode = CameraManagerRenderMode.EntireViewport;
            MiGMadnessGame.PlayerManager.Camera.ZoomComponentEnabled = false;
            MiGMadnessGame.PlayerManager.Camera.UpdateMatrices();
        }

        public override void LoadContent()
        {
            // The layout must load before LoadScene, which reads _sceneLayout without a null
            // check.
            _sceneLayout = MiGMadnessGame.ContentManager.Load<SceneLayout>(@"Content/Scenes/backgroundScene");

            if (_scene != null)
            {
                _scene.LoadContent();
            }
            LoadScene();
        }

        public override void Update(GameTime gameTime,
                                    bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {

            if (_scene != null)
            {
                _scene.Update(gameTime);
            }
            MiGMadnessGame.PlayerManager.Camera.Update(gameTime);


            // coveredByOtherScreen is always passed to the base as false, whatever the caller
            // gave.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            if (_scene != null)
            {
                _scene.Render();
            }
        }
    }
}
