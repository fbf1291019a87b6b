/*
 * Describes one threat to an aircraft and ranks it. CalculateScore turns the threat's type,
 * distance, and its damage or human control into a Score, weighting proximity 7 against enemy 3.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    public struct ThreatInfo
    {
        public IEntity Entity;
        public ThreatTypes Type;
        public Vector3 Offset;
        public ThreatZones Zone;
        public float Score;
        /// <summary>
        /// Length of the offset, recomputed on every read.
        /// </summary>
        public float Range
        {
            get
            {
                return this.Offset.Length();
            }
        }
        public float ProximityDamage;
        public bool IsHuman;

        public void CalculateScore(float proximityBoundary, float enemyBoundary)
        {
            Score = 0f;
            float proxScore = 0f;
            float enemyScore = 0f;
            float interpolationDistance = 1f;
            switch (Type)
            {
                case ThreatTypes.Proximity:
                    // Range is capped at the boundary and divided by it, giving 0 at contact and 1
                    // at or beyond the boundary. The score falls from the full ProximityDamage to
                    // 75% of it: damage 1 at half the boundary scores 0.875, for a final Score of
                    // 0.6125.
                    interpolationDistance = Math.Min(this.Range, proximityBoundary) / proximityBoundary;
                    proxScore = MathHelper.Lerp(ProximityDamage, ProximityDamage * 0.75f, interpolationDistance);
                    break;
                case ThreatTypes.Enemy:
                    float max;
                    if (IsHuman)
                    {
                        max = 1f;
                    }
                    else
                    {
                        max = 0.5f;
                    }
                    interpolationDistance = Math.Min(this.Range, enemyBoundary) / enemyBoundary;
                    // Human enemies start at 1 and AI enemies at 0.5, falling to half of that at
                    // the boundary; a human at the boundary gives 0.5 and a final Score of 0.15.
                    enemyScore = MathHelper.Lerp(max, max * 0.5f, interpolationDistance);
                    break;
            }
            Score = ((proxScore * 7f) + (enemyScore * 3f)) / 10f;
        }
    }
}
