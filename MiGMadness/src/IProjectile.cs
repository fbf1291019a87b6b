/*
 * An entity that deals damage, tracks its use, and can retire or detonate.
 */
namespace MiGMadness
{
	internal interface IProjectile : IEntity
	{
		bool Used { get; set; }

		float Damage { get; }

		void Retire();

		void Detonate();
	}
}
