/*
 * Runs the engine loop inside an EngineSession and checks its behaviour by polling with WaitUntil.
 * The tests cover message delivery to listeners, the frames and completion of the intro, the
 * interleaving of two contexts, LayerRenderer's double-buffered updates and depth order, and a
 * brush's life across renderers. Results are collected from the engine's threads, so each list is
 * read and written under a lock. Assertions look for a window of frames found after the fact,
 * since the number of ticks before a check varies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using GameUtils.Graphics;
using Xunit;

namespace GameUtils.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Two empty message types, so that a listener for one can be shown to ignore the other.
        /// </summary>
        private sealed class FirstMessage : EngineMessage { }

        private sealed class SecondMessage : EngineMessage { }

        [Fact]
        public void ListenerGetsEachMessageOfItsTypeOnceOnTheLoop()
        {
            using (new EngineSession())
            {
                var received = new List<EngineMessage>();
                var threads = new List<int>();
                // The callback runs on an engine thread, so it records under the same lock the
                // test takes when reading.
                MessageListenerHandle handle = GameEngine.RegisterMessageListener<FirstMessage>(message =>
                {
                    lock (received)
                    {
                        received.Add(message);
                        threads.Add(Thread.CurrentThread.ManagedThreadId);
                    }
                });

                var first = new FirstMessage();
                var second = new SecondMessage();
                Assert.NotEqual(first.Id, second.Id);
                GameEngine.PostMessage(first);
                GameEngine.PostMessage(second);
                // Both messages are awaited, so the one of the other type has also passed through
                // the loop before the listener's list is checked.
                EngineSession.WaitUntil(() => first.Processed && second.Processed);
                lock (received)
                {
                    Assert.Equal(new EngineMessage[] { first }, received);
                    // Delivery happens on the engine's loop, never on the thread that posted the
                    // message.
                    Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, threads[0]);
                }

                // After the handle is disposed the listener gets nothing: the third message is
                // processed, yet the count stays at one.
                handle.Dispose();
                var third = new FirstMessage();
                GameEngine.PostMessage(third);
                EngineSession.WaitUntil(() => third.Processed);
                lock (received)
                    Assert.Single(received);
            }
        }

        [Fact]
        public void FramesShowTheIntroOnAClearedSurface()
        {
            using (var session = new EngineSession())
            {
                // The session's engine is already running, so a second Initialize throws.
                Assert.Throws<InvalidOperationException>(() => GameEngine.Initialize(session.Form, PresentationOption.Immediately, AntiAliasMode.Aliased));
                EngineSession.WaitUntil(() => session.Renderer.Calls.Count(call => call == "EndRender") > 2);
                string[] calls = session.Renderer.Calls;
                // Starts the window right after the second-to-last EndRender. With EndRender at 4,
                // 9 and 14, LastIndexOf gives 14, searching from 13 gives 9, and the frame spans
                // 10 to 14. Waiting for more than two EndRenders guarantees that both exist.
                int frame = Array.LastIndexOf(calls, "EndRender", Array.LastIndexOf(calls, "EndRender") - 1) + 1;
                // An intro frame clears the surface, draws its two text lines, fills the gear
                // geometry and ends, in that order.
                Assert.Equal(new[] { "Clear", "DrawText Powered by", "DrawText GameUtils", "FillGeometry", "EndRender" }, calls.Skip(frame).Take(5));
            }
        }

        [Fact]
        public void ContextStatesFollowEachOtherAndRenderByDepth()
        {
            using (new EngineSession())
            {
                var rendered = new List<string>();
                Action<string> record = entry => { lock (rendered) rendered.Add(entry); };
                using (GameEngine.RegisterContext(new TestContext(2, (state, renderer) => record("front " + state.Number))))
                using (GameEngine.RegisterContext(new TestContext(1, (state, renderer) => record("back " + state.Number))))
                {
                    // Both contexts are unregistered when the usings end, so rendering stops being
                    // recorded shortly after seven entries are seen.
                    EngineSession.WaitUntil(() => { lock (rendered) return rendered.Count >= 7; });
                }

                lock (rendered)
                {
                    // A tick may come between the two registrations, so the first frames can
                    // lack the back context and its states can count one behind.
                    string[] frames = rendered.Skip(rendered.FindIndex(entry => entry.StartsWith("back"))).Take(4).ToArray();
                    int back = int.Parse(frames[0].Split(' ')[1]);
                    int front = int.Parse(frames[1].Split(' ')[1]);
                    // Within each frame back renders before front, and each state number goes up
                    // by one per frame, e.g. back 3, front 4, back 4, front 5.
                    Assert.Equal(new[] { "back " + back, "front " + front, "back " + (back + 1), "front " + (front + 1) }, frames);
                }
            }
        }

        /// <summary>
        /// Records the buffer indices the layer passes, to check the order of updating and
        /// switching buffers.
        /// </summary>
        private sealed class CountingUpdate : UpdateContainer
        {
            public readonly List<string> Calls = new List<string>();

            public override void SetCurrentBufferIndex(int bufferIndex)
            {
                lock (Calls) Calls.Add("current " + bufferIndex);
            }

            public override void Update(int bufferIndex, TimeSpan elapsed)
            {
                lock (Calls) Calls.Add("update " + bufferIndex);
            }
        }

        private sealed class RecordingRender : RenderContainer
        {
            private readonly float depth;
            private readonly List<string> calls;

            public RecordingRender(float depth, List<string> calls)
            {
                this.depth = depth;
                this.calls = calls;
            }

            /// <summary>
            /// The depth never changes, so handlers are accepted and dropped.
            /// </summary>
            public override event EventHandler DepthPositionChanged { add { } remove { } }

            public override float DepthPosition
            {
                get { return depth; }
            }

            public override void Render(int bufferIndex, Renderer renderer)
            {
                lock (calls) calls.Add("render " + depth + " " + bufferIndex);
            }
        }

        [Fact]
        public void LayerUpdatesAndDrawsItsContainers()
        {
            using (new EngineSession())
            {
                var layer = new LayerRenderer();
                var update = new CountingUpdate();
                var drawn = new List<string>();
                layer.UpdateContainers.Add(update);
                layer.RenderContainers.Add(new RecordingRender(5, drawn));
                layer.RenderContainers.Add(new RecordingRender(-5, drawn));

                using (GameEngine.RegisterContext(layer))
                    EngineSession.WaitUntil(() => { lock (drawn) return drawn.Count >= 4; });

                lock (update.Calls)
                {
                    // Each tick updates the buffer not shown, then shows it.
                    int first = update.Calls.IndexOf("update 1");
                    Assert.Equal(new[] { "update 1", "current 1", "update 0", "current 0" }, update.Calls.Skip(first).Take(4));
                }

                lock (drawn)
                    Assert.Equal(new[] { "render -5 1", "render 5 1", "render -5 0", "render 5 0" }, drawn.Take(4));
            }
        }

        /// <summary>
        /// Reads one pixel near the top-left corner of the captured surface, which the full-surface
        /// rectangle colours.
        /// </summary>
        private static bool IsColor(EngineSession session, Color color)
        {
            using (Bitmap capture = session.Capture())
                return capture.GetPixel(10, 10).ToArgb() == color.ToArgb();
        }

        [Fact]
        public void BrushMadeAfterStartIsCreatedBeforeItIsDrawnAndTakesColourChanges()
        {
            using (var session = new EngineSession())
            {
                // The asserts below show the order of the components: with alpha first, (1,0,1,0)
                // is lime and (1,1,0,0) is red.
                var brush = new SolidColorBrush(new Color4(1, 0, 1, 0));
                bool drawnUncreated = false;
                var context = new TestContext(0, (state, renderer) =>
                {
                    // Set if any frame draws the brush before the renderer has created it; the
                    // test requires it to stay false throughout.
                    drawnUncreated |= !brush.IsCreated;
                    renderer.FillRectangle(renderer.SurfaceBounds, brush);
                });

                using (GameEngine.RegisterContext(context))
                {
                    EngineSession.WaitUntil(() => IsColor(session, Color.Lime));
                    brush.Color = new Color4(1, 1, 0, 0);
                    EngineSession.WaitUntil(() => IsColor(session, Color.Red));

                    // Another renderer gets the brush made again on its own factory.
                    session.RendererHandle.Dispose();
                    // Removing the renderer drops the brush's created state until another renderer
                    // is registered and creates it again.
                    Assert.False(brush.IsCreated);
                    using (GameEngine.RegisterComponent(new RecordingRenderer()))
                        EngineSession.WaitUntil(() => brush.IsCreated);
                }

                Assert.False(drawnUncreated);
                brush.Dispose();
                // After its own Dispose the brush reports that it is not created.
                Assert.False(brush.IsCreated);
            }
        }

        [Fact]
        public void IntroCompletesAfterFifteenSecondsWithOneMessageAndLeaves()
        {
            using (var session = new EngineSession())
            {
                var started = DateTime.Now;
                var completions = new List<DateTime>();
                using (GameEngine.RegisterMessageListener<AnimationCompleteMessage>(message => { lock (completions) completions.Add(DateTime.Now); }))
                {
                    // A longer limit is passed here, since the intro runs for about fifteen
                    // seconds before it completes.
                    EngineSession.WaitUntil(() => { lock (completions) return completions.Count > 0; }, 20);
                    int calls = session.Renderer.Calls.Length;
                    // A further second of frames shows whether a second completion message arrives
                    // and whether the gear is still drawn.
                    Thread.Sleep(1000);

                    lock (completions)
                    {
                        Assert.Single(completions);
                        Assert.InRange((completions[0] - started).TotalSeconds, 15, 17);
                    }

                    string[] later = session.Renderer.Calls.Skip(calls).ToArray();
                    Assert.Contains("EndRender", later);
                    // Frames are still ended after completion but no longer fill the gear, showing
                    // the intro has left.
                    Assert.DoesNotContain("FillGeometry", later);
                }
            }
        }
    }
}
