 

/*
 * Powerup kinds: pyro, extra life, ammo, four gun styles, missile and mortar.
 */
namespace MiGMadness
{
    public enum PowerupType
    {
        Pyro,
        ExtraLife,
        Ammo,

        CannonX1,
        GunsX3,
        GunsX4,
        CannonX5,

        Missile,
        Mortar,
    }
}
