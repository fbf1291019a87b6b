/*
 * Builds, once at construction, a list of bounding parts for a model. Each mesh that has
 * configured bounding spheres contributes one part: its spheres are scaled by the detail's scale
 * modifier and merged into one enclosing sphere. The part stores that sphere with the per-part
 * spheres, the mesh's absolute parent-bone transform, its name and its color. Callers receive the
 * result of cloning the stored list rather than the list itself.
 */
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.ContentTypes;
using Microsoft.Xna.Framework;
using MiGMadness.Shapes;

namespace MiGMadness
{
    public class MeshInfo
    {
        // DEFAULTS
        private float _scaleModifier = 1.0f;

        private BoundingPartList _modelBoundingParts;

        public float ScaleModifier
        {
            get { return _scaleModifier; }
        }

        public BoundingPartList ExtractBoundingParts()
        {
            BoundingPartList list = _modelBoundingParts.Clone();
            return list;
        }
        
        public MeshInfo(Model model, MeshDetail meshDetail)
        {
            Load(model, meshDetail);
        }

        private void Load(Model model, MeshDetail meshDetail)
        {
            _modelBoundingParts = new BoundingPartList();

            // Look up each mesh's bone transform.
            Matrix[] absoluteBoneTransformsArray = new Matrix[model.Bones.Count];
            // Absolute transforms are gathered once so each mesh can look up its parent bone's
            // matrix by index further down.
            model.CopyAbsoluteBoneTransformsTo(absoluteBoneTransformsArray);

            // Set before the loop because every sphere center and radius below is multiplied by
            // it.
            _scaleModifier = meshDetail.ScaleModifier;

            //for each mesh in the model
            foreach (ModelMesh mesh in model.Meshes)
            {
                MeshDetailPart meshDetailPart = meshDetail.GetMeshDetailPartById(mesh.Name);

                // Meshes with no detail entry, or with a null or empty bounding-part array, get no
                // bounding part at all.
                if (meshDetailPart != null && meshDetailPart.MeshDetailBoundingParts != null
                    && meshDetailPart.MeshDetailBoundingParts.Length > 0)
                {
                    BoundingSphere[] boundingParts = new BoundingSphere[meshDetailPart.MeshDetailBoundingParts.Length];
                    int i = 0;

                    Color meshColor = new Color(meshDetailPart.ColorR, meshDetailPart.ColorG, meshDetailPart.ColorB);

                    // The merge accumulator starts as a zero-radius sphere at the origin, so the
                    // merged sphere also takes in the origin; e.g. one part at (10,0,0) with
                    // radius 1 yields a sphere spanning x from 0 to 11.
                    BoundingSphere bs = new BoundingSphere();
                    bs.Radius = 0f;

                    foreach (MeshDetailBoundingPart meshDetailPartBoundingPart in meshDetailPart.MeshDetailBoundingParts)
                    {
                        float x = meshDetailPartBoundingPart.Position.X;
                        float y = meshDetailPartBoundingPart.Position.Y;
                        float z = meshDetailPartBoundingPart.Position.Z;
                        float radius = meshDetailPartBoundingPart.Radius;
                        Vector4 posRadius = new Vector4(x, y, z, radius);

                        // Center and radius scale together; with a modifier of 2, a part at
                        // (1,0,3) with radius 0.5 becomes center (2,0,6) with radius 1.
                        float radiusx = posRadius.W * _scaleModifier;
                        float scaledX = posRadius.X * _scaleModifier;
                        float scaledY = posRadius.Y * _scaleModifier;
                        float scaledZ = posRadius.Z * _scaleModifier;
                        Vector3 newCenter = new Vector3(scaledX, scaledY, scaledZ);

                        BoundingSphere b = new BoundingSphere(newCenter, radiusx);
                        // The index keeps the per-part spheres in the configured order.
                        boundingParts[i] = b;

                        bs = BoundingSphere.CreateMerged(bs, b);

                        i++;
                    }

                    // The spheres stay in scaled local units; the parent bone's absolute transform
                    // is stored alongside them rather than applied here.
                    BoundingPart part = new BoundingPart(bs, boundingParts, absoluteBoneTransformsArray[mesh.ParentBone.Index], mesh.Name, meshColor);
                    _modelBoundingParts.Add(part);
                }
            }
        }
    }
}
