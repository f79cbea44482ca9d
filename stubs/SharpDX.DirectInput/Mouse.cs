// Stand-in for SharpDX.DirectInput's mouse: moves add up as relative X and Y since the last read,
// the wheel adds to Z, and Buttons holds left, right and middle in that order.
using System.Drawing;
using System.Windows.Forms;

namespace SharpDX.DirectInput
{
    public class MouseState
    {
        public bool[] Buttons { get; internal set; }
        public int X { get; internal set; }
        public int Y { get; internal set; }
        public int Z { get; internal set; }
    }

    public class Mouse : Device<MouseState>
    {
        private readonly bool[] buttons = new bool[3];
        private int x, y, z;
        private Point? last;

        public Mouse(DirectInput directInput)
            : base(directInput)
        {
        }

        protected override void Attach(Control control)
        {
            control.MouseMove += (sender, e) => Change(() =>
            {
                bool moved = last.HasValue && last.Value != e.Location;
                if (moved)
                {
                    x += e.X - last.Value.X;
                    y += e.Y - last.Value.Y;
                }

                last = e.Location;
                return moved;
            });
            control.MouseWheel += (sender, e) => Change(() =>
            {
                z += e.Delta;
                return true;
            });
            control.MouseDown += (sender, e) => SetButton(e.Button, true);
            control.MouseUp += (sender, e) => SetButton(e.Button, false);
        }

        private void SetButton(MouseButtons button, bool pressed)
        {
            int index = button == MouseButtons.Left ? 0 : button == MouseButtons.Right ? 1 : button == MouseButtons.Middle ? 2 : -1;
            if (index >= 0)
                Change(() =>
                {
                    buttons[index] = pressed;
                    return true;
                });
        }

        /// <summary>
        /// Returns the state and starts the relative counts again from zero.
        /// </summary>
        public override MouseState GetCurrentState()
        {
            lock (Locker)
            {
                var state = new MouseState { Buttons = (bool[])buttons.Clone(), X = x, Y = y, Z = z };
                x = y = z = 0;
                return state;
            }
        }
    }
}
