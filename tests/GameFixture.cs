using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MiGMadness.GameStateManagement;
using Xunit;

namespace MiGMadness.Tests
{
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// The one MiGMadnessGame a process can hold, started on a thread of its own (its GL context
    /// lives there) with its saves in a temporary folder and two virtual pads. Tests step it frame
    /// by frame and press keys as a player would.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private readonly MethodInfo _pumpEvents;
        private readonly object _platform;
        private readonly List<Keys> _keysDown;

        public GameFixture()
        {
            SaveRoot = Path.Combine(Path.GetTempPath(), "MiGMadnessTests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SAVE_DEVICE_ROOT", SaveRoot);
            Environment.SetEnvironmentVariable("VIRTUAL_GAMEPADS", "2");

            _thread = new Thread(() =>
            {
                foreach (Action action in _work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            _thread.Start();

            Invoke(() =>
            {
                Game = MiGMadnessGame.Instance;
                Game.RunOneFrame();
                FirstScreens = MiGMadnessGame.ScreenManager.GetScreens().Select(screen => screen.GetType()).ToArray();
                // Exit is recorded, not carried out, so the one game lasts every test.
                Game.Exiting += (sender, e) =>
                {
                    ExitRequests++;
                    e.Cancel = true;
                };
            });

            // MonoGame reads SDL's events in its own run loop, which stepping frame by frame skips,
            // and keeps the keys held down in one list.
            _platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            _pumpEvents = _platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            _keysDown = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public MiGMadnessGame Game { get; private set; }

        public string SaveRoot { get; private set; }

        /// <summary>
        /// The screens the game opened itself at start.
        /// </summary>
        public Type[] FirstScreens { get; private set; }

        public int ExitRequests { get; private set; }

        public void Invoke(Action action)
        {
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (failure != null)
            {
                throw new Exception("Failed on the game's thread", failure);
            }
        }

        public void Step(int frames = 1)
        {
            Invoke(() =>
            {
                for (int i = 0; i < frames; i++)
                {
                    _pumpEvents.Invoke(_platform, null);
                    Game.RunOneFrame();
                }
            });
        }

        /// <summary>
        /// Holds the key for one frame, then lets it go.
        /// </summary>
        public void Press(Keys key, int framesAfter = 2)
        {
            _keysDown.Add(key);
            Step();
            _keysDown.Remove(key);
            Step(framesAfter);
        }

        public GameScreen[] Screens
        {
            get { return MiGMadnessGame.ScreenManager.GetScreens(); }
        }

        public GameScreen Top
        {
            get { return Screens.Last(); }
        }

        /// <summary>
        /// Steps until the condition holds, failing after the given number of frames.
        /// </summary>
        public void StepUntil(Func<bool> condition, int maxFrames = 1200)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return;
                }
                Step();
            }
            Assert.Fail("The game did not get there in " + maxFrames + " frames; screens: "
                + string.Join(", ", Screens.Select(screen => screen.GetType().Name + " " + screen.ScreenState)));
        }

        /// <summary>
        /// Gets past the logo and title if they are still up, or backs out to the main menu.
        /// </summary>
        public void ToMainMenu()
        {
            for (int i = 0; i < 3000; i++)
            {
                GameScreen top = Top;
                if (top.ScreenState != ScreenState.Active || top is Screens.SplashScreenBionic || top is Screens.ProgressScreen)
                {
                    Step();
                }
                else if (top is Screens.MainMenuScreen)
                {
                    return;
                }
                else
                {
                    Press(top is Screens.SplashScreen ? Keys.Enter : Keys.Escape);
                }
            }
            Assert.Fail("The main menu did not come up; top screen: " + Top.GetType().Name);
        }

        /// <summary>
        /// Moves down the main menu to the entry and selects it.
        /// </summary>
        public void ChooseFromMainMenu(int entry)
        {
            ToMainMenu();
            for (int i = 0; i < 10 && ((Screens.MenuScreen)Top).SelectedEntry != entry; i++)
            {
                Press(Keys.Down, 1);
            }
            Press(Keys.Enter, 30);
        }

        /// <summary>
        /// A screen's private state, for what it shows but does not expose.
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public void Dispose()
        {
            _work.CompleteAdding();
            _thread.Join();
            if (Directory.Exists(SaveRoot))
            {
                Directory.Delete(SaveRoot, true);
            }
        }
    }
}
