/*
 * Defines the abstract base types behind graphics resources: ResourceData supplies the dispose
 * pattern, while FontData, GeometryData and BrushData declare what a concrete implementation must
 * provide for font properties, path building, and brush opacity and transform. Subclasses release
 * their own state by overriding Dispose(Boolean).
 */
namespace GameUtils.Graphics.Data
{
    using GameUtils.Math;
    using System;

	public abstract class ResourceData : IDisposable
    {
        private Boolean disposed;

        /// <summary>
        /// Lets subclasses reach the data object held by another resource through its Data member.
        /// </summary>
        protected T GetResourceData<T>(Resource<T> resource) where T : ResourceData
        {
            return resource.Data;
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.Dispose(true);

                // Skips the finalizer once Dispose has already run, so Dispose(false) is not
                // called a second time.
                GC.SuppressFinalize(this);

                this.disposed = true;
            }
        }

        /// <summary>
        /// disposing is true when called from Dispose() and false when called from the finalizer,
        /// where other managed objects may already have been finalized.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {

        }

        ~ResourceData()
        {
            this.Dispose(false);
        }
    }

    public abstract class FontData : ResourceData
    {
        protected internal abstract String FamilyName
        {
            get;
            set;
        }

        protected internal abstract Single Size
        {
            get;
            set;
        }

        protected internal abstract FontStyle Style
        {
            get;
            set;
        }

        protected internal abstract FontWeight Weight
        {
            get;
            set;
        }
    }

    public abstract class GeometryData : ResourceData
    {
        protected internal abstract void AddArc(Arc arc);

        protected internal abstract void AddLine(Vector2 point);

        protected internal abstract void AddLines(Vector2[] points);

        protected internal abstract void BeginFigure(Vector2 point, FigureBegin begin);

        protected internal abstract void EndFigure(FigureEnd end);

        protected internal abstract void AddBezier(Bezier bezier);

        protected internal abstract void AddBeziers(Bezier[] beziers);

        protected internal abstract void Close();

        protected internal abstract void AddCurve(Vector2[] points, Single tension);

        protected internal abstract void AddGeometry(Geometry geometry, GeometryCombineMode combineMode);

        protected internal abstract void AddRectangle(Rectangle rect);

        protected internal abstract void AddEllipse(Ellipse ellipse);

        protected internal abstract void Transform(Matrix2x3 matrix);
    }

    public abstract class BrushData : ResourceData
    {
        protected internal abstract Single Opacity
        {
            get;
            set;
        }

        protected internal abstract void SetTransform(Matrix2x3 matrix);

        protected internal abstract void ResetTransform();
    }
}
