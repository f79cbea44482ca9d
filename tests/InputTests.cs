/*
 * Drives the keyboard and mouse devices with real X events sent by the xdotool command at a shown
 * form, and checks what registered listeners receive. Listener collects each delivered state under
 * a lock, so the test thread can read copies while the capture thread adds. SlowListener holds up
 * the first delivery so that a registration can land mid-delivery. KeyCountFilter turns keyboard
 * states into counts of pressed keys for its own listeners. Each test initializes a device with
 * the form, registers listeners, begins capture, sends events one action at a time with a pump in
 * between, and ends capture.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GameUtils.Input;
using GameUtils.Input.DefaultDevices;
using SharpDX.DirectInput;
using Xunit;
using Keyboard = GameUtils.Input.DefaultDevices.Keyboard;
using KeyboardState = GameUtils.Input.DefaultDevices.KeyboardState;
using Mouse = GameUtils.Input.DefaultDevices.Mouse;
using MouseButtons = GameUtils.Input.DefaultDevices.MouseButtons;
using MouseState = GameUtils.Input.DefaultDevices.MouseState;

namespace GameUtils.Tests
{
    public class InputTests
    {
        private sealed class Listener<T> : IInputListener<T>
        {
            private readonly List<T> states = new List<T>();

            public T[] States
            {
                // Returns a copy, so the caller can enumerate it while more states arrive.
                get { lock (states) return states.ToArray(); }
            }

            public void OnInputReceived(T state)
            {
                lock (states) states.Add(state);
            }
        }

        /// <summary>
        /// Signals on its first state and holds the capture thread for a while.
        /// </summary>
        private sealed class SlowListener<T> : IInputListener<T>
        {
            private readonly System.Threading.ManualResetEventSlim delivering;

            public SlowListener(System.Threading.ManualResetEventSlim delivering)
            {
                this.delivering = delivering;
            }

            public void OnInputReceived(T state)
            {
                // Only the first state sets the event and sleeps; later calls return at once.
                if (!delivering.IsSet)
                {
                    delivering.Set();
                    System.Threading.Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Forwards how many keys are pressed.
        /// </summary>
        private sealed class KeyCountFilter : InputFilter<KeyboardState, int>
        {
            private readonly LinkedList<IInputListener<int>> listeners = new LinkedList<IInputListener<int>>();

            protected override void OnInputReceived(KeyboardState state)
            {
                foreach (var listener in listeners)
                    listener.OnInputReceived(state.PressedKeys.Length);
            }

            public override ListenerHandle<int> RegisterListener(IInputListener<int> listener)
            {
                // Each listener gets its own node in the list, and the handle is given both the
                // list and that node.
                return new ListenerHandle<int>(listeners, listeners.AddLast(listener));
            }
        }

        private static Form ShowForm()
        {
            // The form is placed at (100, 80) with a 240x120 client area, and the pump lets the
            // window finish showing before input is aimed at it.
            var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 80), ClientSize = new Size(240, 120) };
            form.Show();
            EngineSession.Pump();
            return form;
        }

        /// <summary>
        /// Sends real X input events, pointing at the form's client point first.
        /// </summary>
        private static void XDoTool(Form form, int x, int y, string actions)
        {
            Point point = form.PointToScreen(new Point(x, y));
            // Empty actions just move the pointer; waiting for exit means the events have been
            // sent before the caller pumps.
            using (var process = Process.Start(new ProcessStartInfo("xdotool", "mousemove " + point.X + " " + point.Y + " " + actions) { UseShellExecute = false }))
                process.WaitForExit();
        }

        [Fact]
        public void KeysReachListenersAndFiltersInTheOrderPressed()
        {
            using (Form form = ShowForm())
            using (var keyboard = new Keyboard())
            {
                var listener = new Listener<KeyboardState>();
                var counts = new Listener<int>();
                var filter = new KeyCountFilter();
                keyboard.Initialize(form);
                ListenerHandle<KeyboardState> handle = keyboard.RegisterListener(listener);
                keyboard.RegisterListener(filter);
                filter.RegisterListener(counts);
                keyboard.BeginCapture();

                // The device sends the state it has when it reads, so each key waits for the last.
                foreach (string action in new[] { "keydown a", "keydown b", "keyup a", "keyup b" })
                {
                    XDoTool(form, 20, 20, action);
                    EngineSession.Pump();
                }

                KeyboardState[] states = listener.States;
                Assert.Equal(new[] { Key.A }, states[0].PressedKeys);
                Assert.Equal(new[] { Key.A, Key.B }, states[1].PressedKeys);
                Assert.True(states[1].IsPressed(Key.A) && !states[2].IsPressed(Key.A) && states[2].IsPressed(Key.B));
                Assert.Empty(states[3].PressedKeys);
                // The filter sees the same four states and forwards 1, 2, 1 and 0 pressed keys: A,
                // then A and B, then B, then none.
                Assert.Equal(new[] { 1, 2, 1, 0 }, counts.States);

                handle.Dispose();
                // A second Dispose on the same handle must not throw.
                handle.Dispose();
                XDoTool(form, 20, 20, "key c");
                // The filter's count passing four shows that the key c states were delivered,
                // while the removed listener still has its four.
                EngineSession.WaitUntil(() => counts.States.Length > 4);
                EngineSession.Pump();
                Assert.Equal(4, listener.States.Length);
                keyboard.EndCapture();
            }
        }

        [Fact]
        public void MouseMovesButtonsAndWheelReachListeners()
        {
            using (Form form = ShowForm())
            using (var mouse = new Mouse())
            {
                var listener = new Listener<MouseState>();
                var delivering = new System.Threading.ManualResetEventSlim();
                mouse.Initialize(form);
                mouse.RegisterListener(new SlowListener<MouseState>(delivering));
                mouse.BeginCapture();
                // Registering while the capture thread delivers the first state must not break its loop.
                delivering.Wait();
                mouse.RegisterListener(listener);

                // Moving to (50, 50) and pumping first puts the start position, and every state up
                // to it, before the count taken next.
                XDoTool(form, 50, 50, "");
                EngineSession.Pump();
                int before = listener.States.Length;
                XDoTool(form, 60, 70, "");
                EngineSession.WaitUntil(() => listener.States.Any(state => state.AbsoluteX == 60 && state.AbsoluteY == 70));
                MouseState[] moves = listener.States.Skip(before).ToArray();
                // From (50, 50) to (60, 70) the relative moves sum to 10 and 20, however many
                // states they are split over.
                Assert.Equal(10, moves.Sum(state => state.RelativeX));
                Assert.Equal(20, moves.Sum(state => state.RelativeY));

                // X button 3 is the right button, so no state may show middle or left pressed.
                XDoTool(form, 60, 70, "mousedown 3");
                EngineSession.WaitUntil(() => listener.States.Any(state => state.IsPressed(MouseButtons.Right)));
                Assert.DoesNotContain(listener.States, state => state.IsPressed(MouseButtons.Middle) || state.IsPressed(MouseButtons.Left));

                // Button 4 is one wheel notch up, which shows as a delta of 120; the last state
                // comes after the release, so right is no longer pressed.
                XDoTool(form, 60, 70, "mouseup 3 click 4");
                EngineSession.WaitUntil(() => listener.States.Any(state => state.Delta == 120));
                Assert.False(listener.States.Last().IsPressed(MouseButtons.Right));
                mouse.EndCapture();
            }
        }
    }
}
