/*
 * A menu-adjustable value with a minimum, a maximum and a per-second adjustment rate.
 */
namespace MiGMadness.Common.Menu
{
    public interface IMenuPropertyValueOf<T>
    {
        T Value { get; set; }
        T MinValue { get; set; }
        T MaxValue { get; set; }

        float AdjustmentPerSecond { get; set; }
    }
}
