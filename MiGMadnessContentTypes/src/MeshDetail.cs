using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace MiGMadness.ContentTypes
{
    /// <summary>
    /// Contains the meta-data of a 3D model used in-game.
    /// </summary>
    public class MeshDetail
    {
        //Id of the mesh detail.
        // <example>"Stunt_bike"</example>
        public string Id { get; set; }
        //Scale modifier of the mesh.
        // <example>0.07f</example>
        public float ScaleModifier { get; set; }
        //Mesh detail parts belonging to the mesh detail.
        public MeshDetailPart[] MeshDetailParts { get; set; }

        /// <summary>
        /// Empty constructor needed for serialization of properties.
        /// </summary>
        public MeshDetail()
        {
        }

        /// <summary>
        /// Given a mesh part id a mesh detail part will be returned if found. null if not found.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MeshDetailPart GetMeshDetailPartById(string id)
        {
            // Stays null when the array is null or nothing matches, so callers must check for
            // null.
            MeshDetailPart meshDetailFound = null;
            if (MeshDetailParts != null)
            {
                foreach (MeshDetailPart meshDetail in MeshDetailParts)
                {
                    // String == compares ordinally and case-sensitively. A null id matches a part
                    // whose Id is null. A null array element throws here.
                    if (meshDetail.Id == id)
                    {
                        // On duplicate ids the first part in array order wins.
                        meshDetailFound = meshDetail;
                        break;
                    }
                }
            }
            return meshDetailFound;
        }
    }

    /// <summary>
    /// Contains the meta-data of a 3D model mesh's bounding part.
    /// </summary>
    public class MeshDetailBoundingPart
    {
        /// <summary>
        /// 3D position of this bounding part.
        /// </summary>
        public Vector3 Position { get; set; }
        /// <summary>
        /// Float radius of this bounding part.
        /// </summary>
        public float Radius { get; set; }
    }

    /// <summary>
    /// Contains the meta-data of a 3D model Detail Part
    /// </summary>
    public class MeshDetailPart
    {
        /// <summary>
        /// Id of the mesh detail part.
        /// <example>body</example>
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// User friendly name of this mesh detail part.
        /// <example>Door</example>
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Byte of the RGB red value of this mesh detail part.
        /// </summary>
        public byte ColorR { get; set; }
        /// <summary>
        /// Byte of the RGB green value of this mesh detail part.
        /// </summary>
        public byte ColorG { get; set; }
        /// <summary>
        /// Byte of the RGB blue value of this mesh detail part.
        /// </summary>
        public byte ColorB { get; set; }
        /// <summary>
        /// Array of bounding objects for detailed collision.
        /// </summary>
        public MeshDetailBoundingPart[] MeshDetailBoundingParts { get; set; }
    }

}
