/*
 * Builds an eight-toothed gear outline once and draws it with two captions each frame, reading
 * scale, rotation and brushes from the IntroState passed in. The font, format and both geometries
 * belong to this renderer and are released by Dispose. The finalizer releases none of them.
 */
namespace GameUtils.Graphics
{
    using System;
    using System.Linq;
    using GameUtils.Math;

    partial class EngineIntro
    {
        public sealed class IntroRenderer : IStateRenderer<EngineIntro.IntroState>, IDisposable
        {
            private readonly Font font;
            private readonly TextFormat format;

            private readonly Geometry gear;
            private readonly Geometry gearhole;

            internal IntroRenderer()
            {
                this.font = new Font("Segoe UI", 12, FontStyle.Normal, FontWeight.Normal);

                this.format = new TextFormat();
                this.format.HorizontalAlignment = HorizontalAlignment.Center;
                this.format.VerticalAlignment = VerticalAlignment.Center;

                this.gearhole = new Geometry();
                this.gear = new Geometry();

                this.gearhole.AddEllipse(new Ellipse(Vector2.Zero, 6.0f, 6.0f));
                this.gearhole.Close();

                for (int i = 0; i < 8; i++)
                {
                    // Tip centre of tooth i, at radius 20 and angle i × 45°.
                    Vector2 line = new Vector2(
                                        20.0f * MathHelper.Cos(i * MathHelper.PI / 4.0f),
                                        20.0f * MathHelper.Sin(i * MathHelper.PI / 4.0f));

                    // Offset of 5π/4, about 3.93 units, along the normalized CrossProduct of the
                    // tip. It sets the tooth half-width, while height points 5 units back toward
                    // the centre.
                    Vector2 normal = line.CrossProduct().Normalize() * (5.0f * MathHelper.PI / 4.0f);
                    Vector2 height = line.Normalize() * -5.0f;

                    Vector2 v0 = line + normal;
                    Vector2 v1 = v0 + height;
                    Vector2 v2 = line - normal;
                    Vector2 v3 = v2 + height;

                    // The first tooth opens the figure. Each later tooth is joined to it by a line
                    // from the previous tooth's last corner v1 to this tooth's v3.
                    if (i == 0)
                    {
                        this.gear.BeginFigure(v3, FigureBegin.Filled);
                    }
                    else
                    {
                        this.gear.AddLine(v3);
                    }

                    // Each tooth runs from inner corner v3 out to v2, across the tip to v0, then
                    // back in to v1.
                    this.gear.AddLine(v2);
                    this.gear.AddLine(v0);
                    this.gear.AddLine(v1);
                }

                this.gear.EndFigure(FigureEnd.Closed);

                // The disc of radius 16.5 reaches past the tooth bases, which lie about 15.5 from
                // the centre. The Xor with the radius-6 ellipse then leaves a hole in the middle.
                this.gear.AddEllipse(new Ellipse(Vector2.Zero, 16.5f, 16.5f));
                this.gear.CombineWith(this.gearhole, GeometryCombineMode.Xor);
                this.gear.Close();
            }

            void IStateRenderer<EngineIntro.IntroState>.Render(EngineIntro.IntroState state, global::GameUtils.Graphics.Renderer renderer)
            {
                var bounds = renderer.SurfaceBounds;

                // Moves the origin to the surface centre and scales so that 100 units span the
                // shorter side. On an 800 × 600 surface one unit is 6 pixels, so the caption
                // rectangles start 240 pixels above and 150 pixels below the centre.
                Matrix2x3 transform = Matrix2x3.Translation(bounds.Width / 2.0f, renderer.SurfaceBounds.Height / 2.0f) *
                    Matrix2x3.Scaling(Math.Min(renderer.SurfaceBounds.Width, renderer.SurfaceBounds.Height) / 100.0f);

                renderer.SetTransform(transform);

                renderer.DrawText("Powered by", this.font, state.TextBrush, new Rectangle(-100.0f, -40.0f, 200.0f, 12.0f), this.format);
                renderer.DrawText("GameUtils", this.font, state.TextBrush, new Rectangle(-100.0f, 25.0f, 200.0f, 12.0f), this.format);

                // Gear scale and rotation are applied only after the text is drawn, so the
                // captions stay fixed while the gear shrinks and turns.
                transform *= Matrix2x3.Scaling(state.GearScale) * Matrix2x3.Rotation(state.GearRotation);
                renderer.SetTransform(transform);

                renderer.FillGeometry(this.gear, state.GearBrush);

                // Leaves the renderer without the intro transform for whatever draws next.
                renderer.ResetTransform();
            }

            public event EventHandler DepthPositionChanged;

            float IStateRenderer<EngineIntro.IntroState>.DepthPosition
            {
                get
                {
                    // The lowest possible float. It never changes, and nothing in this class
                    // raises DepthPositionChanged.
                    return float.MinValue;
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            private bool disposed = false;

            private void Dispose(bool disposing)
            {
                // The flag makes repeated Dispose calls do nothing.
                if (!this.disposed)
                {
                    // The resources are managed objects, left alone by the finalizer.
                    if (disposing)
                    {
                        this.font.Dispose();
                        this.format.Dispose();
                        this.gear.Dispose();
                        this.gearhole.Dispose();
                    }

                    this.disposed = true;
                }
            }

            ~IntroRenderer()
            {
                this.Dispose(false);
            }
        }
    }
}
