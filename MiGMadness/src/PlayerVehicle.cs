/*
 * Aircraft choices: None, the plain F86 Sabre with its colour and squadron variants, and three
 * MiG-15 versions.
 */
namespace MiGMadness
{
	public enum PlayerVehicle
	{
    None,
		F86Sabre,
    F86SabreRed,
    F86SabreBlue,
    F86SabreDarkBlue,
    F86SabreGreen,
    F86SabreDarkGreen,
    F86SabreOrange,
    F86SabrePink,
    F86SabrePurple,
    F86SabreCharcoal,
    F86SabreChecker,
    F86SabreBlueAngel,
    F86SabreRedArrow,
    F86Sabre43Sqn,
    F86SabreSharky,
    F86SabreGangsta,

		MIG15USA,
		MIG15,
		MIG15b
	}
}
