// Stand-in for the Xbox 360 controller: these machines have none, so SDL attaches a virtual game
// controller in the game's own process, and MonoGame's GamePad.GetState reads it as a real pad.
using System;
using System.Runtime.InteropServices;

namespace Platformer.Stubs
{
    public class VirtualPad
    {
        // SDL's game controller order, used as the virtual device's button and axis indices.
        static readonly string[] buttons = { "A", "B", "X", "Y", "Back", "Guide", "Start", "LeftStick", "RightStick",
            "LeftShoulder", "RightShoulder", "DPadUp", "DPadDown", "DPadLeft", "DPadRight" };
        static readonly string[] axes = { "LeftX", "LeftY", "RightX", "RightY", "LeftTrigger", "RightTrigger" };

        const string sdl = "libSDL2-2.0.so.0";
        [DllImport(sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(sdl)] static extern void SDL_JoystickUpdate();

        IntPtr joystick;

        /// <summary>
        /// Attach only after the Game is constructed, since that is when SDL starts.
        /// </summary>
        public VirtualPad()
        {
            joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, axes.Length, buttons.Length, 0));
        }

        /// <summary>
        /// A button is down for any value but 0; a stick or trigger takes -1 to 1, with Y up as
        /// GamePadState reports it.
        /// </summary>
        public void Set(string control, float value)
        {
            int button = Array.IndexOf(buttons, control);
            int axis = Array.IndexOf(axes, control);
            if (button >= 0)
                SDL_JoystickSetVirtualButton(joystick, button, (byte)(value != 0 ? 1 : 0));
            else if (axis >= 0)
                // SDL's Y axes grow downward.
                SDL_JoystickSetVirtualAxis(joystick, axis, (short)Math.Clamp((control.EndsWith("Y") ? -value : value) * 32767, -32768, 32767));
            else
                throw new ArgumentException("Unknown control " + control);

            // The pad's state is taken over at once, not at the next event loop, so a press
            // between two loops of a slow frame is not lost.
            SDL_JoystickUpdate();
        }
    }
}
