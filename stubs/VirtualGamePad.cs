// Stand-in for the Xbox 360 controller, which these machines lack.
// A virtual game controller is attached to SDL2 inside this process (SDL_JoystickAttachVirtual,
// type game controller, 6 axes, 15 buttons, 0 hats) and driven with SDL_JoystickSetVirtualButton
// and SDL_JoystickSetVirtualAxis. The calls go to the very libSDL2 that MonoGame loaded (found in
// /proc/self/maps), after MonoGame initialised it, so MonoGame's GamePad opens the pad on its
// SDL_CONTROLLERDEVICEADDED event and reports it as GamePad.GetState(PlayerIndex.One).
// The StartupHook class below lets a person drive an unmodified program: DOTNET_STARTUP_HOOKS=
// <path>/Stubs.dll and XNA_VIRTUAL_PAD=<FIFO or file> with one XNA Buttons name per line.

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Stubs
{
    /// <summary>A virtual Xbox 360 controller seen by MonoGame's GamePad as PlayerIndex.One.</summary>
    public static unsafe class VirtualGamePad
    {
        const uint SdlInitJoystick = 0x200, SdlInitGameController = 0x2000;
        const int LeftX = 0, LeftY = 1, RightX = 2, RightY = 3, LeftTriggerAxis = 4, RightTriggerAxis = 5;

        static readonly object gate = new object();
        static IntPtr joystick;
        static delegate* unmanaged[Cdecl]<int, int, int, int, int> attachVirtual;
        static delegate* unmanaged[Cdecl]<int, IntPtr> open;
        static delegate* unmanaged[Cdecl]<IntPtr, int, byte, int> setVirtualButton;
        static delegate* unmanaged[Cdecl]<IntPtr, int, short, int> setVirtualAxis;
        static delegate* unmanaged[Cdecl]<IntPtr> getError;
        static delegate* unmanaged[Cdecl]<IntPtr, int, byte> getButton;
        static delegate* unmanaged[Cdecl]<IntPtr, int, short> getAxis;
        static delegate* unmanaged[Cdecl]<void> joystickUpdate;
        static int lastButton = -1, lastAxis = -1;
        static short lastValue;

        public static bool IsAttached
        {
            get { return joystick != IntPtr.Zero; }
        }

        /// <summary>
        /// Attaches and opens the virtual controller (once). MonoGame sees it, and every later
        /// change, only when it pumps SDL events: in each pass of Game.Run's loop and when the game
        /// initialises (Tick and later RunOneFrame calls do not pump). Throws if SDL is not loaded
        /// and initialised, that is before a MonoGame Game has been constructed.
        /// </summary>
        public static void Attach()
        {
            lock (gate)
            {
                if (joystick != IntPtr.Zero)
                {
                    return;
                }
                if (!IsSdlReady())
                {
                    throw new InvalidOperationException(
                        "SDL2 is not loaded or its joystick subsystem is not initialised: construct the MonoGame Game first.");
                }
                int index = attachVirtual(1 /* SDL_JOYSTICK_TYPE_GAMECONTROLLER */, 6, 15, 0);
                if (index < 0)
                {
                    throw new InvalidOperationException("SDL_JoystickAttachVirtual failed: " + SdlError());
                }
                IntPtr opened = open(index);
                if (opened == IntPtr.Zero)
                {
                    throw new InvalidOperationException("SDL_JoystickOpen failed: " + SdlError());
                }
                joystick = opened;
            }
        }

        public static void Press(Buttons b)
        {
            SetButton(b, true);
        }

        public static void Release(Buttons b)
        {
            SetButton(b, false);
        }

        /// <summary>Sets every button named in <paramref name="b"/> (flags may be combined).</summary>
        public static void SetButton(Buttons b, bool down)
        {
            lock (gate)
            {
                for (uint bits = (uint)b; bits != 0; bits &= bits - 1)
                {
                    SetOne((Buttons)(bits & (~bits + 1)), down);
                }
            }
        }

        /// <summary>Sets the left trigger, 0 (released) to 1 (fully pressed).</summary>
        public static void SetLeftTrigger(float value)
        {
            Axis(LeftTriggerAxis, Trigger(value));
        }

        public static void SetRightTrigger(float value)
        {
            Axis(RightTriggerAxis, Trigger(value));
        }

        /// <summary>Sets the left stick, XNA style: each component -1..1, Y up.</summary>
        public static void SetLeftStick(Vector2 value)
        {
            lock (gate)
            {
                Axis(LeftX, Stick(value.X));
                Axis(LeftY, Stick(-value.Y));
            }
        }

        public static void SetRightStick(Vector2 value)
        {
            lock (gate)
            {
                Axis(RightX, Stick(value.X));
                Axis(RightY, Stick(-value.Y));
            }
        }

        public static void ReleaseAll()
        {
            lock (gate)
            {
                for (int i = 0; i < 15; i++)
                {
                    Button(i, false);
                }
                SetLeftStick(Vector2.Zero);
                SetRightStick(Vector2.Zero);
                SetLeftTrigger(0);
                SetRightTrigger(0);
            }
        }

        static void SetOne(Buttons b, bool down)
        {
            short full = down ? short.MaxValue : (short)0;
            switch (b)
            {
                case Buttons.A: Button(0, down); break;
                case Buttons.B: Button(1, down); break;
                case Buttons.X: Button(2, down); break;
                case Buttons.Y: Button(3, down); break;
                case Buttons.Back: Button(4, down); break;
                case Buttons.BigButton: Button(5, down); break;
                case Buttons.Start: Button(6, down); break;
                case Buttons.LeftStick: Button(7, down); break;
                case Buttons.RightStick: Button(8, down); break;
                case Buttons.LeftShoulder: Button(9, down); break;
                case Buttons.RightShoulder: Button(10, down); break;
                case Buttons.DPadUp: Button(11, down); break;
                case Buttons.DPadDown: Button(12, down); break;
                case Buttons.DPadLeft: Button(13, down); break;
                case Buttons.DPadRight: Button(14, down); break;
                case Buttons.LeftTrigger: SetLeftTrigger(down ? 1 : 0); break;
                case Buttons.RightTrigger: SetRightTrigger(down ? 1 : 0); break;
                // SDL's Y axes point down.
                case Buttons.LeftThumbstickLeft: Axis(LeftX, (short)-full); break;
                case Buttons.LeftThumbstickRight: Axis(LeftX, full); break;
                case Buttons.LeftThumbstickUp: Axis(LeftY, (short)-full); break;
                case Buttons.LeftThumbstickDown: Axis(LeftY, full); break;
                case Buttons.RightThumbstickLeft: Axis(RightX, (short)-full); break;
                case Buttons.RightThumbstickRight: Axis(RightX, full); break;
                case Buttons.RightThumbstickUp: Axis(RightY, (short)-full); break;
                case Buttons.RightThumbstickDown: Axis(RightY, full); break;
                default: throw new ArgumentException("Not an XNA game pad button: " + b, nameof(b));
            }
        }

        static short Stick(float value)
        {
            return (short)MathF.Round(Math.Clamp(value, -1f, 1f) * short.MaxValue);
        }

        // SDL maps a virtual controller's trigger axis over its whole range: -32768 is released.
        static short Trigger(float value)
        {
            return (short)MathF.Round(short.MinValue + Math.Clamp(value, 0f, 1f) * ushort.MaxValue);
        }

        static void Button(int index, bool down)
        {
            lock (gate)
            {
                Check(joystick == IntPtr.Zero || setVirtualButton(joystick, index, down ? (byte)1 : (byte)0) < 0);
                lastButton = index;
                lastAxis = -1;
                lastValue = down ? (short)1 : (short)0;
            }
        }

        static void Axis(int index, short value)
        {
            lock (gate)
            {
                Check(joystick == IntPtr.Zero || setVirtualAxis(joystick, index, value) < 0);
                lastAxis = index;
                lastButton = -1;
                lastValue = value;
            }
        }

        /// <summary>
        /// Hands the changes so far to SDL at once (SDL_JoystickUpdate), so the next
        /// GamePad.GetState reads them without waiting for the next event pump. Call it on the
        /// thread that runs the game.
        /// </summary>
        public static void Apply()
        {
            joystickUpdate();
        }

        /// <summary>
        /// Waits until the program's SDL has taken in the last change, at its next event pump,
        /// so that a press lasts at least one frame however slowly the frames come.
        /// </summary>
        public static bool WaitUntilSeen(int timeoutMilliseconds)
        {
            for (int waited = 0; waited < timeoutMilliseconds; waited += 5)
            {
                lock (gate)
                {
                    if ((lastButton >= 0 && getButton(joystick, lastButton) == lastValue) ||
                        (lastAxis >= 0 && getAxis(joystick, lastAxis) == lastValue))
                    {
                        return true;
                    }
                }
                Thread.Sleep(5);
            }
            return false;
        }

        static void Check(bool failed)
        {
            if (!failed)
            {
                return;
            }
            throw new InvalidOperationException(joystick == IntPtr.Zero
                ? "VirtualGamePad.Attach() has not been called."
                : "SDL virtual joystick call failed: " + SdlError());
        }

        static string SdlError()
        {
            return Marshal.PtrToStringUTF8(getError());
        }

        /// <summary>
        /// True once a libSDL2 is mapped into this process with its joystick and game controller
        /// subsystems initialised; binds the functions of that copy. Never loads SDL itself.
        /// </summary>
        internal static bool IsSdlReady()
        {
            lock (gate)
            {
                if (attachVirtual != null)
                {
                    return true;
                }
                foreach (string line in File.ReadAllLines("/proc/self/maps"))
                {
                    int slash = line.IndexOf('/');
                    if (slash < 0 || !Path.GetFileName(line).StartsWith("libSDL2-2.0.so", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    // Loading a mapped path only adds a reference to the copy already there.
                    IntPtr library = NativeLibrary.Load(line.Substring(slash));
                    var wasInit = (delegate* unmanaged[Cdecl]<uint, uint>)NativeLibrary.GetExport(library, "SDL_WasInit");
                    uint both = SdlInitJoystick | SdlInitGameController;
                    if (wasInit(both) == both)
                    {
                        attachVirtual = (delegate* unmanaged[Cdecl]<int, int, int, int, int>)NativeLibrary.GetExport(library, "SDL_JoystickAttachVirtual");
                        open = (delegate* unmanaged[Cdecl]<int, IntPtr>)NativeLibrary.GetExport(library, "SDL_JoystickOpen");
                        setVirtualButton = (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)NativeLibrary.GetExport(library, "SDL_JoystickSetVirtualButton");
                        setVirtualAxis = (delegate* unmanaged[Cdecl]<IntPtr, int, short, int>)NativeLibrary.GetExport(library, "SDL_JoystickSetVirtualAxis");
                        getError = (delegate* unmanaged[Cdecl]<IntPtr>)NativeLibrary.GetExport(library, "SDL_GetError");
                        getButton = (delegate* unmanaged[Cdecl]<IntPtr, int, byte>)NativeLibrary.GetExport(library, "SDL_JoystickGetButton");
                        getAxis = (delegate* unmanaged[Cdecl]<IntPtr, int, short>)NativeLibrary.GetExport(library, "SDL_JoystickGetAxis");
                        joystickUpdate = (delegate* unmanaged[Cdecl]<void>)NativeLibrary.GetExport(library, "SDL_JoystickUpdate");
                        return true;
                    }
                }
                return false;
            }
        }
    }
}

/// <summary>
/// .NET startup hook (DOTNET_STARTUP_HOOKS=path/to/Stubs.dll): when XNA_VIRTUAL_PAD names a FIFO
/// or a file, waits for MonoGame to initialise SDL, attaches the virtual pad and presses the
/// buttons named there, one per line (e.g. "A", "Start", "DPadDown", "LeftThumbstickUp"), or
/// waits on a "wait N" line (milliseconds).
/// </summary>
internal class StartupHook
{
    public static void Initialize()
    {
        string path = Environment.GetEnvironmentVariable("XNA_VIRTUAL_PAD");
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        new Thread(() => Run(path)) { IsBackground = true, Name = "XNA_VIRTUAL_PAD" }.Start();
    }

    static void Run(string path)
    {
        try
        {
            while (!Stubs.VirtualGamePad.IsSdlReady())
            {
                Thread.Sleep(100);
            }
            Stubs.VirtualGamePad.Attach();
            while (true)
            {
                // A FIFO is opened for writing too, so it never reaches its end between writers
                // and no line written in that gap is lost.
                using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite)))
                {
                    bool isFile = reader.BaseStream.CanSeek;
                    while (true)
                    {
                        string line = reader.ReadLine();
                        if (line != null)
                        {
                            Perform(line.Trim());
                        }
                        else if (isFile)
                        {
                            Thread.Sleep(100);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("XNA_VIRTUAL_PAD: " + e.Message);
        }
    }

    static void Perform(string line)
    {
        if (line.Length == 0)
        {
            return;
        }
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0].Equals("wait", StringComparison.OrdinalIgnoreCase)
            && int.TryParse(words[1], out int milliseconds))
        {
            Thread.Sleep(milliseconds);
            return;
        }
        if (!char.IsLetter(line[0]) || !Enum.TryParse(line, true, out Buttons button))
        {
            Console.Error.WriteLine("XNA_VIRTUAL_PAD: unknown button '" + line + "' skipped");
            return;
        }
        Stubs.VirtualGamePad.Press(button);
        Stubs.VirtualGamePad.WaitUntilSeen(5000);
        Thread.Sleep(150);
        Stubs.VirtualGamePad.Release(button);
        Stubs.VirtualGamePad.WaitUntilSeen(5000);
        Thread.Sleep(150);
    }
}
