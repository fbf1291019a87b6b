/*
 * Plain data holders describing a scene: one camera given by a position and a look-at point, and
 * an array of actors, each with a type name, player vehicle, position and rotation.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.ContentTypes
{
    public class SceneLayout
    {
        public SceneLayoutCamera SceneLayoutCamera { get; set; }

        public SceneLayoutActor[] SceneLayoutActors { get; set; }
    }

    public class SceneLayoutCamera
    {
        public Vector3 Position { get; set; }

        public Vector3 LookAt { get; set; }
    }

    public class SceneLayoutActor
    {
        public string TypeName { get; set; }

        public string PlayerVehicle { get; set; }

        public Vector3 Position { get; set; }

        public Vector3 Rotation { get; set; }
    }
}
