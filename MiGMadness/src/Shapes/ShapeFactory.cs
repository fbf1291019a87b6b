/*
 * Caches one instance of each shape type, creating it on first request and returning that same
 * instance afterward, so every caller shares it. Preload creates every shape except the cloud
 * shape ahead of time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Shapes
{
	public class ShapeFactory
	{
		private CloudShape _cloudShape;
		private BulletShape _bulletShape;
		private RocketShape _rocketShape;
		private MortarShape _mortarShape;
		private MissileShape _missileShape;
		private MIG15Shape _mig15Shape;
		private F86SabreShape _f86SabreShape;

		public ShapeFactory()
		{
		}

		public void Preload()
		{
			GetBulletShape();
			GetMissileShape();
			GetMortarShape();
			GetRocketShape();
			GetMIG15Shape();
			GetF86SabreShape();
		}

		public CloudShape GetCloudShape(CloudTypes cloudType)
		{
			if (_cloudShape == null)
			{
				_cloudShape = new CloudShape();
			}

			// The shared cloud shape's type is overwritten on every call, so a caller still
			// holding it from an earlier call sees the new type.
			_cloudShape.CloudType = cloudType;

			return _cloudShape;
		}

		public BulletShape GetBulletShape()
		{
			if (_bulletShape == null)
			{
				_bulletShape = new BulletShape();
			}

			return _bulletShape;
		}

		public RocketShape GetRocketShape()
		{
			if (_rocketShape == null)
			{
				_rocketShape = new RocketShape();
			}

			return _rocketShape;
		}

		public MortarShape GetMortarShape()
		{
			if (_mortarShape == null)
			{
				_mortarShape = new MortarShape();
			}

			return _mortarShape;
		}

		public MissileShape GetMissileShape()
		{
			if (_missileShape == null)
			{
				_missileShape = new MissileShape();
			}

			return _missileShape;
		}

		public MIG15Shape GetMIG15Shape()
		{
			if (_mig15Shape == null)
			{
				_mig15Shape = new MIG15Shape();
			}

			return _mig15Shape;
		}

		public F86SabreShape GetF86SabreShape()
		{
			if (_f86SabreShape == null)
			{
				_f86SabreShape = new F86SabreShape();
			}

			return _f86SabreShape;
		}
	}
}
