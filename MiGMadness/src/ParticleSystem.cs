using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace MiGMadness
{
    /// <summary>
    /// Base of the particle systems. Each particle is a camera-facing quad that is written to the
    /// vertex buffer once, when it is born; the particle effect then moves, spins, grows and fades it
    /// from its birth time, so the CPU never touches a live particle. Subclasses choose the texture
    /// and tuning in InitializeSettings.
    /// </summary>
    public abstract class ParticleSystem
    {
        private const string EffectName = "Content/Shaders/particle";

        /// <summary>
        /// A retired particle is only reused after this many draws, so the GPU has finished with it.
        /// </summary>
        private const int RetiredDrawsBeforeReuse = 3;

        private static Random _random = new Random();

        private ParticleSettings _settings = new ParticleSettings();

        private Effect _effect;
        private EffectParameter _viewParameter;
        private EffectParameter _projectionParameter;
        private EffectParameter _viewportScaleParameter;
        private EffectParameter _timeParameter;
        private EffectParameter _tintParameter;

        private ParticleVertex[] _particles;
        private DynamicVertexBuffer _vertexBuffer;
        private IndexBuffer _indexBuffer;

        // The particles form a ring of four runs, in this order: active (drawn), new (not yet in
        // the vertex buffer), free, and retired (expired, but possibly still in use by the GPU).
        private int _firstActiveParticle;
        private int _firstNewParticle;
        private int _firstFreeParticle;
        private int _firstRetiredParticle;

        private float _currentTime;
        private int _drawCounter;

        protected abstract void InitializeSettings(ParticleSettings settings);

        /// <summary>
        /// Particles take the colour of the day/night cycle's main light unless they glow by
        /// themselves.
        /// </summary>
        public virtual Vector3 GetTintColor()
        {
            return MiGMadnessGame.EnvironmentManager.DayNightCycle.DirectionalLight0.DiffuseColor;
        }

        /// <summary>
        /// Particles can be added from the start, even by a system that is never drawn; only
        /// drawing needs the content.
        /// </summary>
        protected ParticleSystem()
        {
            InitializeSettings(_settings);

            _particles = new ParticleVertex[_settings.MaxParticles * 4];
            for (int i = 0; i < _settings.MaxParticles; i++)
            {
                _particles[i * 4 + 0].Corner = new Short2(-1, -1);
                _particles[i * 4 + 1].Corner = new Short2(1, -1);
                _particles[i * 4 + 2].Corner = new Short2(1, 1);
                _particles[i * 4 + 3].Corner = new Short2(-1, 1);
            }
        }

        /// <summary>
        /// Builds the buffers and loads the effect and texture. Live particles are sent to the new
        /// vertex buffer on the next draw.
        /// </summary>
        public void LoadContent()
        {
            ushort[] indices = new ushort[_settings.MaxParticles * 6];
            for (int i = 0; i < _settings.MaxParticles; i++)
            {
                indices[i * 6 + 0] = (ushort)(i * 4 + 0);
                indices[i * 6 + 1] = (ushort)(i * 4 + 1);
                indices[i * 6 + 2] = (ushort)(i * 4 + 2);
                indices[i * 6 + 3] = (ushort)(i * 4 + 0);
                indices[i * 6 + 4] = (ushort)(i * 4 + 2);
                indices[i * 6 + 5] = (ushort)(i * 4 + 3);
            }

            GraphicsDevice device = MiGMadnessGame.Instance.GraphicsDevice;
            _vertexBuffer = new DynamicVertexBuffer(device, ParticleVertex.VertexDeclaration, _particles.Length, BufferUsage.WriteOnly);
            _indexBuffer = new IndexBuffer(device, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            _indexBuffer.SetData(indices);
            _firstNewParticle = _firstActiveParticle;

            LoadParticleEffect();
        }

        /// <summary>
        /// Each system gets its own copy of the effect, since the settings are set on it once here.
        /// </summary>
        private void LoadParticleEffect()
        {
            _effect = MiGMadnessGame.ContentManager.Load<Effect>(EffectName).Clone();

            EffectParameterCollection parameters = _effect.Parameters;
            _viewParameter = parameters["View"];
            _projectionParameter = parameters["Projection"];
            _viewportScaleParameter = parameters["ViewportScale"];
            _timeParameter = parameters["CurrentTime"];
            _tintParameter = parameters["Tint"];

            parameters["Duration"].SetValue((float)_settings.Duration.TotalSeconds);
            parameters["DurationRandomness"].SetValue(_settings.DurationRandomness);
            parameters["Gravity"].SetValue(_settings.Gravity);
            parameters["EndVelocity"].SetValue(_settings.EndVelocity);
            parameters["MinColor"].SetValue(_settings.MinColor.ToVector4());
            parameters["MaxColor"].SetValue(_settings.MaxColor.ToVector4());
            parameters["EndColor"].SetValue(_settings.EndColor.ToVector4());
            parameters["RotateSpeed"].SetValue(new Vector2(_settings.MinRotateSpeed, _settings.MaxRotateSpeed));
            parameters["StartSize"].SetValue(new Vector2(_settings.MinStartSize, _settings.MaxStartSize));
            parameters["EndSize"].SetValue(new Vector2(_settings.MinEndSize, _settings.MaxEndSize));
            parameters["Texture"].SetValue(MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/" + _settings.TextureName));
        }

        public void Update(GameTime gameTime)
        {
            _currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            RetireActiveParticles();
            FreeRetiredParticles();

            // With nothing alive the clock restarts, which keeps the shader's float time precise.
            if (_firstActiveParticle == _firstFreeParticle)
            {
                _currentTime = 0;
            }
            if (_firstRetiredParticle == _firstActiveParticle)
            {
                _drawCounter = 0;
            }
        }

        /// <summary>
        /// Expired particles move from the active run to the retired run, stamped with the draw
        /// count at which they retired.
        /// </summary>
        private void RetireActiveParticles()
        {
            float particleDuration = (float)_settings.Duration.TotalSeconds;

            while (_firstActiveParticle != _firstNewParticle)
            {
                float particleAge = _currentTime - _particles[_firstActiveParticle * 4].Time;
                if (particleAge < particleDuration)
                {
                    break;
                }

                _particles[_firstActiveParticle * 4].Time = _drawCounter;
                _firstActiveParticle = (_firstActiveParticle + 1) % _settings.MaxParticles;
            }
        }

        private void FreeRetiredParticles()
        {
            while (_firstRetiredParticle != _firstActiveParticle)
            {
                int drawsSinceRetired = _drawCounter - (int)_particles[_firstRetiredParticle * 4].Time;
                if (drawsSinceRetired < RetiredDrawsBeforeReuse)
                {
                    break;
                }

                _firstRetiredParticle = (_firstRetiredParticle + 1) % _settings.MaxParticles;
            }
        }

        /// <summary>
        /// A system first used after its scene loaded its content loads it here.
        /// </summary>
        public void Draw()
        {
            if (_vertexBuffer == null)
            {
                LoadContent();
            }

            GraphicsDevice device = MiGMadnessGame.Instance.GraphicsDevice;

            if (_firstNewParticle != _firstFreeParticle)
            {
                AddNewParticlesToVertexBuffer();
            }

            if (_firstActiveParticle != _firstFreeParticle)
            {
                device.BlendState = _settings.BlendState;
                device.DepthStencilState = DepthStencilState.DepthRead;

                Camera camera = MiGMadnessGame.PlayerManager.Camera;
                _viewParameter.SetValue(camera.View);
                _projectionParameter.SetValue(camera.Projection);
                _viewportScaleParameter.SetValue(new Vector2(0.5f / device.Viewport.AspectRatio, -0.5f));
                _timeParameter.SetValue(_currentTime);
                _tintParameter.SetValue(GetTintColor());

                device.SetVertexBuffer(_vertexBuffer);
                device.Indices = _indexBuffer;

                foreach (EffectPass pass in _effect.CurrentTechnique.Passes)
                {
                    pass.Apply();

                    if (_firstActiveParticle < _firstFreeParticle)
                    {
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, _firstActiveParticle * 6, (_firstFreeParticle - _firstActiveParticle) * 2);
                    }
                    else
                    {
                        // The active run wraps past the end of the ring, so it is drawn in two parts.
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, _firstActiveParticle * 6, (_settings.MaxParticles - _firstActiveParticle) * 2);
                        if (_firstFreeParticle > 0)
                        {
                            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _firstFreeParticle * 2);
                        }
                    }
                }

                device.DepthStencilState = DepthStencilState.Default;
            }

            _drawCounter++;
        }

        private void AddNewParticlesToVertexBuffer()
        {
            int stride = ParticleVertex.SizeInBytes;

            if (_firstNewParticle < _firstFreeParticle)
            {
                _vertexBuffer.SetData(_firstNewParticle * stride * 4, _particles, _firstNewParticle * 4,
                    (_firstFreeParticle - _firstNewParticle) * 4, stride, SetDataOptions.NoOverwrite);
            }
            else
            {
                _vertexBuffer.SetData(_firstNewParticle * stride * 4, _particles, _firstNewParticle * 4,
                    (_settings.MaxParticles - _firstNewParticle) * 4, stride, SetDataOptions.NoOverwrite);
                if (_firstFreeParticle > 0)
                {
                    _vertexBuffer.SetData(0, _particles, 0, _firstFreeParticle * 4, stride, SetDataOptions.NoOverwrite);
                }
            }

            _firstNewParticle = _firstFreeParticle;
        }

        /// <summary>
        /// Particles beyond MaxParticles are dropped until older ones expire. The emitter's
        /// velocity is scaled by EmitterVelocitySensitivity and a random spread is added.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            int nextFreeParticle = (_firstFreeParticle + 1) % _settings.MaxParticles;
            if (nextFreeParticle == _firstRetiredParticle)
            {
                return;
            }

            velocity *= _settings.EmitterVelocitySensitivity;

            float horizontalVelocity = MathHelper.Lerp(_settings.MinHorizontalVelocity, _settings.MaxHorizontalVelocity, (float)_random.NextDouble());
            double horizontalAngle = _random.NextDouble() * MathHelper.TwoPi;
            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);
            velocity.Y += MathHelper.Lerp(_settings.MinVerticalVelocity, _settings.MaxVerticalVelocity, (float)_random.NextDouble());

            Color randomValues = new Color((byte)_random.Next(255), (byte)_random.Next(255), (byte)_random.Next(255), (byte)_random.Next(255));

            for (int i = 0; i < 4; i++)
            {
                _particles[_firstFreeParticle * 4 + i].Position = position;
                _particles[_firstFreeParticle * 4 + i].Velocity = velocity;
                _particles[_firstFreeParticle * 4 + i].Random = randomValues;
                _particles[_firstFreeParticle * 4 + i].Time = _currentTime;
            }

            _firstFreeParticle = nextFreeParticle;
        }
    }
}
