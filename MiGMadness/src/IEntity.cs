/*
 * Common contract for scene objects: render and update behaviour, world, team, owner, position,
 * grid reference, liveness, velocity, four view directions and bounding parts. Collide takes a
 * flag that says whether invulnerable entities may collide, and TakeDamage takes the attacker and
 * whether sound is allowed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Characteristics;
using MiGMadness.Shapes;

namespace MiGMadness
{
	public interface IEntity
	{
		SceneItemRenderUpdateBehavior RenderUpdateBehavior { get; set; }
		World World { get; set; }
		Teams Team { get; set; }
		IEntity Owner { get; set; }

		Vector3 WorldPosition { get; }
		GeoGridReference GeoGridReference { get; set; }

		bool IsAlive { get; }

		Vector3 Velocity { get; }

		Vector3 ViewForward { get; }
		Vector3 ViewBehind { get; }
		Vector3 ViewAbove { get; }
		Vector3 ViewBelow { get; }

    BoundingPartList BoundingParts { get; }

		bool Collide(IEntity entity, bool invulnerablesCanCollide);
    void TakeDamage(float damage, IEntity attacker, bool allowSound);

    bool IsInvulnerable { get; }
	}
}
