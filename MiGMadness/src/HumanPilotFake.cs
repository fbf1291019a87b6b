/*
 * Drives a computer-controlled pilot by writing the same control outputs a human pilot supplies:
 * turn angle, throttle, gun, secondary and maneuver. Each Update call resets those outputs and
 * reads the aircraft's highest threat. With no threat it steers toward the players' center;
 * otherwise it reacts by threat type and zone. Reactions are rate-limited by a millisecond timer
 * kept in two fields, so a new heading is chosen only once the time since the last change exceeds
 * the current delay. Front-zone pursuit sets that delay to zero so the aim is refreshed every
 * frame, and the chosen heading is wrapped into 0 to 360 degrees before returning.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiGMadness.Common.Extensions;
using MiGMadness.Common;

namespace MiGMadness
{
	public class HumanPilotFake : HumanPilot
	{
		public const float PROXIMITY_RANGE = 30f;
		public const float PROXIMITY_RANGE_FRIENDLY_FACTOR = 0.1f;
		public const float TARGET_RANGE = 300f;
		public const float FORWARD_CONE_ANGLE = (float)Math.PI / 2f - (float)Math.PI / 16f;
		public const float REAR_CONE_ANGLE = (float)Math.PI / 2f - (float)Math.PI / 16f;
		public const float ABOVE_CONE_ANGLE = (float)Math.PI / 2f - (float)Math.PI / 16f;
		public const float BELOW_CONE_ANGLE = (float)Math.PI / 2f - (float)Math.PI / 16f;

		/// <summary>
		/// Game time in milliseconds of the last committed heading change; it starts at zero, so
		/// the first reaction waits only for the initial delay.
		/// </summary>
		private double _timeOfLastDirectionChange;
		/// <summary>
		/// This is a threshold rather than a firing probability: the secondary fires when a draw in
		/// 0..1 is at least this value.
		/// </summary>
		private float _secondaryShotChance = 0.5f;
		/// <summary>
		/// Delay in milliseconds that must pass before a new heading is chosen; the first one is
		/// random between 100 and 500, and later ones come from GetTimeToNextDirectionChange or are
		/// fixed at 0 or 1000.
		/// </summary>
		private int _timeToNextDirectionChange = RandomHelper.GetRandomInt(100, 500);

		#region Properties
		/// <summary>
		/// Static, so it is shared by every instance rather than tuned per pilot.
		/// </summary>
		public static float AvoidBulletHitDontManeuverChance = 0.5f;
		/// <summary>
		/// Chance of holding course through a heavy non-aircraft proximity threat; at the default
		/// 0.95 the pilot turns away only when a draw in 0..1 exceeds 0.95.
		/// </summary>
		public float AvoidAircraftCollisionDontManeuverChance { get; set; }

		/// <summary>
		/// Fraction of the own gun's MaxRange beyond which a front threat gets full throttle; with
		/// 0.5 and a MaxRange of 200, anything farther than 100 gets throttle 1.
		/// </summary>
		public float FullThrottleMaxRangeScaleThreatFront
		{
			get;
			set;
		}

		/// <summary>
		/// Fraction of the own gun's MaxRange that splits the Front zone into a far band, closed at
		/// full throttle, and a nearer firing band.
		/// </summary>
		public float ShootMaxRangeScaleThreatFront
		{
			get;
			set;
		}


		/// <summary>
		/// Static multiplier on the enemy's gun MaxRange; a threat from behind that is closer than
		/// this many enemy gun ranges raises throttle.
		/// </summary>
		public static float EvadeThrottleMaxRangeScaleThreatBehind = 1.25f;
		/// <summary>
		/// Applied at the start of every Update and restored in several evasive branches.
		/// </summary>
		public float CruiseThrottle
		{
			get;
			set;
		}

		public float DodgeThrottle
		{
			get;
			set;
		}
		#endregion

		/// <summary>
		/// Only the per-instance tuning values are set here; the static ones keep their field
		/// initializers.
		/// </summary>
		public HumanPilotFake(PlayerIndex playerIndex)
			: base(playerIndex)
		{
			FullThrottleMaxRangeScaleThreatFront = 0.5f;
			AvoidAircraftCollisionDontManeuverChance = 0.95f;
			ShootMaxRangeScaleThreatFront = 0.9f;
			CruiseThrottle = 0.5f;
			DodgeThrottle = 0.75f;
		}

		public override void Update(GameTime gameTime, AircraftInGame aircraft)
		{
			// Outputs are cleared every frame, so a shot or maneuver requested on one frame is not
			// held into the next unless it is chosen again.
			ChangeView = false;
			FreeLookDirection = Vector2.Zero;

			double timeSinceDirectionChange = gameTime.TotalGameTime.TotalMilliseconds - _timeOfLastDirectionChange;
			Shoot = false;
			ShootSecondary = false;
			Maneuver = false;
			Throttle = CruiseThrottle;

			// A missing value means nothing threatens the aircraft this frame.
			ThreatInfo? threat = aircraft.Threats.HighestThreat;

			//No threat, seek target!
			if (!threat.HasValue)
			{
				if (aircraft.World.CenterOfPlayers != null)
				{
					Vector3 target = aircraft.World.CenterOfPlayers.Value;
					Vector3 toTarget = target - aircraft.WorldPosition;
					// Z is dropped so the heading is computed on the horizontal plane only.
					toTarget.Z = 0;
					float angle = MathHelperExtended.DegreesFromVector(toTarget);
					// The shortest signed delta keeps the turn under 180 degrees; for example,
					// heading 350 toward target 10 gives +20, and because this branch returns
					// early, TurnToAngle is left at 370 without the wrap at the end of Update.
					float deltaAngle = aircraft.Angle.GetShortestDeltaToAngleDegrees(angle);
					TurnToAngle = aircraft.Angle + deltaAngle;
				}

				// A maneuver in progress cuts throttle even when idle, matching the rule at the
				// end of Update.
				if (aircraft.AircraftManeuver != AircraftManeuver.None)
				{
					Throttle = 0f;
				}

				return;
			}
			Vector3 offset = threat.Value.Offset;
			float range = threat.Value.Range;
			AircraftInGame enemy = null;

			//Set enemy stuff if its that sort of threat
			if (threat.Value.Entity is AircraftInGame)
			{
				enemy = threat.Value.Entity as AircraftInGame;
			}

			// Stays 0 for zones no case handles, which leaves TurnToAngle at the current heading
			// in the Enemy branch.
			float proposedDirectionChange = 0;

			switch (threat.Value.Type)
			{
				//Treat a proximity threat as the sort of threat that we need to manuever out of
				#region ThreatTypes.Proximity
				case ThreatTypes.Proximity:
					{
						//Don't be scared away by proximity object, only manuever away from it if its large
						if (threat.Value.ProximityDamage < 0.5f)
						{
							// Timer gate: a new random heading is picked only after the previous
							// delay has elapsed.
							if (timeSinceDirectionChange > _timeToNextDirectionChange)
							{
								switch (threat.Value.Zone)
								{
									case ThreatZones.BehindAndAbove:
										// PROXIMITY_RANGE (30) serves as the lower bound of a turn
										// in degrees here, giving a turn of 30 to 45 degrees.
										proposedDirectionChange = RandomHelper.GetRandomFloat(PROXIMITY_RANGE, 45);
										break;
									case ThreatZones.Behind:
										proposedDirectionChange = RandomHelper.GetRandomFloat(45, 90);
										// A coin flip picks which side to break toward.
										if (RandomHelper.GetRandomFloat(0f, 1f) > 0.5f)
										{
											proposedDirectionChange = -proposedDirectionChange;
										}
										break;
									case ThreatZones.BehindAndBelow:
										proposedDirectionChange = -RandomHelper.GetRandomFloat(PROXIMITY_RANGE, 45);
										break;
									case ThreatZones.FrontAndAbove:
										proposedDirectionChange = RandomHelper.GetRandomFloat(10, 45);
										break;
									case ThreatZones.Front:
										proposedDirectionChange = RandomHelper.GetRandomFloat(90, 135);
										if (RandomHelper.GetRandomFloat(0f, 1f) > 0.5f)
										{
											proposedDirectionChange = -proposedDirectionChange;
										}
										break;
									case ThreatZones.FrontAndBelow:
										proposedDirectionChange = -RandomHelper.GetRandomFloat(10, 45);
										break;
								}

								//If iearned my wings, care about my safety
								proposedDirectionChange *= MathHelper.Clamp(aircraft.Life, 0.5f, 1f);
								// The turn was just scaled by remaining life clamped to 0.5..1, so
								// at Life 0.3 a 40 degree turn becomes 20, and at Life 1 it stays
								// 40.
								TurnToAngle = aircraft.Angle + proposedDirectionChange;
								_timeOfLastDirectionChange = gameTime.TotalGameTime.TotalMilliseconds;
								// The next delay is 500 to 1000 ms, divided by the aircraft's
								// speed modifier.
								_timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1000, aircraft.AircraftCharacteristics.ModifierSpeed);
							}
						}
						//Shit is close, try to manuever away if we have time
						else
						{
							if (timeSinceDirectionChange > _timeToNextDirectionChange)
							{
								// Only an aircraft on another team counts here; same-team aircraft
								// and other entities take the random-turn path.
								bool aircraftHit = enemy != null && enemy.Team != aircraft.Team;

								//It is only a rubble hit, just serve something random
								if (!aircraftHit)
								{
									//Try to manuever away
									//But there is a chance that we will just fly through it
									if (AvoidAircraftCollisionDontManeuverChance == 0 || RandomHelper.GetRandomFloat(0f, 1f) > AvoidAircraftCollisionDontManeuverChance)
									{
										// Near-reversal of 170 degrees to a side picked by
										// GetNegate; the test above always turns when the
										// don't-maneuver chance is 0, and otherwise turns only
										// when a draw exceeds it.
										TurnToAngle = aircraft.Angle + 170 * RandomHelper.GetNegate();
										_timeOfLastDirectionChange = gameTime.TotalGameTime.TotalMilliseconds;
										_timeToNextDirectionChange = 1000;
									}
								}
								//It is an aircraft, evade with precision
								else
								{
									//Get an accurate estimation of the future location of the target
									//TargetAircraft.Velocity has frame time in it
									Vector3 extrapolatedLocation = threat.Value.Entity.WorldPosition + threat.Value.Entity.Velocity * RandomHelper.GetRandomFloat(0.8f, 1.2f);

									// The predicted position is jittered by scaling the velocity
									// by 0.8 to 1.2, so the aim point varies slightly on each
									// evaluation.
									Vector3 futurePredator = extrapolatedLocation - aircraft.WorldPosition;
									futurePredator.Z = 0;
									float futurePredatorAngle = MathHelperExtended.DegreesFromVector(futurePredator);
									switch (threat.Value.Zone)
									{
										case ThreatZones.FrontAndAbove:
											// A raw difference rather than the shortest delta:
											// adding it back to aircraft.Angle makes TurnToAngle
											// equal futurePredatorAngle exactly.
											proposedDirectionChange = futurePredatorAngle - aircraft.Angle;
											TurnToAngle = aircraft.Angle + proposedDirectionChange;
											// A zero delay with no new timestamp lets the next
											// frame pass the gate again and re-aim.
											_timeToNextDirectionChange = 0;
											if (range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront)
											{
												Throttle = 1;
											}
											break;
										case ThreatZones.Front:
											{
												proposedDirectionChange = futurePredatorAngle - aircraft.Angle;
												TurnToAngle = aircraft.Angle + proposedDirectionChange;
												_timeToNextDirectionChange = 0;
												if (range > aircraft.ShootSystem.MaxRange * ShootMaxRangeScaleThreatFront)
												{
													// The gun fires freely below temperature 0.9; above
													// that it fires only when a draw in 0..1 reaches the
													// temperature, so hotter guns fire less often.
													Shoot = aircraft.GunTemperature < 0.9f || RandomHelper.GetRandomFloat(0f, 1f) >= aircraft.GunTemperature;
													Maneuver = false;
													Throttle = 1;
												}
												else
												{
													// Inside the firing band, throttle stays full beyond
													// the FullThrottle fraction and is cut to 0 closer
													// in.
													Throttle = range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront ? 1f : 0f;
													Shoot = aircraft.GunTemperature < 0.9f || RandomHelper.GetRandomFloat(0f, 1f) >= aircraft.GunTemperature;
													// The secondary needs range past its minimum, an
													// enemy aircraft in normal flight and remaining
													// ammo; when it fires, the gun is silenced for that
													// frame.
													if (range > aircraft.ShootSecondarySystem.MinRange && enemy != null && enemy.AircraftState == AircraftState.NormalFlight && aircraft.SecondaryAmmo > 0)
													{
														ShootSecondary = RandomHelper.GetRandomFloat(0f, 1f) >= _secondaryShotChance;
														if (ShootSecondary)
														{
															Shoot = false;
														}
													}
												}
												break;
											}
										case ThreatZones.FrontAndBelow:
											proposedDirectionChange = futurePredatorAngle - aircraft.Angle;
											TurnToAngle = aircraft.Angle + proposedDirectionChange;
											_timeToNextDirectionChange = 0;
											if (range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront)
											{
												Throttle = 1;
											}
											break;
										default:
											//Anything but an immediate wings level, or at least an immediate stop to the shooting looks innefective
											TurnToAngle = aircraft.Angle + 170;
											_timeOfLastDirectionChange = gameTime.TotalGameTime.TotalMilliseconds;
											_timeToNextDirectionChange = 1000;
											break;
									}
								}
							}
						}

						break;
					}
				#endregion
				//If the threat is an enemy then it involves pitch, it is a decent enough threat to be too busy for reaction to all sorts of random little threats
				#region ThreatTypes.Enemy
				case ThreatTypes.Enemy:
					{
						// Enemy threats use the same timer gate; the heading and timestamp are
						// committed after the zone switch.
						if (timeSinceDirectionChange > _timeToNextDirectionChange)
						{
							//Get an accurate estimation of the future location of the target
							//TargetAircraft.Velocity has frame time in it
							Vector3 extrapolatedLocation = threat.Value.Entity.WorldPosition + threat.Value.Entity.Velocity * RandomHelper.GetRandomFloat(0.8f, 1.2f);

							Vector3 futurePredator = extrapolatedLocation - aircraft.WorldPosition;
							futurePredator.Z = 0;
							float futurePredatorAngle = MathHelperExtended.DegreesFromVector(futurePredator);

							switch (threat.Value.Zone)
							{
								case ThreatZones.BehindAndAbove:
									// Behind-and-above breaks negative by 30 to 45 degrees, the
									// reverse sign of the proximity case; behind-and-below below
									// breaks positive.
									proposedDirectionChange = -RandomHelper.GetRandomFloat(PROXIMITY_RANGE, 45);
									_timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1000, aircraft.AircraftCharacteristics.ModifierSpeed);
									//Don't ask for the throttle when we are at a pretty great range
									if (enemy != null && range < enemy.ShootSystem.MaxRange * EvadeThrottleMaxRangeScaleThreatBehind)
									{
										Throttle = DodgeThrottle;
									}
									break;
								case ThreatZones.Behind:
									{
										// Turns straight toward the enemy's predicted position the
										// shorter way round.
										proposedDirectionChange = aircraft.Angle.GetShortestDeltaToAngleDegrees(futurePredatorAngle);

										Throttle = CruiseThrottle;
										// Scaled by the enemy's gun range; for example, an enemy
										// MaxRange of 200 means full throttle inside 250.
										if (enemy != null && range < enemy.ShootSystem.MaxRange * EvadeThrottleMaxRangeScaleThreatBehind)
										{
											Throttle = 1;
										}

										_timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1250, aircraft.AircraftCharacteristics.ModifierSpeed);
										break;
									}
								case ThreatZones.BehindAndBelow:
									proposedDirectionChange = RandomHelper.GetRandomFloat(PROXIMITY_RANGE, 45);
									_timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1000, aircraft.AircraftCharacteristics.ModifierSpeed);
									//Don't ask for the throttle when we are at a pretty great range
									if (enemy != null && range < enemy.ShootSystem.MaxRange * EvadeThrottleMaxRangeScaleThreatBehind)
									{
										Throttle = DodgeThrottle;
									}
									break;

								case ThreatZones.FrontAndAbove:
									proposedDirectionChange = futurePredatorAngle - aircraft.Angle;
									_timeToNextDirectionChange = 0;
									if (range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront)
									{
										Throttle = 1;
									}
									break;
								case ThreatZones.Front:
									{
										proposedDirectionChange = futurePredatorAngle - aircraft.Angle;
										_timeToNextDirectionChange = 0;
										// Beyond the firing band the pilot closes at full throttle
										// without shooting, whereas the proximity Front case
										// shoots at that range.
										if (range > aircraft.ShootSystem.MaxRange * ShootMaxRangeScaleThreatFront)
										{
											Shoot = false;
											Maneuver = false;
											Throttle = 1;
										}
										else
										{
											// When within the FullThrottle fraction, throttle
											// drops to CruiseThrottle here rather than to 0 as in
											// the proximity case.
											Throttle = range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront ? 1 : CruiseThrottle;
											Shoot = aircraft.GunTemperature < 0.9f || RandomHelper.GetRandomFloat(0f, 1f) >= aircraft.GunTemperature;
											if (range > aircraft.ShootSecondarySystem.MinRange && enemy != null && enemy.AircraftState == AircraftState.NormalFlight && aircraft.SecondaryAmmo > 0)
											{
												ShootSecondary = RandomHelper.GetRandomFloat(0f, 1f) >= _secondaryShotChance;
												if (ShootSecondary)
												{
													Shoot = false;
												}
											}
										}
										break;
									}
								case ThreatZones.FrontAndBelow:
									proposedDirectionChange = futurePredatorAngle - aircraft.Angle;
									_timeToNextDirectionChange = 0;
									if (range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront)
									{
										Throttle = 1;
									}
									break;
								case ThreatZones.Above:
									// Threats directly above or below get a wider break of 45 to
									// 90 degrees, positive for above and negative for below.
									proposedDirectionChange = RandomHelper.GetRandomFloat(45, 90);
									_timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1000, aircraft.AircraftCharacteristics.ModifierSpeed);
									Throttle = CruiseThrottle;
									break;
								case ThreatZones.Below:
									proposedDirectionChange = -RandomHelper.GetRandomFloat(45, 90);
									_timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1000, aircraft.AircraftCharacteristics.ModifierSpeed);
									Throttle = CruiseThrottle;
									break;
							}

							// Committed for every zone, including unhandled ones where the delta
							// stays 0.
							TurnToAngle = aircraft.Angle + proposedDirectionChange;
							_timeOfLastDirectionChange = gameTime.TotalGameTime.TotalMilliseconds;
						}

						break;
					}
					#endregion
			}

			//This is a simple way to make sure that heading fineness is handled correctly
			if (TurnToAngle >= 360)
			{
				// A single wrap covers headings from -360 up to just under 720, so 380 becomes 20
				// and -35 becomes 325.
				TurnToAngle -= 360;
			}
			else if (TurnToAngle < 0)
			{
				TurnToAngle = 360 + TurnToAngle;
			}

			//If we are doing any manuever lets stop our elevation control, we should be coasting while rolling
			if (aircraft.AircraftManeuver != AircraftManeuver.None)
			{
				// Runs after every branch, so a maneuver in progress overrides any throttle chosen
				// above.
				Throttle = 0f;
			}
		}

		/// <summary>
		/// Convenience overload with modifier 1, which leaves the random delay unscaled.
		/// </summary>
		private int GetTimeToNextDirectionChange(int minTime, int maxTime)
		{
			return GetTimeToNextDirectionChange(minTime, maxTime, 1);
		}

		private int GetTimeToNextDirectionChange(int minTime, int maxTime, float modifier)
		{
			int before = RandomHelper.GetRandomInt(minTime, maxTime);
			// The random delay is divided by the modifier, so a faster aircraft reacts sooner; 800
			// ms with modifier 2 becomes 400, and the float result is truncated.
			return (int)(before / modifier);
		}
	}
}
