/*
 * Scans an aircraft's surroundings from time to time and keeps two results: the highest-scoring
 * threat and the highest-scoring live enemy aircraft. Update is throttled by a delay that grows
 * with the number of aircraft in the world. Each scan looks at other visible, non-exploding
 * aircraft and, for computer pilots, at bullets and rockets in the geo grid. It marks them as
 * Proximity or Enemy by range, tags front, behind, above and below zones with cones, scores them
 * with ThreatInfo.CalculateScore and keeps the best. Both results are cleared at the start of each
 * scan.
 */
using System;
using Microsoft.Xna.Framework;
using MiGMadness.Common;

namespace MiGMadness
{
	public class ThreatsList
	{
		public ThreatInfo? HighestThreat
		{
			get { return _highestThreat; }
		}

		public ThreatInfo? ClosestEnemyAircraft
		{
			get { return _closestEnemyAircraft; }
		}

		/// <summary>
		/// Seconds until the next scan. It starts at 0, so the first Update scans.
		/// </summary>
		private float _timeToNextUpdate;

		/// <summary>
		/// The range limits are compared against ThreatInfo.Range, and the cone angles are passed
		/// to BoundingCone.
		/// </summary>
		private float _proximityEnemyBoundary;
		private float _proximityFriendlyBoundary;
		private float _targetBoundary;
		private float _forwardConeAngle;
		private float _rearConeAngle;
		private float _aboveConeAngle;
		private float _belowConeAngle;

		private ThreatInfo? _highestThreat;
		private ThreatInfo? _closestEnemyAircraft;

		public ThreatsList(float proximityEnemyBoundary, float proximityFriendlyBoundary,
			float targetBoundary, float forwardConeAngle,
			float rearConeAngle, float aboveConeAngle, float belowConeAngle)
		{
			_proximityEnemyBoundary = proximityEnemyBoundary;
			_proximityFriendlyBoundary = proximityFriendlyBoundary;
			_targetBoundary = targetBoundary;

			_forwardConeAngle = forwardConeAngle;
			_rearConeAngle = rearConeAngle;
			_aboveConeAngle = aboveConeAngle;
			_belowConeAngle = belowConeAngle;

		}

		public void Update(GameTime gameTime, AircraftInGame me)
		{
			//
			// If not time to update, don't bother
			//

			_timeToNextUpdate -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			// Returning early here keeps the previous scan's results.
			if (_timeToNextUpdate > 0)
			{
				return;
			}

			//
			// Calculate distance before next time should check
			//	- Get another update quicker if less aircraft
			//	- Counts down to 0
			//

			bool isHuman = me.HasHumanPilot;
			// A fake human pilot in bot mode is treated as a computer pilot, so it also sees
			// friendly threats and gets projectile checks.
			if (isHuman && MiGMadnessGame.Settings.BotsPlayersEnabled)
			{
				if (me.Pilot is HumanPilotFake)
				{
					isHuman = false;
				}
			}

			// The aircraft count is divided by EnemyAircraftMax + 4 and then lerped from 0.0167 s
			// to 1 s. With a max of 16 and 10 aircraft the ratio is 0.5, giving about 0.51 s. Lerp
			// is not clamped, so more aircraft stretch the delay past 1 s.
			float percentAircraftRemaining = (float)me.World.Aircraft.Count / (MiGMadnessGame.Settings.EnemyAircraftMax + 4);
			_timeToNextUpdate = MathHelper.Lerp(.0167f, 1f, percentAircraftRemaining);

			//
			// Calculate distance checks
			//
			float bestScoreHighestThreat = 0;
			float bestScoreClosestEnemyAircraft = 0;
			_highestThreat = null;
			_closestEnemyAircraft = null;

			// When this aircraft is exploding or not rendering itself, both results stay null.
			if (me.AircraftState != AircraftState.Exploding &&
				(me.RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf
			   )
			{
				Teams myTeam = me.Team;
				int aircraftVisible = 0;
				for (int i = 0; i < me.World.Aircraft.Count; i++)
				{
					AircraftInGame item = me.World.Aircraft[i] as AircraftInGame;
					bool itemRenderSelf =
							(item.RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf;
					bool itemAlive = item.AircraftState != AircraftState.Exploding;

					if (!(itemRenderSelf && itemAlive))
					{
						continue;
					}

					// The aircraft skips itself and anything it owns.
					if (item != me && item.Owner != me)
					{
						// Don't check against my team, outside of above...
						bool isEnemy = (item.Team != myTeam);

						//
						// Construct ThreatInfo from whatever object this is
						//

						ThreatInfo itemThreat = new ThreatInfo();
						// For humans only enemies get an Entity. Friendly entries keep a null
						// Entity and are skipped below. Computer pilots consider every other
						// aircraft.
						if (isHuman)
						{
							if (isEnemy)
							{
								itemThreat.Entity = item;
								itemThreat.Offset = me.WorldPosition - item.WorldPosition;
								itemThreat.Type = ThreatTypes.None;
								itemThreat.IsHuman = item.HasHumanPilot;
								itemThreat.ProximityDamage = 1f;
							}
							else
							{
								// No threats for humans
							}
						}
						else
						{
							itemThreat = new ThreatInfo();
							itemThreat.Entity = item;
							itemThreat.Offset = me.WorldPosition - item.WorldPosition;
							itemThreat.Type = ThreatTypes.None;
							itemThreat.IsHuman = false;
							itemThreat.ProximityDamage = 1f;
							itemThreat.IsHuman = item.HasHumanPilot;
						}

						//
						// Calculate threat specifics
						//

						if (itemThreat.Entity != null)
						{
							// Calculate threat type
							if (isEnemy)
							{
								// Enemies inside _proximityEnemyBoundary count as Proximity and
								// farther ones as Enemy.
								if (itemThreat.Range <= _proximityEnemyBoundary)
								{
									itemThreat.Type = ThreatTypes.Proximity;
								}
								else
								{
									itemThreat.Type = ThreatTypes.Enemy;
								}
							}
							else if (itemThreat.ProximityDamage > 0f && itemThreat.Range <= _proximityFriendlyBoundary)
							{
								// A friendly counts only inside the friendly boundary. Beyond it
								// the type stays None, so it can never become a result.
								itemThreat.Type = ThreatTypes.Proximity;
							}

							// Validate what zone we're in so we can avoid accordingly
							itemThreat.Zone = ThreatZones.None;
							// All four cones start at this aircraft's position along its view
							// directions. The zone flags combine, so a threat can be both Front
							// and Above, or in no zone at all.
							BoundingCone cone = new BoundingCone(me.WorldPosition, me.ViewForward, this._forwardConeAngle);
							if (cone.Intersects(itemThreat.Entity.WorldPosition))
							{
								itemThreat.Zone |= ThreatZones.Front;
							}

							cone = new BoundingCone(me.WorldPosition, me.ViewBehind, this._rearConeAngle);
							if (cone.Intersects(itemThreat.Entity.WorldPosition))
							{
								itemThreat.Zone |= ThreatZones.Behind;
							}

							cone = new BoundingCone(me.WorldPosition, me.ViewAbove, this._aboveConeAngle);
							if (cone.Intersects(itemThreat.Entity.WorldPosition))
							{
								itemThreat.Zone |= ThreatZones.Above;
							}

							cone = new BoundingCone(me.WorldPosition, me.ViewBelow, this._belowConeAngle);
							if (cone.Intersects(itemThreat.Entity.WorldPosition))
							{
								itemThreat.Zone |= ThreatZones.Below;
							}


							// Calculate the score for this threat
							itemThreat.CalculateScore(_proximityEnemyBoundary, _targetBoundary);

							// Calculate the highest threat
							if (itemThreat.Type != ThreatTypes.None)
							{
								// The comparison uses >=, so a later item with an equal score
								// replaces an earlier one, and a score of 0 still qualifies.
								if (itemThreat.Score >= bestScoreHighestThreat)
								{
									bestScoreHighestThreat = itemThreat.Score;
									_highestThreat = itemThreat;
								}

								// This result is tracked separately, so an enemy aircraft is still
								// recorded when a friendly proximity threat scores higher.
								// Crashing or dead aircraft are excluded.
								if (itemThreat.Score >= bestScoreClosestEnemyAircraft && itemThreat.Entity is AircraftInGame && itemThreat.Entity.Team != me.Team)
								{
									AircraftInGame aircraft = itemThreat.Entity as AircraftInGame;
									if (aircraft != null && aircraft.AircraftState != AircraftState.Crashing && aircraft.IsAlive)
									{
										bestScoreClosestEnemyAircraft = itemThreat.Score;
										_closestEnemyAircraft = itemThreat;
									}
								}
							}
						}
					}
				} // for (...)

				//
				// Calculate for projectiles
				//	- Only do this if aircraft is visible enough
				//

				if (!isHuman)
				{
					// Construct the list of things to iterate through.
					// We need to do this because if we iterate through the geogrid we may specifically skip things this aircraft needs to avoid.
					if (aircraftVisible <= MiGMadnessGame.Settings.SkipProjectileThreatChecksThreshold)
					{
						// The grid items near this aircraft are scanned for bullets and rockets.
						// Only enemy projectiles get an Entity and are scored.
						for (int i = 0; i < me.GeoGridItems.Count; i++)
						{
							var item = me.GeoGridItems[i];
							bool itemIsBullet = item is Bullet;
							bool itemIsRocket = item is Rocket;

							if (itemIsBullet || itemIsRocket)
							{
								bool itemRenderSelf =
									(item.RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf;

								// Don't check itself or owned by us
								if (item != me && item.Owner != me)
								{
									if (itemRenderSelf)
									{
										// Don't check against my team, outside of above...
										bool isEnemy = (item.Team != myTeam);

										//
										// Construct ThreatInfo from whatever object this is
										//

										ThreatInfo itemThreat = new ThreatInfo();
										if (isEnemy)
										{
											itemThreat.Entity = item;
											itemThreat.Offset = me.WorldPosition - item.WorldPosition;
											itemThreat.Type = ThreatTypes.None;
											itemThreat.IsHuman = false;
											if (itemIsBullet)
											{
												// Bullets carry ten times their damage, so a bullet
												// with damage 2 gives 20. Rockets use 1.
												itemThreat.ProximityDamage = 10f * ((Bullet)itemThreat.Entity).Damage;
											}
											else
											{
												itemThreat.ProximityDamage = 1f;
											}
										}

										//
										// Calculate threat specifics
										//

										if (itemThreat.Entity != null)
										{
											// Calculate threat type
											if (isEnemy)
											{
												if (itemThreat.Range <= _proximityEnemyBoundary)
												{
													itemThreat.Type = ThreatTypes.Proximity;
												}
												else
												{
													itemThreat.Type = ThreatTypes.Enemy;
												}
											}
											else if (itemThreat.ProximityDamage > 0f && itemThreat.Range <= _proximityFriendlyBoundary)
											{
												itemThreat.Type = ThreatTypes.Proximity;
											}

											// Validate what zone we're in so we can avoid accordingly
											itemThreat.Zone = ThreatZones.None;
											BoundingCone cone = new BoundingCone(me.WorldPosition, me.ViewForward, this._forwardConeAngle);
											if (cone.Intersects(itemThreat.Entity.WorldPosition))
											{
												itemThreat.Zone |= ThreatZones.Front;
											}

											cone = new BoundingCone(me.WorldPosition, me.ViewBehind, this._rearConeAngle);
											if (cone.Intersects(itemThreat.Entity.WorldPosition))
											{
												itemThreat.Zone |= ThreatZones.Behind;
											}

											cone = new BoundingCone(me.WorldPosition, me.ViewAbove, this._aboveConeAngle);
											if (cone.Intersects(itemThreat.Entity.WorldPosition))
											{
												itemThreat.Zone |= ThreatZones.Above;
											}

											cone = new BoundingCone(me.WorldPosition, me.ViewBelow, this._belowConeAngle);
											if (cone.Intersects(itemThreat.Entity.WorldPosition))
											{
												itemThreat.Zone |= ThreatZones.Below;
											}

											// Calculate the score for this threat
											itemThreat.CalculateScore(_proximityEnemyBoundary, _targetBoundary);

											// Calculate the highest threat
											if (itemThreat.Type != ThreatTypes.None)
											{
												// Projectiles can become the highest threat but
												// never the closest enemy aircraft.
												if (itemThreat.Score >= bestScoreHighestThreat)
												{
													bestScoreHighestThreat = itemThreat.Score;
													_highestThreat = itemThreat;
												}
											}
										}
									}
								}
							}
						} // for loop
					}
				}
			}
		}
	}
}
