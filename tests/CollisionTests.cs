using Microsoft.Xna.Framework;
using MiGMadness.Shapes;
using Xunit;

namespace MiGMadness.Tests
{
    public class CollisionTests
    {
        /// <summary>
        /// A body of two unit spheres, one either side of its bone, with the bone raised by one.
        /// </summary>
        private static BoundingPartList Body()
        {
            var spheres = new[] { new BoundingSphere(new Vector3(-1, 0, 0), 1), new BoundingSphere(new Vector3(1, 0, 0), 1) };
            return new BoundingPartList
            {
                new BoundingPart(new BoundingSphere(Vector3.Zero, 3), spheres, Matrix.CreateTranslation(0, 1, 0), "Body", Color.Red)
            };
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ListsCollideOnlyWhenTheirTransformedSpheresTouch(bool optimize)
        {
            var a = Body();
            var b = a.Clone();

            a.Transform(Matrix.CreateTranslation(10, 0, 0), optimize);
            b.Transform(Matrix.CreateTranslation(13.5f, 0, 0), optimize);
            Assert.True(a.Intersects(b));

            // Turned a quarter about Z, b's spheres stand one above the other, out of reach of a's,
            // although the proximity spheres still overlap.
            b.Transform(Matrix.CreateRotationZ(-MathHelper.PiOver2) * Matrix.CreateTranslation(13.5f, 0, 0), optimize);
            Assert.True(a[0].ProximitySphereTransformed.Intersects(b[0].ProximitySphereTransformed));
            Assert.False(a.Intersects(b));

            Assert.True(a.Intersects(new BoundingSphere(new Vector3(8, 1.9f, 0), 0.5f)));
            Assert.False(a.Intersects(new BoundingSphere(new Vector3(10, -1.5f, 0), 0.4f)));
        }
    }
}
