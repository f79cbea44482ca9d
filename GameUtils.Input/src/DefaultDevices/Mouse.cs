using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

using System.Threading;
using System.Windows.Forms;

namespace GameUtils.Input.DefaultDevices
{
	/// <summary>
	/// Provides an input source for mice.
	/// </summary>
	/// <remarks>
	/// It is assumed that only one mouse is being used even on systems with multiple mice attached.
	/// The device at the moment is incapable of detecting more than one mice and does not distinguish
	/// between input received from different mice.
	/// </remarks>
	public class Mouse : InputDevice<MouseState>
        {
		/// <summary>
		/// Sequential layout matches the Win32 POINT struct that ScreenToClient reads and writes
		/// through the ref parameter.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct POINT
		{
			public int X;
			public int Y;
		}
		[DllImport("user32.dll", EntryPoint = "ScreenToClient")]
		private static extern bool ScreenToClient(IntPtr hWnd, ref POINT lpPoint);

		/// <summary>
		/// Releases acquired resources.
		/// </summary>
		/// <param name="disposing">Determines if managed resources should be released.</param>
		protected override void Dispose(bool disposing)
		{
			// Only managed members are released when disposing is true; DirectInput objects are
			// released on both paths.
			if (disposing)
			{
				listeners = null;
				if (eventHandle != null)
					eventHandle.Dispose();
			}
			if (mouse != null)
				mouse.Dispose();
			if (input != null)
				input.Dispose();
		}

		private SharpDX.DirectInput.DirectInput input;
		private SharpDX.DirectInput.Mouse mouse;
		private AutoResetEvent eventHandle;
		private Thread thread;
		private bool capture;
		private IntPtr surfaceHandle;
		private LinkedList<IInputListener<MouseState>> listeners;

		/// <summary>
		/// Initializes a new instance of the <see cref="Mouse"/> class.
		/// </summary>
		public Mouse() : base()
		{
			listeners = new LinkedList<IInputListener<MouseState>>(); 
		}
		/// <inheritdoc/>
		public override ListenerHandle<MouseState> RegisterListener(IInputListener<MouseState> listener)
		{
			lock (listeners)
				return new ListenerHandle<MouseState>(listeners, listeners.AddLast(listener));
		}
		/// <inheritdoc/>
		public override void Initialize(Control surface)
		{
			// The handle is stored because the capture thread converts cursor positions with it,
			// and it must not touch the control from that thread.
			surfaceHandle = surface.Handle;
			input = new SharpDX.DirectInput.DirectInput();
			mouse = new SharpDX.DirectInput.Mouse(input);
			mouse.SetCooperativeLevel(surface, SharpDX.DirectInput.CooperativeLevel.NonExclusive | SharpDX.DirectInput.CooperativeLevel.Background);
		}

		private Point ScreenPointToSurfacePoint(Point p)
		{
			var pt = new POINT();
			pt.X = p.X; pt.Y = p.Y;
			// ScreenToClient converts in place; for a screen point (500, 300) and a client area at
			// (100, 50), pt becomes (400, 250).
			ScreenToClient(surfaceHandle, ref pt);
			return new Point(pt.X, pt.Y);
		}
		/// <summary>
		/// Starts a new thread in which the input device waits for mouse events
		/// and forwards state to registered listeners.
		/// </summary>
		public override void BeginCapture()
		{
			// Starts signaled, unlike the keyboard, so the first state is read and sent before any
			// wait.
			eventHandle = new AutoResetEvent(true);
			mouse.SetNotification(eventHandle);

			mouse.Acquire();

			capture = true;
			thread = new Thread(new ThreadStart(() =>
			{
				// Reads before waiting, so one state is always delivered on start, and after
				// EndCapture's Set one more state is read and sent before the loop ends.
				do
				{
					var mouseState = mouse.GetCurrentState();

					MouseButtons pressedButtons = MouseButtons.None;
					// DirectInput numbers the left button 0, the right button 1 and the middle
					// button 2.
					if (mouseState.Buttons[0])
						pressedButtons |= MouseButtons.Left;
					if (mouseState.Buttons[1])
						pressedButtons |= MouseButtons.Right;
					if (mouseState.Buttons[2])
						pressedButtons |= MouseButtons.Middle;

					// Cursor.Position is in screen coordinates; it is mapped into the surface's
					// client area to fill AbsoluteX and AbsoluteY.
					var absPos = ScreenPointToSurfacePoint(Cursor.Position);
					// X, Y and Z come from DirectInput as movement since the last read, not as
					// positions.
					var state = new MouseState(
						pressedButtons,
						mouseState.X, mouseState.Y,
						absPos.X, absPos.Y,
						mouseState.Z);
					// Called on the capture thread with the list locked; changes made during
					// capture wait for this loop.
					lock (listeners)
						foreach (var listener in listeners)
							listener.OnInputReceived(state);

					eventHandle.WaitOne();
				} while (capture);
			}));
			thread.Start();
		}
		/// <summary>
		/// Terminates the thread that waits for mouse events.
		/// </summary>
		public override void EndCapture()
		{
			// Set releases the wait so the thread can see capture is false; Join waits before the
			// handle is disposed.
			capture = false;
			eventHandle.Set();
			thread.Join();
			mouse.Unacquire();
			eventHandle.Dispose();
			eventHandle = null;
		}
	}

	/// <summary>
	/// Enumerates known mouse buttons.
	/// </summary>
	[Flags]
	public enum MouseButtons
	{
		/// <summary>
		/// No button has been pressed.
		/// </summary>
		None = 0x00,
		/// <summary>
		/// The left mouse button is pressed.
		/// </summary>
		Left = 0x01,
		/// <summary>
		/// The right mouse button is pressed.
		/// </summary>
		Right = 0x02,
		/// <summary>
		/// The middle mouse button is pressed.
		/// </summary>
		Middle = 0x04
		// NOTE: If more buttons should be added, adjust enum usage below and in the using classes.
	}

	/// <summary>
	/// Represents mouse state captured by the <see cref="Mouse"/> class.
	/// </summary>
	public class MouseState
        {
		/// <summary>
		/// Initializes a new instance of the <see cref="MouseState"/> class.
		/// </summary>
		/// <param name="pressedElements">Mouse buttons that were pressed when the state was recorded.</param>
		/// <param name="relativeX">The difference on the X-axis between the last recorded state and this state.</param>
		/// <param name="relativeY">The difference on the Y-axis between the last recorded state and this state.</param>
		/// <param name="absoluteX">The mouse position on the X-axis.</param>
		/// <param name="absoluteY">The mouse position on the Y-axis.</param>
		/// <param name="delta">Mouse wheel multiplied by WHEEL_DELTA (probably 120).</param>
		public MouseState(MouseButtons pressedElements, int relativeX, int relativeY, int absoluteX, int absoluteY, int delta)
		{
			PressedButtons = pressedElements;
			RelativeX = relativeX;
			RelativeY = relativeY;
			AbsoluteX = absoluteX;
			AbsoluteY = absoluteY;
			Delta = delta;
		}

		/// <summary>
		/// The absolute X coordinate of the mouse relative to the left edge of the control.
		/// </summary>
		public int AbsoluteX { get; private set; }
		/// <summary>
		/// The absolute Y coordinate of the mouse relative to the upper edge of the control.
		/// </summary>
		public int AbsoluteY { get; private set; }

		/// <summary>
		/// Delta by which the mouse wheel has moved multplied by WHEEL_DELTA.
		/// </summary>
		public int Delta { get; private set; }
		/// <summary>
		/// Gets the buttons which were pressed when the state was read.
		/// </summary>
		public MouseButtons PressedButtons { get; private set; }
		/// <summary>
		/// The X coordinate of the mouse relative to the last position that was read.
		/// </summary>
		public int RelativeX { get; private set; }
		/// <summary>
		/// The Y coordinate of the mouse relative to the last position that was read.
		/// </summary>
		public int RelativeY { get; private set; }

		/// <summary>
		/// Indicates whether or not a specific mouse button is pressed.
		/// </summary>
		/// <param name="button">The mouse button to check.</param>
		/// <returns>Indicates whether or not the mouse button is pressed.</returns>
		public bool IsPressed(MouseButtons button)
		{
			// With a combined mask every flag must be set; Left|Right is true only if both are
			// pressed. With None it is always true.
			return (PressedButtons & button) == button;
		}
	}
}
