/*
 * Marks pooled objects, with a flag for whether each has been recycled.
 */
namespace MiGMadness.Common
{
    public interface IPoolable
    {
        #region Public Methods

        bool Recycled { get; set; }

        #endregion
    }
}
