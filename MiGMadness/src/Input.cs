/*
 * Wraps one GamePadHelper for each of the four controllers behind a single static instance;
 * XInputHelper.Update refreshes all four in order, and the indexer picks a player's helper.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace MiGMadness
{
    public static class XInputHelper
    {
        public static GamePads GamePads = new GamePads();

        public static void Update()
        {
            GamePads.Update();
        }
    }

    public class GamePads
    {
        private GamePadHelper[] gamePads = new[]
        {
            new GamePadHelper(PlayerIndex.One), new GamePadHelper(PlayerIndex.Two), 
            new GamePadHelper(PlayerIndex.Three), new GamePadHelper(PlayerIndex.Four),
        };

        /// <summary>
        /// PlayerIndex One to Four have values 0 to 3, so the cast maps straight to the array slot.
        /// </summary>
        public GamePadHelper this[PlayerIndex player]
        {
            // 1 = Player1 = Controller1 = gamePad[0] ::: same for others
            get { return gamePads[(int)player]; }
        }

        public void Update()
        {
            for (int i = 0; i < gamePads.Length; i++)
            {
                GamePadHelper g = gamePads[i];
                g.Update();
            }
        }
    }
}
