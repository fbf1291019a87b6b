/*
 * Central tuning values and lookup tables: player slots, camera and co-op leash distances, pickup
 * and AI flight figures, scoring and rocket rules, vehicle rosters by side, and sound cue names.
 * The const entries are compiled into the code that uses them. The static fields can be changed at
 * run time and are read at each use. Two helpers sit alongside: one turns four key names into
 * single-character strings, and the other tells whether a vehicle falls outside a fixed set of
 * eleven.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Globalization;

namespace MiGMadness
{
    public static class Constants
    {
        /// <summary>
        /// Zero-based slots for players one to four.
        /// </summary>
        public const int PlayerIndexOne = 0;
        public const int PlayerIndexTwo = 1;
        public const int PlayerIndexThree = 2;
        public const int PlayerIndexFour = 3;

        public const float AircraftInBackgroundZOffsetStart = 140.0f;
        public const float AircraftInBackgroundZOffsetEnd = -50.0f;
        public const float MaxTargetCameraShift = 15.0f;

        /// <summary>
        /// Invariant culture, so formatting and parsing through it do not depend on the machine's
        /// locale settings.
        /// </summary>
        public static CultureInfo SupportedCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// 0.011111111 is 1/90, so a value advancing at this rate covers 1.0 in 90 seconds.
        /// </summary>
        public static float DayNightCycleSpeedPerSecond = 0.011111111f;

        public static float CameraLookAtVelocityMaxPerSecond = 100.0f;
        public static float CameraLookAtAccelerationPerSecond = 20.0f;
        public static float CameraPositionVelocityMaxPerSecond = 100.0f;
        public static float CameraPositionAccelerationPerSecond = 20.0f;
        public static float FormationDurationSeconds = 3.0f;
        public static float MaxZoomOut = 100.0f;
        /// <summary>
        /// The warning separation (120) sits below the maximum (140), and each leash begin (65)
        /// sits below its end (70); changes should keep both orders.
        /// </summary>
        public static float WarnCoopSeperation = 120.0f;
        public static float MaxCoopSeperation = 140.0f;
        public static float CoopSeperationLeashBegin = 65.0f;
        public static float CoopSeperationLeashEnd = 70.0f;
        public static float CoopSeperationLeashBeginBetweenWaves = 65.0f;
        public static float CoopSeperationLeashEndBetweenWaves = 70.0f;
        public static float CoopSeperationLeashPower = 5.0f;
        public static float CoopSeperationLeashAWOLDistance = 7.0f;
        public static float CoopSeperationLeashTurnAroundTime = 1.5f;
        public static float RespawnBuddyDistance = 10.0f;
        public static int MaxClouds = 16;
        public static float SpitfireScale = 1.143f;
        public static float BulletScale = 0.025f;
        public static float PyroProjectileScale = 3.0f;
        public static float SkyboxScale = 1.0f;

        /// <summary>
        /// If a pickup's value starts at 1.0, these rates empty it in 10 seconds for a powerup, 5
        /// for health, and about 7.1 for rockets.
        /// </summary>
        public const float PowerupPickupDecayPerSecond = 0.1f;
        public const float HealthPickupDecayPerSecond = 0.2f;
        public const float RocketPickupDecayPerSecond = 0.14f;
        /// <summary>
        /// The start speed and rotation speed values come as min/max pairs; each min must not
        /// exceed its max.
        /// </summary>
        public const float PickupMinStartSpeedPerSecond = 14.0f;
        public const float PickupMaxStartSpeedPerSecond = 20.0f;
        public const float PickupMinStartRotationSpeedPerSecond = 180;
        public const float PickupMaxStartRotationSpeedPerSecond = 720;
        public const float PickupDragPerSecond = 7;
        public const float PickupRotationDragPerSecond = 90;
        public const float PickupAttractRange = 12.0f;
        public const float PickupAttractSpeedPerSecond = 20.0f;
        public const float PlayerMaxMoveSpeedPerSecond = 25.0f;
        public const float PlayerTurnVelocityMaxPerSecond = 100.0f;
        public static float AircraftCollisionDamagePerSecond = 0.15f;
        public static float AircraftPyromaniacDamage = 0.75f;

        /// <summary>
        /// Points given per hit by weapon type: bullets 10, rockets 50, area damage 1, pyromaniac
        /// 50.
        /// </summary>
        public static int BulletHitScore = 10;
        public static int RocketHitScore = 50;
        public static int AreaDamageHitScore = 1;
        public static int PyromaniacHitScore = 50;

        public static int RocketAwardTarget = 25;
        /// <summary>
        /// Separate rocket caps: 10 in general and 4 for AI.
        /// </summary>
        public static int RocketCap = 10;
        public static int RocketCapAI = 4;
        public static int RocketRespawnAmmo = 0;
        public static bool ResetRocketAwardProgressOnDeath = true;
        public static bool ResetRocketAmmoOnDeath = false;

        public const float FullArmorDamageReduction = 0.5f;

        public static float RespawnInvulnerabilitySeconds = 2.0f;
        public static float RespawnStarburstSeconds = 3.0f;
        public static float LastScoreDisplaySeconds = 1.0f;
        public static float AircraftPositionCentreZ = 16f;
        public static int CloudsTypesCount = 7;

        /// <summary>
        /// The 36 names are taken from the SoundCues members' identifiers, so each string matches
        /// its member's name. An entry's index comes from its place in this array, not from the
        /// enum's numeric value.
        /// </summary>
        public static string[] SoundCuesNames = new string[] { SoundCues.None.ToString(),
            SoundCues.GunLoop.ToString(), SoundCues.GunRelease.ToString(),
            SoundCues.MachineGunBurst.ToString(), SoundCues.MachineGunLoop.ToString(), SoundCues.MachineGunShot.ToString(),
            SoundCues.Cannon.ToString(), SoundCues.Shotty.ToString(),
            SoundCues.Rocket.ToString(), SoundCues.Missile.ToString(), SoundCues.Mortar.ToString(), SoundCues.MortarBeeps.ToString(), 
            SoundCues.PowerUpPickup.ToString(), SoundCues.PowerUpEnd.ToString(), 
            SoundCues.Explosion.ToString(), 
            SoundCues.FireStart.ToString(), SoundCues.FireStartBang.ToString(),
            SoundCues.FireStartAndBurn.ToString(), SoundCues.FireStartQuickAndBurn.ToString(), SoundCues.FireStartBangAndBurn.ToString(),
            SoundCues.FireLoop.ToString(), SoundCues.FireLoopGround.ToString(), 
            SoundCues.F86Engine.ToString(), SoundCues.MiG15Engine.ToString(),
            SoundCues.Hit.ToString(), SoundCues.GunOverheat.ToString(), SoundCues.GunMisfire.ToString(),
            SoundCues.MenuTap.ToString(), SoundCues.MenuClick.ToString(),
            SoundCues.Countdown.ToString(), SoundCues.Crunch.ToString(), SoundCues.Message.ToString(),
            SoundCues.Reload.ToString(), SoundCues.Repair.ToString(), SoundCues.TimeBonus.ToString(), SoundCues.PowerupSpawn.ToString()
        };

        /// <summary>
        /// All 19 vehicles. AlliedVehicles is the first 17 and AxisVehicles the last 2, so the two
        /// side lists split this one exactly. A new vehicle needs an entry here and in one side
        /// list to keep that split.
        /// </summary>
        public static PlayerVehicle[] AllVehicles = new PlayerVehicle[]
            {
                PlayerVehicle.F86Sabre,
                PlayerVehicle.F86SabreRed,
                PlayerVehicle.F86SabreBlue,
                PlayerVehicle.F86SabreDarkBlue,
                PlayerVehicle.F86SabreGreen,
                PlayerVehicle.F86SabreDarkGreen,
                PlayerVehicle.F86SabreOrange,
                PlayerVehicle.F86SabrePink,
                PlayerVehicle.F86SabrePurple,
                PlayerVehicle.F86SabreCharcoal,
                PlayerVehicle.F86SabreChecker,
                PlayerVehicle.F86SabreBlueAngel,
                PlayerVehicle.F86SabreRedArrow,
                PlayerVehicle.F86Sabre43Sqn,
                PlayerVehicle.F86SabreSharky,
                PlayerVehicle.F86SabreGangsta,
                PlayerVehicle.MIG15USA,
                PlayerVehicle.MIG15,
                PlayerVehicle.MIG15b
            };

        /// <summary>
        /// MIG15USA is counted on the allied side, despite the MIG15 in its name.
        /// </summary>
        public static PlayerVehicle[] AlliedVehicles = new PlayerVehicle[]
            {
                PlayerVehicle.F86Sabre,
                PlayerVehicle.F86SabreRed,
                PlayerVehicle.F86SabreBlue,
                PlayerVehicle.F86SabreDarkBlue,
                PlayerVehicle.F86SabreGreen,
                PlayerVehicle.F86SabreDarkGreen,
                PlayerVehicle.F86SabreOrange,
                PlayerVehicle.F86SabrePink,
                PlayerVehicle.F86SabrePurple,
                PlayerVehicle.F86SabreCharcoal,
                PlayerVehicle.F86SabreChecker,
                PlayerVehicle.F86SabreBlueAngel,
                PlayerVehicle.F86SabreRedArrow,
                PlayerVehicle.F86Sabre43Sqn,
                PlayerVehicle.F86SabreSharky,
                PlayerVehicle.F86SabreGangsta,
                PlayerVehicle.MIG15USA
            };

        public static PlayerVehicle[] AxisVehicles = new PlayerVehicle[]
            {
                PlayerVehicle.MIG15,
                PlayerVehicle.MIG15b
            };

        public static int[] EndGameLimits = new int[] { 0, -3, -5, -10, 500, 1000, 2000 };

        public static float HintDurationSeconds = 8.0f;
        public static float ControlsTextFadeInSeconds = 2.0f;
        public static float ControlsFontScale = 1.0f;
        public static float ControlsFontScaleSmall = 0.7f;
        public static float ButtonsFontScale = 0.5f;
        /// <summary>
        /// Computed during type initialization from the two fields above: 0.5 / 1.0 = 0.5. Static
        /// initializers run in textual order, so both inputs are set by then. Changing either font
        /// scale later does not update this ratio.
        /// </summary>
        public static float ButtonsToControlsScaleRatio = ButtonsFontScale / ControlsFontScale;

        /// <summary>
        /// Each AI figure comes as a Normal/Ace pair; the turn rate is 100 for both levels.
        /// </summary>
        public const float AIMaxMoveSpeedPerSecondNormal = 25.0f;
        public const float AIMaxMoveSpeedPerSecondAce = 33.0f;
        public const float AICruiseThrottleNormal = 0.0f;
        public const float AICruiseThrottleAce = 0.5f;
        public const float AIDodgeThrottleNormal = 0.75f;
        public const float AIDodgeThrottleAce = 0.9f;

        public const float AITurnVelocityMaxPerSecondNormal = 100.0f;
        public const float AITurnVelocityMaxPerSecondAce = 100.0f;
        public const float AIShootMaxRangeScaleThreatFrontNormal = 0.85f;
        public const float AIShootMaxRangeScaleThreatFrontAce = 0.9f;
        public const float AIFullThrottleMaxRangeScaleThreatFrontNormal = 0.83f;
        public const float AIFullThrottleMaxRangeScaleThreatFrontAce = 0.5f;
        public const float AIAvoidAircraftCollisionDontManeuverChanceNormal = 0.33f;
        public const float AIAvoidAircraftCollisionDontManeuverChanceAce = 0.95f;

        /// <summary>
        /// Returns "1" to "4" for exactly four key names, using case-sensitive ordinal comparison.
        /// Any other name, including null, gives an empty string.
        /// </summary>
        public static string FontValueForKeyName(string keyName)
        {
            string value;

            if (keyName == "F1")
            {
                value = "1";
            }
            else if (keyName == "F2")
            {
                value = "2";
            }
            else if (keyName == "E")
            {
                value = "3";
            }
            else if (keyName == "NumPad 7")
            {
                value = "4";
            }
            else
            {
                value = string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Starts from true and clears it only for eleven vehicles: ten F86Sabre liveries up to
        /// Charcoal, plus MIG15. Every other value, including MIG15b, MIG15USA and values outside
        /// the enum, returns true.
        /// </summary>
        public static bool IsAircraftFullGameOnly(PlayerVehicle playerVehicle)
        {
            bool result = true;

            switch (playerVehicle)
            {
                case PlayerVehicle.F86Sabre:
                case PlayerVehicle.F86SabreRed:
                case PlayerVehicle.F86SabreBlue:
                case PlayerVehicle.F86SabreDarkBlue:
                case PlayerVehicle.F86SabreGreen:
                case PlayerVehicle.F86SabreDarkGreen:
                case PlayerVehicle.F86SabreOrange:
                case PlayerVehicle.F86SabrePink:
                case PlayerVehicle.F86SabrePurple:
                case PlayerVehicle.F86SabreCharcoal:
                case PlayerVehicle.MIG15:
                    result = false;
                    break;
            }

            return result;
        }
    }
}
