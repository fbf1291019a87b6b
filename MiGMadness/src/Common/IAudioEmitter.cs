/*
 * Exposes the position, velocity and orientation vectors that positional audio needs from a sound
 * source.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.Common
{
    public interface IAudioEmitter
    {
        #region Readonly properties

        Vector3 WorldPosition { get; }
        Vector3 Velocity { get; }

        Vector3 ForwardVector { get; }
        Vector3 UpVector { get; }

        #endregion
    }
}
