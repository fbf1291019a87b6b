using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MiGMadness.ControlModels;
using MiGMadness.Characteristics;
using MiGMadness.Common;

namespace MiGMadness
{
  public class AircraftInGameBase : Aircraft, IEntity, IAudioEmitter
  {
    #region globals
    public const float AircraftCrashingDamagePerSecond = 0.09375f; // 1 damage over 10.666... seconds
    public const float HealthBarHighlightSeconds       = 3; // if an aircraft is hit then the health bar will highlight for 3 seconds
    protected static Random                    random  = new Random();
    protected const float                      EXPLODING_TIME = 3;
    protected const float                      PLAYER_RADIUS = 4;

    protected const float SOUND_DISTANCE_MAPPING_SCALAR = 2000;
    /// <summary>
    /// Works out to 500, a quarter of the mapping scalar.
    /// </summary>
    protected const float SOUND_SILENCE_DISTANCE = 0.25f*SOUND_DISTANCE_MAPPING_SCALAR;
    protected const float XACT_VARIABLE_DISTANCE_MAX = 1e6f; // Amount passed to XACT as the maximum distance, sounds are most quiet at this distance.

    /// <summary>
    /// Set per vehicle in the constructor; in Update it is rotated by the orientation and scaled by
    /// ExtraRevs to place the engine trail emitter.
    /// </summary>
    private Vector3 EngineBurnOffset;

    /// <summary>
    /// Normalised countdown: 1 lasts Constants.RespawnInvulnerabilitySeconds, and IsInvulnerable
    /// treats anything at or below 0.01 as finished.
    /// </summary>
    private float                              _invulnerability = 0;
    /// <summary>
    /// Same countdown scheme as _invulnerability, measured against
    /// Constants.RespawnStarburstSeconds.
    /// </summary>
    private float                              _spawning        = 0;

    private AircraftState                      _aircraftState = AircraftState.NormalFlight;
    public  AircraftState                      AircraftState     { get { return _aircraftState;  }  set { _aircraftState = value; }}

    private GeoGridReference                   _geoGridReference;
    private IAircraftCharacteristics           _aircraftCharacteristics;
    private Cue                                _burningLoopCue;
    private Cue                                _cannonLoopCue;
    private bool                               _crashWobbleEngaged = false;
    private float                              _crashWobbleTime = 0;
    private Cue                                _engineLoopCue;
    private float                              _evadeStartPositionZ;
    private float                              _evadeStartRotation;
    private float                              _extraRevs;
    private Cue                                _gunOverheatingSoundCue;
    private bool                               _gunOverheated=false;
    private float                              _gunTemperature=0;
    private IManeuver                          _maneuver;
    private float                              _rotationLerpDistance;
    private float                              _rotationLerpPosition;
    private Vector3                            _rotationLerpStart;
    private Vector3                            _rotationLerpTarget;
    private bool                               _shooting;
    private bool                               _shootingSecondary;
    private Teams                              _team;
    private IEntity                            _owner;
    private float                              _throttle;
    private float                              _speed;
    private float                              _minSpeed;
    private float                              _maxSpeed;
    private World                              _world;

    private float                              explodingTimeCounter;
    public Cue                                 CannonLoopCue            { get { return _cannonLoopCue;  }  set { _cannonLoopCue = value; }}
    /// <summary>
    /// The old cue is stopped before the new one is stored, so a replaced loop is not left playing
    /// with no field holding it.
    /// </summary>
    public Cue                                 BurningLoopCue           { get { return _burningLoopCue;  }  set { StopBurningSoundCue( AudioStopOptions.AsAuthored ); _burningLoopCue = value; }}
    public  float                              HealthBarHighlight { get; set; }
    private int                                _secondaryAmmo = 2;
    /// <summary>
    /// Full means at or above Constants.RocketCap.
    /// </summary>
    public  bool                               IsSecondaryAmmoFull       { get { return _secondaryAmmo >= Constants.RocketCap; } }
    public  int                                SecondaryAmmo      { get { return _secondaryAmmo; }  set { _secondaryAmmo = value; } }

    private Vector3                            _forwardVector;
    public  Vector3                            ForwardVector   { get { return _forwardVector; } set { _forwardVector = value; } }

    private Vector3                            _upVector;
    public  Vector3                            UpVector        { get { return _upVector;      } set { _upVector = value;      } }

    private SmokeTrail                         _smokeTrail;
    public  SmokeTrail                         SmokeTrail           { get { return _smokeTrail;    } set { _smokeTrail = value;    } }

    private FireballTrail                      _fireballTrail;
    public  FireballTrail                      FireballTrail        { get { return _fireballTrail; } set { _fireballTrail = value; } }

    private ParticleEmitter                    _engineTrailEmitter;

    private FireballParticleSystemStyle        _fireballParticlesStyle;
    /// <summary>
    /// The setter goes through the virtual one-argument overload, which keeps the trail's current
    /// emission rate; _fireballTrail must already exist.
    /// </summary>
    public  FireballParticleSystemStyle        FireballParticlesStyle   { get { return _fireballParticlesStyle; } set { SetFireballParticlesStyle( value ); } }
    /// <summary>
    /// Stores the style and pushes both style and rate onto _fireballTrail.
    /// </summary>
    protected virtual void SetFireballParticlesStyle( FireballParticleSystemStyle style, float emissionRate )
    {
      _fireballParticlesStyle  = style;
      _fireballTrail.Style     = _fireballParticlesStyle;
      _fireballTrail.ParticlesPerSecond = emissionRate;
    }
    protected virtual void SetFireballParticlesStyle( FireballParticleSystemStyle style )
    {
      SetFireballParticlesStyle( style, _fireballTrail.ParticlesPerSecond );
    }

    private IShootSystem<BulletStyles>         _shootSystem;
    public  IShootSystem<BulletStyles>         ShootSystem      { get { return _shootSystem;          } set { _shootSystem          = value; } }

    private IShootSystem<RocketStyles>         _shootSecondarySystem;
    public  IShootSystem<RocketStyles>         ShootSecondarySystem  { get { return _shootSecondarySystem;  } set { _shootSecondarySystem  = value; } }

    private bool                               _gunsEnabled             = true;
    public  bool                               GunsEnabled      { get { return _gunsEnabled;       } set { _gunsEnabled = value; } }
    /// <summary>
    /// Returns false here, so the base class never sets GunOverheated or plays the overheat sound;
    /// a subclass must override to get either.
    /// </summary>
    public  virtual bool                       AllowGunOverheatSound()    { return false; }
    public  bool                               GunOverheated    { get { return _gunOverheated;       } set { _gunOverheated = value; } }

    public float Invulnerability { get { return _invulnerability; } set { _invulnerability = value; } }
    public float Spawning        { get { return _spawning;        } set { _spawning        = value; } }

    /// <summary>
    /// Leaves the shoot systems, trails and characteristics null, so Update and the
    /// FireballParticlesStyle setter need those assigned first.
    /// </summary>
    public AircraftInGameBase()
    {
    }

    public AircraftInGameBase( World world, PlayerVehicle playerVehicle, Vector3 initialPosition, int maxBullets, float bulletScaleModifier, int maxRockets )
      : base( world, playerVehicle, initialPosition )
    {
      // Zero or negative maxBullets disables guns and selects the null shoot systems below.
      _gunsEnabled = maxBullets > 0;

      _aircraftState    = AircraftState.NormalFlight;
      _world            = world;
      _secondaryAmmo    = 2;

      // None and any unlisted vehicle fall through to the F86 Sabre and the Allies team.
      switch( playerVehicle )
      {
        case PlayerVehicle.MIG15      :
        case PlayerVehicle.MIG15b     : _aircraftCharacteristics = new MIG15Characteristics();           _team = Teams.Axis; EngineBurnOffset = new Vector3( 0, 0, -1.5f ); break;

        case PlayerVehicle.F86Sabre :
        default        :
        case PlayerVehicle.None       : _aircraftCharacteristics = new F86SabreCharacteristics();         _team = Teams.Allies; EngineBurnOffset = new Vector3( 0, 0, -2.6f ); break;
      }

      // The world's modifiers are copied first because the speed range below is computed from
      // ModifierSpeed.
      _aircraftCharacteristics.ModifierSpeed    = _world.ModifierSpeed;
      _aircraftCharacteristics.ModifierRotation = _world.ModifierRotation;
      _aircraftCharacteristics.ModifierExtraRevs= _world.ModifierExtraRevs;
      _aircraftCharacteristics.ModifierTurnRate = _world.ModifierTurnRate;

      // GetSpeed evaluated at 0 and 1 gives the bounds of the speed range.
      _minSpeed                 = _aircraftCharacteristics.ControlModel.GetSpeed( _aircraftCharacteristics.ModifierSpeed, 0 );
      _maxSpeed                 = _aircraftCharacteristics.ControlModel.GetSpeed( _aircraftCharacteristics.ModifierSpeed, 1 );

      _smokeTrail      = new SmokeTrail();
      _smokeTrail.Name = string.Format( "Aircraft{0}", Name );
      Add( _smokeTrail );

      // Emitter capacity and rate both start at 30; ConfigureEngineTrail resets the rate every
      // frame.
      _engineTrailEmitter = new ParticleEmitter( ParticleSystemsShared.EngineTrailParticleSystem, 30, WorldPosition );
      _engineTrailEmitter.ParticlesPerSecond = 30;

      _fireballTrail = new FireballTrail();
      // The rate starts at 0, so no fireballs appear until a rate is set. Because the method is
      // virtual, a subclass override runs here before that subclass's constructor body.
      SetFireballParticlesStyle( FireballParticleSystemStyle.Fireball, 0 );
      Add( _fireballTrail );

      if( _gunsEnabled )
      {
        _shootSystem         = new BulletParticleSystem( world, maxBullets, bulletScaleModifier);
        Add( _shootSystem.SceneItem );

        _shootSecondarySystem = new RocketParticleSystem( world, maxRockets );
        Add( _shootSecondarySystem.SceneItem );
      }
      else
      {
        // Only the null bullet system's SceneItem is added to the scene; the null rocket system's
        // is not.
        _shootSystem = new NULLBulletShootSystem();
        Add( _shootSystem.SceneItem );

        _shootSecondarySystem = new NULLRocketShootSystem();
      }

      // Both systems are configured the same way. The OnFired handlers give each shot its sound
      // and take one rocket from SecondaryAmmo. PreloadPool comes last, after team, owner, world
      // and style are set.
      ShootSystem.Team = _team;
      ShootSystem.Owner2 = this;
      ShootSystem.Player = null;
      ShootSystem.World  = _world;
      ShootSystem.Style  = BulletStyles.Default;
      ShootSystem.OnFired += ShootSystem_OnFired;
      ShootSystem.PreloadPool();

      ShootSecondarySystem.Team = _team;
      ShootSecondarySystem.Owner2 = this;
      ShootSecondarySystem.Player = null;
      ShootSecondarySystem.World  = _world;
      ShootSecondarySystem.Style  = RocketStyles.Default;
      ShootSecondarySystem.OnFired += ShootSecondarySystem_OnFired;
      ShootSecondarySystem.PreloadPool();

      _owner = null;

      Scale = new Vector3( Constants.SpitfireScale );
      InitialCenter = new Vector3( 0, 0, 0 );
      // Rotates the model by -90 degrees about Y.
      InitialRotation = new Vector3( 0, -MathHelperExtended.RadiansFor90Degrees, 0 );
      RotationalCenter = new Vector3( 0, 0, 0 );
      Rotation = new Vector3( 0, 0, 0 );

      Radius = AircraftInGameBase.PLAYER_RADIUS;
      // Life runs from 0 to 1; TakeHealth caps it at 1 and ConfigureSmokeTrail maps it to smoke
      // density.
      Life = 1;
    }
    #endregion

    #region collision
    /// <summary>
    /// Tests to see if the Rocket is a threat to this Aircraft.
    /// </summary>
    public bool IsThreat( Rocket rocket )
    {
      // A rocket counts as a threat only to a living, enemy aircraft that is neither crashing nor
      // exploding.
      bool ret = this.Team != rocket.Team
              && this.AircraftState != AircraftState.Crashing
              && this.AircraftState != AircraftState.Exploding
              && IsAlive;
      return ret;
    }
    #endregion

    #region Audio

    /// <summary>
    /// CannonX1 keeps one looping cue and reuses it until StopCannonSoundCue clears the field.
    /// CannonX5 and all other styles play a one-shot cue for each shot.
    /// </summary>
    void ShootSystem_OnFired(object sender, EventArgs e)
    {
      switch( ShootSystem.Style )
      {
        case BulletStyles.CannonX1:

          if( CannonLoopCue == null )
          {
            CannonLoopCue = MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Cannon, this);
          }

          break;

        case BulletStyles.CannonX5:

          MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Shotty, this);

          break;

        default:

          MiGMadnessGame.AudioManager.Play3DCue(SoundCues.MachineGunShot, this);

          break;
      }
    }

    /// <summary>
    /// Each fired rocket picks a sound by style and uses up one SecondaryAmmo; Update stops
    /// requesting rockets once the count reaches zero.
    /// </summary>
    void ShootSecondarySystem_OnFired(object sender, EventArgs e)
    {
      switch (ShootSecondarySystem.Style)
      {
        case RocketStyles.Mortar:

          MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Mortar, this);
          break;

        case RocketStyles.Missile:

          MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Missile, this);
          break;

        default:

          MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Rocket, this);
          break;
      }
      
      SecondaryAmmo--;
    }

    #endregion

    #region physics
    public IAircraftCharacteristics AircraftCharacteristics { get { return _aircraftCharacteristics; } set { _aircraftCharacteristics = value; } }
    public float Throttle    { get { return _throttle;   } set { _throttle   = value; } }
    public float Speed       { get { return _speed;      } set { _speed      = value; } }
    public float ExtraRevs   { get { return _extraRevs;  } set { _extraRevs  = value; } }
    public bool  Shooting    { get { return _shooting;   } set { _shooting   = value; } }
    public bool  ShootingSecondary { get { return _shootingSecondary; } set { _shootingSecondary = value; } }
    public float GunTemperature { get { return _gunTemperature; } set { _gunTemperature = value; } }
    #endregion

    #region position and orientation
    public World       World                   { get { return _world; }            set { _world = value;                   } }
    public GeoGridReference GeoGridReference { get { return _geoGridReference; } set { _geoGridReference = value; } }
    #endregion

    #region team and team-related properties
    /// <summary>
    /// Offsets the enum value by one; a Teams value of 1 gives index 0.
    /// </summary>
    public int         TeamAsIndex             { get { return (int)_team - 1; } }
    public Teams       Team                    { get { return _team; }           set { _team = value; } }
    public IEntity     Owner                   { get { return _owner; }          set { _owner   = value; } }
    #endregion

    #region IEntity
    public Vector3 WorldPosition
    {
      get { return Position; }
    }

    public Vector3 ViewForward
    {
      get
      {
        // The orientation matrix's Backward vector, normalised, serves as the forward view
        // direction.
        Vector3 ret = Vector3.Normalize(OrientationMatrix.Backward);
        return ret;
      }
    }

    public Vector3 ViewBehind
    {
      get
      {
        // Flattened onto the XY plane by zeroing Z. If the forward vector points straight along Z,
        // the flattened vector has zero length before normalising.
        Vector3 ret = -ViewForward;
        ret.Z = 0;
        ret = Vector3.Normalize( ret );
        return ret;
      }
    }

    public Vector3 ViewAbove
    {
      get
      {
        Vector3 ret = ViewForward;
        ret.Z = 0;
        // Rotates the flattened forward by -90 degrees about Z; for example forward (1,0,0)
        // becomes (0,-1,0).
        Vector3 ret2 = Vector3.Transform( ret, Matrix.CreateRotationZ( -MathHelperExtended.RadiansFor90Degrees ) );
        ret2 = Vector3.Normalize( ret2 );
        return ret2;
      }
    }

    public Vector3 ViewBelow
    {
      get
      {
        Vector3 ret = ViewForward;
        ret.Z = 0;
        // Rotates by +90 degrees instead, so forward (1,0,0) becomes (0,1,0), the opposite of
        // ViewAbove.
        Vector3 ret2 = Vector3.Transform( ret, Matrix.CreateRotationZ( MathHelperExtended.RadiansFor90Degrees ) );
        ret2 = Vector3.Normalize( ret2 );
        return ret2;
      }
    }
    #endregion IEntity

    #region Update
    public bool IsInvulnerable { get { return _invulnerability > 0.01f; } }
    public bool IsSpawning     { get { return _spawning       > 0.01f; } }

    public virtual bool Collide( IEntity entity, bool invulnerablesCanCollide )
    {
      return SceneItem.IsEntityCollision( this, entity, invulnerablesCanCollide );
    }

    /// <summary>
    /// The order matters. Flags are cleared, then UpdateBehaviour may set them, then heat and ammo
    /// gating turn them into Shoot requests, then timers decay, and base.Update runs before the
    /// trail is placed from the new orientation.
    /// </summary>
    public override void Update( GameTime gameTime )
    {
      _shooting = false;
      _shootingSecondary = false;
      _throttle = 0;
      ShootSystem.Shoot = false;
      ShootSecondarySystem.Shoot = false;
      UpdateBehaviour( gameTime );

      if (_engineLoopCue != null)
      {
        // ExtraRevs is clamped to 0..1 and sent to the cue as 0..100; 0.4 becomes 40.
        float engineVolume = MathHelper.Clamp(_extraRevs, 0, 1);

        if (_engineLoopCue.IsPlaying)
        {
          _engineLoopCue.SetVariable("EngineRevs", engineVolume * 100);
        }
      }
      if( GunsEnabled )
      {
        if( _shooting )
        {
          // Heat rises only below 1 and is clamped there. For example, a heat rate of 0.5 per
          // second adds about 0.0083 per 1/60 s frame.
          if( _gunTemperature < 1 )
          {
            _gunTemperature += AircraftCharacteristics.GunHeatRatePerSec * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if( _gunTemperature > 1 ) _gunTemperature = 1;
          }
          // Above 0.9 the gun stops. Heat only falls while the trigger is released, so once
          // overheated the gun stays silent until the player lets go and it cools back to 0.9 or
          // below.
          if( _gunTemperature > 0.9f )
          {
            ShootSystem.Shoot = false;

            if( !GunOverheated && AllowGunOverheatSound() )
            {
              GunOverheated = true;
              StopCannonSoundCue(AudioStopOptions.AsAuthored);
              MiGMadnessGame.AudioManager.Play3DCue(SoundCues.GunOverheat, this );
            }
          }
          else
          {
            // While firing normally, the overheat flag and any overheat cue are cleared.
            _gunOverheated = false;
            ShootSystem.Shoot = true;
            StopGunOverheatingSoundCue( AudioStopOptions.AsAuthored );
          }
        }
        else
        {
          // Releasing the trigger ends the cannon loop and cools the gun, clamping heat at 0.
          StopCannonSoundCue(AudioStopOptions.AsAuthored);
          if (_gunTemperature > 0)
          {
            _gunTemperature -= AircraftCharacteristics.GunCooldownRatePerSec * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if( _gunTemperature < 0 ) _gunTemperature = 0;
          }
          ShootSystem.Shoot = false;
          StopGunOverheatingSoundCue(AudioStopOptions.AsAuthored );
        }

        if (_shootingSecondary)
        {
          // Rockets are requested only while ammo remains.
          if (SecondaryAmmo <= 0)
          {
            ShootSecondarySystem.Shoot = false;
          }
          else
          {
            ShootSecondarySystem.Shoot = true;
          }
        }
        else
        {
          ShootSecondarySystem.Shoot = false;
        }
      }
      else
      {
        // With guns disabled the null bullet system still gets the raw trigger state, while
        // rockets stay off.
        ShootSystem.Shoot = _shooting;
        ShootSecondarySystem.Shoot = false;
      }

      // flicker after respawning
      {
        float invulnerabilityAlpha = 0;

        if( Invulnerability > 0 )
        {
          // Removes elapsed time divided by the respawn duration; Math.Min stops it below zero.
          // With a 2 second duration, a 1/60 s frame removes 1/120.
          Invulnerability -= Math.Min( Invulnerability, (float)gameTime.ElapsedGameTime.TotalSeconds / Constants.RespawnInvulnerabilitySeconds );

          // Computes (1 - cos(I·20π)) / 2, which swings between 0 and 1 ten times as the value
          // runs from 1 to 0. It starts at 0 when the value is 1.
          invulnerabilityAlpha = (float)( Math.Cos( ( Invulnerability ) * Math.PI * 20 ) );
          invulnerabilityAlpha = -( invulnerabilityAlpha- 1 ) / 2f;
        }

        if( Spawning > 0 )
        {
          Spawning -= Math.Min( Spawning, (float)gameTime.ElapsedGameTime.TotalSeconds / Constants.RespawnStarburstSeconds );
        }

        // Zero whenever the aircraft is not invulnerable, so the desaturation flicker ends
        // cleanly.
        Desaturation = invulnerabilityAlpha;
      }

      // lowering the alpha on health bar highlight after being hit
      if( HealthBarHighlight > 0 )
      {
        // From 1 after a hit it fades to 0 over HealthBarHighlightSeconds and is clamped there.
        HealthBarHighlight -= (float)gameTime.ElapsedGameTime.TotalSeconds / HealthBarHighlightSeconds;
        if( HealthBarHighlight < 0 )
        {
          HealthBarHighlight = 0;
        }
      }

      base.Update(gameTime);

      ConfigureEngineTrail();

      // The local offset is turned into world space and scaled by ExtraRevs. At 0 revs the emitter
      // sits at the aircraft's position; at 1 it sits at the full offset, for example 2.6 units
      // for the Sabre.
      Vector3 engineTrailPosition = Vector3.Transform( EngineBurnOffset, OrientationMatrix );

      engineTrailPosition *= ExtraRevs;

      engineTrailPosition = WorldPosition + engineTrailPosition;

      _engineTrailEmitter.Update( gameTime, engineTrailPosition );
    }

    /// <summary>
    /// The orientation must be computed first, because velocity and the forward and up vectors are
    /// all derived from it; velocity uses _speed.
    /// </summary>
    public virtual void UpdateBehaviour( GameTime gameTime )
    {
      OrientationMatrix = CalcOrientationMatrix();
      Velocity =  CalcOrientedVelocity( OrientationMatrix, _speed );

      _forwardVector = CalcOrientedForwardVector( OrientationMatrix );
      _upVector = CalcOrientedUpVector( OrientationMatrix );
    }
    #endregion

    /// <summary>
    /// Adds to Life, caps it at 1 but sets no lower bound, then updates smoke, relights the health
    /// bar and plays the repair sound.
    /// </summary>
    public void TakeHealth( float amount )
    {
      Life += amount;
      if( Life > 1 )
      {
        Life = 1;
      }
      
      ConfigureSmokeTrail();

      HealthBarHighlight = 1;

      MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Repair, this);
    }

    protected virtual void ConfigureSmokeTrail()
    {
      if( Life >= 1 )
      {
        SmokeTrail.ParticlesPerSecond = 0;
      }
      else
      {
        // Lerp from max to min rate by Life: lower health gives more smoke, and Life 0.5 gives the
        // midpoint. Full health is handled above with a rate of 0.
        SmokeTrail.ParticlesPerSecond = MathHelper.Lerp( ParticleSystems.SmokeTrailParticleSystem.MaxParticlesPerSecond,
                                                          ParticleSystems.SmokeTrailParticleSystem.MinParticlesPerSecond,
                                                          Life );
      }
    }

    protected virtual void ConfigureEngineTrail()
    {
      // The trail stops while exploding, or when the RenderSelf flag is absent from
      // RenderUpdateBehavior.
      if (AircraftState == AircraftState.Exploding || ( RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf ) != SceneItemRenderUpdateBehavior.RenderSelf)
      {
        _engineTrailEmitter.ParticlesPerSecond = 0;
      }
      else
      {
        _engineTrailEmitter.ParticlesPerSecond = ParticleSystems.EngineTrailParticleSystem.MaxParticlesPerSecond;
      }
    }

    protected virtual void TryStartEngineSoundCue( SoundCues sound )
    {
      // A new cue starts only when none is held; StopEngineSoundCue clears the field so a later
      // call can start one again.
      if( _engineLoopCue == null )
      {
        var type = sound;
        _engineLoopCue = MiGMadnessGame.AudioManager.Play3DCue(type, this);

      }
    }

    /// <summary>
    /// Each Stop method follows the same pattern: stop the cue only if it is playing, but always
    /// clear the field.
    /// </summary>
    protected virtual void StopEngineSoundCue( AudioStopOptions audioStopOption = AudioStopOptions.AsAuthored )
    {
      if( _engineLoopCue != null )
      {
        if( _engineLoopCue.IsPlaying )
        {
          _engineLoopCue.Stop( audioStopOption );
        }
        _engineLoopCue = null;
      }
    }

    protected virtual void BeginHitSoundCue()
    {
    }

    protected virtual void StopGunOverheatingSoundCue( AudioStopOptions audioStopOption )
    {
      if( _gunOverheatingSoundCue != null )
      {
        if( _gunOverheatingSoundCue.IsPlaying )
        {
          _gunOverheatingSoundCue.Stop( audioStopOption );
        }
        _gunOverheatingSoundCue = null;
      }
    }

    protected virtual void StopBurningSoundCue( AudioStopOptions audioStopOption = AudioStopOptions.AsAuthored )
    {
      if ( _burningLoopCue != null )
      {
        if ( _burningLoopCue.IsPlaying )
        {
          _burningLoopCue.Stop( audioStopOption );
        }
        _burningLoopCue = null;
      }
    }


    protected virtual void StopCannonSoundCue(AudioStopOptions audioStopOption = AudioStopOptions.AsAuthored)
    {
      if ( _cannonLoopCue != null )
      {
        if ( _cannonLoopCue.IsPlaying )
        {
          _cannonLoopCue.Stop(audioStopOption);
        }
        _cannonLoopCue = null;
      }
    }

    /// <summary>
    /// Pauses sounds currently playing
    /// </summary>
    public virtual void PauseSounds()
    {
      // Only cues that are playing are paused, and ResumeSounds resumes only cues that are paused,
      // so a cue stopped in between stays stopped.
      if (_burningLoopCue != null && _burningLoopCue.IsPlaying)
      {
        _burningLoopCue.Pause();
      }

      if (_cannonLoopCue != null && _cannonLoopCue.IsPlaying)
      {
        _cannonLoopCue.Pause();
      }

      if (_gunOverheatingSoundCue != null && _gunOverheatingSoundCue.IsPlaying)
      {
        _gunOverheatingSoundCue.Pause();
      }

      if (_engineLoopCue != null && _engineLoopCue.IsPlaying)
      {
        _engineLoopCue.Pause();
      }
    }

    /// <summary>
    /// Resumes sounds if they were paused
    /// </summary>
    public virtual void ResumeSounds()
    {
      if (_burningLoopCue != null && _burningLoopCue.IsPaused)
      {
        _burningLoopCue.Resume();
      }

      if (_cannonLoopCue != null && _cannonLoopCue.IsPaused)
      {
        _cannonLoopCue.Resume();
      }

      if (_gunOverheatingSoundCue != null && _gunOverheatingSoundCue.IsPaused)
      {
        _gunOverheatingSoundCue.Resume();
      }

      if (_engineLoopCue != null && _engineLoopCue.IsPaused)
      {
        _engineLoopCue.Resume();
      }
    }

    /// <summary>
    /// Only the burning and engine loops are stopped here; the cannon and overheat cues are left as
    /// they are.
    /// </summary>
    public override void Silence()
    {
      StopBurningSoundCue(AudioStopOptions.AsAuthored);
      StopEngineSoundCue(AudioStopOptions.AsAuthored);
    }

    public override void LoadContent()
    {
      base.LoadContent();
      // Each part is null-checked because the parameterless constructor creates none of them.
      if ( _smokeTrail  != null ) _smokeTrail.LoadContent();
      if ( _fireballTrail != null ) _fireballTrail.LoadContent();
      if ( _shootSystem != null ) _shootSystem.LoadContent();
      if ( _shootSecondarySystem != null ) _shootSecondarySystem.LoadContent();
    }

    protected override void Dispose( bool all )
    {
      // Characteristics are disposed and released only when all is true; base.Dispose runs in both
      // cases.
      if( all && _aircraftCharacteristics != null )
      {
        _aircraftCharacteristics.Dispose();
        _aircraftCharacteristics = null;
      }

      base.Dispose( all );
    }
  }
}
