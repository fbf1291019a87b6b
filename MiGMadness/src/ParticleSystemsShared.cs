/*
 * Scene item that gives the whole program one instance of each of five particle systems. They are
 * held in static fields and created on first access through their static properties. Render,
 * Update and LoadContent run the base SceneItem step first, then forward only to the systems
 * already created. A system first touched after LoadContent has run here does not get LoadContent
 * from this class. Because the fields are static, every instance of this class forwards to the
 * same five systems.
 */
using Microsoft.Xna.Framework.Graphics;

using MiGMadness.ParticleSystems;

namespace MiGMadness
{
    public class ParticleSystemsShared : SceneItem
	{
        #region instance vars

        /// <summary>
        /// Static, so these are shared across every ParticleSystemsShared instance and stay null
        /// until their property is first read.
        /// </summary>
        private static SmokeTrailParticleSystem _smokeTrailParticleSystem;
        private static RocketTrailParticleSystem _rocketTrailParticleSystem;
        private static FireballTrailParticleSystem _fireballTrailParticleSystem;
        private static ExplosionParticleSystem _explosionParticleSystem;
        private static EngineTrailParticleSystem _engineTrailParticleSystem;

        #endregion
        #region properties

        public static ParticleSystems.SmokeTrailParticleSystem SmokeTrailParticleSystem
        {
            get
            {
                // Created on first read, after which the same instance is returned each time.
                if (_smokeTrailParticleSystem == null)
                {
                    _smokeTrailParticleSystem = new SmokeTrailParticleSystem();
                }
                return _smokeTrailParticleSystem;
            }
        }

        public static ParticleSystems.RocketTrailParticleSystem RocketTrailParticleSystem
        {
            get
            {
                if (_rocketTrailParticleSystem == null)
                {
                    _rocketTrailParticleSystem = new RocketTrailParticleSystem();
                }
                return _rocketTrailParticleSystem;
            }
        }

        public static ParticleSystems.FireballTrailParticleSystem FireballTrailParticleSystem
        {
            get
            {
                if (_fireballTrailParticleSystem == null)
                {
                    _fireballTrailParticleSystem = new FireballTrailParticleSystem();
                }
                return _fireballTrailParticleSystem;
            }
        }

        public static ParticleSystems.ExplosionParticleSystem ExplosionParticleSystem
        {
            get
            {
                if (_explosionParticleSystem == null)
                {
                    _explosionParticleSystem = new ExplosionParticleSystem();
                }
                return _explosionParticleSystem;
            }
        }
        public static ParticleSystems.EngineTrailParticleSystem EngineTrailParticleSystem
        {
            get
            {
                if (_engineTrailParticleSystem == null)
                {
                    _engineTrailParticleSystem = new EngineTrailParticleSystem();
                }
                return _engineTrailParticleSystem;
            }
        }
       

        #endregion
        #region constructor
        /// <summary>
        /// Creates no particle systems; they come into being only through the static properties.
        /// </summary>
        public ParticleSystemsShared()
        {
           
        }
        #endregion
        #region public methods

        public override void Render()
        {
            // The base class draws first, then the systems that exist draw in a fixed order:
            // smoke, rocket, fireball, explosion, engine.
            base.Render();
            if (_smokeTrailParticleSystem != null)
                _smokeTrailParticleSystem.Draw();
            if (_rocketTrailParticleSystem != null)
                _rocketTrailParticleSystem.Draw();
            if (_fireballTrailParticleSystem != null)
                _fireballTrailParticleSystem.Draw();
            if (_explosionParticleSystem != null)
                _explosionParticleSystem.Draw();
            if (_engineTrailParticleSystem != null)
                _engineTrailParticleSystem.Draw();
             
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Systems never accessed stay null and are skipped, so they cost nothing per frame.
            base.Update(gameTime);
            if (_smokeTrailParticleSystem != null)
                _smokeTrailParticleSystem.Update(gameTime);
            if (_rocketTrailParticleSystem != null)
                _rocketTrailParticleSystem.Update(gameTime);
            if (_fireballTrailParticleSystem != null)
                _fireballTrailParticleSystem.Update(gameTime);
            if (_explosionParticleSystem != null)
                _explosionParticleSystem.Update(gameTime);
            if (_engineTrailParticleSystem != null)
                _engineTrailParticleSystem.Update(gameTime);
             
        }

        public override void LoadContent()
        {
            // Reaches only systems that exist at this moment.
            base.LoadContent();
            if (_smokeTrailParticleSystem != null)
                _smokeTrailParticleSystem.LoadContent();
            if (_rocketTrailParticleSystem != null)
                _rocketTrailParticleSystem.LoadContent();
            if (_fireballTrailParticleSystem != null)
                _fireballTrailParticleSystem.LoadContent();
            if (_explosionParticleSystem != null)
                _explosionParticleSystem.LoadContent();
            if (_engineTrailParticleSystem != null)
                _engineTrailParticleSystem.LoadContent();
        }

        #endregion

    }
}
