/*
 * Models one aircraft in play: pilot-driven flight, timed powerups, evade and follow maneuvers,
 * co-op leashing, and a crash-then-explode death on top of the base aircraft. Each frame Update
 * counts down the powerup and registers with the geo grid. UpdateBehaviour refreshes threats and
 * the pilot, then branches on AircraftState: normal flight turns the heading toward the pilot's
 * target or hands control to the active IManeuver; Crashing lerps rotation nose-down and then
 * wobbles; Exploding waits three seconds before Kill. TakeDamage moves the aircraft into Crashing
 * once life drops below LifeOfPilotFloor, or into Exploding on a fatal hit, and the first attacker
 * is kept in _killer for the whole sequence. Respawn puts every piece of this state back to a
 * fresh start.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using MiGMadness.Common;
using MiGMadness.ControlModels;
using MiGMadness.ParticleSystems;

namespace MiGMadness
{
    public class AircraftInGame : AircraftInGameBase, IAircraftEntity
    {
        /// <summary>
        /// Life at or below this value means the aircraft is going down: TakeDamage starts a crash
        /// once Life drops below it, and LifeOfPilot reaches zero here.
        /// </summary>
        public const float LifeOfPilotFloor = 0.33f;
        /// <summary>
        /// Equal to 1 / (1 - LifeOfPilotFloor), so LifeOfPilot maps Life 0.33..1 onto 0..1; for
        /// example Life 0.665 gives 0.335 * 1.4925 ≈ 0.5.
        /// </summary>
        public const float LifeOfPilotScale = 1.4925374f;

        /// <summary>
        /// The ranges and the four cone angles (1.1780972 radians is 67.5 degrees) are passed
        /// unchanged to the ThreatsList built in the constructor.
        /// </summary>
        public const float PROXIMITY_ENEMY_RANGE = 25f;
        public const float PROXIMITY_FRIENDLY_RANGE = 10f;
        public const float TARGET_RANGE = 300f;
        public const float FORWARD_CONE_ANGLE = 1.1780972f;
        public const float REAR_CONE_ANGLE = 1.1780972f;
        public const float ABOVE_CONE_ANGLE = 1.1780972f;
        public const float BELOW_CONE_ANGLE = 1.1780972f;

        private const float EVADE_AGE_PER_SECOND = 1f;
        private const float EVADE_ROTATION_PER_SECOND = 180f;

        /// <summary>
        /// Static, so every aircraft shares one pair of textures; they are loaded in LoadContent
        /// and drawn only while IsSpawning.
        /// </summary>
        private static Texture2D _spawnStarburstTexture1;
        private static Texture2D _spawnStarburstTexture2;
        /// <summary>
        /// Starburst angles in degrees, advanced in Update and converted to radians only when
        /// drawn.
        /// </summary>
        private float _spawnStarburstRotation1 = 0;
        private float _spawnStarburstRotation2 = 0;

        /// <summary>
        /// Secondary projectile system that fires only while the Pyro powerup is active; it is
        /// owned by this aircraft and its scene item is a child of it.
        /// </summary>
        private IShootSystem<HiddenProjectileStyles> _hiddenShootSystem;

        /// <summary>
        /// Raised by HandleAircraftEjectsPowerup just before an active powerup is removed, carrying
        /// its type and remaining fraction.
        /// </summary>
        public event AircraftEjectsPowerupEventDelegate OnAircraftEjectsPowerup;

        public PowerupType? ActivePowerup
        {
            get { return _activePowerup; }
        }
        private PowerupType? _activePowerup = null;

        public float ArmorEffectiveness { get; set; }

        /// <summary>
        /// Fraction of the current powerup that has elapsed, from 0 to 1; for example 6 s left of
        /// 15 gives 1 - 6/15 = 0.6.
        /// </summary>
        public float PowerupPosition
        {
            get
            {
                float powerupPosition = 0f;
                // A zero total means no timed powerup, so the result stays 0 and the division by
                // zero is avoided.
                if (_totalPowerupDuration > 0f)
                {
                    powerupPosition = 1f - _timeToPowerupExpire / _totalPowerupDuration;
                }
                return powerupPosition;
            }
        }

        public GeoGridItems GeoGridItems
        {
            get { return _geoGridItems; }
            set { _geoGridItems = value; }
        }

        /// <summary>
        /// Becomes negative once Life falls below LifeOfPilotFloor; there is no clamp.
        /// </summary>
        public float LifeOfPilot
        {
            get
            {
                float lifeOfPilot = (Life - LifeOfPilotFloor) * LifeOfPilotScale;
                return lifeOfPilot;
            }
        }

        public AircraftManeuver AircraftManeuver
        {
            get { return _aircraftManeuver; }
            set { _aircraftManeuver = value; }
        }

        /// <summary>
        /// Both are written by CalculateLeashTo each normal-flight frame for a human pilot and stay
        /// at their last value otherwise.
        /// </summary>
        private float _leashToStrength = 0f;
        private float _leashToAWOLToEnemyDistance = 0f;

        /// <summary>
        /// Seconds left on the active powerup and the full duration it started from; together they
        /// give PowerupPosition.
        /// </summary>
        private float _timeToPowerupExpire;
        private float _totalPowerupDuration;

        /// <summary>
        /// First attacker recorded by BeginCrashing or BeginExplode; crash damage, the explosion
        /// and the final Kill all credit this entity. Respawn clears it.
        /// </summary>
        private IEntity _killer;

        private AircraftManeuver _aircraftManeuver;
        private AircraftManeuverPhase _aircraftManeuverPhase;

        private GeoGridItems _geoGridItems;

        /// <summary>
        /// Heading in degrees, kept in 0..360 during normal flight; _turnToAngle is the heading the
        /// turn logic steers toward, and _angleVelocity is the current turn rate in degrees per
        /// second.
        /// </summary>
        private float _angle = 180f;
        private float _turnToAngle = 180f;
        private float _angleVelocity;

        /// <summary>
        /// Z speed used to pull the aircraft back to Constants.AircraftPositionCentreZ; the
        /// hysteresis is the band around that centre in which it snaps instead of moving.
        /// </summary>
        protected Vector3 RECENTRE_SPEED_PER_SECOND = new Vector3(0f, 0f, 3.75f);
        protected const float RECENTRE_POS_Z_HYSTERESIS = 0.01f;

        /// <summary>
        /// Set once the crash rotation lerp has reached its target; from then on the crash wobble
        /// animation replaces the lerp and its clock runs in _crashWobbleTime.
        /// </summary>
        private bool _crashWobbleEngaged;
        private float _crashWobbleTime;
        private Cue _engineLoopCue;

        private float _evadeStartPositionZ;
        private float _evadeStartRotation;
        private Cue _gunOverheatingSoundCue;

        /// <summary>
        /// Active maneuver object; it drives rotation and heading while _aircraftManeuver is not
        /// None and is dropped when its Phase reports None.
        /// </summary>
        private IManeuver _maneuver;

        private IPilot _pilot;
        /// <summary>
        /// Crash rotation lerp state set by BeginCrashing: start and target rotations in radians,
        /// the straight-line distance between them, and how far along that distance the lerp has
        /// moved.
        /// </summary>
        private float _rotationLerpDistance;
        private float _rotationLerpPosition;
        private Vector3 _rotationLerpStart;
        private Vector3 _rotationLerpTarget;

        /// <summary>
        /// Seconds spent in the Exploding state; Kill is called once it passes 3.
        /// </summary>
        private float explodingTimeCounter;

        private ThreatsList _threats;

        private PlayerIndex? _playerIndex;

        /// <summary>
        /// Sets only ArmorEffectiveness; the threats list, geo grid list and hidden shoot system
        /// stay null with this constructor.
        /// </summary>
        public AircraftInGame()
        {
            ArmorEffectiveness = 0f;
        }

        /// <summary>
        /// The base constructor runs first, so ShootSystem, ShootSecondarySystem and Team are
        /// already available here.
        /// </summary>
        public AircraftInGame(World world, PlayerVehicle playerVehicle, Vector3 initialPosition, PlayerIndex? playerIndex, int maxBullets, float bulletScaleModifier, int maxRockets)
            : base(world, playerVehicle, initialPosition, maxBullets, bulletScaleModifier, maxRockets)
        {
            _playerIndex = playerIndex != null ? playerIndex : null;
            _killer = null;

            _geoGridItems = new GeoGridItems();
            _threats = new ThreatsList(PROXIMITY_ENEMY_RANGE, PROXIMITY_FRIENDLY_RANGE, TARGET_RANGE, FORWARD_CONE_ANGLE, REAR_CONE_ANGLE, ABOVE_CONE_ANGLE, BELOW_CONE_ANGLE);

            // Each primary and secondary system gets this aircraft as Owner2 and the same player
            // index as the aircraft.
            if (ShootSystem != null)
            {
                ShootSystem.Owner2 = this;
                ShootSystem.Player = _playerIndex;
            }

            if (ShootSecondarySystem != null)
            {
                ShootSecondarySystem.Owner2 = this;
                ShootSecondarySystem.Player = _playerIndex;
            }

            // The hidden system copies Team once, here, and preloads its projectile pool before
            // its scene item is attached under this aircraft.
            _hiddenShootSystem = new HiddenProjectileSystem(world, 20, 1f);
            _hiddenShootSystem.World = world;
            _hiddenShootSystem.Player = _playerIndex;
            _hiddenShootSystem.Owner2 = this;
            _hiddenShootSystem.Team = Team;
            _hiddenShootSystem.Style = HiddenProjectileStyles.Default;
            _hiddenShootSystem.PreloadPool();
            Add(_hiddenShootSystem.SceneItem);
            Owner = null;

            // Starts in normal flight with no maneuver, no leash and full life (1).
            AircraftState = AircraftState.NormalFlight;

            _aircraftManeuver = AircraftManeuver.None;
            _aircraftManeuverPhase = AircraftManeuverPhase.None;

            _leashToStrength = 0f;
            _leashToAWOLToEnemyDistance = 0f;

            // The initial rotation turns the model -90 degrees about Y; the per-frame Rotation
            // starts at zero.
            Scale = new Vector3(Constants.SpitfireScale);
            InitialCenter = new Vector3(0f, 0f, 0f);
            InitialRotation = new Vector3(0f, -MathHelperExtended.RadiansFor90Degrees, 0f);
            RotationalCenter = new Vector3(0f, 0f, 0f);
            Rotation = new Vector3(0f, 0f, 0f);
            Radius = 4f;
            Life = 1f;
        }

        public float LeashToStrength
        {
            get
            {
                return _leashToStrength;
            }
        }

        public float LeashToAWOLToEnemyDistance
        {
            get
            {
                return _leashToAWOLToEnemyDistance;
            }
        }

        public IPilot Pilot
        {
            get
            {
                return _pilot;
            }
            set
            {
                _pilot = value;
            }
        }

        /// <summary>
        /// True only for a HumanPilot; HasHumanPilotFake is checked separately and does not count
        /// here.
        /// </summary>
        public bool HasHumanPilot
        {
            get
            {
                return _pilot != null && _pilot is HumanPilot;
            }
        }

        public bool HasHumanPilotFake
        {
            get
            {
                return _pilot != null && _pilot is HumanPilotFake;
            }
        }

        /// <summary>
        /// Null unless the pilot is a HumanPilot and a player index is set; the player is looked up
        /// in the game's PlayerManager each time.
        /// </summary>
        public Player Player
        {
            get
            {
                Player player = null;
                if (HasHumanPilot && _playerIndex.HasValue)
                {
                    player = MiGMadnessGame.PlayerManager[_playerIndex.Value];
                }
                return player;
            }
        }

        /// <summary>
        /// Only human-piloted aircraft are allowed the gun overheat sound.
        /// </summary>
        public override bool AllowGunOverheatSound()
        {
            return HasHumanPilot;
        }

        public float Angle
        {
            get
            {
                return _angle;
            }

            set
            {
                _angle = value;
            }
        }

        public float TurnToAngle
        {
            get
            {
                return _turnToAngle;
            }

            set
            {
                _turnToAngle = value;
            }
        }

        public ThreatsList Threats
        {
            get
            {
                return _threats;
            }
        }

        public PlayerIndex? PlayerIndex
        {
            get
            {
                return _playerIndex;
            }

            set
            {
                _playerIndex = value;
            }
        }

        /// <summary>
        /// Replaces the pilot and hands back the previous one, so a caller can put it back later
        /// with another swap.
        /// </summary>
        public IPilot SwapPilot(IPilot newPilot)
        {
            IPilot oldPilot = _pilot;
            _pilot = newPilot;
            return oldPilot;
        }

        public override void Update(GameTime gameTime)
        {
            // The base update runs first; the powerup timer and grid registration below follow it.
            base.Update(gameTime);

            // Powerup timer
            if (_activePowerup != null && _timeToPowerupExpire > 0f)
            {
                // Counts down only while a powerup is set and time remains; a powerup activated
                // with lifeOnActivation 0 starts at zero and is never expired by this timer.
                _timeToPowerupExpire -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                // For example 0.01 s left and a 0.016 s frame leaves -0.006, which triggers expiry
                // on this frame.
                if (_timeToPowerupExpire <= 0f)
                {
                    ExpirePowerup();
                }
            }

            // Skipped while exploding or when the aircraft is not rendering itself (BeginExplode
            // switches to rendering only children), so a dead aircraft drops out of grid queries.
            if (AircraftState != AircraftState.Exploding && (RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf)
            {
                // Register with the geo grid
                World.GeoGridManager.RegisterWithGrid(this);

                // Animate the starburst
                if (IsSpawning)
                {
                    // The two starbursts spin in opposite directions at 180 and 120 degrees per
                    // second. C# % keeps the sign, so the second angle stays within (-360, 0].
                    _spawnStarburstRotation1 += 180f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    _spawnStarburstRotation2 += -120f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    _spawnStarburstRotation1 %= 360f;
                    _spawnStarburstRotation2 %= 360f;
                }
            }
        }

        /// <summary>
        /// Removes any powerup, whatever its type, by resetting all weapon styles, fireball
        /// particles, invulnerability, cannon and burning sounds and the smoke trail.
        /// </summary>
        private void ClearPowerups()
        {
            _activePowerup = null;
            _timeToPowerupExpire = 0f;
            _totalPowerupDuration = 0f;

            ShootSystem.Style = BulletStyles.Default;
            ShootSecondarySystem.Style = RocketStyles.Default;
            _hiddenShootSystem.Style = HiddenProjectileStyles.Default;
            SetFireballParticlesStyle(FireballParticleSystemStyle.Fireball);

            // Respawn calls this before setting its own Invulnerability, so spawn protection is
            // not wiped here.
            Invulnerability = 0f;

            StopCannonSoundCue();
            StopBurningSoundCue();

            ConfigureSmokeTrail();
        }

        /// <summary>
        /// Undoes the effects of the current powerup type, plays the end cue, clears the timer and
        /// resets the HUD tip. It does nothing when no powerup is active.
        /// </summary>
        private void ExpirePowerup()
        {
            if (_activePowerup.HasValue)
            {
                MiGMadnessGame.AudioManager.Play3DCue(SoundCues.PowerUpEnd, this);

                switch (_activePowerup.Value)
                {
                    case PowerupType.Pyro:
                        // Pyro also gave invulnerability, fireball styling, a burning loop and a
                        // suppressed smoke trail, so all of these are reverted here.
                        _hiddenShootSystem.Shoot = false;
                        _hiddenShootSystem.Style = HiddenProjectileStyles.Default;
                        SetFireballParticlesStyle(FireballParticleSystemStyle.Fireball);
                        Invulnerability = 0f;
                        StopBurningSoundCue();
                        ConfigureSmokeTrail();
                        break;
                    case PowerupType.CannonX1:
                        StopCannonSoundCue();
                        ShootSystem.Style = BulletStyles.Default;
                        break;
                    case PowerupType.GunsX3:
                    case PowerupType.GunsX4:
                    case PowerupType.CannonX5:
                        ShootSystem.Style = BulletStyles.Default;
                        break;
                    case PowerupType.Missile:
                    case PowerupType.Mortar:
                        ShootSecondarySystem.Style = RocketStyles.Default;
                        break;
                }

                // The secondary weapon style is reset for every type, not only for Missile and
                // Mortar.
                ShootSecondarySystem.Style = RocketStyles.Default;
                _activePowerup = null;
                _timeToPowerupExpire = 0f;
                _totalPowerupDuration = 0f;

                Player.ResetHUDTip();
            }
        }

        /// <summary>
        /// A non-null type gets a 15 s total duration scaled by lifeOnActivation; for example 0.4
        /// leaves 6 s, and PowerupPosition starts at 0.6. A null type clears the powerup.
        /// </summary>
        private void ActivatePowerup(PowerupType? powerupType, float lifeOnActivation)
        {
            if (powerupType != null)
            {
                // _activePowerup is set before the switch below, so ConfigureSmokeTrail in the
                // Pyro case already sees Pyro and turns the smoke off.
                _activePowerup = powerupType.Value;
                _totalPowerupDuration = 15f;
                _timeToPowerupExpire = _totalPowerupDuration * lifeOnActivation;
            }
            else
            {
                _timeToPowerupExpire = 0f;
                _totalPowerupDuration = 0f;
                _activePowerup = null;
            }

            if (_activePowerup.HasValue)
            {
                MiGMadnessGame.AudioManager.Play3DCue(SoundCues.PowerUpPickup, this);

                switch (_activePowerup.Value)
                {
                    // ExtraLife and Ammo have no lasting effect here; TakePowerup handles both
                    // itself and does not route them to this method.
                    case PowerupType.ExtraLife:
                        break;
                    case PowerupType.Pyro:
                        ConfigureSmokeTrail();
                        _hiddenShootSystem.Shoot = true;
                        _hiddenShootSystem.Style = HiddenProjectileStyles.Pyro;
                        break;
                    case PowerupType.CannonX1:
                        ShootSystem.Style = BulletStyles.CannonX1;
                        break;
                    case PowerupType.GunsX3:
                        ShootSystem.Style = BulletStyles.GunsX3;
                        break;
                    case PowerupType.GunsX4:
                        ShootSystem.Style = BulletStyles.GunsX4;
                        break;
                    case PowerupType.CannonX5:
                        ShootSystem.Style = BulletStyles.CannonX5;
                        break;
                    case PowerupType.Missile:
                        // Missile and Mortar first top the rockets up to Constants.RocketCap
                        // through the Ammo path, which also cools the gun, and then switch the
                        // rocket style.
                        TakePowerup(PowerupType.Ammo);
                        ShootSecondarySystem.Style = RocketStyles.Missile;
                        break;
                    case PowerupType.Mortar:
                        TakePowerup(PowerupType.Ammo);
                        ShootSecondarySystem.Style = RocketStyles.Mortar;
                        break;
                    case PowerupType.Ammo:
                        break;
                }
            }
        }  

        public override void Render()
        {
            // The debug grid pass is gated like Update: not while exploding, only when rendering
            // self, and only with the DrawGeoGrid setting on.
            if (AircraftState != AircraftState.Exploding && (RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf && MiGMadnessGame.Settings.DrawGeoGrid)
            {
                RenderDebugGeoGrid();
            }

            base.Render();

            // The starburst sprites are drawn after the model, in screen space at the projected
            // world position.
            if (IsSpawning)
            {
                var spriteBatch = MiGMadnessGame.ScreenManager.SpriteBatch;

                // NonPremultiplied blending matches the plain white colour carrying a separate
                // alpha.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                var projectedPosition2D = SceneItem.Project(WorldPosition);
                // Fades with Spawning: 1 gives alpha 168, 0.5 gives 84, and 0 makes the sprite
                // invisible.
                byte alpha = (byte)MathHelper.Lerp(0, 168, Spawning);

                Color spawnStarburstColor = new Color(Color.White.R, Color.White.G, Color.White.B, alpha);

                // Shrinks as the camera scale factor grows: factor 0 gives 0.9, and factor 1 gives
                // 0.9 * 0.55 = 0.495.
                var scale = 0.90f * MathHelper.Lerp(1f, 0.55f, MiGMadnessGame.PlayerManager.Camera.ScaleFactor);

                // First burst of light
                DrawSpawnStarburstTexture(spriteBatch, _spawnStarburstTexture1, projectedPosition2D, _spawnStarburstRotation1, scale, spawnStarburstColor);

                // Second burst of light
                DrawSpawnStarburstTexture(spriteBatch, _spawnStarburstTexture2, projectedPosition2D, _spawnStarburstRotation2, scale, spawnStarburstColor);

                spriteBatch.End();
            }
        }

        /// <summary>
        /// Draws the texture centred on its middle, so it spins in place; the angle arrives in
        /// degrees and is converted to radians for SpriteBatch.
        /// </summary>
        public static void DrawSpawnStarburstTexture(SpriteBatch spriteBatch, Texture2D texture, Vector2 projectedPosition2D, float angle, float scale, Color color)
        {
            float radians = MathHelper.ToRadians(angle);
            Vector2 origin = new Vector2(texture.Width / 2f, texture.Height / 2f);

            spriteBatch.Draw(texture, projectedPosition2D, null, color, radians, origin, scale, SpriteEffects.None, 0f);
        }

        private void RenderDebugGeoGrid()
        {
            // Queries into the aircraft's own GeoGridItems list by ref instead of allocating, so
            // the list's previous contents are replaced by this query.
            GeoGridItems geoGridItems = this.GeoGridItems; // allocate once and re-use
            // Gathers entities within two grid cells of this aircraft and then removes the
            // aircraft itself from the result.
            World.GeoGridManager.GetItemsRadius(this.GeoGridReference, World.GeoGridManager.GridSize * 2, ref geoGridItems);
            geoGridItems.Remove(this);

            Color color;
            foreach (IEntity entity in geoGridItems)
            {
                color = Color.White; // default
                // Colour per entity kind: aircraft green, rockets yellow, hidden projectiles red,
                // anything else white, all at alpha 96.
                if (entity is AircraftInGame)
                {
                    color = Color.Green;
                }
                else if (entity is Rocket)
                {
                    color = Color.Yellow;
                }
                else if (entity is HiddenProjectile)
                {
                    color = Color.Red;
                }
                color.A = 96;
            }
        }

        public override void UpdateBehaviour(GameTime gameTime)
        {
            // Resetting the target to the current heading means that without a pilot the turn
            // distance below is 0 and the aircraft flies straight.
            TurnToAngle = _angle;

            // Threats are refreshed before the pilot update, so any read of Threats during that
            // update sees this frame's data.
            _threats.Update(gameTime, this);

            if (_pilot != null)
            {
                _pilot.Update(gameTime, this);
            }

            switch (AircraftState)
            {
                // Crash damage is applied per second of game time. A fatal amount explodes the
                // aircraft at once; otherwise it is applied silently, and armour is skipped
                // because the state is Crashing.
                case AircraftState.Crashing:
                    // Take damage
                    float crashDamage = AircraftCrashingDamagePerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    bool dead = TryTakeDamage(crashDamage, _killer);
                    if (dead)
                    {
                        BeginExplode(_killer);
                        // The return skips the rotation work below for the frame on which the
                        // explosion begins.
                        return;
                    }
                    else
                    {
                        TakeDamage(crashDamage, _killer, false);
                    }

                    // Rotate Earthward
                    float rotationY = this.Rotation.Y;
                    float rotationX = this.Rotation.X;
                    float rotationZ = this.Rotation.Z;
                    // Start off rotating to center
                    if (_crashWobbleEngaged)
                    {
                        // The wobble runs on its own clock: shake = sin(t * 180°) * 2π *
                        // ModifierRotation, so one cycle lasts 2 s. At t = 0.5 with modifier 1,
                        // shake ≈ 6.28, which gives Z -18.8° and Y +6.28° around the lerp target.
                        _crashWobbleTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        float shake = (float)(Math.Sin(MathHelper.ToRadians(_crashWobbleTime * 180f)) * MathHelper.TwoPi * AircraftCharacteristics.ModifierRotation);
                        rotationZ = _rotationLerpTarget.Z - MathHelper.ToRadians(shake * 3);
                        rotationY = _rotationLerpTarget.Y + MathHelper.ToRadians(shake);
                        // X keeps rolling at 180 degrees per second throughout the wobble.
                        rotationX -= MathHelper.ToRadians((float)gameTime.ElapsedGameTime.TotalSeconds * 180f);

                        Rotation.Y = rotationY;
                        Rotation.X = rotationX;
                        Rotation.Z = rotationZ;

                        OrientationMatrix = CalcOrientationMatrix();
                        Speed = AircraftCharacteristics.ControlModel.GetSpeed(AircraftCharacteristics.ModifierSpeed, 0f);
                        Velocity = CalcOrientedVelocity(OrientationMatrix, Speed);
                        ForwardVector = CalcOrientedForwardVector(OrientationMatrix);
                        UpVector = CalcOrientedUpVector(OrientationMatrix);
                    }
                    else
                    {
                        // BeginCrashing always sets a nonzero X goal, so this branch runs only
                        // when no lerp target has been set. It steers the heading toward 90 and
                        // rolls X.
                        if (_rotationLerpTarget == Vector3.Zero)
                        {
                            _turnToAngle = 90;
                            _angle = AircraftCharacteristics.ControlModel.TryDirectionAngle(AircraftCharacteristics.ModifierRotation, gameTime, _angle, _turnToAngle);
                            // Ignore changes on X axis
                            rotationZ = MathHelper.ToRadians((540f - _angle) % 360f);
                            rotationY = 0;
                            rotationX -= MathHelper.ToRadians((float)gameTime.ElapsedGameTime.TotalSeconds * 180f);
                            // Wraps X back into 0..2π after subtracting this frame's roll.
                            if (rotationX < 0)
                            {
                                rotationX += MathHelper.TwoPi;
                            }
                            Rotation.Y = rotationY;
                            Rotation.X = rotationX;
                            Rotation.Z = rotationZ;
                        }
                        else if (_rotationLerpPosition >= _rotationLerpDistance)
                        {
                            _crashWobbleEngaged = true;
                            _crashWobbleTime = 0f;
                            _angle = 90;
                            _angleVelocity = 0;
                        }
                        else
                        {
                            // The lerp advances in radians at 1.25 times the control model's
                            // rotation rate; at 120°/s that is about 2.62 rad/s, so a π/2 distance
                            // takes about 0.6 s.
                            _rotationLerpPosition += (float)gameTime.ElapsedGameTime.TotalSeconds * MathHelper.ToRadians(AircraftCharacteristics.ControlModel.GetRotationDegreesPerSecond(AircraftCharacteristics.ModifierRotation) * 1.25f);
                            Rotation = MathHelperExtended.FixRotationVector3(Vector3.Lerp(_rotationLerpStart, _rotationLerpTarget, _rotationLerpPosition / _rotationLerpDistance));
                        }

                        OrientationMatrix = CalcOrientationMatrix();
                        // While crashing, speed is computed with zero extra revs, so the throttle
                        // no longer affects the dive.
                        Speed = AircraftCharacteristics.ControlModel.GetSpeed(AircraftCharacteristics.ModifierSpeed, 0f);
                        Velocity = CalcOrientedVelocity(OrientationMatrix, Speed);
                        ForwardVector = CalcOrientedForwardVector(OrientationMatrix);
                        UpVector = CalcOrientedUpVector(OrientationMatrix);
                    }
                    break;
                case AircraftState.Exploding:
                    // Stopped in place; the vectors are refreshed from the last orientation matrix
                    // so they stay consistent.
                    Speed = 0f;
                    Velocity = new Vector3(Speed);
                    ForwardVector = CalcOrientedForwardVector(OrientationMatrix);
                    UpVector = CalcOrientedUpVector(OrientationMatrix);
                    explodingTimeCounter += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // After 3 s of exploding, Kill is called, crediting the recorded killer.
                    if (explodingTimeCounter > 3f)
                    {
                        Kill(_killer);
                    }
                    break;
                case AircraftState.Dead:
                    break;
                // Covers NormalFlight and every other state not handled above.
                default:
                    // Pilot inputs
                    if (_pilot != null)
                    {
                        // Pilot intent is copied into the aircraft each frame, and ExtraRevs are
                        // derived from the new throttle.
                        _turnToAngle = _pilot.TurnToAngle;
                        Shooting = _pilot.Shoot;
                        ShootingSecondary = _pilot.ShootSecondary;
                        Throttle = _pilot.Throttle;
                        ExtraRevs = AircraftCharacteristics.ControlModel.GetExtraRevs(AircraftCharacteristics.ModifierExtraRevs, ExtraRevs, Throttle, gameTime);
                        if (_pilot.DropPowerup && _activePowerup != null)
                        {
                            EjectPowerup();
                        }
                        // A pilot-triggered evade is allowed only when no maneuver is running. The
                        // direction depends on the heading quadrant and on being within 3 units of
                        // the Z centre on the allowed side. For example, angle 100 at centre Z
                        // gives EvadeDown. Headings exactly 45, 135, 225 or 315 match no case.
                        if (_aircraftManeuver == AircraftManeuver.None && _pilot.Maneuver)
                        {
                            if (_angle > 45f & _angle < 135f && Position.Z <= Constants.AircraftPositionCentreZ + 3f)
                            {
                                BeginManeuverEvadeDown();
                            }
                            else if (_angle > 135 && _angle < 225 && Position.Z >= Constants.AircraftPositionCentreZ - 3f)
                            {
                                BeginManeuverEvadeRight();
                            }
                            else if (_angle > 225 && _angle < 315f && Position.Z >= Constants.AircraftPositionCentreZ - 3f)
                            {
                                BeginManeuverEvadeUp();
                            }
                            else if ((_angle > 315 || _angle < 45) && Position.Z <= Constants.AircraftPositionCentreZ + 3f)
                            {
                                BeginManeuverEvadeLeft();
                            }
                        }

                        // Hidden projectiles only fire with the Pyro powerup
                        _hiddenShootSystem.Shoot = false;
                        // While Pyro is active it is re-applied every frame: the hidden
                        // projectiles fire, fireball styling is set, Invulnerability goes back to
                        // 1 whenever it falls below 0.1, and the burning loop starts if it is
                        // missing.
                        if (_activePowerup.HasValue)
                        {
                            switch (_activePowerup.Value)
                            {
                                case PowerupType.Pyro:
                                    _hiddenShootSystem.Shoot = true;
                                    SetFireballParticlesStyle(FireballParticleSystemStyle.PyromaniacPowerup);
                                    if (Invulnerability < 0.1f)
                                    {
                                        Invulnerability = 1f;
                                    }
                                    if (BurningLoopCue == null)
                                    {
                                        BurningLoopCue = MiGMadnessGame.AudioManager.Play3DCue(SoundCues.FireStartQuickAndBurn, this);
                                    }
                                    break;
                            }
                        }
                    }

                    // Computed before Velocity is recomputed below, so its magnitude uses last
                    // frame's speed. The result feeds both the free-flight branch and the maneuver
                    // branch.
                    Vector3 vectorLeash = CalculateLeashTo();

                    switch (_aircraftManeuver)
                    {
                        case AircraftManeuver.None:
                            // The signed difference (turnTo - angle) % 360, which lies in (-360,
                            // 360). For example angle 90 and target 100 gives 10. It only caps how
                            // far this frame may turn; the direction comes from GetTurnDirection.
                            float shortestAngleToTargetAngle = (_turnToAngle + 360 - (_angle + 360)) % 360;

                            if (shortestAngleToTargetAngle == 0)
                            {
                                _angleVelocity = 0f;
                            }
                            else
                            {
                                float turnXModifier = 1f;
                                float turnVelocityMaxPerSecond = AircraftCharacteristics.ControlModel.TurnVelocityMaxPerSecond * turnXModifier * AircraftCharacteristics.ModifierRotation;
                                float turnAccelPerSecond = AircraftCharacteristics.ControlModel.TurnAccelerationPerSecond;
                                int targetDir = AircraftCharacteristics.ControlModel.GetTurnDirection(_angle, _turnToAngle);

                                // The turn rate builds from last frame's value: with no turn
                                // direction it eases back toward zero by turnAccelPerSecond, and
                                // otherwise it grows by that amount in the chosen direction.
                                float navigatedTurnVelocityForThisFrame = _angleVelocity;
                                switch (targetDir)
                                {
                                    case 0: // stright flight
                                        navigatedTurnVelocityForThisFrame -= Math.Sign(_angleVelocity) * turnAccelPerSecond;
                                        break;
                                    default:
                                        navigatedTurnVelocityForThisFrame += targetDir * turnAccelPerSecond;
                                        break;
                                }
                                // Clamps the magnitude to the model's maximum while keeping the
                                // sign; for example 170 with a maximum of 150 becomes 150.
                                float u = Math.Abs(navigatedTurnVelocityForThisFrame);
                                float p = Math.Abs(turnVelocityMaxPerSecond);
                                navigatedTurnVelocityForThisFrame = Math.Sign(navigatedTurnVelocityForThisFrame) * MathHelper.Min(u, p);


                                float absoluteNavigatedTurnVelocityForThisFrame = Math.Abs(navigatedTurnVelocityForThisFrame);
                                float absoluteRemainingDistanceToTurn = Math.Abs(shortestAngleToTargetAngle);
                                // This frame's turn is rate times elapsed time, capped at the
                                // remaining difference so the heading does not overshoot. For
                                // example 150°/s over 0.016 s is 2.4°, but with 1° left only 1° is
                                // turned.
                                float navigatedTurnThisFrame = Math.Sign(navigatedTurnVelocityForThisFrame)
                                    *
                                    MathHelper.Min(absoluteNavigatedTurnVelocityForThisFrame * (float)gameTime.ElapsedGameTime.TotalSeconds, absoluteRemainingDistanceToTurn);

                                _angleVelocity = navigatedTurnVelocityForThisFrame;
                                _angle += navigatedTurnThisFrame;
                            }

                            // Wraps the heading into 0..360: -2 becomes 358 and 361 becomes 1.
                            // Exactly 360 is left as it is.
                            if (_angle < 0f)
                            {
                                _angle = 360f + _angle;
                            }
                            else if (_angle > 360f)
                            {
                                _angle = _angle - 360f;
                            }
                            rotationZ = MathHelper.ToRadians((540f - _angle) % 360f);

                            // X uses the same heading mapping as Z, so the bank follows the turn.
                            rotationX = MathHelper.ToRadians((540f - _angle) % 360f); // turn this on for a cool roll
                            rotationY = 0;

                            Rotation.Y = rotationY;
                            Rotation.X = rotationX;
                            Rotation.Z = rotationZ;

                            OrientationMatrix = CalcOrientationMatrix();
                            Speed = AircraftCharacteristics.ControlModel.GetSpeed(AircraftCharacteristics.ModifierSpeed, ExtraRevs);
                            Velocity = CalcOrientedVelocity(OrientationMatrix, Speed);
                            ForwardVector = CalcOrientedForwardVector(OrientationMatrix);
                            UpVector = CalcOrientedUpVector(OrientationMatrix);

                            // The co-op leash is blended in before the Z correction, so the leash
                            // can only bend the X/Y motion.
                            Velocity = BlendVelocities(Velocity, vectorLeash);

                            // Replaces the Z velocity with a fixed 3.75/s drift back toward the
                            // centre plane. Inside the ±0.01 band, Z motion stops and the position
                            // snaps to the centre, which avoids jitter.
                            if (Position.Z > Constants.AircraftPositionCentreZ + RECENTRE_POS_Z_HYSTERESIS)
                            {
                                Velocity = new Vector3(Velocity.X, Velocity.Y, -RECENTRE_SPEED_PER_SECOND.Z);
                            }
                            else if (Position.Z < Constants.AircraftPositionCentreZ - RECENTRE_POS_Z_HYSTERESIS)
                            {
                                Velocity = new Vector3(Velocity.X, Velocity.Y, RECENTRE_SPEED_PER_SECOND.Z);
                            }
                            else
                            {
                                Velocity = new Vector3(Velocity.X, Velocity.Y, 0f);
                                Position.Z = Constants.AircraftPositionCentreZ;
                            }
                            break;
                        default:
                            // The maneuver owns rotation, heading and target heading this frame,
                            // and throttle too when it supplies one; the aircraft only turns these
                            // into orientation and velocity.
                            _maneuver.Update(gameTime);
                            Rotation = _maneuver.Rotation;
                            _angle = _maneuver.Angle;
                            if (_maneuver.Throttle != null)
                            {
                                Throttle = _maneuver.Throttle.Value;
                                ExtraRevs = AircraftCharacteristics.ControlModel.GetExtraRevs(AircraftCharacteristics.ModifierExtraRevs, ExtraRevs, Throttle, gameTime);
                            }
                            _turnToAngle = _maneuver.TurnToAngle;

                            OrientationMatrix = CalcOrientationMatrix();
                            Speed = AircraftCharacteristics.ControlModel.GetSpeed(AircraftCharacteristics.ModifierSpeed, ExtraRevs);
                            Velocity = CalcOrientedVelocity(OrientationMatrix, Speed);
                            Velocity = BlendVelocities(Velocity, vectorLeash);
                            ForwardVector = CalcOrientedForwardVector(OrientationMatrix);
                            UpVector = CalcOrientedUpVector(OrientationMatrix);

                            _aircraftManeuverPhase = _maneuver.Phase;
                            switch (_maneuver.Phase)
                            {
                                // The maneuver signals that it is finished by reporting phase
                                // None; EndManeuver then restores free flight, and the object is
                                // dropped.
                                case AircraftManeuverPhase.None:
                                    EndManeuver();
                                    _maneuver = null;
                                    break;
                            }
                            break;
                    }
                    break;
            }



        }

        /// <summary>
        /// Adds the leash to the velocity but never lets the result be faster than the original.
        /// For example (10,0,0) plus (0,10,0) has length 14.14, which is rescaled to (7.07,7.07,0).
        /// With a zero velocity the result is zero.
        /// </summary>
        private Vector3 BlendVelocities(Vector3 velocity, Vector3 leashToVelocity)
        {
            Vector3 newVelocity = velocity + leashToVelocity;

            float baseLength = velocity.Length();
            float newLength = newVelocity.Length();

            // Don't allow the length to increase, normalize
            if (newLength > baseLength)
            {
                newVelocity.Normalize();
                newVelocity *= baseLength;
            }

            return newVelocity;
        }

        /// <summary>
        /// Only human-piloted aircraft are leashed; AI aircraft get a zero vector and leave the
        /// leash fields untouched. It also measures the distance to the enemy centre as a side
        /// effect.
        /// </summary>
        private Vector3 CalculateLeashTo()
        {
            Vector3 vectorLeash = Vector3.Zero;

            if (HasHumanPilot)
            {
                // Calculate proximity values
                _leashToAWOLToEnemyDistance = 0f;
                Vector3 averageEnemy = Vector3.Zero;

                // Is there anything that the other player is shooting at?
                if (World.CenterOfEnemyThreats != null)
                {
                    averageEnemy = World.CenterOfEnemyThreats.Value;
                }
                else if (World.CenterOfEnemyAlive != null)
                {
                    averageEnemy = World.CenterOfEnemyAlive.Value;
                }

                Vector3 vectorToLeash = averageEnemy - Position;
                _leashToAWOLToEnemyDistance = vectorToLeash.Length();

                // Leash to the other player
                _leashToStrength = 0f;
                Vector3? averagePlayerPosition = null;
                // The living players' centre is preferred, with the centre of all players as the
                // fallback.
                if (World.CenterOfPlayersAlive != null)
                {
                    averagePlayerPosition = World.CenterOfPlayersAlive.Value;
                }
                else if (World.CenterOfPlayers != null)
                {
                    averagePlayerPosition = World.CenterOfPlayers.Value;
                }

                // No pull when there is no centre or it coincides with this aircraft, which also
                // avoids normalising a zero vector.
                if (averagePlayerPosition != null && averagePlayerPosition != Position)
                {
                    Vector3 visibleCenterOfPlayers = averagePlayerPosition.Value - Position;
                    // Depth is ignored, and X is divided by the viewport aspect ratio so
                    // horizontal and vertical separation compare on screen terms; at 16:9 an X gap
                    // of 16 counts as 9.
                    visibleCenterOfPlayers.Z = 0f;
                    visibleCenterOfPlayers.X = visibleCenterOfPlayers.X / MiGMadnessGame.Instance.GraphicsDevice.Viewport.AspectRatio;
                    float magnitude = visibleCenterOfPlayers.Length();

                    if (magnitude >= World.CoopSeperationLeashBegin)
                    {
                        visibleCenterOfPlayers.Normalize();

                        // Since magnitude is at least the begin distance here, strength is
                        // (magnitude - begin) / spread, capped at 1. For example begin 20, spread
                        // 10 and magnitude 25 gives 0.5.
                        float distanceToBegin = Math.Min(magnitude, World.CoopSeperationLeashBegin);
                        _leashToStrength = Math.Min((magnitude - distanceToBegin), World.CoopSeperationLeashSpread) / World.CoopSeperationLeashSpread;

                        // The pull points toward the players' centre, scaled by current speed and
                        // by strength raised to CoopSeperationLeashPower; with a power of 2,
                        // strength 0.5 gives a quarter of the speed.
                        vectorLeash = visibleCenterOfPlayers * Velocity.Length() * (float)Math.Pow(_leashToStrength, Constants.CoopSeperationLeashPower);
                    }
                }
            }

            return vectorLeash;
        }

        /// <summary>
        /// A short form that keeps particles and secondary ammo as they are.
        /// </summary>
        public virtual void Respawn(Vector3 position, float heading, bool enableInvulnerability)
        {
            Respawn(position, heading, false, false, enableInvulnerability);
        }

        /// <summary>
        /// Returns the aircraft to a fresh flying state at the given position and heading. Life,
        /// motion, gun heat, state, maneuver, powerups, weapons, sounds and grid registration are
        /// all reset.
        /// </summary>
        public virtual void Respawn(Vector3 position, float heading, bool clearParticles, bool resetSecondaryAmmo, bool enableInvulnerability)
        {
            _killer = null;
            HealthBarHighlight = 0f;
            Life = 1f;
            ConfigureSmokeTrail();
            _leashToStrength = 0f;
            RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderAllAndUpdateAll;
            Position = position;
            _angle = heading;
            // Heading, target heading and turn rate are reset together so no turn carries over
            // from before death.
            _turnToAngle = heading;
            _angleVelocity = 0f;
            Velocity = Vector3.Zero;
            Speed = 0f;
            Throttle = 0f;
            ExtraRevs = 0f;
            GunTemperature = 0f;
            GunOverheated = false;
            AircraftState = AircraftState.NormalFlight;
            _aircraftManeuver = AircraftManeuver.None;

            // Must come before the invulnerability block, because ClearPowerups sets
            // Invulnerability to 0.
            ClearPowerups();

            if (enableInvulnerability)
            {
                Invulnerability = 1f;
                Spawning = 1f;
            }
            else
            {
                Invulnerability = 0f;
                Spawning = 0f;
            }

            IsAffectedByGravity = false;

            // Shooting
            ShootSystem.Shoot = false;
            ShootSecondarySystem.Shoot = false;
            _hiddenShootSystem.Shoot = false;

            int resetAmmo = 0;
            // Secondary ammo is zeroed when the caller asks for it, when
            // Constants.ResetRocketAmmoOnDeath is set, or when it is negative; otherwise rockets
            // survive death.
            if (resetSecondaryAmmo || Constants.ResetRocketAmmoOnDeath || SecondaryAmmo < resetAmmo)
            {
                SecondaryAmmo = resetAmmo;
            }

            // Deal with FireballParticleSystem
            SetFireballParticlesStyle(FireballParticleSystemStyle.Fireball);

            Shape.Visible = true;

            explodingTimeCounter = 0f;

            if (HasHumanPilot)
            {
                TryStartEngineSoundCue(SoundCues.F86Engine);
            }
            else
            {
                TryStartEngineSoundCue(SoundCues.MiG15Engine);
            }
            StopCannonSoundCue();
            StopBurningSoundCue();

            // Optionally removes all in-flight particles from the three shoot systems and
            // unregisters the world's projectiles.
            if (clearParticles)
            {
                ShootSystem.KillParticles();
                ShootSecondarySystem.KillParticles();
                _hiddenShootSystem.KillParticles();
                World.UnregisterProjectiles();
            }

            // Matrices are rebuilt before grid registration so the grid sees the new position.
            UpdateMatricesAndBoundingParts();
            World.GeoGridManager.RegisterWithGrid(this);
        }

        /// <summary>
        /// The full-duration form: a timed powerup lasts the whole 15 s.
        /// </summary>
        public void TakePowerup(PowerupType powerupType)
        {
            TakePowerup(powerupType, 1f);
        }

        public void TakePowerup(PowerupType powerupType, float lifeOnActivation)
        {
            switch (powerupType)
            {
                // ExtraLife adds a life to the human player, capped at MaxLives; the repair cue
                // plays even when already at the cap.
                case PowerupType.ExtraLife:
                    MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Repair, this);
                    if (Player.Lives < MiGMadnessGame.Settings.MaxLives)
                    {
                        Player.Lives++;
                    }
                    break;
                case PowerupType.Ammo:
                    MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Reload, this);
                    // Tops rockets up to exactly Constants.RocketCap, and the gun is cooled only
                    // when some ammo was actually added.
                    var topUp = Constants.RocketCap - SecondaryAmmo;
                    if (topUp > 0)
                    {
                        TakeAmmo(topUp);
                        GunOverheated = false;
                        GunTemperature = 0f;
                    }
                    break;
                default:
                    // Any powerup already held is ejected first, which raises the event and
                    // expires it, so only one timed powerup is active at a time.
                    if (_activePowerup.HasValue)
                    {
                        EjectPowerup();
                    }
                    MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Reload, this);
                    ActivatePowerup(powerupType, lifeOnActivation);
                    break;
            }
        }

        /// <summary>
        /// The event must be raised before ExpirePowerup, because the handler reads
        /// _activePowerup.Value and PowerupPosition, and expiry clears both.
        /// </summary>
        private void EjectPowerup()
        {
            if (_activePowerup.HasValue)
            {
                HandleAircraftEjectsPowerup();
                ExpirePowerup();
            }
        }

        /// <summary>
        /// Passes the remaining fraction, which is on the same scale as TakePowerup's
        /// lifeOnActivation; 6 s left of 15 gives 1 - 0.6 = 0.4.
        /// </summary>
        protected virtual void HandleAircraftEjectsPowerup()
        {
            if (OnAircraftEjectsPowerup != null)
            {
                OnAircraftEjectsPowerup(this, new PowerupEventArgs(_activePowerup.Value, 1f - PowerupPosition));
            }
        }
        
        /// <summary>
        /// Adds ammo without a cap and plays the reload cue.
        /// </summary>
        public void TakeAmmo(int amount)
        {
            SecondaryAmmo += amount;
            MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Reload, this);
        }

        /// <summary>
        /// Hits on exploding or dead aircraft are ignored. A fatal hit starts the explosion. A
        /// non-fatal hit applies damage, highlights the health bar, may play a sound, and either
        /// starts a crash or updates the smoke trail.
        /// </summary>
        public override void TakeDamage(float damage, IEntity attacker, bool allowSound)
        {
            if (AircraftState != AircraftState.Exploding && AircraftState != AircraftState.Dead)
            {
                if (AircraftState != AircraftState.Crashing)
                {
                    // Armour removes up to half the damage outside a crash; ArmorEffectiveness 1
                    // turns 10 damage into 5, and 0 leaves it unchanged.
                    damage = damage - (damage * ArmorEffectiveness * 0.5f);
                }

                bool dead = TryTakeDamage(damage, attacker);
                if (dead)
                {
                    if (AircraftState != AircraftState.Exploding)
                    {
                        BeginExplode(attacker);
                    }
                }
                else
                {
                    base.TakeDamage(damage, attacker, allowSound);
                    HealthBarHighlight = 1f;

                    if (allowSound)
                    {
                        // A hit with no attacker plays the crunch cue, and any other hit plays the
                        // hit cue.
                        if (attacker == null)
                        {
                            MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Crunch, this);
                        }
                        else
                        {
                            MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Hit, this);
                        }
                    }

                    // Dropping below the floor starts a non-collision crash unless the aircraft is
                    // landed or already going down; the health highlight is cleared then.
                    if (Life < LifeOfPilotFloor)
                    {
                        HealthBarHighlight = 0f;
                        switch (AircraftState)
                        {
                            case AircraftState.Landed:
                            case AircraftState.Crashing:
                            case AircraftState.Exploding:
                            case AircraftState.Dead:
                                break;
                            default:
                                BeginCrashing(false, attacker);
                                break;
                        }
                    }
                    else
                    {
                        ConfigureSmokeTrail();
                    }
                }
            }
        }

        /// <summary>
        /// Full health means no smoke. Crashing, exploding and dead aircraft keep whatever rate
        /// their transition set. Pyro suppresses smoke. Otherwise the rate lerps from the maximum
        /// at Life 0 to the minimum at Life 1, so Life 0.5 gives the midpoint.
        /// </summary>
        protected override void ConfigureSmokeTrail()
        {
            if (Life >= 1f)
            {
                SmokeTrail.ParticlesPerSecond = 0f;
                return;
            }

            switch (AircraftState)
            {
                case AircraftState.Crashing:
                case AircraftState.Exploding:
                case AircraftState.Dead:
                    break;
                default:
                    if (_activePowerup != null && _activePowerup == PowerupType.Pyro)
                    {
                        SmokeTrail.ParticlesPerSecond = 0f;
                        return;
                    }
                    SmokeTrail.ParticlesPerSecond = MathHelper.Lerp(SmokeTrailParticleSystem.MaxParticlesPerSecond, SmokeTrailParticleSystem.MinParticlesPerSecond, Life);
                    break;
            }
        }

        /// <summary>
        /// The evade and fly-to-angle starters do not check for a running maneuver; they replace
        /// it, and the new maneuver starts from the current heading and rotation.
        /// </summary>
        public void BeginManeuverEvadeDown()
        {
            BeginManeuver(AircraftManeuver.EvadeDown);
            _maneuver = new ManeuverEvadeDown(this, _angle, Rotation);
        }

        public void BeginManeuverEvadeRight()
        {
            BeginManeuver(AircraftManeuver.EvadeRight);
            _maneuver = new ManeuverEvadeRight(this, _angle, Rotation);
        }

        public void BeginManeuverEvadeUp()
        {
            BeginManeuver(AircraftManeuver.EvadeUp);
            _maneuver = new ManeuverEvadeUp(this, _angle, Rotation);
        }

        public void BeginManeuverEvadeLeft()
        {
            BeginManeuver(AircraftManeuver.EvadeLeft);
            _maneuver = new ManeuverEvadeLeft(this, _angle, Rotation);
        }

        public void BeginManeuverFlyToAngle(float targetAngle, float duration)
        {
            BeginManeuver(AircraftManeuver.FlyToAngle);
            _maneuver = new ManeuverFlyToAngle(this, _angle, Rotation, targetAngle, duration);
        }

        /// <summary>
        /// Shared start for every maneuver: it clears the turn rate so free-flight turning does not
        /// resume mid-maneuver, records the start X rotation and Z position, and sets the LeadIn
        /// phase.
        /// </summary>
        private void BeginManeuver(AircraftManeuver aircraftManeuver)
        {
            _angleVelocity = 0;
            _aircraftManeuver = aircraftManeuver;

            _evadeStartRotation = Rotation.X;
            _evadeStartPositionZ = Position.Z;

            LeadInManeuver();
        }

        /// <summary>
        /// Unlike the evade starters, a follow maneuver begins only when no maneuver is already
        /// running.
        /// </summary>
        public virtual void BeginFollowManeuver(IEntity aircraftManeuverFocus)
        {
            if (_aircraftManeuver == AircraftManeuver.None)
            {
                BeginManeuver(AircraftManeuver.Follow);
                _maneuver = new ManeuverFollow(this, _angle, Rotation, aircraftManeuverFocus);
            }
        }

        /// <summary>
        /// The phase setters only record the phase; the active maneuver's own Phase overwrites it
        /// each frame in UpdateBehaviour.
        /// </summary>
        public virtual void LeadInManeuver()
        {
            _aircraftManeuverPhase = AircraftManeuverPhase.LeadIn;
        }

        public virtual void PerformManeuver()
        {
            _aircraftManeuverPhase = AircraftManeuverPhase.Perform;
        }

        public virtual void LeadOutManeuver()
        {
            _aircraftManeuverPhase = AircraftManeuverPhase.LeadOut;
        }

        public virtual void AbortManeuver()
        {
            _aircraftManeuverPhase = AircraftManeuverPhase.Abort;
        }

        /// <summary>
        /// Targeting the current heading means free flight continues straight from wherever the
        /// maneuver left the aircraft.
        /// </summary>
        public virtual void EndManeuver()
        {
            _aircraftManeuver = AircraftManeuver.None;
            _aircraftManeuverPhase = AircraftManeuverPhase.None;
            _turnToAngle = _angle;
            _angleVelocity = 0f;
        }

        /// <summary>
        /// Enters the Crashing state and sets up the nose-down rotation lerp. It also silences
        /// weapons and the engine, switches to a full-rate fireball trail, and starts a burning
        /// cue, a louder one for collisions.
        /// </summary>
        public virtual void BeginCrashing(bool isCollision, IEntity attacker)
        {
            if (_killer == null)
            {
                _killer = attacker;
            }

            AircraftState = AircraftState.Crashing;
            float goalX, goalY, goalZ;
            // Each goal picks the nearer equivalent angle so the lerp does not spin the long way
            // round. For example X = 300° is past 270°, so the goal is 450° (90° plus a full
            // turn): a 150° move instead of 210°. Y chooses between 0° and 360° around 180°.
            if (Rotation.X > MathHelper.ToRadians(360 - 90))
            {
                goalX = MathHelper.ToRadians(360 + 90);
            }
            else
            {
                goalX = MathHelper.ToRadians(0 + 90);
            }
            if (Rotation.Y > MathHelper.ToRadians(180f))
            {
                goalY = MathHelper.ToRadians(360f);
            }
            else
            {
                goalY = MathHelper.ToRadians(0f);
            }
            if (Rotation.Z > MathHelper.ToRadians(360 - 90))
            {
                goalZ = MathHelper.ToRadians(360 + 90);
            }
            else
            {
                goalZ = MathHelper.ToRadians(0 + 90);
            }
            _rotationLerpTarget = new Vector3(goalX, goalY, goalZ);

            _rotationLerpStart = Rotation;
            _rotationLerpPosition = 0f;
            // The lerp distance is the length of the whole rotation difference in radians, and
            // UpdateBehaviour advances toward it each crash frame.
            Vector3 diff = _rotationLerpTarget - Rotation;
            _rotationLerpDistance = diff.Length();

            _aircraftManeuver = AircraftManeuver.None;
            _aircraftManeuverPhase = AircraftManeuverPhase.None;

            // Wobble is cleared so UpdateBehaviour runs the lerp first.
            _crashWobbleEngaged = false;
            _crashWobbleTime = 0f;

            SmokeTrail.ParticlesPerSecond = 0f;

            ShootSystem.Shoot = false;
            ShootSecondarySystem.Shoot = false;
            _hiddenShootSystem.Shoot = false;

            // Deal with FireballParticleSystem
            SetFireballParticlesStyle(FireballParticleSystemStyle.Fireball, FireballTrailParticleSystem.MaxParticlesPerSecond);

            Shape.Visible = true;

            StopEngineSoundCue();
            StopCannonSoundCue();

            if (isCollision)
            {
                BurningLoopCue = MiGMadnessGame.AudioManager.Play3DCue(SoundCues.FireStartBangAndBurn, this);
            }
            else
            {
                BurningLoopCue = MiGMadnessGame.AudioManager.Play3DCue(SoundCues.FireStartAndBurn, this);
            }            
        }

        /// <summary>
        /// Notifies dying listeners with the first recorded killer, then switches to Exploding,
        /// stops weapons and smoke, and hides the model while child items keep rendering.
        /// </summary>
        public virtual void BeginExplode(IEntity killer)
        {
            if (_killer == null)
            {
                _killer = killer;
            }

            HandleSceneItemDying(_killer);

            AircraftState = AircraftState.Exploding;
            _aircraftManeuver = AircraftManeuver.None;
            _aircraftManeuverPhase = AircraftManeuverPhase.None;

            SmokeTrail.ParticlesPerSecond = 0f;
            
            ShootSystem.Shoot = false;
            ShootSecondarySystem.Shoot = false;
            _hiddenShootSystem.Shoot = false;

            SetFireballParticlesStyle(FireballParticleSystemStyle.Explosion);

            RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderOnlyChildrenAndUpdateAll;

            // Restarts the 3 s countdown that UpdateBehaviour uses before calling Kill.
            explodingTimeCounter = 0f;
            HealthBarHighlight = 0f;

            // The engine is cut immediately instead of fading, and the explosion cue follows.
            StopEngineSoundCue(AudioStopOptions.Immediate);
            StopCannonSoundCue();
            StopBurningSoundCue();

            MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Explosion, this);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // These assignments go to the shared static fields, so each aircraft's load replaces
            // the same two textures for all instances.
            _spawnStarburstTexture1 = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/spawn-starburst1");
            _spawnStarburstTexture2 = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/spawn-starburst2");
        }

        /// <summary>
        /// Adds nothing of its own and defers disposal to the base.
        /// </summary>
        protected override void Dispose(bool all)
        {
            base.Dispose(all);
        }
    }
}
