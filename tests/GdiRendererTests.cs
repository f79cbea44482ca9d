/*
 * Draws one frame through the GDI+ renderer with each kind of call, reads the window back from the
 * screen and checks sampled pixels. It then checks that frames keep coming after the client area
 * shrinks to nothing, and that a draw call is refused once the renderer's registration is
 * disposed. The frame is drawn by a TestContext action registered with an EngineSession, and the
 * test polls screen captures until that frame shows.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GameUtils.Graphics;
using GameUtils.Math;
using Xunit;
using Color = System.Drawing.Color;
using Font = GameUtils.Graphics.Font;
using FontStyle = GameUtils.Graphics.FontStyle;
using Rectangle = GameUtils.Math.Rectangle;
using TextureBrush = GameUtils.Graphics.TextureBrush;

namespace GameUtils.Tests
{
    public class GdiRendererTests
    {
        /// <summary>
        /// The asserted pixels show the layout: Red turns up as Color.Red and Green as Color.Lime,
        /// so the first component is alpha, then red, green, blue.
        /// </summary>
        private static readonly Color4 Red = new Color4(1, 1, 0, 0);
        private static readonly Color4 Green = new Color4(1, 0, 1, 0);
        private static readonly Color4 Blue = new Color4(1, 0, 0, 1);

        [Fact]
        public void DrawsEachKindOfCallIntoTheWindow()
        {
            // A yellow 4x4 PNG written over the empty temp file gives a texture whose pixels are
            // known exactly.
            string png = Path.GetTempFileName();
            using (var image = new Bitmap(4, 4))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(image))
                    graphics.Clear(Color.Yellow);
                image.Save(png, ImageFormat.Png);
            }

            using (var session = new EngineSession())
            using (var black = new SolidColorBrush(new Color4(1, 0, 0, 0)))
            using (var red = new SolidColorBrush(Red))
            using (var green = new SolidColorBrush(Green))
            using (var white = new SolidColorBrush(Color4.White))
            using (var linear = new LinearGradientBrush(new[] { new GradientStop(Red, 0), new GradientStop(Blue, 1) }, new Vector2(110, 0), new Vector2(150, 0)))
            using (var radial = new RadialGradientBrush(new[] { new GradientStop(Red, 0), new GradientStop(Blue, 1) }, new Vector2(190, 30), 20, 20))
            using (var texture = new Texture(png))
            using (var textured = new TextureBrush(texture))
            using (var font = new Font("DejaVu Sans", 16, FontStyle.Normal, FontWeight.Bold))
            {
                Vector2 measured = Vector2.Zero;
                // The default wrap mode (None) draws the texture once, where the brush is moved to.
                textured.SetTransform(Matrix2x3.Translation(205, 60));
                var context = new TestContext(0, (state, renderer) =>
                {
                    // The black background comes first, so any pixel that a later call leaves out
                    // reads as black.
                    renderer.FillRectangle(renderer.SurfaceBounds, black);
                    renderer.FillRectangle(new Rectangle(10, 10, 40, 40), red);
                    renderer.FillEllipse(new Ellipse(new Vector2(80, 30), 20, 20), green);
                    renderer.FillRectangle(new Rectangle(110, 10, 40, 40), linear);
                    renderer.FillEllipse(new Ellipse(new Vector2(190, 30), 20, 20), radial);
                    // The 4x4 texture is stretched over the 40x40 rectangle, so its middle at (30,
                    // 80) is yellow.
                    renderer.DrawTexture(texture, new Rectangle(10, 60, 40, 40), null);
                    renderer.FillRectangle(new Rectangle(205, 60, 30, 40), textured);
                    renderer.DrawText("Hi", font, white, new Rectangle(60, 60, 40, 40));
                    measured = renderer.MeasureText("Hi", font);
                    renderer.DrawText("Hi", font, white, new Vector2(150, 98));
                    renderer.DrawLine(new Vector2(10, 110), new Vector2(100, 110), white, 3, new StrokeStyle(DashStyle.Dash));

                    // The clip keeps x 110 to 130 of the 110 to 150 red fill, which the checks at
                    // (115, 80) and (145, 80) tell apart.
                    renderer.PushClip(new Rectangle(110, 60, 20, 40));
                    renderer.FillRectangle(new Rectangle(110, 60, 40, 40), red);
                    renderer.PopClip();

                    // A translation of (160, 60) puts the square at x 160 to 200, y 60 to 100, and
                    // its pixel (180, 80) is what the wait below looks for.
                    renderer.SetTransform(Matrix2x3.Translation(160, 60));
                    renderer.FillRectangle(new Rectangle(0, 0, 40, 40), green);
                    renderer.ResetTransform();
                });

                using (GameEngine.RegisterContext(context))
                {
                    // Waits for the square drawn last in the action, so the checks below sample a
                    // frame that has got that far.
                    EngineSession.WaitUntil(() =>
                    {
                        using (Bitmap capture = session.Capture())
                            return capture.GetPixel(180, 80).ToArgb() == Color.Lime.ToArgb();
                    });

                    using (Bitmap capture = session.Capture())
                    {
                        Assert.Equal(Color.Red.ToArgb(), capture.GetPixel(30, 30).ToArgb());
                        Assert.Equal(Color.Lime.ToArgb(), capture.GetPixel(80, 30).ToArgb());
                        // (63, 13) lies between the red square, which ends at x 50, and the green
                        // circle: its distance from (80, 30) is about 24, past the radius of 20.
                        Assert.Equal(Color.Black.ToArgb(), capture.GetPixel(63, 13).ToArgb());

                        // The linear gradient runs from red on the left to blue on the right.
                        Assert.True(capture.GetPixel(112, 30).R > 200 && capture.GetPixel(112, 30).B < 60);
                        Assert.True(capture.GetPixel(148, 30).B > 200 && capture.GetPixel(148, 30).R < 60);

                        // The radial gradient runs from red at the centre (position 0) to blue at the edge (1).
                        Assert.True(capture.GetPixel(190, 30).R > 200);
                        // (190, 12) is 18 from the centre, 0.9 of the radius, so it is mostly
                        // blue.
                        Assert.True(capture.GetPixel(190, 12).B > 150);

                        Assert.Equal(Color.Yellow.ToArgb(), capture.GetPixel(30, 80).ToArgb());
                        // With no wrapping the texture lands once at its own 4x4 size from (205,
                        // 60); (206, 61) is inside that tile, and (220, 80) is inside the fill but
                        // past the tile.
                        Assert.Equal(Color.Yellow.ToArgb(), capture.GetPixel(206, 61).ToArgb());
                        Assert.Equal(Color.Black.ToArgb(), capture.GetPixel(220, 80).ToArgb());

                        // Counts pixels with green above 128 in the 40x40 text box; white text
                        // lights some of the 1600 pixels, and the bounds of 20 to 800 rule out
                        // both none and the whole box.
                        int lit = 0;
                        for (int x = 60; x < 100; x++)
                            for (int y = 60; y < 100; y++)
                                lit += capture.GetPixel(x, y).G > 128 ? 1 : 0;
                        Assert.InRange(lit, 20, 800);
                        lit = 0;
                        // The second text, drawn at (150, 98), reaches below y 100, where the
                        // translated green square has already ended.
                        for (int x = 150; x < 190; x++)
                            for (int y = 100; y < 120; y++)
                                lit += capture.GetPixel(x, y).G > 128 ? 1 : 0;
                        Assert.InRange(lit, 20, 800);

                        // A dashed line alternates dashes and gaps.
                        int dashed = Enumerable.Range(12, 86).Count(x => capture.GetPixel(x, 110).G > 128);
                        // Counts lit pixels along x 12 to 97 of the 3-wide white line; between 40
                        // and 80 of the 86 means the line is neither solid nor missing.
                        Assert.InRange(dashed, 40, 80);
                        Assert.True(measured.X > 10 && measured.Y > 10);

                        Assert.Equal(Color.Red.ToArgb(), capture.GetPixel(115, 80).ToArgb());
                        Assert.Equal(Color.Black.ToArgb(), capture.GetPixel(145, 80).ToArgb());
                    }

                    // A window shrunk to nothing, as when minimized, keeps the frames coming.
                    session.Form.ClientSize = Size.Empty;
                    EngineSession.Pump();
                    // EndRender is recorded after each frame finishes, so its count is the number
                    // of frames drawn so far; five more after the shrink show that rendering goes
                    // on.
                    int frames = session.Renderer.Calls.Count(call => call == "EndRender");
                    EngineSession.WaitUntil(() => session.Renderer.Calls.Count(call => call == "EndRender") > frames + 5);
                }
            }

            File.Delete(png);
        }

        [Fact]
        public void DrawCallOutsideAFrameIsRefused()
        {
            using (var session = new EngineSession())
            using (var brush = new SolidColorBrush(Red))
            {
                session.RendererHandle.Dispose();
                // Once the registration is disposed, a fill called directly from the test, outside
                // any frame, must throw InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => session.Renderer.FillRectangle(new Rectangle(0, 0, 1, 1), brush));
            }
        }
    }
}
