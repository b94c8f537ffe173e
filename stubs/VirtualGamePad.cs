// Stand-in for the Xbox 360 controller, which these machines do not have. When SDL finds no
// controller, this attaches an SDL2 virtual game controller (MonoGame then sees PlayerIndex.One
// connected) and sets it from the keyboard on each Update. It uses none of the keys the game reads
// itself (arrows, Enter, Space, LeftControl, Escape, P, R).
//
//   A, B, X, Y   buttons A, B, X, Y        I / K / J / L   left stick up / down / left / right
//   S            Start                     T / G / F / H   right stick up / down / left / right
//   Backspace    Back                      Q / E           left / right trigger
//   F12          unplugs the controller; F12 again plugs it back in
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MechFish
{
    public class VirtualGamePad : GameComponent
    {
        [StructLayout(LayoutKind.Sequential)]
        struct SDL_VirtualJoystickDesc
        {
            public ushort version, type, naxes, nbuttons, nhats, vendor_id, product_id, padding;
            public uint button_mask, axis_mask;
            public IntPtr name, userdata, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLED, SendEffect;
        }

        const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] static extern int SDL_NumJoysticks();
        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtualEx(ref SDL_VirtualJoystickDesc desc);
        [DllImport(SDL)] static extern int SDL_JoystickDetachVirtual(int device_index);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int device_index);
        [DllImport(SDL)] static extern void SDL_JoystickClose(IntPtr joystick);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        // SDL's game controller order: A, B, X, Y, Back, Guide, Start
        static readonly Keys[] buttonKeys = { Keys.A, Keys.B, Keys.X, Keys.Y, Keys.Back, Keys.None, Keys.S };

        // Keys the test holds down, as if they were pressed on the keyboard
        public List<Keys> Held = new List<Keys>();

        int deviceIndex = -1;
        IntPtr joystick = IntPtr.Zero;
        bool f12WasDown;

        public VirtualGamePad(Game game)
            : base(game)
        {
            if (SDL_NumJoysticks() == 0)
                Plug();
        }

        void Plug()
        {
            SDL_VirtualJoystickDesc desc = new SDL_VirtualJoystickDesc();
            desc.version = 1;
            desc.type = 1; // SDL_JOYSTICK_TYPE_GAMECONTROLLER
            desc.naxes = 6;
            desc.nbuttons = 15;
            desc.button_mask = 0x7FFF;
            desc.axis_mask = 0x3F;
            desc.name = Marshal.StringToHGlobalAnsi("MechFish virtual controller");
            deviceIndex = SDL_JoystickAttachVirtualEx(ref desc);
            joystick = SDL_JoystickOpen(deviceIndex);
        }

        void Unplug()
        {
            SDL_JoystickClose(joystick);
            SDL_JoystickDetachVirtual(deviceIndex);
            joystick = IntPtr.Zero;
        }

        bool Down(KeyboardState keys, Keys key)
        {
            return keys.IsKeyDown(key) || Held.Contains(key);
        }

        short Axis(KeyboardState keys, Keys minus, Keys plus)
        {
            // This gives only -32767, 0 or 32767 (full tilt or rest), where a real stick also
            // reports values in between.
            return (short)((Down(keys, plus) ? 32767 : 0) - (Down(keys, minus) ? 32767 : 0));
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();

            bool f12 = Down(keys, Keys.F12);
            if (f12 && !f12WasDown)
            {
                if (joystick == IntPtr.Zero)
                    Plug();
                else
                    Unplug();
            }
            f12WasDown = f12;

            if (joystick != IntPtr.Zero)
            {
                // Buttons 7 to 14 (stick clicks, shoulders, D-pad) are never set and Guide is
                // never pressed, so they stay up, unlike on a real controller.
                for (int b = 0; b < buttonKeys.Length; b++)
                    SDL_JoystickSetVirtualButton(joystick, b, (byte)(buttonKeys[b] != Keys.None && Down(keys, buttonKeys[b]) ? 1 : 0));
                SDL_JoystickSetVirtualAxis(joystick, 0, Axis(keys, Keys.J, Keys.L));
                SDL_JoystickSetVirtualAxis(joystick, 1, Axis(keys, Keys.I, Keys.K));
                SDL_JoystickSetVirtualAxis(joystick, 2, Axis(keys, Keys.F, Keys.H));
                SDL_JoystickSetVirtualAxis(joystick, 3, Axis(keys, Keys.T, Keys.G));
                SDL_JoystickSetVirtualAxis(joystick, 4, (short)(Down(keys, Keys.Q) ? 32767 : 0));
                SDL_JoystickSetVirtualAxis(joystick, 5, (short)(Down(keys, Keys.E) ? 32767 : 0));
            }

            base.Update(gameTime);
        }
    }
}
