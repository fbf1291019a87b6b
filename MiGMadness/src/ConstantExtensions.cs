/*
 * Extension method that gives each PlayerVehicle value a display color through a switch. Vehicles
 * with no case, such as MIG15 and MIG15b, fall to black.
 */
using MiGMadness.ContentTypes;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    /// <summary>
    /// Class to provide extension methods to various classes for convenience
    /// These extensions methods can also be used to abstract platform differences
    /// </summary>
    public static class ConstantExtensions
    {
        /// <summary>
        /// Called as vehicle.PlayerVehiclePlayerColor(). F86SabreDarkBlue and MIG15USA both map to
        /// DarkBlue, so a color does not identify one vehicle. Some colors do not follow the
        /// vehicle's name: Charcoal gives Silver, and Checker gives Ivory.
        /// </summary>
        public static Color PlayerVehiclePlayerColor(this PlayerVehicle playerVehicle)
        {
            switch (playerVehicle)
            {
                case PlayerVehicle.F86Sabre:
                    return Color.Yellow;

                case PlayerVehicle.F86SabreRed:
                    return Color.Red;

                case PlayerVehicle.F86SabreBlue:
                    return Color.Blue;

                case PlayerVehicle.F86SabreDarkBlue:
                    return Color.DarkBlue;

                case PlayerVehicle.F86SabreGreen:
                    return Color.Green;

                case PlayerVehicle.F86SabreDarkGreen:
                    return Color.DarkGreen;

                case PlayerVehicle.F86SabreOrange:
                    return Color.Orange;

                case PlayerVehicle.F86SabrePink:
                    return Color.Pink;

                case PlayerVehicle.F86SabrePurple:
                    return Color.Purple;

                case PlayerVehicle.F86SabreCharcoal:
                    return Color.Silver;

                case PlayerVehicle.F86SabreChecker:
                    return Color.Ivory;

                case PlayerVehicle.F86SabreBlueAngel:
                    return Color.Honeydew;

                case PlayerVehicle.F86SabreRedArrow:
                    return Color.DarkRed;

                case PlayerVehicle.F86Sabre43Sqn:
                    return Color.DarkSlateGray;

                case PlayerVehicle.F86SabreSharky:
                    return Color.DarkOliveGreen;

                case PlayerVehicle.F86SabreGangsta:
                    return Color.Gold;

                case PlayerVehicle.MIG15USA:
                    return Color.DarkBlue;

                // Any value without a case, including MIG15 and MIG15b from Constants.AllVehicles,
                // gets black.
                default:
                    return Color.Black;
            }
        }
    }
}
