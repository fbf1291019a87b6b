namespace MiGMadness.Effects
{
    /// <summary>
    /// A factory for creating and providing IFx implementations
    /// </summary>
    public class FxFactory
    {
        /// <summary>
        /// The single instance is created by the static initializer, before Instance is first used.
        /// </summary>
        private static FxFactory _instance = new FxFactory();

        /// <summary>
        /// Gets the instance of this <see cref="FxFactory"/> class.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static FxFactory Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="FxFactory"/> class from being
        /// created.
        /// </summary>
        private FxFactory()
        {
        }

        /// <summary>
        /// the aircraft fx object
        /// </summary>
        private AircraftFx _aircraftFx;
        /// <summary>
        /// the boundingbox fx object
        /// </summary>
        private BoundingBoxFx _boundingBoxFx;
        /// <summary>
        /// the boundingsphere fx object
        /// </summary>
        private BoundingSphereFx _boundingSphereFx;
        /// <summary>
        /// the rocket fx object
        /// </summary>
        private RocketFx _rocketFx;
        /// <summary>
        /// the cloud fx object
        /// </summary>
        private CloudFx _cloudFx;
        /// <summary>
        /// the fireball fx object
        /// </summary>
        private FireballFx _fireballFx;
        /// <summary>
        /// the skybox fx object
        /// </summary>
        private SkyboxFx _skyboxFx;
        /// <summary>
        /// the smoke fx object
        /// </summary>
        private SmokeFx _smokeFx;

        /// <summary>
        /// Gets the aircraft fx.
        /// </summary>
        /// <returns></returns>
        public AircraftFx GetAircraftFx()
        {
            // Each getter follows the same rule: create on first use when the field is null, then
            // return the cached object.
            if (_aircraftFx == null)
            {
                // there's a race condition here but it doesn't matter.  
                // We won't create a flood of these.
                _aircraftFx = new AircraftFx();
            }
            return (_aircraftFx);
        }

        /// <summary>
        /// Gets the boundingbox fx.
        /// </summary>
        /// <returns></returns>
        public BoundingBoxFx GetBoundingBoxFx()
        {
            if (_boundingBoxFx == null)
            {
                // there's a race condition here but it doesn't matter.  
                // We won't create a flood of these.
                _boundingBoxFx = new BoundingBoxFx();
            }
            return (_boundingBoxFx);
        }

        /// <summary>
        /// Gets the boundingsphere fx.
        /// </summary>
        /// <returns></returns>
        public BoundingSphereFx GetBoundingSphereFx()
        {
            if (_boundingSphereFx == null)
            {
                // there's a race condition here but it doesn't matter.  
                // We won't create a flood of these.
                _boundingSphereFx = new BoundingSphereFx();
            }
            return (_boundingSphereFx);
        }

        /// <summary>
        /// Gets the rocket fx.
        /// </summary>
        /// <returns></returns>
        public RocketFx GetRocketFx()
        {
            if (_rocketFx == null)
            {
                // there's a race condition here but it doesn't matter.  
                // We won't create a flood of these.
                _rocketFx = new RocketFx();
            }
            return (_rocketFx);
        }

        /// <summary>
        /// Gets the cloud fx.
        /// </summary>
        /// <returns></returns>
        public CloudFx GetCloudFx()
        {
            if (_cloudFx == null)
            {
                // there's a race condition here but it doesn't matter.  
                // We won't create a flood of these.
                _cloudFx = new CloudFx();
            }
            return (_cloudFx);
        }

        /// <summary>
        /// Gets the fireball fx.
        /// </summary>
        /// <returns></returns>
        public FireballFx GetFireballFx()
        {
            if (_fireballFx == null)
            {
                // there's a race condition here but it doesn't matter.  
                // We won't create a flood of these.
                _fireballFx = new FireballFx();
            }
            return (_fireballFx);
        }

        /// <summary>
        /// Gets the skybox fx.
        /// </summary>
        /// <returns></returns>
        public SkyboxFx GetSkyboxFx()
        {
            if (_skyboxFx == null)
            {
                // there's a race condition here but it doesn't matter.  
                // We won't create a flood of these.
                _skyboxFx = new SkyboxFx();
            }
            return (_skyboxFx);
        }

        /// <summary>
        /// Gets the smoke fx.
        /// </summary>
        /// <returns></returns>
        public SmokeFx GetSmokeFx()
        {
            if (_smokeFx == null)
            {
                // there's a race condition here but it doesn't matter.  
                // We won't create a flood of these.
                _smokeFx = new SmokeFx();
            }
            return (_smokeFx);
        }
    }
}
