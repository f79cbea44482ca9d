// Stand-in for SharpDX.DirectInput's keyboard: Windows Forms keys become keys of the same name.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SharpDX.DirectInput
{
    /// <summary>
    /// Only a small set of keys, numbered from zero, unlike SharpDX, whose Key enum covers the
    /// whole keyboard with DirectInput scan-code values.
    /// </summary>
    public enum Key
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Escape, Tab, Space, Return, Back, Insert, Delete, Home, End, PageUp, PageDown,
        Up, Down, Left, Right
    }

    public class KeyboardState
    {
        public KeyboardState(List<Key> pressedKeys)
        {
            PressedKeys = pressedKeys;
        }

        /// <summary>
        /// The pressed keys in the order they were pressed.
        /// </summary>
        public List<Key> PressedKeys { get; private set; }
    }

    public class Keyboard : Device<KeyboardState>
    {
        private readonly List<Key> pressed = new List<Key>();

        public Keyboard(DirectInput directInput)
            : base(directInput)
        {
        }

        /// <summary>
        /// Keys are seen only through this control's key events, unlike SharpDX, which reads the
        /// keyboard device itself.
        /// </summary>
        protected override void Attach(Control control)
        {
            control.KeyDown += (sender, e) =>
            {
                Key key;
                if (TryGetKey(e.KeyCode, out key))
                    Change(() =>
                    {
                        if (pressed.Contains(key))
                            return false;

                        pressed.Add(key);
                        return true;
                    });
            };
            control.KeyUp += (sender, e) =>
            {
                Key key;
                if (TryGetKey(e.KeyCode, out key))
                    Change(() => pressed.Remove(key));
            };
        }

        public override KeyboardState GetCurrentState()
        {
            lock (Locker)
                return new KeyboardState(new List<Key>(pressed));
        }

        private static bool TryGetKey(Keys keyCode, out Key key)
        {
            string name = keyCode.ToString();
            bool known = Enum.IsDefined(typeof(Key), name);
            key = known ? (Key)Enum.Parse(typeof(Key), name) : default(Key);
            return known;
        }
    }
}
