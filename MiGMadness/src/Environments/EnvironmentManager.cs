/*
 * A game component that loads a lighting rig for each listed render style at construction and
 * serves them through an indexer keyed by style. The day/night entry is a live object advanced on
 * every Update, while the other rigs are loaded content that callers may replace through the
 * indexer setter.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiGMadness.ContentTypes;

namespace MiGMadness.Environments
{
    /// <summary>
    /// Maps each render style to a lighting rig; DayNightCycle is the day/night cycle and the others
    /// are loaded from content by style name.
    /// </summary>
    public class EnvironmentManager : GameComponent
    {
        private DayNightCycleEnvironment _dayNightCycle;

        public EnvironmentManager(Game game)
            :base(game)
        {
            _dayNightCycle = new DayNightCycleEnvironment();
            // This runs in the constructor body, after the field initializers, so _lightingList
            // already exists even though it is declared further down.
            _lightingList[(int)RenderStyle.DayNightCycle] = _dayNightCycle;
            // Asset names join the folder with the enum name, so Night loads
            // "Content/LightingRigs/Night".
            _lightingList[(int)RenderStyle.HighContrast] = game.Content.Load<LightingRig>("Content/LightingRigs/" + RenderStyle.HighContrast);
            _lightingList[(int)RenderStyle.Default] = game.Content.Load<LightingRig>("Content/LightingRigs/" + RenderStyle.Default);
            _lightingList[(int)RenderStyle.Night] = game.Content.Load<LightingRig>("Content/LightingRigs/" + RenderStyle.Night);
            _lightingList[(int)RenderStyle.Morning] = game.Content.Load<LightingRig>("Content/LightingRigs/" + RenderStyle.Morning);
            _lightingList[(int)RenderStyle.Midday] = game.Content.Load<LightingRig>("Content/LightingRigs/" + RenderStyle.Midday);
            _lightingList[(int)RenderStyle.Dusk] = game.Content.Load<LightingRig>("Content/LightingRigs/" + RenderStyle.Dusk);
        }

        public DayNightCycleEnvironment DayNightCycle
        {
            get { return _dayNightCycle; }
        }

        private Dictionary<int, ILightingRig> _lightingList = new Dictionary<int, ILightingRig>();

        public ILightingRig this[RenderStyle renderStyle]
        {
            get
            {
                ILightingRig lighting;
                // A style that was never stored makes the dictionary throw KeyNotFoundException.
                lighting = _lightingList[(int)renderStyle];
                return lighting;
            }

            set
            {
                // The day/night cycle cannot be replaced; assigning to DayNightCycle is ignored.
                if (renderStyle == RenderStyle.DayNightCycle)
                    return;

                // Assigning overwrites the stored rig, or adds a new entry for a style that has
                // none.
                _lightingList[(int)renderStyle] = value;
            }
        }

        public string GetLightingFilename(RenderStyle renderStyle)
        {
            // For Dusk this gives .\Edit\LightingRigs\Lighting-Dusk.xml, a path relative to the
            // working directory.
            return string.Format(@".\Edit\LightingRigs\Lighting-{0}.xml", renderStyle.ToString());
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            _dayNightCycle.Update(gameTime);
        }

        public void Save(ILightingRig lightingRig, string filename)
        {
        }
    }
}
