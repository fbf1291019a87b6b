namespace MiGMadness.ControlModels
{
    /// <summary>
    /// Controls behaviour of control models
    /// </summary>
    public class CharacteristicsBase
    {
        /// <summary>
        /// Modifies thumbstick speed based on multiplier
        /// </summary>
        public float ModifierSpeed
        {
            get { return _modifierSpeed; }
            set { _modifierSpeed = value; }
        }

        /// <summary>
        /// Modifies thumbstick rotation based on multiplier
        /// </summary>
        public float ModifierRotation
        {
            get { return _modifierRotation; }
            set { _modifierRotation = value; }
        }

        /// <summary>
        /// Modifies thumbstick revs: no current implementation on thumbstick
        /// </summary>
        public float ModifierExtraRevs
        {
            get { return _modifierExtraRevs; }
            set { _modifierExtraRevs = value; }
        }

        /// <summary>
        /// Modifies thumbstick turn rate
        /// </summary>
        public float ModifierTurnRate
        {
            get { return _modifierTurnRate; }
            set { _modifierTurnRate = value; }
        }

        // Default to 1
        private float _modifierSpeed = 1.0f;
        private float _modifierRotation = 1.0f;
        private float _modifierExtraRevs = 1.0f;
        private float _modifierTurnRate = 1.0f;
    }
}
