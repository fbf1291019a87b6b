/*
 * Loads every asset the game uses through the game's own loaders, on the game's thread, and then
 * loads any other compiled asset found under Content. Most steps throw on a missing or unreadable
 * asset, and a few assertions check that what loaded actually works: a font measures text, a
 * lighting setup has its light on, effects have their techniques, and a sound cue keeps a
 * variable.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using MiGMadness.Common;
using MiGMadness.ContentTypes;
using MiGMadness.Effects;
using MiGMadness.Screens;
using Xunit;

namespace MiGMadness.Tests
{
    /// <summary>
    /// The Game collection shares one GameFixture, so this class uses the single game the process
    /// can hold instead of starting its own.
    /// </summary>
    [Collection("Game")]
    public class ContentTests
    {
        private readonly GameFixture _game;

        public ContentTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void EveryAssetLoadsThroughTheGamesLoaders()
        {
            // Content is loaded where the GL context lives. An exception thrown inside comes back
            // here wrapped and fails the test.
            _game.Invoke(() =>
            {
                // The start-up already ran FontManager.Preload, ShapeFactory.Preload, the
                // EnvironmentManager and AudioManager.Initialize.
                Assert.True(MiGMadnessGame.FontManager.XboxControllerSpriteFont.MeasureString(".").X > 0);
                Assert.True(MiGMadnessGame.EnvironmentManager[RenderStyle.Dusk].DirectionalLight0.Enabled);

                PowerupTextureFactory.Preload();
                MiGMadnessGame.ShapeFactory.GetCloudShape(CloudTypes.Cloud01x256).Create();
                new Shapes.SkyboxShape().Create();
                Assert.NotNull(FxFactory.Instance.GetCloudFx().Effect);
                Assert.NotNull(FxFactory.Instance.GetSkyboxFx().Effect.Techniques["Skybox"]);

                var waves = new WaveScript();
                waves.Wave = 1;

                ParticleSystemsShared.SmokeTrailParticleSystem.LoadContent();
                ParticleSystemsShared.RocketTrailParticleSystem.LoadContent();
                ParticleSystemsShared.FireballTrailParticleSystem.LoadContent();
                ParticleSystemsShared.ExplosionParticleSystem.LoadContent();
                ParticleSystemsShared.EngineTrailParticleSystem.LoadContent();

                // The cue is stopped at once because later tests run on the same game.
                Cue engine = MiGMadnessGame.AudioManager.PlayCue(SoundCues.F86Engine);
                engine.SetVariable("EngineRevs", 60);
                Assert.Equal(60, engine.GetVariable("EngineRevs"));
                engine.Stop(AudioStopOptions.Immediate);

                // Whatever else the build put under Content/ loads too.
                string root = Path.Combine(System.AppContext.BaseDirectory, "Content");
                // Covers assets that no loader above asks for.
                foreach (string file in Directory.GetFiles(root, "*.xnb", SearchOption.AllDirectories))
                {
                    string asset = Path.GetRelativePath(System.AppContext.BaseDirectory, file);
                    // ContentManager takes asset names without the extension, so
                    // "Content/Fonts/Menu.xnb" becomes "Content/Fonts/Menu". Load<object> accepts
                    // whatever type the file holds.
                    MiGMadnessGame.ContentManager.Load<object>(asset.Substring(0, asset.Length - 4));
                }
            });
        }
    }
}
