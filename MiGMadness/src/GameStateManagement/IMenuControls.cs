/*
 * Menu input queries: select, four directions, cancel, alternate select and marketplace select.
 */
namespace MiGMadness.GameStateManagement
{
  internal interface IMenuControls
  {
    bool MenuSelect { get; }
    bool MenuUp { get; }
    bool MenuDown { get; }
    bool MenuLeft { get; }
    bool MenuRight { get; }
    bool MenuCancel { get; }
    bool MenuAltSelect { get; }
    bool MenuMarketplaceSelect { get; }
  }
}
