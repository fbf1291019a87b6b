/*
 * Holds one side's statistics and AI skill, and maps each team to its opponent and each vehicle to
 * its side.
 */
namespace MiGMadness
{
    public class Team
    {
        private TeamStats _stats;
        private Teams _team;
        private float _aiSkill;

        /// <summary>
        /// Always creates a fresh TeamStats; the team value stays at its enum default unless the
        /// other constructor sets it.
        /// </summary>
        public Team()
        {
            _stats = new TeamStats();
        }

        public Team(Teams team)
            : this()
        {
            _team = team;
        }

        public float AISkill
        {
            get
            {
                return _aiSkill;
            }
            set
            {
                _aiSkill = value;
            }
        }

        public TeamStats Stats
        {
            get
            {
                return _stats;
            }
            set
            {
                _stats = value;
            }
        }

        public Teams OppositeTeam
        {
            get
            {
                return GetOppositeTeam(_team);
            }
        }

        /// <summary>
        /// Allies and Axis map to each other; Neutral and any other value map to Neutral.
        /// </summary>
        public static Teams GetOppositeTeam(Teams team)
        {
            switch (team)
            {
                case Teams.Allies:
                    return Teams.Axis;
                case Teams.Axis:
                    return Teams.Allies;
                case Teams.Neutral:
                default:
                    return Teams.Neutral;
            }
        }

        /// <summary>
        /// Only the two MIG15 variants belong to Axis; every other vehicle falls through to Allies.
        /// </summary>
        public static Teams GetTeamFromVehicle(PlayerVehicle vehicle)
        {
            switch (vehicle)
            {
                case PlayerVehicle.MIG15:
                case PlayerVehicle.MIG15b:
                    return Teams.Axis;

                default:
                    return Teams.Allies;
            }
        }
    }
}
