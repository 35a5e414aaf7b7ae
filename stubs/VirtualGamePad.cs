// Stand-in for the gamepad this machine lacks: one SDL virtual game controller. With no pad
// connected the game never leaves "Press Start"; with this one attached, its keyboard controls
// work. Buttons are numbered in SDL's game-controller order (0 A, 1 B, 2 X, 3 Y, 4 Back, 6 Start,
// 9 and 10 the shoulders, 11-14 the d-pad up, down, left, right).
using System;
using System.Runtime.InteropServices;

namespace FendaLin
{
    static class VirtualGamePad
    {
        const string Sdl = "libSDL2-2.0.so.0";
        const int GameControllerType = 1;
        static IntPtr joystick = IntPtr.Zero;

        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        /// Attaches the controller once; SDL must be up, which it is once the Game is constructed.
        public static void Attach()
        {
            if (joystick != IntPtr.Zero) return;
            int index = SDL_JoystickAttachVirtual(GameControllerType, 6, 15, 1);
            if (index < 0) return;
            joystick = SDL_JoystickOpen(index);
            // The triggers (axes 4 and 5) rest at the bottom of their range; at 0 they read half pressed.
            SDL_JoystickSetVirtualAxis(joystick, 4, short.MinValue);
            SDL_JoystickSetVirtualAxis(joystick, 5, short.MinValue);
        }

        public static void SetButton(int button, bool down)
        {
            SDL_JoystickSetVirtualButton(joystick, button, (byte)(down ? 1 : 0));
        }
    }
}
