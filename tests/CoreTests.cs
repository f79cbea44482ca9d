/*
 * Tests the engine-wide parts that need no sound: the limit of one renderer, LogFile's priority
 * filter, appending and disposal paths, VisualStudioTrace output, the deferred changes of
 * BufferedLinkedList, and the matrix and vector math behind the intro's gear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using GameUtils.Collections;
using GameUtils.Logging;
using GameUtils.Math;
using Xunit;

namespace GameUtils.Tests
{
    public class CoreTests
    {
        [Fact]
        public void SecondRendererIsRefusedUntilTheFirstHandleIsDisposed()
        {
            // The session registers a renderer of its own, so a second one is refused until the
            // session's renderer handle is disposed.
            using (var session = new EngineSession())
            {
                var second = new RecordingRenderer();
                Assert.Throws<ArgumentException>(() => GameEngine.RegisterComponent(second));

                session.RendererHandle.Dispose();
                // The returned handle is disposed at once, so the second renderer is registered
                // and then removed again.
                GameEngine.RegisterComponent(second).Dispose();
            }
        }

        [Fact]
        public void LogFileKeepsMessagesFromItsPriorityAndSeparatesAppendedSessions()
        {
            string path = Path.GetTempFileName();
            // Medium is the lowest priority this log keeps, so the Low message is dropped; the
            // second LogFile, opened with true, appends to the same file.
            using (var log = new LogFile(path, false, LogMessagePriority.Medium))
            {
                log.Log("low", LogMessageKind.Information, LogMessagePriority.Low);
                log.Log("first", LogMessageKind.Warning, LogMessagePriority.Medium);
            }
            using (var log = new LogFile(path, true))
                log.Log("second", LogMessageKind.Error, LogMessagePriority.High);

            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            // Six lines: the warning, four blank lines separating the two sessions, and the error.
            // Only the line endings are checked, which hold the kind and the text.
            Assert.Equal(6, lines.Length);
            Assert.EndsWith("Warning: first", lines[0]);
            Assert.True(lines.Skip(1).Take(4).All(line => line.Length == 0));
            Assert.EndsWith("Error: second", lines[5]);

            // A file that cannot be opened is refused, and a LogFile in the state its failed
            // constructor leaves, without a writer, closes without one.
            Assert.Throws<DirectoryNotFoundException>(() => new LogFile(Path.Combine(path, "x.log")));
            ((LogFile)FormatterServices.GetUninitializedObject(typeof(LogFile))).Dispose();

            // The finalizer leaves the writer alone: it and its file stream may be finalized first.
            var dropped = new LogFile(path);
            ((StreamWriter)typeof(LogFile).GetField("writer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dropped)).BaseStream.Dispose();
            // Finalize is protected and is reached by reflection; with the base stream already
            // disposed, a finalizer that used the writer would throw here, wrapped in a
            // TargetInvocationException.
            typeof(LogFile).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dropped, null);
            File.Delete(path);
        }

        [Fact]
        public void VisualStudioTraceWritesToTheTraceListeners()
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            // Only the end of the traced text is checked: the kind followed by the message and a
            // newline.
            new VisualStudioTrace().Log("traced", LogMessageKind.Information, LogMessagePriority.Engine);
            Trace.Listeners.Remove(listener);
            listener.Flush();

            Assert.EndsWith("Information: traced" + Environment.NewLine, writer.ToString());
        }

        [Fact]
        public void BufferedLinkedListChangesOnlyOnApplyChanges()
        {
            var list = new BufferedLinkedList<int>();
            var events = new List<string>();
            list.ItemAdded += (sender, e) => events.Add("+" + e.Item);
            list.ItemRemoved += (sender, e) => events.Add("-" + e.Item);

            list.Add(1);
            list.Add(2);
            // Added items stay pending, and enumeration doesn't see them until ApplyChanges;
            // removals work the same way, and the events follow the order of the changes.
            Assert.Empty(list);
            list.ApplyChanges();
            Assert.Equal(new[] { 1, 2 }, list);

            list.Remove(1);
            Assert.Equal(new[] { 1, 2 }, list);
            list.ApplyChanges();
            Assert.Equal(new[] { 2 }, list);
            Assert.Equal(new[] { "+1", "+2", "-1" }, events);
        }

        [Fact]
        public void IntroTransformScalesAndTurnsTheGearAroundTheSurfaceCenter()
        {
            // As the intro on an 800×600 surface: centre, 6 pixels per unit, then the gear at
            // scale 2 turned by a quarter turn.
            Matrix2x3 transform = Matrix2x3.Translation(400, 300) * Matrix2x3.Scaling(6);
            // Multiplying on the right makes the new matrix act first on points. (20,0) is turned
            // to (0,20), scaled by 2 to (0,40), by 6 to (0,240), then moved to (400,540).
            transform *= Matrix2x3.Scaling(2) * Matrix2x3.Rotation(MathHelper.PI / 2);

            Vector2 tooth = new Vector2(20, 0);
            Vector2 point = transform.ApplyTo(tooth);
            Assert.Equal(400, point.X, 3);
            Assert.Equal(300 + 240, point.Y, 3);
            // Entry [0,1] is minus the sine of the angle times the combined scale of 12, here -12.
            Assert.Equal(-6 * 2 * MathHelper.Sin(MathHelper.PI / 2), transform[0, 1], 3);

            // The side of a tooth is turned a quarter towards y, as the gear outline expects.
            Vector2 side = tooth.CrossProduct().Normalize() * 2;
            // The perpendicular of (20,0) lies along y; normalized it becomes (0,1), and doubled
            // it becomes (0,2).
            Assert.Equal(0, side.X, 5);
            Assert.Equal(2, side.Y, 5);
        }
    }
}
