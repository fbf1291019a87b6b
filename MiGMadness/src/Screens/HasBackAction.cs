/*
 * Callback delegate that returns a bool saying whether an action has finished.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.Screens
{
    public delegate bool ActionComplete();
}
