/*
 * Declares what a renderer must provide: the engine-facing steps, drawing with brushes, textures,
 * text and geometry, clipping, transforms and text measuring. Subclasses implement every abstract
 * member. The base adds only the compatibility rule, a way to read resource data, and the dispose
 * pattern. In that pattern, Dispose() runs Dispose(true) once, and the finalizer runs
 * Dispose(false) unless Dispose() has finished.
 */
namespace GameUtils.Graphics
{
    using System;
    using System.Windows.Forms;
    using GameUtils.Math;

    /// <summary>
    /// Base of the renderers. The <see cref="GameEngine"/> initializes a registered renderer with
    /// its surface, makes the resources on its <see cref="Factory"/> and draws each frame between
    /// <see cref="BeginRender"/> and <see cref="EndRender"/>. Only one renderer can be registered at
    /// a time.
    /// </summary>
    public abstract class Renderer : IEngineComponent, IDisposable
    {
        /// <summary>
        /// Free for callers; nothing in this class reads it.
        /// </summary>
        public object Tag { get; set; }

        public abstract Version PlatformVersion { get; }

        public abstract Rectangle SurfaceBounds { get; }

        /// <summary>
        /// The engine reads this each tick while the renderer is registered and hands it to every
        /// pending resource before drawing.
        /// </summary>
        protected internal abstract Data.Factory Factory { get; }

        /// <summary>
        /// GameEngine.RegisterComponent calls this under the engine lock before the renderer takes
        /// over. The surface and options are those given to GameEngine.Initialize, and the surface
        /// is null if that has not run yet.
        /// </summary>
        protected internal abstract void Initialize(Control surface, PresentationOption presentationOption, AntiAliasMode antiAliasMode);

        /// <summary>
        /// Each frame runs BeginRender, Clear with black, every context's Render in DepthPosition
        /// order, then EndRender, all inside the engine lock.
        /// </summary>
        protected internal abstract void BeginRender();

        protected internal abstract void EndRender();

        public abstract void DrawLine<T>(Vector2 p1, Vector2 p2, Brush<T> brush, float strokeWidth = 1.0f) where T : Data.BrushData;

        public abstract void DrawLine<T>(Vector2 p1, Vector2 p2, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle) where T : Data.BrushData;

        public abstract void DrawEllipse<T>(Ellipse ellipse, Brush<T> brush, float strokeWidth = 1.0f) where T : Data.BrushData;

        public abstract void DrawEllipse<T>(Ellipse ellipse, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle) where T : Data.BrushData;

        public abstract void FillEllipse<T>(Ellipse ellipse, Brush<T> brush) where T : Data.BrushData;

        public abstract void DrawRectangle<T>(Rectangle rect, Brush<T> brush, float strokeWidth = 1.0f) where T : Data.BrushData;

        public abstract void DrawRectangle<T>(Rectangle rect, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle) where T : Data.BrushData;

        public abstract void FillRectangle<T>(Rectangle rect, Brush<T> brush) where T : Data.BrushData;

        public abstract void DrawPolygon<T>(Polygon polygon, Brush<T> brush, float strokeWidth = 1.0f) where T : Data.BrushData;

        public abstract void DrawPolygon<T>(Polygon polygon, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle) where T : Data.BrushData;

        public abstract void FillPolygon<T>(Polygon polygon, Brush<T> brush) where T : Data.BrushData;

        public abstract void DrawText<T>(string text, Font font, Brush<T> brush, Rectangle rect, TextFormat format = null) where T : Data.BrushData;

        public abstract void DrawText<T>(string text, Font font, Brush<T> brush, Vector2 pt) where T : Data.BrushData;

        public abstract void DrawTexture(Texture texture, Rectangle destRect, Rectangle? sourceRect = null, float opacity = 1.0f, InterpolationMode interpolationMode = InterpolationMode.Linear);

        public abstract void DrawTexture(Texture texture, Vector2 pt, float opacity = 1.0f);

        public abstract void DrawGeometry<T>(Geometry geometry, Brush<T> brush, float strokeWidth = 1.0f) where T : Data.BrushData;

        public abstract void DrawGeometry<T>(Geometry geometry, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle) where T : Data.BrushData;

        public abstract void FillGeometry<T>(Geometry geometry, Brush<T> brush) where T : Data.BrushData;

        public abstract void PushClip(Geometry geometry);

        public abstract void PushClip(Rectangle rect);

        public abstract void PopClip();

        public abstract void Clear(Color4 color);

        public abstract void SetTransform(Matrix2x3 matrix);

        public abstract void ResetTransform();

        public abstract Vector2 MeasureText(string text, Font font);

        /// <summary>
        /// Lets renderers read the data that their factory made for a resource.
        /// </summary>
        protected T GetResourceData<T>(Resource<T> resource) where T : Data.ResourceData
        {
            // Subclasses read a resource's data through this; the engine makes that data on
            // Factory when the resource leaves its pending list.
            return resource.Data;
        }

        /// <summary>
        /// Any other renderer is reported incompatible, so two renderers cannot be registered at
        /// once; every other component is accepted.
        /// </summary>
        bool IEngineComponent.IsCompatibleTo(IEngineComponent component)
        {
            return !(component is Renderer);
        }

        /// <summary>
        /// Set only after Dispose(true) returns, so repeated Dispose calls do nothing.
        /// </summary>
        private bool disposed;

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.Dispose(true);
                // Stops the finalizer from running Dispose(false) after cleanup has already
                // happened.
                GC.SuppressFinalize(this);
                this.disposed = true;
            }
        }

        /// <summary>
        /// disposing is true from Dispose() and false from the finalizer; the base does nothing, so
        /// overrides hold all cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Runs only if Dispose() did not finish, and passes false.
        /// </summary>
        ~Renderer()
        {
            this.Dispose(false);
        }
    }
}
