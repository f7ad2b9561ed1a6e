// Stand-in for the XNA Framework 3.1 input (keyboard and game pads), fed from standard input:
// a line a press, the names to hold as the code writes them (Keys.Enter, Buttons.A), then optionally
// how many frames to hold them (default 1). Each press is followed by a frame with nothing held.
// Only the pad of PlayerIndex.One is connected. Tests feed the same queue with InputQueue.Enqueue.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        /// <summary>
        /// Values run 0, 1, 2 in order here, unlike XNA, whose Keys values are the virtual-key
        /// codes, so a Keys cast to int gives other numbers.
        /// </summary>
        None, Back, Tab, Enter, Escape, Space, Left, Up, Right, Down,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32,
        A = 4096, B = 8192, X = 16384, Y = 32768,
        /// <summary>
        /// The shoulders, stick clicks, big button and right thumbstick are missing here, and the
        /// trigger and left thumbstick flags have other values than in XNA.
        /// </summary>
        LeftTrigger = 1 << 16, RightTrigger = 1 << 17,
        LeftThumbstickUp = 1 << 18, LeftThumbstickDown = 1 << 19, LeftThumbstickLeft = 1 << 20, LeftThumbstickRight = 1 << 21
    }

    public static class InputQueue
    {
        class Press
        {
            public HashSet<Keys> Keys = new HashSet<Keys>();
            public Buttons Buttons;
            public int Frames = 1;
        }

        static readonly ConcurrentQueue<Press> queue = new ConcurrentQueue<Press>();
        static Press current = new Press { Frames = 0 };
        static bool releaseFrame;

        internal static HashSet<Keys> HeldKeys = new HashSet<Keys>();
        internal static Buttons HeldButtons;

        /// <summary>Queues one line of input: names to hold, then optionally the number of frames.</summary>
        public static void Enqueue(string line)
        {
            Press press = new Press();
            foreach (string word in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Keys key;
                Buttons button;
                int frames;
                if (word.StartsWith("Keys.") && Enum.TryParse(word.Substring(5), out key))
                    press.Keys.Add(key);
                else if (word.StartsWith("Buttons.") && Enum.TryParse(word.Substring(8), out button))
                    press.Buttons |= button;
                else if (int.TryParse(word, out frames) && frames > 0)
                    press.Frames = frames;
                else
                    Console.Error.WriteLine("input: unknown name " + word);
            }
            queue.Enqueue(press);
        }

        /// <summary>True while presses are queued or held.</summary>
        public static bool Pending { get { return !queue.IsEmpty || current.Frames > 0 || releaseFrame; } }

        public static void Clear()
        {
            Press p;
            while (queue.TryDequeue(out p)) { }
            current = new Press { Frames = 0 };
            releaseFrame = false;
            HeldKeys = new HashSet<Keys>();
            HeldButtons = 0;
        }

        internal static void ReadStandardInput()
        {
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    Enqueue(line);
            });
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>Called by the game loop at the start of each frame.</summary>
        internal static void NextFrame()
        {
            if (current.Frames == 0)
            {
                Press next;
                if (releaseFrame || !queue.TryDequeue(out next))
                {
                    releaseFrame = false;
                    HeldKeys = new HashSet<Keys>();
                    HeldButtons = 0;
                    return;
                }
                current = next;
            }
            current.Frames--;
            HeldKeys = current.Keys;
            HeldButtons = current.Buttons;
            releaseFrame = current.Frames == 0;
        }
    }

    public struct KeyboardState
    {
        readonly HashSet<Keys> keys;

        internal KeyboardState(HashSet<Keys> keys) { this.keys = keys; }

        public bool IsKeyDown(Keys key) { return keys != null && keys.Contains(key); }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    public static class Keyboard
    {
        public static KeyboardState GetState() { return new KeyboardState(InputQueue.HeldKeys); }
        /// <summary>
        /// The player index is ignored, so every player gets the same held keys, unlike XNA, which
        /// reads that player's chatpad.
        /// </summary>
        public static KeyboardState GetState(PlayerIndex playerIndex) { return GetState(); }
    }

    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks(Vector2 left) { Left = left; }
        public Vector2 Left { get; private set; }
    }

    public struct GamePadState
    {
        readonly Buttons held;

        internal GamePadState(bool connected, Buttons held)
        {
            IsConnected = connected;
            this.held = held;
        }

        public bool IsConnected { get; private set; }
        public bool IsButtonDown(Buttons button) { return (held & button) == button && button != 0; }
        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }

        /// <summary>
        /// Each axis is only -1, 0 or 1, built from the held flags, unlike XNA's analog sticks, and
        /// there is no right stick.
        /// </summary>
        public GamePadThumbSticks ThumbSticks
        {
            get
            {
                Vector2 left = Vector2.Zero;
                if ((held & Buttons.LeftThumbstickRight) != 0) left.X += 1;
                if ((held & Buttons.LeftThumbstickLeft) != 0) left.X -= 1;
                if ((held & Buttons.LeftThumbstickUp) != 0) left.Y += 1;
                if ((held & Buttons.LeftThumbstickDown) != 0) left.Y -= 1;
                return new GamePadThumbSticks(left);
            }
        }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return playerIndex == PlayerIndex.One ? new GamePadState(true, InputQueue.HeldButtons) : new GamePadState(false, 0);
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            // No motor runs here; only the return value is imitated.
            return playerIndex == PlayerIndex.One;
        }
    }
}
