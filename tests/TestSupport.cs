/*
 * Starts the static engine on a shown window with a recording GDI+ renderer. Tests get a way to
 * pump window messages while waiting, read the client area back from the screen, and count
 * finished frames. TestContext hands each buffered TestState to an action given by the test, and
 * TestState counts its updates. EngineSession.Dispose undoes the setup in reverse: the renderer
 * handle, then the engine, then the window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using GameUtils.Graphics;
using GameUtils.Math;
using GameUtils.Renderers.Gdi;
using Xunit;

// The engine is static: tests that start it must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameUtils.Tests
{
    /// <summary>
    /// A shown window with the engine started on it and a <see cref="RecordingRenderer"/> registered.
    /// </summary>
    internal sealed class EngineSession : IDisposable
    {
        public readonly Form Form;
        public readonly RecordingRenderer Renderer = new RecordingRenderer();
        public readonly EngineHandle RendererHandle;

        public EngineSession()
        {
            Form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), ClientSize = new Size(240, 120) };
            Form.Show();
            // Lets the window handle its show messages before the engine is initialized on it.
            Application.DoEvents();
            GameEngine.Initialize(Form, PresentationOption.Immediately, AntiAliasMode.Aliased);
            RendererHandle = GameEngine.RegisterComponent(Renderer);
        }

        /// <summary>
        /// The condition is checked before each pump, so one that is already true returns at once;
        /// otherwise it pumps messages, sleeps 20 ms per try and fails the test after the given
        /// seconds, ten by default.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int seconds = 10)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Lets the window handle the X events that have come in.
        /// </summary>
        public static void Pump()
        {
            var watch = Stopwatch.StartNew();
            // Reuses WaitUntil as a timed loop, so messages are pumped for about 300 ms.
            WaitUntil(() => watch.ElapsedMilliseconds > 300);
        }

        /// <summary>
        /// Reads the window's client area from the screen.
        /// </summary>
        public Bitmap Capture()
        {
            // The caller owns and disposes the bitmap, which is sized to the client area.
            var bitmap = new Bitmap(Form.ClientSize.Width, Form.ClientSize.Height);
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                graphics.CopyFromScreen(Form.PointToScreen(Point.Empty), Point.Empty, bitmap.Size);
            return bitmap;
        }

        public void Dispose()
        {
            RendererHandle.Dispose();
            GameEngine.Shutdown();
            Form.Dispose();
        }
    }

    /// <summary>
    /// The GDI+ renderer, noting the calls that the engine and the contexts make.
    /// </summary>
    internal sealed class RecordingRenderer : GdiRenderer
    {
        private readonly List<string> calls = new List<string>();

        public string[] Calls
        {
            // Reads and writes share the lock, so a test can take a copy while frames are being
            // recorded.
            get { lock (calls) return calls.ToArray(); }
        }

        private void Record(string call)
        {
            lock (calls) calls.Add(call);
        }

        public override void Clear(Color4 color)
        {
            Record("Clear");
            base.Clear(color);
        }

        public override void DrawText<T>(string text, GameUtils.Graphics.Font font, Brush<T> brush, GameUtils.Math.Rectangle rect, TextFormat format = null)
        {
            Record("DrawText " + text);
            base.DrawText(text, font, brush, rect, format);
        }

        public override void FillGeometry<T>(Geometry geometry, Brush<T> brush)
        {
            Record("FillGeometry");
            base.FillGeometry(geometry, brush);
        }

        protected override void EndRender()
        {
            // Recorded after the base call returns, so each entry stands for a frame that has
            // finished.
            base.EndRender();
            Record("EndRender");
        }
    }

    /// <summary>
    /// A context whose renderer calls an action with each state it is given.
    /// </summary>
    internal sealed class TestContext : RegistrationContext<TestState>, IStateRenderer<TestState>
    {
        private readonly Action<TestState, Renderer> render;

        public TestContext(float depthPosition, Action<TestState, Renderer> render)
        {
            DepthPosition = depthPosition;
            this.render = render;
        }

        public event EventHandler DepthPositionChanged;

        public float DepthPosition { get; private set; }

        protected override TestState CreateBuffer()
        {
            return new TestState();
        }

        protected override IStateRenderer<TestState> Renderer
        {
            // The context is its own state renderer, so each state goes to Render and on to the
            // test's action.
            get { return this; }
        }

        public void Render(TestState state, Renderer renderer)
        {
            render(state, renderer);
        }
    }

    internal sealed class TestState : IBufferedState<TestState>
    {
        public int Number;

        public void Update(TestState oldState, TimeSpan elapsed)
        {
            // Each update counts one on from the old state; for example, 3 becomes 4.
            Number = oldState.Number + 1;
        }
    }
}
