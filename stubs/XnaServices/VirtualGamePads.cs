// Stand-in for the Xbox 360 controllers that every playing slot needs: these machines have none. The
// environment variable VIRTUAL_GAMEPADS, when set to a count from 1 to 4, attaches that many virtual
// game controllers at start through SDL2, the library MonoGame already has loaded, so MonoGame reports
// them connected; the keyboard keeps driving players one and two. Off unless set.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Input
{
    public static class VirtualGamePads
    {
        private const string Sdl = "libSDL2-2.0.so.0";
        private const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;
        private const int Axes = 6;
        private const int Buttons = 15;
        private const int TriggerAxisLeft = 4;
        private const int TriggerAxisRight = 5;
        private const short AxisMinimum = -32768;

        [DllImport(Sdl)]
        private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(Sdl)]
        private static extern int SDL_JoystickDetachVirtual(int deviceIndex);

        [DllImport(Sdl)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        /// <summary>
        /// Call once SDL is running, that is after the Game is constructed.
        /// </summary>
        public static void AttachFromEnvironment()
        {
            int count;
            if (!int.TryParse(Environment.GetEnvironmentVariable("VIRTUAL_GAMEPADS"), out count))
            {
                return;
            }

            count = Math.Min(count, 4);
            for (int i = 0; i < count; i++)
            {
                Attach();
            }
        }

        /// <summary>
        /// Plugs in one pad, with its sticks centred, buttons up and triggers released, and returns
        /// its SDL device index.
        /// </summary>
        public static int Attach()
        {
            int deviceIndex = SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, Axes, Buttons, 0);
            if (deviceIndex < 0)
            {
                throw new InvalidOperationException("SDL could not attach a virtual game controller.");
            }

            // A released trigger is the bottom of its axis, not its middle.
            IntPtr joystick = SDL_JoystickOpen(deviceIndex);
            SDL_JoystickSetVirtualAxis(joystick, TriggerAxisLeft, AxisMinimum);
            SDL_JoystickSetVirtualAxis(joystick, TriggerAxisRight, AxisMinimum);
            return deviceIndex;
        }

        /// <summary>
        /// Unplugs the pad at that SDL device index.
        /// </summary>
        public static void Detach(int deviceIndex)
        {
            SDL_JoystickDetachVirtual(deviceIndex);
        }
    }
}
