/*
 * Before the graphics device is created, this picks a multisample count the display can actually
 * open. It tries the requested count on a hidden one-pixel OpenGL window and halves it after each
 * failure. The working count, or zero, is written back into the presentation parameters. The SDL
 * GL attributes are set before each window creation, because SDL reads them when the window is
 * made.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MiGMadness
{
    /// <summary>
    /// Derived GraphicsDeviceManager subclass that uses Legends specific device selection criteria
    /// </summary>
    public class LegendsGraphicsDeviceManager : GraphicsDeviceManager
    {
        private const string Sdl = "libSDL2-2.0.so.0";
        private const int SDL_GL_MULTISAMPLEBUFFERS = 13;
        private const int SDL_GL_MULTISAMPLESAMPLES = 14;
        private const uint SDL_WINDOW_OPENGL = 0x2;
        private const uint SDL_WINDOW_HIDDEN = 0x8;

        [DllImport(Sdl)]
        private static extern int SDL_GL_SetAttribute(int attribute, int value);

        [DllImport(Sdl)]
        private static extern IntPtr SDL_CreateWindow(string title, int x, int y, int w, int h, uint flags);

        [DllImport(Sdl)]
        private static extern void SDL_DestroyWindow(IntPtr window);

        #region Constructors

        public LegendsGraphicsDeviceManager(Game game)
            : base(game)
        {
            // Because the handler runs while device settings are prepared, the chosen count
            // applies to the device about to be created.
            PreparingDeviceSettings += SelectMultiSampleCount;
        }

        #endregion

        /// <summary>
        /// Multisampling is a preference: the count asked for is halved until the display can open
        /// a window with it, down to none at all.
        /// </summary>
        private void SelectMultiSampleCount(object sender, PreparingDeviceSettingsEventArgs e)
        {
            PresentationParameters parameters = e.GraphicsDeviceInformation.PresentationParameters;
            int count = parameters.MultiSampleCount;
            while (count > 0)
            {
                SDL_GL_SetAttribute(SDL_GL_MULTISAMPLEBUFFERS, 1);
                SDL_GL_SetAttribute(SDL_GL_MULTISAMPLESAMPLES, count);
                // The window only tests the attributes; a successful one is destroyed at once.
                IntPtr window = SDL_CreateWindow("", 0, 0, 1, 1, SDL_WINDOW_OPENGL | SDL_WINDOW_HIDDEN);
                if (window != IntPtr.Zero)
                {
                    SDL_DestroyWindow(window);
                    break;
                }
                // Integer halving means a request of 8 tries 8, 4, 2 and 1, and a request of 6
                // tries 6, 3 and 1, before ending at 0.
                count /= 2;
            }
            // A count of zero turns multisampling off, so later windows do not keep the last
            // failed sample values.
            if (count == 0)
            {
                SDL_GL_SetAttribute(SDL_GL_MULTISAMPLEBUFFERS, 0);
                SDL_GL_SetAttribute(SDL_GL_MULTISAMPLESAMPLES, 0);
            }
            parameters.MultiSampleCount = count;
        }
    }
}
