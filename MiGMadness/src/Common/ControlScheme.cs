/*
 * Names the two control schemes, Normal and Original.
 */
namespace MiGMadness.Common
{
  public enum ControlScheme
  {
    Normal,
    Original
  }
}
