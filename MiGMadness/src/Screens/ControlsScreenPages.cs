/*
 * Pages of the controls screen; there is a single page, Controls1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiGMadness.Common;
using MiGMadness.Common.Menu;
using MiGMadness.ContentTypes;
using MiGMadness.Shapes;

namespace MiGMadness.Screens
{
  public enum ControlsScreenPages
  {
    Controls1
  }
}
