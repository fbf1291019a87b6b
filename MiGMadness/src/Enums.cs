#region Using Statements
using System;
#endregion

namespace MiGMadness
{
	public delegate void AircraftEjectsPowerupEventDelegate(object sender, PowerupEventArgs e);
	public delegate void ParticleDiesEventDelegate(object sender, ParticleEventArgs e);
	public delegate void ParticleRebornEventDelegate(object sender, ParticleEventArgs e);

	public delegate void SceneItemDyingEventDelegate(object sender, SceneItemEventArgs e);
	public delegate void SceneItemDiesEventDelegate(object sender, SceneItemEventArgs e);

	/// <summary>
	/// The states run roughly in order as a plane goes from flying to destroyed.
	/// </summary>
	public enum AircraftState
	{
		None,
		NormalFlight,
		Landing, //Plane is using autopilot to land at an airport
		Landed, //Plane has been distroyed, crashlanded, or landed on an aircraft carrier
		Crashing, //Plane is mortally wounded, partially on the ground and will soon be landed
		Exploding, //Plane is is pre-bang.  perhaps to give the effect of teh flames first, then explosion after a second
		Dead, // The plane has had its bang, and the game has either respawned the player, or the player is watching derbis fall from the sky while the game menu fades in
	}

	public enum SkyboxTypes
	{
		None,
		SkyboxBlue,
		SkyboxHeavy,

		SkyboxDusk,
		SkyboxNight
	}

	public enum RocketStyles
	{
		Default,
		Missile,
		Mortar,
	}
	public enum HiddenProjectileStyles
	{
		Default,
		Pyro,
	}

	public enum FireballParticleSystemStyle
	{
		Fireball,
		Explosion,

		PyromaniacPowerup
	}

	public enum CameraStyle
	{
		Default,
		Padlock
	}

	public enum CloudTypes
	{
		None,

		Cloud01x256,
		Cloud02x512,
		Cloud03x512,
		Cloud04x512,

		CloudLargeWhite512x512,
		CloudMediumWhite256x256,
		CloudTallWhite512x512
	}

	public enum CloudManagerType
	{
		Background,
		Foreground,
	}

	public enum Fonts
	{
		ConsoleFont,
		Heading1,
		Heading2,
		Heading3,
		InfoTitle1,
		SmallFont,
		SubHeading1,
		Title1,
		Title2,
		xboxControllerSpriteFont
	}

	public enum GamePlayMode
	{
		Vs,
		Coop,
		AirShow
	}

	public enum GameState
	{
		None,
		Started,
		LogoSplash,
		Lobby,
		PlayGame,
		Exit,
	}

	public enum LightingType
	{
		InGame,
		Menu
	}

	/// <summary>
	/// Bit flags. Render and update for self and children are tested independently.
	/// </summary>
	[Flags]
	public enum SceneItemRenderUpdateBehavior
	{
		/// <summary>
		/// Zero, so HasFlag on this value is always true; test it by equality.
		/// </summary>
		RenderNoneAndUpdateNone = 0,

		RenderSelf = 1,
		RenderChildren = 2,
		UpdateSelf = 4,
		UpdateChildren = 8,

		RenderAllAndUpdateAll = RenderSelf | RenderChildren | UpdateSelf | UpdateChildren,
		/// <summary>
		/// Updates the item but draws only its children.
		/// </summary>
		RenderOnlyChildrenAndUpdateAll = RenderChildren | UpdateSelf | UpdateChildren,
		RenderOnlyChildrenAndUpdateOnlyChildren = RenderChildren | UpdateChildren
	}

	/// <summary>
	/// None means no sound. Other values name sound cues.
	/// </summary>
	public enum SoundCues
	{
		None,

		GunLoop,
		GunRelease,
		MachineGunBurst,
		MachineGunLoop,
		MachineGunShot,
		Cannon,
		Shotty,
		Rocket,
		Missile,
		Mortar,
		MortarBeeps,
		PowerUpPickup,
		PowerUpEnd,
		Explosion,
		FireStart,
		FireStartBang,
		FireStartAndBurn,
		FireStartQuickAndBurn,
		FireStartBangAndBurn,
		FireLoop,
		FireLoopGround,
		F86Engine,
		MiG15Engine,
		Hit,
		GunOverheat,
		GunMisfire,


		MenuTap,
		MenuClick,
		Countdown,
		Crunch,
		Message,
		Reload,
		Repair,
		TimeBonus,
		PowerupSpawn
	}

	public enum MusicThemeCues
	{
		MainTheme,
		Action
	}
	
	public enum DayNightCyclePhase
	{
		Night,

		Morning,

		Midday,

		Dusk
	}

	/// <summary>
	/// DayNightCycle cycles through phases, while Night to Dusk fix one phase.
	/// </summary>
	public enum RenderStyle
	{
		DayNightCycle,
		Default,
		HighContrast,

		Night,
		Morning,
		Midday,
		Dusk
	}


	public enum MenuEnvironment
	{
		None,
		Sunny,
		Morning,
		Dusk
	}

    public enum UserExperience
    {
        Demo,
        TimeTrial,
        FullGame,
    }
}
